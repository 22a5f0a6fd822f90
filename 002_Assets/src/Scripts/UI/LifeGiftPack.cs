/*
 * Limited-time pack offer whose countdown runs from playerData.lifeGiftPackShowTimeStamp for
 * gameConfig.lifeGiftPackShowDuration seconds; the panel closes itself once that window has
 * passed. OnActive refreshes the label at once and plays the scale-in tween, while Update
 * refreshes it at most every lifeGiftPackTimeRefreshInterval seconds. A purchase goes through
 * GameMain.purchase, and on success the rewards are credited and saved, analytics are sent and UI
 * refresh events are raised.
 */
using UnityEngine;

public class LifeGiftPack : GameUI
{
    public TweenScale panelIn;

    public UISprite gift1Icon;
    public UILabel gift1Label;
    public UISprite gift2Icon;
    public UILabel gift2Label;

    public AudioClip giftGetSound;

    public UILabel costLabel;
    public UILabel timeLeftLabel;

    private float lifeGiftPackTimeRefreshPass = 0;
    public float lifeGiftPackTimeRefreshInterval = .5f;

    public override void OnActive()
    {
        base.OnActive();
        RefreshLifeGiftPackTimeLabel();
        panelIn.ResetToBeginning();
        panelIn.PlayForward();
    }

    void Update()
    {
        RefreshLifeGiftPackTimeLabel(false);
    }

    private void RefreshLifeGiftPackTimeLabel(bool forceUpdate = true)
    {
        if (!forceUpdate)
        {
            // Subtracting the interval rather than resetting to zero carries the excess over. For
            // example, 0.6 accumulated with a 0.5 interval triggers a refresh and leaves 0.1
            // toward the next one.
            lifeGiftPackTimeRefreshPass += RealTime.deltaTime;
            if (lifeGiftPackTimeRefreshPass < lifeGiftPackTimeRefreshInterval)
                return;
            lifeGiftPackTimeRefreshPass -= lifeGiftPackTimeRefreshInterval;
        }

        PlayerData playerData = GameData.playerData;
        GameConfig gameConfig = GameData.gameConfig;

        // The stored stamp is read as DateTime ticks and compared with UtcNow.
        System.DateTime lifeGiftPackShowTime = new System.DateTime(playerData.lifeGiftPackShowTimeStamp);
        System.DateTime nowTime = System.DateTime.UtcNow;
        System.TimeSpan timingShowLifeGiftPackDuration = nowTime - lifeGiftPackShowTime;
        if (timingShowLifeGiftPackDuration.TotalSeconds > gameConfig.lifeGiftPackShowDuration)
        {
            OnCloseClick();
        }
        else
        {
            // Example: a duration of 3600 with 100.4 s elapsed gives 3499.6, which is floored to
            // 3499 and shown as "Time left 58:19".
            float timeLeft = gameConfig.lifeGiftPackShowDuration - System.Convert.ToSingle(timingShowLifeGiftPackDuration.TotalSeconds);
            int iTimeLeft = Mathf.FloorToInt(timeLeft);
            timeLeftLabel.text = string.Format("Time left {0:00}:{1:00}", iTimeLeft / 60, iTimeLeft % 60);
        }
    }

    public void OnBuyClick()
    {
        PlayerData playerData = GameData.playerData;
        GameConfig gameConfig = GameData.gameConfig;

        GameMain.purchase.PurchaseItem(gameConfig.lifeGiftPackPurchase, () =>
        {
            playerData.isLifeGiftPackGet = true;

            // Get rewards.
            foreach (RewardData reward in gameConfig.lifeGiftPackRewards)
            {
                // Reward types below 10 are cast to GameConfig.TradeType and earned directly.
                // Higher types are prop ids whose counts are increased by rewardValue.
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
            dicPara["life_gift_pack"] = "1";
            GameMain.analytics.ToggleEvent("purchase", dicPara);
            // The analytics calls report fixed constants, not values read from the purchase
            // config.
            GameMain.analytics.Purchase(1.99, 300);
            GameMain.analytics.BuyItem("life_gift_pack", 1, 199);

            EventManager eventCenter = GameController.Instance.gameEvent;
            eventCenter.ToggleEvent("PurchaseInShop");

            // Listeners registered under these keys on the UI controller run after the purchase is
            // applied.
            ui.ToggleEvent("RefreshMessageNotification");
            ui.ToggleEvent("RefreshPlayerProperty");
        });
    }

    public void OnCloseClick()
    {
        ui.PopAndInactivePanel<LifeGiftPack>();
    }
}
