/*
 * Bridges ad features to Android Java classes through static calls: video ads, a bottom banner, an
 * interstitial, an exit dialog and an offer wall. Each call opens an AndroidJavaClass inside
 * using, so the Java reference is disposed right away. Finish notifications come in through
 * OnVideoADFinished and OnDownloadADFinished, which raise events that callers subscribe to with
 * the Register methods.
 */
using UnityEngine;

public class ADTool : MonoBehaviour
{
    public int downloadADShowCount
    {
        get{ return _downloadADShowCount; }
    }

    int _downloadADShowCount = 0;

    public bool IsVideoADAvailable()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dh.hero.UnityBridge"))
        {
            return ajc.CallStatic<bool>("isVideoAdReady");
        }
    }

    public void PreloadVideoAD()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dh.hero.UnityBridge"))
        {
            ajc.CallStatic("preload");
        }
    }

    public void PlayVideoAD()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dh.hero.UnityBridge"))
        {
            ajc.CallStatic("playVideo");
        }
    }

    event System.Action eventVideoADFinished;

    public void RegisterVedioADFinishedEvent(System.Action callback)
    {        
        // Subscriptions accumulate and none are removed, so a callback registered twice runs twice
        // per finish.
        eventVideoADFinished += callback;
    }

    public void OnVideoADFinished(string args)
    {
        // The string argument is ignored.
        eventVideoADFinished();
    }

    public void ShowADBar()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.game.admob.AdBannerHelper"))
        {
            ajc.CallStatic("showAd", "bottom");
        }
    }

    public void HideADBar()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.game.admob.AdBannerHelper"))
        {
            ajc.CallStatic("hideAd");
        }
    }

    public void ShowFullScreenAD()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.game.featured.Interstitial"))
        {
            ajc.CallStatic("showInterstitial");
        }
    }

    public void ShowExitAD()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.game.featured.FeaturedHelperJNI"))
        {
            ajc.CallStatic("openFeaturedDialogJni", 0);
        }
    }

    public void ShowDownloadAD()
    {
        // The count rises before the native call, so it tallies requests rather than confirmed
        // displays.
        _downloadADShowCount++;    

        using (AndroidJavaClass ajc = new AndroidJavaClass("com.dh.hero.UnityBridge"))
        {
            ajc.CallStatic("showOfferWall");
        }        
    }

    event System.Action<string> eventDownloadADFinished;

    public void RegisterDownloadADFinishedEvent(System.Action<string> callback)
    {
        eventDownloadADFinished += callback;
    }

    public void OnDownloadADFinished(string args)
    {
        Debug.Log("ad :: OnDownloadADFinished " + args);
        // The argument string is passed unchanged to every subscriber.
        eventDownloadADFinished(args);
    }
}
