/*
 * Lists shop props. PropPanel creates one PropCell per entry of the prop config's shopList, and
 * each cell shows the icon, localized description, price and how many the player owns. Buying pays
 * the listed price through PlayerData and adds one to the stored count. It then records analytics
 * and refreshes only that cell's count badge plus the currency displays.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropCell : ListCell
{
	public UISprite propIcon;
	public UILocalize propDesc;
	public UISprite costTypeIcon;
	public UILabel costLabel;
	public UISprite countDot;
	public UILabel countNumber;

	private GameConfig_Prop.Data _data;

	public override object data
	{
		set
		{
			_data = value as GameConfig_Prop.Data;
		}
	}

	public override void OnActive()
	{
		base.OnActive();

		RefreshUI();
	}

	public override void RefreshUI()
	{
		base.RefreshUI();
		
		if (_data == null) return;
		
		propIcon.spriteName = _data.shopIcon;
		propDesc.key = _data.descKey;
		propDesc.Localize();
		
		costTypeIcon.spriteName = GameConfig.GetCostIcon(_data.costType);
		costLabel.text = _data.costValue.ToString();
		
		RefreshPropCount();
	}

	/// <summary>
	/// The count badge appears only when the owned count is positive.
	/// </summary>
	public void RefreshPropCount()
	{
		PlayerData playerData = GameData.playerData;
		int count = playerData.GetPropCount(_data.id);

		if (count <= 0)
		{
			countDot.gameObject.SetActive(false);
		}
		else
		{
			countDot.gameObject.SetActive(true);
			countNumber.text = count.ToString();
		}
	}
	
	/// <summary>
	/// The listed price is charged as is, with no discount applied. On a shortfall, the negation of
	/// the negative remainder goes to CanNotAfford, with this method as the callback.
	/// </summary>
	public void OnBuyClick()
	{
		if (_data == null) return;
		
		PlayerData playerData = GameData.playerData;

		int remainCost = playerData.Pay(_data.costType, _data.costValue);
		if (remainCost < 0)
		{
			ShopPanel.CanNotAfford(_data.costType, -remainCost, OnBuyClick);
		}
		else
		{
			// The stored count is read and then written back plus one.
			playerData.SetPropCount(_data.id, playerData.GetPropCount(_data.id) + 1);
            GameMain.analytics.BuyItem("prop_" + _data.id.ToString(), 1, _data.costValue);
			
			UIController ui = UIController.Instance;
			AudioCenter.PlaySound(ui.buyAudio);

			ui.ToggleEvent("RefreshPlayerProperty");
			
			RefreshPropCount();
		}
	}
}

public class PropPanel : ListPanel
{
	public string key = "Prop";

	public override void RefreshUI()
	{
		base.RefreshUI();
		
		GameConfig_Prop propConfig = GameData.gameConfig.prop;
		List<GameConfig_Prop.Data> props = propConfig.shopList;
		for (int i = 0; i < props.Count; ++i)
		{
			GameConfig_Prop.Data cellData = props[i];
			
			CreateCell(i, cellData);
		}

		// Smooth animation is turned off so the cells snap straight to their sorted places.
		uiGrid.animateSmoothly = false;
		uiGrid.sorting = UIGrid.Sorting.Alphabetic;
		uiGrid.repositionNow = true;
	}
}
