/*
 * End-of-run screen that, on activation, fills its labels from GameData.runtimeData, merges the
 * run into the persistent player data and saves it. Each label is optional and is skipped when
 * unassigned. The share label follows the Facebook login state and is refreshed through the
 * FBConnected UI event. Ads are shown to players with no purchase, and the ad bar is hidden again
 * on deactivation.
 */
using UnityEngine;

public class ResultUI : GameUI
{
    public UILabel bestScoreNumber;
    public UISprite newBestScore;
    public UILabel scoreNumber;
    public UILabel performanceNumber;
    public UILabel distanceNumber;
    public UILabel coinNumber;
    public UIButton shareButton;
    public UILabel shareLabel;

    public override void InitUI()
    {
        base.InitUI();
        ui.RegisterEvent("FBConnected", delegate ()
        {
            RefreshShareUI();
        });
    }

    public override void OnActive()
    {
        if (scoreNumber)
        {
            int score = GameData.runtimeData.score;
            scoreNumber.text = score.ToString("n0");
            // The best score is raised here, before bestScoreNumber is filled further down, so
            // that label already shows a new record.
            if(score>GameData.playerData.bestScore)
            {
                GameData.playerData.bestScore = score;
            }
        }

        if (newBestScore)
        {
            if (GameData.runtimeData.isBestScore)
                newBestScore.enabled = true;
            else
                newBestScore.enabled = false;
        }
        if (distanceNumber)
        {
            float distance = GameData.runtimeData.distance;
            // The custom format "0,0" groups thousands and rounds, so 1234.5 gives "1,235m".
            distanceNumber.text = string.Format("{0:0,0}m", distance);
        }
        if (performanceNumber)
        {
            int performanceScore = GameData.runtimeData.performanceScore;
            performanceNumber.text = performanceScore.ToString("n0");
        }

        if (coinNumber)
        {
            int coin = GameData.runtimeData.coinCount;
            coinNumber.text = coin.ToString("n0");
            // The run's coins are added to the player total only when coinNumber is assigned,
            // since the addition sits inside this check.
            GameData.playerData.coinCount += coin;
        }

        if (bestScoreNumber)
        {
            int bestScore = GameData.playerData.bestScore;
            bestScoreNumber.text = bestScore.ToString("n0");
        }

        GameData.playerData.SaveToLocal();

        RefreshShareUI();

        if(!GameData.playerData.isPurchased)
        {
            GameMain.ad.ShowFullScreenAD();
            GameMain.ad.ShowADBar();
        }
    }

    public override void OnInactive()
    {
        base.OnInactive();
        GameMain.ad.HideADBar();
    }

    public void RefreshShareUI()
    {
        if (FacebookTool.IsLoggedIn)
        {
            shareLabel.text = "Share";
        }
        else
        {
            shareLabel.text = "Login";
        }
    }

    public void OnShareClick()
    {
        FacebookTool fb = GameMain.fb;
        // When not logged in, the click starts a login instead of sharing; the label changes when
        // FBConnected is raised.
        if(!FacebookTool.IsLoggedIn)
        {
            fb.Login();
            return;
        }

        int score = GameData.runtimeData.score;
        fb.FeedScore(score);
        GameMain.analytics.ToggleEvent("fb_share");
    }

    public void OnOKClick()
    {
        GameMain.Instance.OnGameReturn();
    }
}
