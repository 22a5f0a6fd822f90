/*
 * Gift pack offer that plays its scale-in tween when shown and sells the pack through
 * GameMain.purchase with gameConfig.specialGiftPackPurchase. On a successful purchase, the
 * callback marks the pack as bought and credits each reward in gameConfig.specialGiftPackRewards.
 * It then saves, closes the panel, plays a sound, reports analytics and raises the shop and UI
 * refresh events.
 */
using UnityEngine;

public class SpecialGiftPack : GameUI
{
    public TweenScale panelIn;

    public UISprite gift1Icon;
    public UILabel gift1Label;
    public UISprite gift2Icon;
    public UILabel gift2Label;
    public UISprite gift3Icon;
    public UILabel gift3Label;

    public AudioClip giftGetSound;

    public UILabel costLabel;

    public override void OnActive()
    {
        base.OnActive();
        // Resetting before PlayForward makes the entrance animation start from its first frame on
        // every activation.
        panelIn.ResetToBeginning();
        panelIn.PlayForward();
    }

    public void OnBuyClick()
    {
        PlayerData playerData = GameData.playerData;
        GameConfig gameConfig = GameData.gameConfig;

        GameMain.purchase.PurchaseItem(gameConfig.specialGiftPackPurchase, () =>
        {
            playerData.isSpecialGiftPackGet = true;

            // Get rewards.
            foreach (RewardData reward in gameConfig.specialGiftPackRewards)
            {
                // Types below 10 map onto GameConfig.TradeType and go through Earn. Larger types
                // are prop ids; for example, a reward of type 12 with value 3 raises prop 12's
                // count by 3.
                if (reward.rewardType < 10)
                {
                    playerData.Earn((GameConfig.TradeType)reward.rewardType, reward.rewardValue);
                }
                else
                {
                    int count = playerData.GetPropCount(reward.rewardType);
                    playerData.SetPropCount(reward.rewardType, count + reward.rewardValue);
                }
            }

            playerData.SaveToLocal();

            OnCloseClick();

            AudioCenter.PlaySound(giftGetSound);

            System.Collections.Generic.Dictionary<string, string> dicPara = new System.Collections.Generic.Dictionary<string, string>();
            dicPara["special_gift_pack"] = "1";
            GameMain.analytics.ToggleEvent("purchase", dicPara);
            // Analytics report fixed numbers, 1.99 and 199 as cost and 400 as amount, regardless
            // of the configured purchase.
            GameMain.analytics.Purchase(1.99, 400);
            GameMain.analytics.BuyItem("special_gift_pack", 1, 199);

            EventManager eventCenter = GameController.Instance.gameEvent;
            eventCenter.ToggleEvent("PurchaseInShop");

            ui.ToggleEvent("RefreshMessageNotification");
            ui.ToggleEvent("RefreshPlayerProperty");
        });
    }

    public void OnCloseClick()
    {
        ui.PopAndInactivePanel<SpecialGiftPack>();
    }
}
