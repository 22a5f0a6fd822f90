/*
 * Dialog that shows diamondNeed. On buy, it closes itself and calls the hall UI's OpenShopPanel
 * with "Diamond".
 */
using UnityEngine;

public class NeedMoreDiamondBox : GameUI
{
    public UILabel diamondNeedLabel;
    public int diamondNeed;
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
        diamondNeedLabel.text = diamondNeed.ToString("n0");
    }

    public void OnBackClick()
    {
        ui.PopAndInactivePanel<NeedMoreDiamondBox>();
    }

    public void OnBuyClick()
    {
        OnBackClick();

        HallUI hallUI = ui.GetUIScript<HallUI>();
        hallUI.OpenShopPanel("Diamond");
    }
}
