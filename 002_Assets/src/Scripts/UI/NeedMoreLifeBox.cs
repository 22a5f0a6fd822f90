/*
 * Dialog that sells the shop's life item, GameShop.Instance.ShopLife, showing and charging the
 * amount and price adjusted by GameShop.GetRealBuy and GetRealCost. A successful buy pays in the
 * item's cost type and credits its buy type. It then closes the box, runs callback, plays the buy
 * sound and raises RefreshPlayerProperty.
 */
using UnityEngine;

public class NeedMoreLifeBox : GameUI
{
    public UILabel lifeBuyCount;
    public UISprite lifeCostType;
    public UILabel lifeCostValue;
    public UICallback callback;
    public AudioClip openAudio;

    public override void OnActive()
    {
        base.OnActive();
        AudioCenter.PlaySound(openAudio);
        RefreshUI();
    }

    public void RefreshUI()
    {
        GameShop.Data data = GameShop.Instance.ShopLife;
        lifeBuyCount.text = string.Format("x{0}", GameShop.GetRealBuy(data.buyValue, data.extraPresent));
        lifeCostType.spriteName = GameConfig.GetCostIcon(data.costType);
        lifeCostValue.text = string.Format("{0}", GameShop.GetRealCost(data.costValue, data.onSaleOff));
    }

    public void OnBackClick()
    {
        ui.PopAndInactivePanel<NeedMoreLifeBox>();
    }

    public void OnBuyClick()
    {
        PlayerData playerData = GameData.playerData;
        GameShop.Data data = GameShop.Instance.ShopLife;
        int result = playerData.Pay(data.costType, GameShop.GetRealCost(data.costValue, data.onSaleOff));
        if (result < 0)
        {
            // Can not afford.
            ShopPanel.CanNotAfford(data.costType, -result, OnBuyClick);
            return;
        }
        playerData.Earn(data.buyType, GameShop.GetRealBuy(data.buyValue, data.extraPresent));
        OnBackClick();

        if (callback != null)
            callback();

        AudioCenter.PlaySound(ui.buyAudio);

        ui.ToggleEvent("RefreshPlayerProperty");
    }
}
