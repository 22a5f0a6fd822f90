/*
 * Dialog that picks a diamond pack large enough to cover diamondNeed and buys it through the shop.
 * OnActive plays a sound and selects the pack. OnBuyClick passes the chosen data to
 * GameMain.shop.Purchase, and the completion callback credits the diamonds, saves, closes the box,
 * reports analytics and finally invokes onDiamondBuy.
 */
using UnityEngine;

public class DiamondReviveBox : GameUI
{
    public UILocalize diamondDesc;
    public UILabel diamondNeedLabel;
    public UILabel moneyCostLabel;

    public int diamondNeed;
    public GameShop.Data data;
    public UICallback onDiamondBuy;
    public AudioClip openAudio;

    public override void OnActive()
    {
        base.OnActive();
        AudioCenter.PlaySound(openAudio);
        RefreshUI();
    }


    public void RefreshUI()
    {
        GameShop shop = GameMain.shop;
        GameConfig_Language language = GameData.gameConfig.language;
        // Picks the first Diamond-type entry in ShopList order whose buyValue is at least
        // diamondNeed, and raises diamondNeed to that value. For example, a need of 50 with packs
        // of 20, 80 and 200 selects 80, and diamondNeed becomes 80. If no entry qualifies, data
        // and the labels keep their previous values.
        for (int i = 0; i < shop.ShopList.Count; i++)
        {
            if(shop.ShopList[i].buyType == GameConfig.TradeType.Diamond)
            {
                if(shop.ShopList[i].buyValue>=diamondNeed)
                {
                    diamondNeed = shop.ShopList[i].buyValue;
                    data = shop.ShopList[i];
                    if (diamondDesc)
		                {
		                    diamondDesc.key=language.GetString(data.descKey);
                            
		                }
	                if(diamondNeedLabel)
                    {
                        diamondNeedLabel.text = string.Format("x{0:n0}", data.buyValue);
                    }
                    if (moneyCostLabel)
                    {
                        // costValue is divided by 100 for display, so 199 shows as "Buy $1.99".
                        moneyCostLabel.text = string.Format("Buy ${0}", data.costValue / 100f);
                    }
                    break;
                }
            }
        }
    }

    public void OnBackClick()
    {
        ui.PopAndInactivePanel<DiamondReviveBox>();
    }

    public void OnBuyClick()
    {
        GameMain.shop.Purchase(data, delegate ()
        {
            PlayerData playerData = GameData.playerData;
            // The credited diamonds and the analytics use the values adjusted by onSaleOff and
            // extraPresent, not the raw list values.
            int costValue = GameShop.GetRealCost(data.costValue, data.onSaleOff);
            int buyValue = GameShop.GetRealBuy(data.buyValue, data.extraPresent);
            playerData.Earn(GameConfig.TradeType.Diamond, buyValue);
            playerData.isPurchased = true;
            playerData.diamondBuyTotal += buyValue;
            playerData.SaveToLocal();
            OnBackClick();

            AudioCenter.PlaySound(ui.buyAudio);

            System.Collections.Generic.Dictionary<string, string> dicPara = new System.Collections.Generic.Dictionary<string, string>();
            dicPara[data.descKey] = buyValue.ToString();
            dicPara["revive"] = buyValue.ToString();
            GameMain.analytics.ToggleEvent("purchase", dicPara);
            GameMain.analytics.Purchase(costValue / 100d, buyValue);
            // The item name takes the last decimal digit of the id, so id 23 gives gem_revive3.
            GameMain.analytics.BuyItem("gem_revive" + (data.id % 10), buyValue, costValue);

            EventManager eventCenter = GameController.Instance.gameEvent;
            eventCenter.ToggleEvent("PurchaseInShop");
            if (onDiamondBuy != null)
                onDiamondBuy();
        });
    }
}
