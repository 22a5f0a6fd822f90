/*
 * Shows a row of daily login reward cells and grants the current day's reward.
 * DailyRewardPanel.RefreshUI compares each cell's day index with playerData.loginRewardDays and
 * loginRewardGet to pick a status, and keeps the claimable reward in rewardData. OnButtonClick
 * then pays that reward out, marks it claimed, saves and refreshes. Closing the panel also runs
 * OnButtonClick, so a pending reward is claimed either way, and then fires a one-shot close
 * callback.
 */
using System;
using UnityEngine;

public class DailyRewardCell : MonoBehaviour
{
	public UIButton cellButton;
    public UILabel dayLabel;
    public UISprite rewardIcon;
    public UILabel rewardLabel;
    public string normalSprite;
    public Color normalRewardLabelColor;
    public Color normalLabelGradient;
    public Color normalLabelOutline;
	public enum Status
	{
		Normal,
		Active,
		Collected,
	}

    public string activeSprite;
	public Color activeRewardLabelColor;
	public Color activeLabelGradient;
	public Color activeLabelOutline;

	public UISprite collectedMaskSprite;
	public UISprite collectedOKSprite;

	public void SetLabel(string label)
	{
		dayLabel.text = label;
	}
	
	public void SetReward(RewardData reward)
	{
		rewardIcon.spriteName = reward.GetSprite();
		rewardLabel.text = string.Format("x{0}",reward.rewardValue);
	}
	
	/// <summary>
	/// Normal and Collected leave the button disabled, so only disabledSprite shows. Active sets
	/// all four sprites to activeSprite, so the cell looks the same in any state of the enabled
	/// button. Collected differs from Normal only in turning on the two collected overlays.
	/// </summary>
	public void SetStatus(Status status)
	{
		switch (status)
		{
		case Status.Normal:
			cellButton.disabledSprite = normalSprite;
            cellButton.isEnabled = false;
			dayLabel.gradientBottom = normalLabelGradient;
            dayLabel.effectColor = normalLabelOutline;
			rewardLabel.color = normalRewardLabelColor;
			collectedMaskSprite.enabled = false;
			collectedOKSprite.enabled = false;
			break;
		case Status.Active:
			cellButton.normalSprite = activeSprite;
			cellButton.hoverSprite = activeSprite;
            cellButton.pressedSprite = activeSprite;
            cellButton.disabledSprite = activeSprite;
			cellButton.isEnabled = true;
			dayLabel.gradientBottom = activeLabelGradient;
			dayLabel.effectColor = activeLabelOutline;
			rewardLabel.color = activeRewardLabelColor;
						collectedMaskSprite.enabled = false;
			collectedOKSprite.enabled = false;
			break;
		case Status.Collected:
			cellButton.disabledSprite = normalSprite;
			cellButton.isEnabled = false;
			dayLabel.gradientBottom = normalLabelGradient;
            dayLabel.effectColor = normalLabelOutline;
			rewardLabel.color = normalRewardLabelColor;
			collectedMaskSprite.enabled = true;
			collectedOKSprite.enabled = true;
			break;
		}
	}
}

public class DailyRewardPanel : GameUI
{	
	public UITable table;
	/// <summary>
	/// Reward of the cell that is currently Active. Only RefreshUI writes it and only OnButtonClick
	/// reads it.
	/// </summary>
	private RewardData rewardData = null;
	public AudioClip openAudio;
	public AudioClip giftGetAudio;

	private System.Action uiCloseCallback;
	
	public override void OnActive ()
	{
		base.OnActive();
		AudioCenter.PlaySound(openAudio);

		RefreshUI();
	}
	
    	public override void OnInactive()
    	{
        		// Claims any unclaimed reward before closing. OnButtonClick returns early if the
        		// reward was already collected.
        		OnButtonClick();
        		if(uiCloseCallback != null)
            			uiCloseCallback();
        		// Cleared so the callback runs at most once per SetCloseCallback.
        		uiCloseCallback = null;
        		base.OnInactive();
    	}
	
	public void RefreshUI()
	{
		PlayerData playerdata = GameData.playerData;
		GameConfig_DailyReward _config = GameData.gameConfig.dailyReward;
		for(int i =0; i< table.children.Count; i++)
		{
			if(i >= _config.rewardDatas.Count)
			{
				break;
			}
			DailyRewardCell cell = table.children[i].GetComponent<DailyRewardCell>();
			if(cell)
			{

				// Example: loginRewardDays 2 with loginRewardGet false makes cells 0 and 1
				// Collected, cell 2 Active, and cells 3 onward Normal. Once the reward is claimed,
				// cell 2 falls to the Collected branch.
				if(i > playerdata.loginRewardDays)
				{
					cell.SetStatus(DailyRewardCell.Status.Normal);
				}
				else if(i == playerdata.loginRewardDays && playerdata.loginRewardGet == false)
				{						
					cell.SetStatus(DailyRewardCell.Status.Active);
					rewardData = _config.rewardDatas[i];
				}
				else
				{						
					cell.SetStatus(DailyRewardCell.Status.Collected);
				}								
				// Day labels are 1-based while the index is 0-based.
				cell.SetLabel(string.Format("Day {0}",i+1));
				cell.SetReward(_config.rewardDatas[i]);
			}
		}		
	}

	public void OnButtonClick()
	{
		PlayerData playerdata = GameData.playerData;
		if(playerdata.loginRewardGet)
		{
			return;
		}
		if(rewardData == null)
		{
			return;
		}
		playerdata.loginRewardGet = true;
		// Stores the current login stamp as the stamp of the last claimed reward.
		playerdata.lastLoginRewardStamp = playerdata.lastLoginStamp;
		// Reward types below PropBegin are currencies paid through Earn. The rest are prop ids
		// added to the stored prop count.
		if(rewardData.rewardType < (int)GameConfig.TradeType.PropBegin)
		{
			playerdata.Earn((GameConfig.TradeType)rewardData.rewardType ,rewardData.rewardValue);
			if(rewardData.rewardType == (int)GameConfig.TradeType.Coin)
			{
				GameMain.analytics.DailyRewardCoin(rewardData.rewardValue);
			}
		}
		else
		{
			playerdata.SetPropCount(rewardData.rewardType ,playerdata.GetPropCount(rewardData.rewardType)+rewardData.rewardValue);
			GameConfig_Prop.PropType type = (GameConfig_Prop.PropType)(rewardData.rewardType);
			GameMain.analytics.DailyRewardItem(type.ToString(),rewardData.rewardValue);
		}
		playerdata.SaveToLocal();
		// Refreshing after loginRewardGet is set turns the Active cell into Collected.
		RefreshUI();
		AudioCenter.PlaySound(giftGetAudio);
		ui.ToggleEvent("RefreshPlayerProperty");
	}
	
	public void OnCloseClick()
	{
		ui.PopAndInactivePanel<DailyRewardPanel>();
	}

    	public void SetCloseCallback(System.Action callback)
    	{
        		uiCloseCallback = callback;
    	}
}
