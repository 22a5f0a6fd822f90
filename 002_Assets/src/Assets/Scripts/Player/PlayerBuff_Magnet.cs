/*
 * Magnet buff enables a PlayerBox that follows the role centre each frame so coins are pulled in,
 * and shows the magnet effect unless hidden.
 */
using UnityEngine;

public class PlayerBuff_Magnet : PlayerBuffBase {

	public PlayerBox magnetBox;
	private Transform roleTrans;
	private Transform boxTrans;
	
    public AudioClip startSound;
	
	public override bool isHide {
		get {
			return base.isHide;
		}
		set {
			// Hiding stops only the effect; the box stays enabled, so coins are still pulled in
			// while hidden.
			if(value)SetBuffEffect(false);
			_isHide = value;
		}
	}
	
	public override void OnReset (){
		PlayerRoleBase role = player.playerBody.role;
		if(role){
			roleTrans = role.roleCenter;
		}
		base.OnReset ();
		boxTrans = magnetBox.transform;
	}
	
	void Update() {
		if(isBuffOn){
			// The box trails roleTrans, which OnReset takes from the role's roleCenter.
			boxTrans.position = roleTrans.position;
		}
	}
	
	public override void StartBuff () {
		SetBuff(true);
        if (startSound) AudioCenter.PlaySound(startSound);
	}

	public override void EndBuff () {
		SetBuff(false);
	}
	
	public override void SetBuff (bool isBuffOn){
		base.SetBuff(isBuffOn);
		if(magnetBox)magnetBox.enabled = isBuffOn;
		if(_isHide && isBuffOn)return;
		
		SetBuffEffect(isBuffOn);
	}
	
	public void SetBuffEffect(bool isOn){
		if(!effect)return;
		if(isOn){
			effect.Play("magnet");
		}
		else if(effect){
			effect.Stop("magnet");
		}
	}
}
