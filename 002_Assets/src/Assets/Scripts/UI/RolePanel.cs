/*
 * Drives the role screen, one role at a time from GameMain.role.roleList, tracked by showIndex.
 * OnActive finds the index of showRoleID, defaulting to the selected role, and shows it. Next and
 * Previous step the index with wraparound. Every display goes through RefreshPanel, which fills
 * the level, name, five skill bars, two addition rows and the max-level, locked or upgrade
 * section, and toggles the hall's play button. Buy, upgrade and select all act on the shown role.
 * Closing the panel selects the shown role if it is unlocked, moves the hall model to the selected
 * role, and resets both show fields to -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class RolePanel : GameUI
{
    private List<GameRole.Data> roleList;

	/// <summary>
	/// The role id to open on, where -1 means the currently selected role. It is reset to -1 on
	/// close.
	/// </summary>
	public int showRoleID = -1;
    /// <summary>
    /// Index into roleList of the role on screen, or -1 when none is shown.
    /// </summary>
    private int showIndex = -1;

	public GameObject roleSelectPart;
	public GameObject commingSoonPart;

	public GameObject normalPart;
	public Transform upgradePart;
	public Transform lvMaxPart;

	public UILabel levelLabel;
	public UILocalize nameLable;

	/// <summary>
	/// The widgets for one skill bar, looked up by key in SetPropertyValue.
	/// </summary>
	[System.Serializable]
	public class PropertyBlock
	{
		public string key;
        public UIProgressBar nowValueBar;
        public UIProgressBar nextValueBar;
        public UILabel nowValueLabel;
        public UILabel nextValueAddLabel;
	}
	public PropertyBlock[] propertyList;
	/// <summary>
	/// Built from propertyList on the first SetPropertyValue call. Dictionary.Add throws if two
	/// entries share a key.
	/// </summary>
	private Dictionary<string, PropertyBlock> propertyDict = new Dictionary<string, PropertyBlock>();
	private bool isPropertyDictInitialized = false;

	public UILabel[] additionDesc;
	public UILabel[] additionLabel;

	public UISprite upgradeCostIcon;
	public UILabel upgradeCostLabel;
    public Color lockedAdditionDescColor;
    public Color normalAdditionDescColor;

	public GameObject lockedPart;
	public UISprite lockedCostIcon;
	public UILabel lockedCostValue;
    public OnSaleBlock onSaleBlock;

	public string key = "Role";

	public override void OnActive()
	{
		roleList = GameMain.role.roleList;

		if (showRoleID == -1)
		{
			showRoleID = GameMain.role.selectedRoleData.id;
		}

        // If no role has the id, showIndex stays -1 and ShowRole wraps it to the last role.
        showIndex = -1;
        for (int i = 0; i < roleList.Count; ++i )
        {
            var role = roleList[i];
            if (role.id == showRoleID)
            {
                showIndex = i;
                break;
            }
        }

		ShowRole(showIndex);
	}

	public override void OnInactive()
	{
		base.OnInactive();

		// The shown role is selected first, so SwitchRole gets the index of whichever role is
		// selected afterwards, which stays the old one if the shown role is locked.
		SelectRole();
		HallController.Instance.SwitchRole(GameMain.role.selectedIndex);

	    showIndex = -1;
        showRoleID = -1;
	}

	public void RefreshPanel()
	{
		if (roleList == null || roleList.Count <= 0) return;
        // An out-of-range index falls back to the first role instead of wrapping. BuyRole,
        // SelectRole and UpgradeRole open with the same guard.
        if (showIndex < 0) showIndex = 0;
        if (showIndex >= roleList.Count) showIndex = 0;

        GameRole.Data data = roleList[showIndex];

        // The coming-soon entry hides the role details, shows the coming-soon part, disables play
        // and stops there.
        if (data.id == (int)GameConfig_Role.RoleType.ComingSoon)
        {
            NGUITools.SetActive(roleSelectPart, false);
            NGUITools.SetActive(commingSoonPart, true);
            ui.ToggleEvent("DisablePlayButton");
            return;
        }
        else
        {
            NGUITools.SetActive(roleSelectPart, true);
            NGUITools.SetActive(commingSoonPart, false);
        }


		// A locked role shows its maximum level instead of a current level.
		if (data.isLocked)
		{
			levelLabel.text = string.Format("Max Lv: {0}", data.maxLevel);
		}
		else
		{
			levelLabel.text = string.Format("Lv.{0}", data.lv);
		}

		nameLable.key = data.nameKey;
		nameLable.Localize();

        GameConfig_Role.LvData minData = GameData.gameConfig.role.minLvData;
        GameConfig_Role.LvData maxData = GameData.gameConfig.role.maxLvData;
		//Iron
        float ironVal = data.nextLvData == null ? -1f : data.nextLvData.ironBuffTime;
		SetPropertyValue("Iron", data.lvData.ironBuffTime, ironVal, minData.ironBuffTime, maxData.ironBuffTime);

		//Magnet
        float magnetVal = data.nextLvData == null ? -1f : data.nextLvData.magnetBuffTime;
		SetPropertyValue("Magnet", data.lvData.magnetBuffTime, magnetVal, minData.magnetBuffTime, maxData.magnetBuffTime);

		//PhoenixSkill
        float phoenixVal = data.nextLvData == null ? -1f : data.nextLvData.phoenixSkillTime;
		SetPropertyValue("PhoenixSkill", data.lvData.phoenixSkillTime, phoenixVal, minData.phoenixSkillTime, maxData.phoenixSkillTime);

		//GorillaSkill
        float gorillaVal = data.nextLvData == null ? -1f : data.nextLvData.gorillaSkillTime;
		SetPropertyValue("GorillaSkill", data.lvData.gorillaSkillTime, gorillaVal, minData.gorillaSkillTime, maxData.gorillaSkillTime);

		//RocketSkill
        float rocketVal = data.nextLvData == null ? -1f : data.nextLvData.rocketSkillTime;
		SetPropertyValue("RocketSkill", data.lvData.rocketSkillTime, rocketVal, minData.rocketSkillTime, maxData.rocketSkillTime);


        GameConfig_Addition addition = GameData.gameConfig.addition;
        // All addition rows are hidden first, then rows 0 and 1 show the score and coin additions.
        // A locked role gets the locked color and a per-level suffix. Rows 0 and 1 are indexed
        // directly, so both arrays need at least two entries.
        for(int i = 0; i < additionDesc.Length; i++)
        {
            if(additionLabel.Length <= i)
            {
                break;
            }
            additionDesc[i].enabled = false;
            additionLabel[i].enabled = false;
        }
        if(data.isLocked)
        {
            additionDesc[0].enabled = true;
            additionLabel[0].enabled = true;
            additionDesc[0].color = lockedAdditionDescColor;
            additionDesc[0].text = addition.GetDescription((int)GameConfig_Addition.AdditionIDType.ScoreAddition);
            additionLabel[0].text = addition.GetAdditionLabel((int)GameConfig_Addition.AdditionIDType.ScoreAddition, data.scoreAddition) + " pre level";

            additionDesc[1].enabled = true;
            additionLabel[1].enabled = true;
            additionDesc[1].color = lockedAdditionDescColor;
            additionDesc[1].text = addition.GetDescription((int)GameConfig_Addition.AdditionIDType.CoinAddition);
            additionLabel[1].text = addition.GetAdditionLabel((int)GameConfig_Addition.AdditionIDType.CoinAddition, data.coinAddition) + " pre level";
        }
        else
        {
            additionDesc[0].enabled = true;
            additionLabel[0].enabled = true;
            additionDesc[0].color = normalAdditionDescColor;
            additionDesc[0].text = addition.GetDescription((int)GameConfig_Addition.AdditionIDType.ScoreAddition);
            additionLabel[0].text = addition.GetAdditionLabel((int)GameConfig_Addition.AdditionIDType.ScoreAddition, data.scoreAddition);

            additionDesc[1].enabled = true;
            additionLabel[1].enabled = true;
            additionDesc[1].color = normalAdditionDescColor;
            additionDesc[1].text = addition.GetDescription((int)GameConfig_Addition.AdditionIDType.CoinAddition);
            additionLabel[1].text = addition.GetAdditionLabel((int)GameConfig_Addition.AdditionIDType.CoinAddition, data.coinAddition);
        }

        NGUITools.SetActive(onSaleBlock.gameObject, false);
		// The max-level check comes before the locked check, so a role at its max level always
		// gets the max part, and the play button is left as it was.
		if (data.lv >= data.maxLevel)
		{
			NGUITools.SetActive(normalPart, true);
			NGUITools.SetActive(lockedPart, false);

			lvMaxPart.gameObject.SetActive(true);
			upgradePart.gameObject.SetActive(false);
		}
		else if (data.isLocked)
		{
			NGUITools.SetActive(normalPart, false);
			NGUITools.SetActive(lockedPart, true);

			upgradePart.gameObject.SetActive(false);
			lvMaxPart.gameObject.SetActive(false);

			lockedCostIcon.spriteName = GameConfig.GetCostIcon(data.unLockCostType);
            // The discounted unlock price, the same amount BuyRole charges.
            lockedCostValue.text = GameShop.GetRealCost(data.unLockCostValue, data.onSaleOff).ToString("n0");
            if (data.onSaleOff > 0)
            {
                NGUITools.SetActive(onSaleBlock.gameObject, true);
                onSaleBlock.ShowOnSaleBig(data.onSaleOff);
            }

            // A locked role disables play, and an unlocked role below max level enables it again.
            ui.ToggleEvent("DisablePlayButton");
		}
		else
		{
			NGUITools.SetActive(normalPart, true);
			NGUITools.SetActive(lockedPart, false);

			upgradePart.gameObject.SetActive(true);
			lvMaxPart.gameObject.SetActive(false);

			upgradeCostIcon.spriteName = GameConfig.GetCostIcon(data.upgradeCostType);
			upgradeCostLabel.text = data.upgradeCostValue.ToString("n0");

            ui.ToggleEvent("EnablePlayButton");
		}
	}

	/// <summary>
	/// Clears the key lookup and rebuilds it from the inspector array.
	/// </summary>
	private void InitPropertyDict()
	{
		propertyDict.Clear();

		for (int i = 0; i < propertyList.Length; ++i)
		{
			propertyDict.Add(propertyList[i].key, propertyList[i]);
		}

		isPropertyDictInitialized = true;
	}

	/// <summary>
	/// Bars are normalized as (value - min) / (max - min), and labels are rounded to two decimals.
	/// Example: min 5, max 15, now 8 and next 10 fill the current bar to 0.3 and the next bar to
	/// 0.5, with labels "8s" and "+2". The next bar and its label are hidden when the next value is
	/// at or near zero or not greater than the current one, which covers the -1 sentinel.
	/// </summary>
	private void SetPropertyValue(string key, float nowValue, float nextValue, float minValue, float maxValue)
	{
		if (!isPropertyDictInitialized)
		{
			InitPropertyDict();
		}

		PropertyBlock property = null;
		propertyDict.TryGetValue(key, out property);

		if (property == null) return;

        property.nowValueBar.value = (nowValue - minValue) / (maxValue - minValue);
        property.nowValueLabel.text = string.Format("{0}s", Mathf.RoundToInt(nowValue * 100f) / 100f);

        if(nextValue <= 0.000001f || nextValue - nowValue < 0.000001f)
        {
            property.nextValueBar.value = 0f;
            property.nextValueAddLabel.enabled = false;
        }
        else
        {
            property.nextValueAddLabel.enabled = true;
            property.nextValueBar.value = (nextValue - minValue) / (maxValue - minValue);
            property.nextValueAddLabel.text = string.Format("+{0}", Mathf.RoundToInt((nextValue - nowValue) * 100f) / 100f);
        }
	}

	/// <summary>
	/// Only a locked role can be bought, and the discounted price is charged. A shortfall goes to
	/// CanNotAfford with this method as the callback. On success the panel refreshes, the buy sound
	/// plays, and the currency, show and unlock events fire.
	/// </summary>
	public void BuyRole()
	{
		if (roleList == null || roleList.Count <= 0) return;
		if (showIndex < 0) showIndex = 0;
		if (showIndex >= roleList.Count) showIndex = 0;
		
		GameRole.Data data = roleList[showIndex];
		
		if (!data.isLocked) return;
		
		PlayerData playerData = GameData.playerData;
        int realCost = GameShop.GetRealCost(data.unLockCostValue, data.onSaleOff);
        int remainCost = playerData.Pay(data.unLockCostType, realCost);
		if (remainCost < 0)
		{
			ShopPanel.CanNotAfford(data.unLockCostType, -remainCost, BuyRole);
		}
		else
		{
			GameMain.role.UnlockRole(data.id);
            GameMain.analytics.BuyItem("role_" + data.id, 1, realCost);
			RefreshPanel();
			
			AudioCenter.PlaySound(ui.buyAudio);
			ui.ToggleEvent("RefreshPlayerProperty");
			ui.ToggleEvent("RoleEnterShow");
            ui.ToggleEvent("UnlockRole");
		}
	}

	/// <summary>
	/// Locked roles are ignored. Otherwise the role becomes selected, and this panel and HallUI
	/// both refresh.
	/// </summary>
	public void SelectRole()
	{
		if (roleList == null || roleList.Count <= 0) return;
        if (showIndex < 0) showIndex = 0;
        if (showIndex >= roleList.Count) showIndex = 0;
        GameRole.Data data = roleList[showIndex];

		if (data.isLocked) return;

		GameMain.role.SelectedRole(data.id);
		RefreshPanel();

        HallUI hallUI = ui.GetUIScript<HallUI>();
        hallUI.RefreshUI();
	}

	/// <summary>
	/// Charges the upgrade price with no discount. data.lv is read for the level_up event only
	/// after GameMain.role.UpgradeRole has run, and the role's name key is used as the event
	/// parameter.
	/// </summary>
	public void UpgradeRole()
	{
		if (roleList == null || roleList.Count <= 0) return;
        if (showIndex < 0) showIndex = 0;
        if (showIndex >= roleList.Count) showIndex = 0;
        GameRole.Data data = roleList[showIndex];

		if (data.isLocked) return;

		PlayerData playerData = GameData.playerData;

        int remainCost = playerData.Pay(data.upgradeCostType, data.upgradeCostValue);
		if (remainCost < 0)
		{
			ShopPanel.CanNotAfford(data.upgradeCostType, -remainCost, UpgradeRole);
		}
		else
		{

			GameMain.role.UpgradeRole(data);
			GameMain.analytics.BuyItem("role_upgrade", 1, data.upgradeCostValue);
            var levelupParams = new Dictionary<string,string>();
            levelupParams[data.nameKey] = data.lv.ToString();
            GameMain.analytics.ToggleEvent("level_up", levelupParams);
			RefreshPanel();
			
			AudioCenter.PlaySound(ui.buyAudio);
			ui.ToggleEvent("RefreshPlayerProperty");
			ui.ToggleEvent("UpgradeRole");
		}
	}

	public void NextRole()
	{
		ShowRole(showIndex + 1);
	}

	public void PreviousRole()
	{
		ShowRole(showIndex - 1);
	}

	/// <summary>
	/// Unlike the other entry points, out-of-range indices wrap here: below zero goes to the last
	/// role and Count goes to 0. Example: with 4 roles, PreviousRole at index 0 shows index 3.
	/// </summary>
	public void ShowRole(int idx)
	{
        if (roleList == null || roleList.Count <= 0) return;

        showIndex = idx;
        if (showIndex < 0) showIndex = roleList.Count - 1;
        if (showIndex >= roleList.Count) showIndex = 0;

        
        RefreshPanel();


        HallController.Instance.SwitchRole(showIndex);
        GameRole.Data data = roleList[showIndex];

        // The role entry show event fires only for unlocked roles.
        if (!data.isLocked)
        {
            ui.ToggleEvent("RoleEnterShow");
        }
	}

	/// <summary>
	/// Runs HallUI's back action first and then its ready action.
	/// </summary>
	public void OnPlayClick()
	{
		HallUI hall = ui.GetUIScript<HallUI>();
		hall.OnBackClick();
		hall.OnReadyClick();
	}
}
