/*
 * Controls one skill tag: Init caches the optional TweenScale and stops it, Play enables that
 * tween, Stop disables it and resets it to its start value, and Hide toggles the whole object.
 */
using UnityEngine;

public class SkillTagCtrl : MonoBehaviour {

	public UISprite sprite;

	TweenScale tweenScale;

	public void Init(){
		tweenScale = GetComponent<TweenScale> ();
		Stop ();
	}

	public void SetSprite(string spriteName){
		if (sprite == null)
			return;
		sprite.spriteName = spriteName;
	}

	public void Hide(bool isHide){
		gameObject.SetActive (!isHide);
	}

	public void Play(){
		if (tweenScale == null)
			return;
		tweenScale.enabled = true;
	}
	public void Stop(){
		if (tweenScale == null)
			return;
		tweenScale.enabled = false;
		tweenScale.value = tweenScale.from;
	}
}
