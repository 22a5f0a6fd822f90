/*
 * Rating prompt that shows the configured reward. Its button opens gameConfig.rateLink, grants the
 * reward, flags the player as rated and saves. It then closes itself and shows GiftGetBox with the
 * same icon and amount.
 */
using UnityEngine;

public class RateBox : GameUI
{
    public UISprite rewardIcon;
    public UILabel rewardLabel;
    public AudioClip openAudio;

    public override void OnActive()
    {
        base.OnActive();
        AudioCenter.PlaySound(openAudio);
        RefreshUI();
    }

    public void RefreshUI()
    {
        rewardIcon.spriteName = GameConfig.GetCostIcon(GameData.gameConfig.rateRewardType);
        rewardLabel.text = GameData.gameConfig.rateRewardValue.ToString();
    }

    public void OnBackClick()
    {
        ui.PopAndInactivePanel<RateBox>();
    }

    public void OnButtonClick()
    {
        Application.OpenURL(GameData.gameConfig.rateLink);
        PlayerData playerData = GameData.playerData;
        playerData.Earn(GameData.gameConfig.rateRewardType, GameData.gameConfig.rateRewardValue);
        playerData.isPlayerRated = true;
        playerData.SaveToLocal();
        OnBackClick();

        ui.ToggleEvent("RefreshPlayerProperty");

        GiftGetBox giftGetPanel = ui.GetUIScript<GiftGetBox>();
        giftGetPanel.data.icon = rewardIcon.spriteName;
        giftGetPanel.data.count = GameData.gameConfig.rateRewardValue;
        // Passing false keeps the other active panels visible while the gift popup is stacked on
        // top.
        ui.PushAndActivePanel<GiftGetBox>(false);
    }
}
