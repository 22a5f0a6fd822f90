/*
 * Runs the cover screen panel. On activation it hides the Facebook button when a session already
 * exists, and it shows the banner ad unless the player has purchased. Deactivation hides the
 * banner. The FBConnected event registered in InitUI hides the button when a login completes
 * later. The click handlers enter the hall, start a login or open the offer wall.
 */
using UnityEngine;

public class CoverUI: GameUI
{
    public UIButton fbButton;
    public UIButton moreButton1;
    public UIButton moreButton2;

    public override void InitUI()
    {
        base.InitUI();

        ui.RegisterEvent("FBConnected", delegate() {
            NGUITools.SetActive(fbButton.gameObject, false);
        });
    }

    public override void OnActive()
    {
        base.OnActive();

        if (FacebookTool.IsLoggedIn)
        {
            NGUITools.SetActive(fbButton.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(fbButton.gameObject, true);
        }

        if (!GameData.playerData.isPurchased)
        {
            GameMain.ad.ShowADBar();
        }
    }

    public override void OnInactive()
    {
        base.OnInactive();

        GameMain.ad.HideADBar();
    }

    public void OnStartClick()
    {
        GameMain.Instance.EnterHall();
    }

    public void OnFBClick()
    {    
        FacebookTool fb = GameMain.fb;        

        // A login starts only when no session exists, so taps after login do nothing.
        if (!FacebookTool.IsLoggedIn)
        {
            fb.Login();
        }        
    }

    public void OnMoreClick()
    {
        GameMain.ad.ShowDownloadAD();             
    }
}
