/*
 * Clears the screen: attacks every current enemy except coins and rewards without collecting skill
 * tags, plays the clear effect and sound, and pauses unit generation for silenceTime seconds
 * unless that time is near zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerBuff_Clear : PlayerBuffBase {

    public AudioClip sound;
	
	public void KillAllUnits(float silenceTime = 1f, bool isPlayEffect = true){
		List<UnitBase> units = SceneBuild.Instance.GetCurrentUnits();
		for (int i = 0; i < units.Count; i++) {
			UnitEnemy e = units[i] as UnitEnemy;
			if(e == null)continue;
			if(e as UnitCoin)continue;
			if(e as UnitReward) continue;
			player.Attack(e, false);
		}
		
		if (isPlayEffect) {
			effect.Play("clear");
            AudioCenter.PlaySound(sound);
		}
		
		if(silenceTime > 1e-6){
			StartCoroutine(WaitALittleTime(silenceTime));
		}
	}
	
	IEnumerator WaitALittleTime(float silenceTime){
		GameRule.Instance.isGenerating = false;
		yield return new WaitForSeconds(silenceTime);
		GameRule.Instance.isGenerating = true;
	}
}
