using UnityEngine;

public class UnitBonus : UnitBase
{
	public AudioClip sound;
	public float waitScale = 0.5f;
	public float waitTime = 1f;
	private bool inSlow;
	private float passTime;
	
	public override void Play()
	{
		base.Play();
		this.inSlow = false;
		this.passTime = 0f;
		AudioCenter.PlaySound(this.sound);
		GamePlayer.Instance.playerBuff.buffClear.KillAllUnits(0f, true);
	}
	
	void Update()
	{
		// every 30m, a bonus will be generate, but at the end of a scene a bonus will appears, so remove it
		if (IsOutOfScreen(this.transform))
		{
			// Restores normal speed before removal so leaving early never leaves the game slowed.
			GameTime.unityTimeScale = 1f;
			SceneBuild.Instance.DestroyUnit(this.transform);
			return;
		}
		// animation
		this.passTime += GameTime.deltaTime;
		// Scales game time to waitScale for the first waitTime seconds after Play, then back to 1
		// once; inSlow makes each switch happen only once.
		if (passTime >= this.waitTime)
		{
			if (this.inSlow)
			{
				GameTime.unityTimeScale = 1f;
				this.inSlow = false;
			}
		}
		else if (!this.inSlow)
		{
			GameTime.unityTimeScale = this.waitScale;
			this.inSlow = true;
		}
	}
}
