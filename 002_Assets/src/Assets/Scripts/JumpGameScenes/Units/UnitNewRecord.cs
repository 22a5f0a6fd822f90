using UnityEngine;

public class UnitNewRecord : UnitBase
{
	public AudioClip sound;
	// particles
	public ParticleSystem[] particles;
	public float waitScale = 0.5f;
	public float waitTime = 1f;
	private int nowPlayID;
	private bool inSlow;
	
	private float passTime;
	
	public override void Play()
	{
		base.Play();
		this.inSlow = false;
		this.passTime = 0f;
		AudioCenter.PlaySound(this.sound);
		// init particles
		for (int i = 0; i < this.particles.Length; i++)
		{
			this.particles[i].Clear();
			this.particles[i].Stop(true);
		}
		// reset now play index
		this.nowPlayID = 0;
		GamePlayer.Instance.playerBuff.buffClear.KillAllUnits(1f, true);
	}
	

	void Update()
	{
		// every 30m, a bonus will be generate, but at the end of a scene a bonus will appears, so remove it
		if (IsOutOfScreen(this.transform))
		{
			GameTime.unityTimeScale = 1f;
			SceneBuild.Instance.DestroyUnit(this.transform);
			return;
		}
		// animation
		this.passTime += GameTime.deltaTime;
		// particles
		if (this.passTime > 0.2f * this.nowPlayID && this.nowPlayID < this.particles.Length)
		{
			this.particles[this.nowPlayID].Play(true);
			this.nowPlayID++;
		}
		// time animation
		if (this.passTime >= this.waitTime)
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
