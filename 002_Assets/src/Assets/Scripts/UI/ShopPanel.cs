/*
 * Container for the life, coin and diamond shop tabs, plus static helpers for when the player
 * lacks a currency. ShowShopPanel shows itself and one tab chosen by key, and HidePanel hides the
 * tabs before itself. CanNotAfford either opens the hall shop tab or fills in and pushes a
 * NeedMore box, estimating a diamond price for missing coins from the coin packs on sale.
 */
using UnityEngine;

public class ShopPanel : GameUI
{
	public ShopLifePanel lifePanel;
	public SubShopPanel coinPanel;
	public SubShopPanel diamondPanel;
	
	public string lifeKey = "ShopLifePanel";
	public string coinKey = "ShopCoinPanel";
	public string diamondKey = "ShopDiamondPanel";

	public override void InitUI ()
	{
		base.InitUI ();
		// Registered under literal names that match the default key fields.
		ui.RegisterPanel(lifePanel ,"ShopLifePanel");
		ui.RegisterPanel(coinPanel ,"ShopCoinPanel");
		ui.RegisterPanel(diamondPanel ,"ShopDiamondPanel");
	}	

	public void ShowShopPanel(string type)
	{
		ShowPanel();
		// A key matching none of the three shows the container but leaves the tabs as they were.
		if(type.Equals(lifeKey))
		{
			lifePanel.ShowPanel();
			coinPanel.HidePanel();
			diamondPanel.HidePanel();
		}
		else if(type.Equals(coinKey))
		{
			lifePanel.HidePanel();
			coinPanel.ShowPanel();
			diamondPanel.HidePanel();
		}
		else if(type.Equals(diamondKey))
		{
			lifePanel.HidePanel();
			coinPanel.HidePanel();
			diamondPanel.ShowPanel();
		}
	}
	
	public override void HidePanel ()
	{
		lifePanel.HidePanel();
		coinPanel.HidePanel();
		diamondPanel.HidePanel();
		base.HidePanel ();
	}
	
	public static void CanNotAfford(GameConfig.TradeType costType)
	{
		UIController ui = UIController.Instance;
		PlayerData playerdata = GameData.playerData;
		switch(costType)
		{
		case GameConfig.TradeType.Coin:
			HallUI hallui = ui.GetUIScript<HallUI>();			
			hallui.OpenShopPanel("Coin");
			break;
		case GameConfig.TradeType.Diamond:
			hallui = ui.GetUIScript<HallUI>();
			hallui.OpenShopPanel("Diamond");
			break;
		case GameConfig.TradeType.Life:
			hallui = ui.GetUIScript<HallUI>();
			hallui.OpenShopPanel("Life");
			break;
		}		
	}
	
	public static void CanNotAfford(GameConfig.TradeType costType,int needValue, GameUI.UICallback callback = null)
	{
		UIController ui = UIController.Instance;
		PlayerData playerdata = GameData.playerData;
		switch(costType)
		{
		case GameConfig.TradeType.Coin:
			NeedMoreCoinBox box = ui.GetUIScript<NeedMoreCoinBox>();
			box.coinNeed = needValue;
			box.callback = callback;
			//计算大致钻石花费
			int lessDiamondCost = 0;
			int lessCoinBuy = 0; 
			float avgPrice = 0;
			var shplist = GameShop.Instance.ShopList;
			// Walks coin packs in list order and keeps the last pack that is too small as a lower
			// bound. It stops at the first pack that covers needValue and interpolates the rate
			// between the two. Example: packs of 1000 coins for 10 and 5000 for 40 with needValue
			// 2500 give rates 0.01 and 0.008 and t 0.375, so the rate is 0.00925. Then 2500 times
			// 0.00925 is 23.125, rounded up to 24. If no pack covers the need, the last smaller
			// pack's rate is used. With no coin packs the cost is 0.
			for(int i=0; i<shplist.Count; i++)
			{
				if(shplist[i].buyType == GameConfig.TradeType.Coin)
				{
					int cost = GameShop.GetRealCost(shplist[i].costValue,shplist[i].onSaleOff);
					int buy = GameShop.GetRealBuy(GameShop.GetCoinBuy(shplist[i].buyValue),shplist[i].extraPresent);
					if(buy >= needValue)
					{
						if(lessDiamondCost == 0)
						{
							avgPrice = (float)cost / buy;
						}
						else
						{
							avgPrice = Mathf.Lerp(lessDiamondCost / (float)lessCoinBuy ,cost / (float)buy ,(needValue - lessCoinBuy) / (float)(buy - lessCoinBuy));
						}
						break;
					}
					else
					{
						avgPrice = (float)cost / buy;
						lessDiamondCost = cost;
						lessCoinBuy = buy;
					}
				}
			}			
			box.diamondCost = Mathf.CeilToInt(needValue * avgPrice);

			ui.PushAndActivePanel<NeedMoreCoinBox>(false); 
		break;
		case GameConfig.TradeType.Diamond:
			NeedMoreDiamondBox needdiamond = ui.GetUIScript<NeedMoreDiamondBox>();
			needdiamond.callback = callback;
			needdiamond.diamondNeed = needValue;
			ui.PushAndActivePanel("NeedMoreDiamondBox", false); 
			break;
		case GameConfig.TradeType.Life:
			NeedMoreLifeBox needlife = ui.GetUIScript<NeedMoreLifeBox>();
			needlife.callback = callback;
			ui.PushAndActivePanel<NeedMoreLifeBox>(false); 
			break;
		}		
	}

	public void OnDownloadRewardClick()
	{
		GameMain.ad.ShowDownloadAD();
	}
}
