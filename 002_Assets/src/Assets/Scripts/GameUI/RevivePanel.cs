/*
 * Revive offer at the end of a run: it lays out an optional video-ad button above the paid revive
 * and back buttons, shows the current cost, and shows the ad bar for players who have not
 * purchased. A paid revive charges the player or opens a top-up box that calls back into
 * OnReviveGame. A finished video ad arrives through the registered event and revives for free.
 * Either revive pops this panel and calls GameMain.OnRevive.
 */
using UnityEngine;
using System.Collections;

public class RevivePanel : GameUI {

	public GameObject adReviveButton;
	public GameObject diamondReviveButton;
	public GameObject backButton;
	
	public UISprite costIcon;
	public UILabel costValue;

	GameConfig.TradeType reviveCostType;
	int reviveCost;

	public UIWidget diamondReviveCenter;

	public override void InitUI ()
	{
		base.InitUI ();

		EventManager eventManager = GameController.Instance.gameEvent;
		eventManager.RegisterEvent ("OnVideoAdReviveFinished", OnVideoADReviveFinished);
	}

	public override void OnActive ()
	{
		base.OnActive ();

		ADTool adTool = GameMain.ad;
		PlayerData playerData = GameData.playerData;
		RuntimeData runtimeData = GameData.runtimeData;
		// Buttons stack downward 110 units apiece from the origin: with the ad button shown it
		// sits at 0, the paid revive at -110 and back at -220; otherwise the paid revive is at 0
		// and back at -110.
		Vector3 pos = Vector3.zero;

		if(!adTool.IsVideoADAvailable ()){
			GameMain.ad.PreloadVideoAD ();
			// video ad not ready
			adReviveButton.SetActive(false);
		}else if(runtimeData.videoFreeReviveUse <= 0){
			adReviveButton.SetActive(true);
			adReviveButton.transform.localPosition = pos;
			pos.y -= 110;
		}else{
			adReviveButton.SetActive(false);
		}
		diamondReviveButton.transform.localPosition = pos;
		pos.y -= 110;
		backButton.transform.localPosition = pos;

		reviveCostType = GameData.gameConfig.reviveCostType;
		reviveCost = GameData.runtimeData.GetNowReviveCost ();
		costIcon.spriteName = GameConfig.GetCostIcon (reviveCostType);
		costValue.text = reviveCost.ToString ();
		
		UIUtils.CenterChildWidgets (diamondReviveCenter);

		if (!GameData.playerData.isPurchased) {
			GameMain.ad.ShowADBar ();
		}
	}

	public override void OnInactive ()
	{
		base.OnInactive ();
		GameMain.ad.HideADBar ();
	}
	
	// button click event
	public void OnEndGame(){
		ui.PopAndInactivePanel<RevivePanel> ();
		GameMain.Instance.OnGameEnd ();
	}
	
	public void OnReviveGame(){
		
		PlayerData playerData = GameData.playerData;
		
		// diamond can afford this revive ?
		int revive = playerData.Pay (reviveCostType, reviveCost);
		if (revive < 0) {
			// use diamond
			DiamondReviveBox diamondReviveBox = ui.GetUIScript<DiamondReviveBox>();
			diamondReviveBox.diamondNeed = -revive;
			// After a purchase the box re-enters this method, which retries the charge; this panel
			// stays open meanwhile because of the early return.
			diamondReviveBox.onDiamondBuy = this.OnReviveGame;
			ui.PushAndActivePanel<DiamondReviveBox>(false);
			return;
		}else{
			// revive
			AudioCenter.PlaySound(ui.buyAudio);
			RuntimeData runtimeData = GameData.runtimeData;
			runtimeData.UseFinalRevive (true);
			
			GameMain.Instance.OnRevive ();
			GameMain.analytics.BuyItem ("revive_" + runtimeData.finalReviveUse, 1, reviveCost);
		}
		
		
		
		ui.PopAndInactivePanel<RevivePanel> ();
	}

	public void OnVideoADReviveGame(){
		ADTool adTool = GameMain.ad;
		adTool.PlayVideoAD ();
	}

	public void OnVideoADReviveFinished(){
		StartCoroutine(_OnVideoADReviveFinished());
	}

	IEnumerator _OnVideoADReviveFinished(){
		// Popping and reviving wait until the end of the frame rather than running inside the
		// event dispatch.
		yield return new WaitForEndOfFrame();
		ui.PopAndInactivePanel<RevivePanel>();
		


		GameData.runtimeData.videoFreeReviveUse ++;
		GameData.runtimeData.UseFinalRevive (false);

		// save
		GameData.playerData.UseVideoAdRevive ();
		GameData.playerData.SaveToLocal ();

		GameMain.Instance.OnRevive ();

		GameMain.analytics.BuyItem ("ad_video_revive", 1, 0);
	}
}
