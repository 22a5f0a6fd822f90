/*
 * Container panel that registers its child dialogs with the UI controller during its own InitUI,
 * and that registration runs each child's InitUI. Children register under their type names, so
 * they can then be opened and closed by type through the generic controller methods.
 */
using UnityEngine;

public class MessageBox : GameUI
{
    public GiftGetBox giftGetBox;
    public NeedMoreCoinBox needMoreCoinBox;
    public NeedMoreLifeBox needMoreLifeBox;
    public NeedMoreDiamondBox needMoreDiamondBox;
    public DiamondReviveBox diamondReviveBox;
    public StartUpAD startUpAD;
    public RateBox rateBox;
    public DailyRewardPanel dailyRewardPanel;
    public SettingPanel settingPanel;
    public SpecialGiftPack specialGiftPack;
    public LifeGiftPack lifeGiftPack;
    public override void InitUI()
    {
        base.InitUI();
		ui.RegisterPanel(giftGetBox);
        ui.RegisterPanel(needMoreCoinBox);
        ui.RegisterPanel(needMoreLifeBox);
        ui.RegisterPanel(needMoreDiamondBox);
        ui.RegisterPanel(diamondReviveBox);
        ui.RegisterPanel(startUpAD);
        ui.RegisterPanel(rateBox);
        ui.RegisterPanel(dailyRewardPanel);
        ui.RegisterPanel(settingPanel);
        ui.RegisterPanel(specialGiftPack);
        ui.RegisterPanel(lifeGiftPack);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Both overrides are empty, so show and hide requests for the container do nothing and it
    /// stays as InitUI left it.
    /// </summary>
    public override void ShowPanel()
    {
    }

    public override void HidePanel()
    {
    }
}
