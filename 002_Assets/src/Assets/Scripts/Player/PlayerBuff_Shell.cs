/*
 * Shell buff plays its start sound and effect when gained, and starts or stops the shell effect to
 * match its state; turning on while hidden leaves the visuals untouched.
 */
using UnityEngine;

public class PlayerBuff_Shell : PlayerBuffBase {
    public AudioClip startSound;

	public override void StartBuff () {
        if (startSound) AudioCenter.PlaySound(startSound);
		SetBuff(true);
		if(_isHide)return;
		if (effect) effect.Play("shell_on");
	}

	public override void EndBuff () {
		SetBuff(false);
	}
	
	public override void SetBuff (bool isBuffOn){
		base.SetBuff(isBuffOn);
		if(_isHide && isBuffOn)return;
		
		Debug.Log("Shell "+isBuffOn);
		if(!effect)return;
		if (isBuffOn) {
			effect.Play("shell");
		}
		else {
			effect.Stop("shell");
		}
	}
}
