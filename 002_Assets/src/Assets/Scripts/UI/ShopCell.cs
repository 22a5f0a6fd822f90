/*
 * One shop list entry that renders a GameShop.Data item and buys it when clicked. RefreshUI
 * computes the adjusted buyValue and costValue and keeps them in fields, so OnBuyClick charges and
 * grants the same numbers that were shown. Real-money items go through GameMain.shop.Purchase and
 * are granted in its callback. Coin or diamond priced items are paid from player data, and a
 * shortfall opens ShopPanel.CanNotAfford with this method as the retry.
 */
using UnityEngine;

public class ShopCell : ListCell
{
	public UISprite iconSprite;
	public UISprite sellTypeIcon;
	public UILabel sellCountLabel;
	public UILocalize descriptionLocalize;
	public UILabel descriptionLabel;
	public Color coinDescColor;
	public Color diamondDescColor;
	public UILabel moneyPriceLabel;
	public UILabel diamondPriceLabel;
	public UISprite diamondPriceIcon;
	public OnSaleBlock onSaleBlock;

	private GameShop.Data _data;
	private int buyValue;
	private int costValue;

	/// <summary>
	/// Write-only. A value that is not a GameShop.Data leaves _data null, and RefreshUI then shows
	/// nothing.
	/// </summary>
	public override object data
	{
		set {
			_data = value as GameShop.Data;
		}
	}
	
	public override void OnActive ()
	{
		base.OnActive();
		RefreshUI();
	}
	
	public override void RefreshUI()
	{
		base.RefreshUI();
		if(_data==null)return;
		
		if(_data.onSaleOff > 0 || _data.extraPresent > 0)
		{
			NGUITools.SetActive(onSaleBlock.gameObject,true);
			// When both a bonus and a discount are set, only the bonus is shown.
			if(_data.extraPresent > 0)
			{
				onSaleBlock.ShowExtraPresent(_data.extraPresent);
			}
			else
			{
				onSaleBlock.ShowOnSaleSmall(_data.onSaleOff);
			}
		}
		else
		{
			NGUITools.SetActive(onSaleBlock.gameObject,false);
		}
 		if(_data.buyType == GameConfig.TradeType.Coin)
		{
			// Coin amounts pass through GetCoinBuy before the bonus is applied; diamond amounts do
			// not.
			buyValue = GameShop.GetRealBuy(GameShop.GetCoinBuy(_data.buyValue),_data.extraPresent);
		}
		else if(_data.buyType == GameConfig.TradeType.Diamond)
		{
			buyValue = GameShop.GetRealBuy(_data.buyValue,_data.extraPresent);
		}
			
		if(_data.costType == GameConfig.TradeType.Money)
		{
			costValue = GameShop.GetRealCost(_data.costValue,_data.onSaleOff);
		}
		else if(_data.costType == GameConfig.TradeType.Diamond)
		{
			costValue = GameShop.GetRealCost(_data.costValue,_data.onSaleOff);
		}
		sellTypeIcon.spriteName = GameConfig.GetCostIcon(_data.buyType);
		sellCountLabel.text = buyValue.ToString("n0");
		switch(_data.costType)
		{
		case GameConfig.TradeType.Diamond:
			moneyPriceLabel.enabled = false;
			diamondPriceIcon.enabled = true;
			diamondPriceLabel.enabled = true;
			diamondPriceLabel.text = costValue.ToString();
			break;
		case GameConfig.TradeType.Money:
			moneyPriceLabel.enabled = true;
			diamondPriceIcon.enabled = false;
			diamondPriceLabel.enabled = false;
			// Money prices are held in hundredths, e.g. 499 displays as $4.99.
			moneyPriceLabel.text = string.Format("${0}",costValue/100f);
			break;
		}
		iconSprite.spriteName = _data.icon;
		descriptionLocalize.key = _data.descKey;
		switch(_data.buyType)
		{
		case GameConfig.TradeType.Diamond:
			descriptionLabel.color = diamondDescColor;
			break;
		case GameConfig.TradeType.Coin:
			descriptionLabel.color = coinDescColor;
			break;
		}
	}
	
	public void OnBuyClick()
	{
		if(_data == null)return;
		if(_data.costType == GameConfig.TradeType.Money)
		{
			// Grants run only in the purchase callback, using buyValue as it stands when the
			// callback fires.
			GameMain.shop.Purchase(_data,()=>{
				PlayerData playerdata = GameData.playerData;
				
				playerdata.Earn(_data.buyType, buyValue);
				
				playerdata.isPurchased = true;
				playerdata.diamondBuyTotal += buyValue;
				playerdata.SaveToLocal();

				var messages = new System.Collections.Generic.Dictionary<string,string>();
				messages[_data.descKey] = buyValue.ToString();
				messages["shop"] = buyValue.ToString();
				GameMain.analytics.ToggleEvent("purchase",messages);
				GameMain.analytics.Purchase(costValue/100d, buyValue);
				// The analytics item id uses the last digit of the shop id, e.g. id 23 gives
				// shop_gem_3.
				GameMain.analytics.BuyItem("shop_gem_"+_data.id % 10, buyValue, costValue);

				UIController ui = UIController.Instance;
				AudioCenter.PlaySound(ui.buyAudio);
				ui.ToggleEvent("RefreshPlayerProperty");
				GameController gc = GameController.Instance;
				EventManager gameEventManager = gc.gameEvent;
				gameEventManager.ToggleEvent("PurchaseInShop");
			});

		}
		else
		{
			PlayerData playerdata = GameData.playerData;
			int ret = playerdata.Pay(_data.costType,costValue);
			// Pay returns a negative shortfall when the balance is too low, e.g. -300 means 300
			// more are needed.
			if(ret < 0)
			{
				ShopPanel.CanNotAfford(_data.costType,-ret,OnBuyClick);
				return;
			}
			playerdata.Earn(_data.buyType, buyValue);
			playerdata.SaveToLocal();
			GameMain.analytics.BuyItem("shop_coin_"+_data.id % 10, buyValue, costValue);
			UIController ui = UIController.Instance;
			AudioCenter.PlaySound(ui.buyAudio);
			ui.ToggleEvent("RefreshPlayerProperty");
		}
	}	
}
