/*
 * Shows and hides four independent tutorial guide objects, one show and hide pair for each, so any
 * number of guides may be visible together.
 */
using UnityEngine;

public class GreenHandUI : GameUI {
	public GameObject touchGuide;
	public GameObject killGuide;
	public GameObject skillGuide;
	public GameObject coinGuide;

	/// <summary>
	/// RuntimeUI calls this when it activates, so the tutorial starts with no guide showing.
	/// </summary>
	public void HideAll(){
		HideTouchGuide ();
		HideCoinGuide ();
		HideKillGuide ();
		HideSkillGuide ();
	}

	public void ShowTouchGuide(){
		NGUITools.SetActive (touchGuide, true);
	}
	public void HideTouchGuide(){
		NGUITools.SetActive (touchGuide, false);
	}

	public void ShowCoinGuide(){
		NGUITools.SetActive (coinGuide, true);
	}
	public void HideCoinGuide(){
		NGUITools.SetActive (coinGuide, false);
	}

	public void ShowKillGuide(){
		NGUITools.SetActive (killGuide, true);
	}
	public void HideKillGuide(){
		NGUITools.SetActive (killGuide, false);
	}

	public void ShowSkillGuide(){
		NGUITools.SetActive (skillGuide, true);
	}
	public void HideSkillGuide(){
		NGUITools.SetActive (skillGuide, false);
	}
}
