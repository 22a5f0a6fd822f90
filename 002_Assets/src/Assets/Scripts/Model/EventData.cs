/*
 * Keeps a JSON settings string that is read from local user data at start and refreshed from a
 * URL, then parses it into the rate-prompt fields. Init registers the parse callback first, so the
 * local load and every later network load both run it. The network path also saves the downloaded
 * text locally before parsing. Update adds unscaled time and starts a new download each
 * refreshInterval seconds, unless a registered condition returns false.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// 网络数据
/// </summary>
public class EventData : MonoBehaviour
{

    /// <summary>
    /// Returning false holds back the timed refresh in Update; with several handlers attached, only
    /// the last one's result counts, as with any multicast delegate.
    /// </summary>
    public delegate bool EventsRefreshCondition ();

    public event Action onEventsRefreshCallback;

    //Events请求地址
    public string eventsURL;

    //服务端下发EventsData
    public string events;

    //计时器
    private float timePass;

    //服务器数据
    //是否弹出Rate提示
    public bool isRateAvilible;

    //相隔指定局数弹出Rate提示
    public int rateMinPlayRound = 5;

    //相隔指定时间弹出Rate提示
    public float rateShowInterval = 8 * 3600;

    //计时刷新的间隔
    public float refreshInterval = 3600;

    public event EventsRefreshCondition eventsRefreshCondition;

    public void Init ()
    {
        onEventsRefreshCallback += () => {

            if (string.IsNullOrEmpty (events)) {
                return;
            }

            // If parsing throws partway, fields already assigned keep their new values and the
            // later ones keep their old values.
            try {

                JsonData jd = JsonMapper.ToObject (events);

                isRateAvilible = GameUtils.GetBoolValue (jd, "is_rate_avilible");

                rateMinPlayRound = GameUtils.GetIntValue (jd, "rate_min_play_round", 5);

                rateShowInterval = GameUtils.GetIntValue (jd, "rate_show_interval", 8 * 3600);
            } catch (Exception e) {
                Debug.LogError ("Parse Event Error!");
                Debug.LogError (e.StackTrace);
            }

        };

        LoadDataFromLocal ();

        LoadDataFromNet ();

        timePass = 0;
    }

    public void LoadDataFromNet ()
    {

        if (string.IsNullOrEmpty (eventsURL)) {
            return;
        }

        StartCoroutine (AsyncLoadServerData ());
    }

    public void LoadDataFromLocal ()
    {

        events = GameUtils.LoadUserData ("events");

        if (onEventsRefreshCallback != null) {
            onEventsRefreshCallback ();
        }
    }

    public void SaveDataToLocal ()
    {

        GameUtils.SaveUserData ("events", events);
    }

    public void ClearLocalData ()
    {

        GameUtils.SaveUserData ("events", string.Empty);
    }



    private IEnumerator AsyncLoadServerData ()
    {

        using (WWW www = new WWW (eventsURL)) {
            yield return www;

            // On error the previous events text and parsed values stay as they were, and nothing
            // is saved.
            if (!string.IsNullOrEmpty (www.error)) {

                Debug.Log (www.error);
                yield break;
            }

            Debug.Log (www.text);

            events = www.text;

            SaveDataToLocal ();

            if (onEventsRefreshCallback != null) {
                onEventsRefreshCallback ();
            }
        }


    }

    void Update ()
    {

        timePass += Time.unscaledDeltaTime;

        if (eventsRefreshCondition != null
            && !eventsRefreshCondition ()) {
            return;
        }

        // Subtracting rather than zeroing keeps the leftover time; with refreshInterval 3600 and
        // timePass 3600.5, 0.5 s carries into the next interval.
        if (timePass > refreshInterval) {

            timePass -= refreshInterval;

            LoadDataFromNet ();
        }
    }

}
