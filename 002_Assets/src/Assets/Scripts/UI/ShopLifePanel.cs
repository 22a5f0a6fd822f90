/*
 * Shows and sells the life pack from GameShop.Instance.ShopLife. Its sale badge shows the
 * extra-present bonus in preference to the discount, as the shop cells do.
 */
using UnityEngine;

public class ShopLifePanel : GameUI 
{
	public UILabel lifeBuyCount;
	public UISprite lifeCostType;
	public UILabel lifeCostValue;
	public OnSaleBlock lifeOnSaleBlock;
	
	#region UI
	
	public override void OnActive ()
	{
		base.OnActive();
		RefreshUI();
	}
   
	public void RefreshUI()
	{
		GameShop.Data data = GameShop.Instance.ShopLife;
		lifeBuyCount.text = string.Format("x{0}",GameShop.GetRealBuy(data.buyValue ,data.extraPresent));		
		lifeCostType.spriteName = GameConfig.GetCostIcon(data.costType);
		lifeCostValue.text = string.Format("{0}",GameShop.GetRealCost(data.costValue ,data.onSaleOff));
		if(data.onSaleOff > 0 || data.extraPresent > 0)
		{
			NGUITools.SetActive(lifeOnSaleBlock.gameObject,true);
			if(data.extraPresent > 0)
			{
				lifeOnSaleBlock.ShowExtraPresent(data.extraPresent);
			}
			else
			{
				lifeOnSaleBlock.ShowOnSaleSmall(data.onSaleOff);
			}
		}
		else
		{
			NGUITools.SetActive(lifeOnSaleBlock.gameObject,false);
		}
	}
	
	public void BuyLifeClick()
	{
		PlayerData playerdata = GameData.playerData;
		GameShop.Data data = GameShop.Instance.ShopLife;
		
		// Amounts are recomputed at click time from the current shop data rather than read from
		// the labels.
		int buyValue = GameShop.GetRealBuy(data.buyValue,data.extraPresent);
		int costValue = GameShop.GetRealCost(data.costValue,data.onSaleOff);

		int ret = playerdata.Pay(data.costType,costValue);
		// A negative result is the shortfall. The affordability dialog receives it as a positive
		// number, along with this method as its retry callback.
		if(ret < 0)
		{
			ShopPanel.CanNotAfford(data.costType,-ret, BuyLifeClick);
			return;
		}
		playerdata.Earn(data.buyType, buyValue);
		GameMain.analytics.BuyItem("life", buyValue, costValue);
		AudioCenter.PlaySound(ui.buyAudio);
		ui.ToggleEvent("RefreshPlayerProperty");
	}

	#endregion

}
