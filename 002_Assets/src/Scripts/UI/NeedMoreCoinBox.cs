/*
 * Dialog that offers coinNeed coins for diamondCost diamonds; both are public fields read when the
 * box opens. RefreshUI writes the amounts and recenters the content and button widgets to fit the
 * new label widths.
 */
using UnityEngine;

public class NeedMoreCoinBox : GameUI
{
    public UILabel coinNeedLabel;
    public UILabel diamondCostLabel;
    public int coinNeed;
    public int diamondCost;
    public UICallback callback;
    public AudioClip openAudio;

    public UIWidget contentCenter;
    public UIWidget buttonCenter;

    public override void OnActive()
    {
        base.OnActive();
        AudioCenter.PlaySound(openAudio);
        RefreshUI();
    }

    public void RefreshUI()
    {
        coinNeedLabel.text = coinNeed.ToString("n0");
        diamondCostLabel.text = string.Format("{0:n0}", diamondCost);

        UIUtils.CenterChildWidgets(contentCenter);
        UIUtils.CenterChildWidgets(buttonCenter);
    }

    public void OnBackClick()
    {
        ui.PopAndInactivePanel<NeedMoreCoinBox>();
    }

    public void OnBuyClick()
    {
        PlayerData playerData = GameData.playerData;
        // A negative Pay result is treated as not enough diamonds. The box closes before the
        // can't-afford flow starts, and no coins are granted and no callback runs.
        int result = playerData.Pay(GameConfig.TradeType.Diamond, diamondCost);
        if (result < 0)
        {
            OnBackClick();
            ShopPanel.CanNotAfford(GameConfig.TradeType.Diamond);
            return;
        }
        // Coins are credited only after the diamond payment succeeds, and the callback runs after
        // the box has closed.
        playerData.Earn(GameConfig.TradeType.Coin, coinNeed);
        OnBackClick();

        AudioCenter.PlaySound(ui.buyAudio);

        if (callback != null)
            callback();
    }
}
