/*
 * Iron buff swaps the role's renderers and trail to iron materials, plays the iron effect and
 * enlarges the giantTrans transforms; turning it off restores the stored materials and scales and
 * ends with a screen clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerBuff_Iron : PlayerBuffBase {
	
	public float giantScale = 1.5f;
	
	public MaterialData[] materialData;
	public MaterialData trailMaterialData;
	
    public Material[] ironMaterials;
    public Material[] ironTrailMaterials;
	
	public Transform[] giantTrans;
	private List<Vector3> giantTransTmp = new List<Vector3>();
	
    public AudioClip startSound;

	/// <summary>
	/// Original scales are recorded once here so SetBuff scales from them without compounding: a
	/// scale of 1 becomes 1.5 and returns to exactly 1.
	/// </summary>
	public override void OnInit (){
		base.OnInit();
		giantTransTmp.Clear();
		for(int i=0; i<giantTrans.Length; i++){
			giantTransTmp.Add(giantTrans[i].localScale);
		}
	}
	
	public override void StartBuff () {
        if (startSound) AudioCenter.PlaySound(startSound);
		SetBuff(true);
		if(_isHide)return;
		if (effect) effect.Play("iron_on");
	}
	
	public override void EndBuff () {
		SetBuff(false);
		if(_isHide)return;
		// A visible ending also clears all enemies and pauses unit generation for 0.6 seconds.
		if (player && player.playerBuff && player.playerBuff.buffClear) {
			player.playerBuff.buffClear.KillAllUnits(0.6f);
		}
	}

	public override void SetBuff (bool isBuffOn){
		base.SetBuff(isBuffOn);
		// While hidden, turning on changes nothing visible, but turning off still restores
		// materials and scale.
		if(_isHide && isBuffOn)return;

		if (isBuffOn) {
            if (materialData != null) {
                for (int i = 0; i < materialData.Length; i++) {
                    materialData[i].renderer.materials = ironMaterials;
                }
            }
            if (trailMaterialData != null && trailMaterialData.renderer != null) {
                trailMaterialData.renderer.materials = ironTrailMaterials;
			}
			
			if(effect)effect.Play("iron");
			
			if(giantTrans != null){
				for(int i=0; i<giantTrans.Length; i++){
					giantTrans[i].localScale = giantTransTmp[i] * giantScale;
				}
			}
		}
		else {
            if (materialData != null) {
                for (int i = 0; i < materialData.Length; i++) {
                    materialData[i].renderer.materials = materialData[i].materials;
                }
            }
            if (trailMaterialData != null && trailMaterialData.renderer != null) {
                trailMaterialData.renderer.materials = trailMaterialData.materials;
			}
			
			if(effect)effect.Stop("iron");
			
			if(giantTrans != null){
				for(int i=0; i<giantTrans.Length; i++){
					giantTrans[i].localScale = giantTransTmp[i];
				}
			}
		}
	}
	
	public override void OnReset (){
		PlayerRoleBase role = player.playerBody.role;
		if(role){
			// Material data follows the current role, since the role model can be replaced on game
			// init.
			materialData = role.materialData;
			trailMaterialData = role.trailMaterialData;
		}
		base.OnReset ();
	}
}
