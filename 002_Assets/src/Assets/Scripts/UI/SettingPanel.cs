/*
 * Settings panel that binds the sound and music switches to AudioCenter mute calls and shows the
 * Facebook connection state. RefreshFBStatus sets two independent things. The reward offer is
 * shown while playerData.isFBConnected is false, and the button label follows
 * FacebookTool.IsLoggedIn.
 */
using UnityEngine;

public class SettingPanel : GameUI
{
	public UIButton fbButton;
	public UILabel fbLabel;
	public GameObject fbReward;
	public UISprite fbRewardIcon;
	public UILabel fbRewardLabel;
	public UILabel fbButtonLabel;

	public UISlideSwitch soundSwitch;
	public UISlideSwitch musicSwitch;

	public override void OnActive ()
	{
		RefreshFBStatus();
		RefreshUI();
	}

	private void RefreshUI()
	{
		PlayerConfig playerconfig = GameData.playerConfig;
		if (soundSwitch)
		{
			// Switches show on when not muted, so the stored mute flags and the callback values
			// are inverted.
			soundSwitch.Init(!playerconfig.soundMute);
			soundSwitch.OnChangeCallBack = (bool isOn)=>{
				AudioCenter.MuteSound(!isOn);
			};
		}
		if (musicSwitch)
		{
			musicSwitch.Init(!playerconfig.bgmMute);
			musicSwitch.OnChangeCallBack = (bool isOn)=>{
				AudioCenter.MuteBGM(!isOn);
			};
		}
	}

	#region FB

	public void OnFBButtonClick()
	{
		FacebookTool fb = GameMain.fb;
		if(FacebookTool.IsLoggedIn)
		{
			fb.Logout();
			// The label is set directly here rather than through RefreshFBStatus.
			fbButtonLabel.text = "Connect";
			GameMain.rank.RefreshRankData();
		}
		else
		{
			// The status and rank data refresh whether or not the login succeeded.
			fb.Login(isSucceed=>{
				RefreshFBStatus();
				GameMain.rank.RefreshRankData();
			});
		}
	}

	public void OnCloseClick()
	{
		ui.PopAndInactivePanel<SettingPanel>();
	}

	private void RefreshFBStatus()
	{
		GameConfig gameconfig= GameData.gameConfig;
		
		PlayerData playerdata= GameData.playerData;
		if(playerdata.isFBConnected)
		{
			fbLabel.text = "Facebook:";
			NGUITools.SetActive(fbReward,false);
		}
		else
		{
			fbLabel.text = "Facebook Connect to Earn";
			NGUITools.SetActive(fbReward,true);
			fbRewardIcon.spriteName = GameConfig.GetCostIcon(gameconfig.fbConnectedRewardType); 
			fbRewardLabel.text = gameconfig.fbConnectedRewardValue.ToString();
		}
		if(FacebookTool.IsLoggedIn)
		{
			fbButtonLabel.text = "Logout";
		}
		else
		{
			fbButtonLabel.text = "Connect";
		}
	}
	
	#endregion
}
