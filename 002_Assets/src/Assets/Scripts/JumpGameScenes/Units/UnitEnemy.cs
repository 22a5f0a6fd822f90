using UnityEngine;

public class UnitEnemy : UnitBase
{
	// just kill can get the score
	public bool killJump;
	// can be killed by climb?
	public bool killClimb = true;
	// center offset
	public Vector3 centerOffset = Vector3.zero;
	public int score;
	// groups prevent get score
	public string tailTag = string.Empty;
	// check has skill
	public string skillTag = string.Empty;
	public AudioClip hitSound;
	
	
	/// <summary>
	/// A score popup spawns only for a nonzero score, at this unit's position plus centerOffset;
	/// the hit sound plays either way.
	/// </summary>
	public virtual void GetHit(GamePlayer player)
	{
		// add score
		if (this.score != 0)
		{
			GameData.runtimeData.UpdatePerformance(this.score);
			// score risings
			UnitBase unitRising = SceneBuild.CreateUnit("UnitRisingScore", this.score.ToString());
			unitRising.transform.localPosition = this.transform.localPosition;
			unitRising.transform.localPosition += this.centerOffset;
			unitRising.Play();
		}
		
		// play sound
		AudioCenter.PlaySound(this.hitSound);
	}
}
