/*
 * Holds game-wide settings that LitJson maps from the Config/config JSON file, plus child configs
 * for roles, tasks, pets, text, props, skills, shop and daily rewards. The child configs are
 * marked JsonIgnore and are filled by Load from their own files. After LoadFromLocal builds the
 * object, Init turns the '#'-separated strings into int lists and builds the life recovery
 * TimeSpan. On Android it also replaces eventURL with a value from a Java bridge class.
 * GetReviveCost and the static helpers read these results.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class GameConfig
{
    /// <summary>
    /// Currency and reward kinds used across the config tables; the CSV loaders cast raw integer
    /// columns to this enum, so the numeric values must match the data files.
    /// </summary>
    public enum TradeType
    {
        Money = 0,
        Diamond = 1,
        Coin = 2,
        Life = 3,
        InfLife = 4,
        PropBegin = 10,
    }

    public TradeType fbConnectedRewardType = TradeType.Diamond;
    public int fbConnectedRewardValue = 40;
    public TradeType fbLifeSendGetType = TradeType.Life;
    public int fbLifeSendGetValue = 1;
    public string fbShareLink = "https://play.google.com/store/apps/details?id=com.dh.hero";
    public string fbSharePictureLink = string.Empty;

    public RewardData[] specialGiftPackRewards;
    public int specialGiftPackCost = 199;
    public string specialGiftPackPurchase = "gem1";

    public RewardData[] lifeGiftPackRewards;
    public int lifeGiftPackCost = 199;
    public string lifeGiftPackPurchase = "gem1";
    public float lifeGiftPackShowInterval = 86400;
    public float lifeGiftPackShowDuration = 1800;

    public string rateLink = "https://play.google.com/store/apps/details?id=com.dh.hero";
    public TradeType rateRewardType = TradeType.Diamond;
    public int rateRewardValue = 100;

    public float coinToDiamond = 0.001f;
    public float timeToDistance = 20f;
    public float distanceToScore = 50f;

    public int lifeMaxCount = 10;
    public float lifeRecoverTime = 300f;
    public float lifeInfiniteDuration = 2 * 60 * 60f;

    public float adReviveTimeInterval = 3600f;
    public TradeType reviveCostType = TradeType.Diamond;
    /// <summary>
    /// Revive costs per revive count as '#'-separated ints; "20#40" becomes [20, 40] in Init. The
    /// list itself is excluded from JSON.
    /// </summary>
    public string reviveCostValue = "20";
    [JsonIgnore]
    public List<int> reviveCostValueList = new List<int>();

    public string bonusCoinNeed = "300";
    [JsonIgnore]
    public List<int> bonusCoinNeedList = new List<int>();
    [JsonIgnore]
    public System.TimeSpan lifeRecoverTimeSpan;

    public float propStartDash1Distance = 1000;
    public float propStartDash2Distance = 2000;
    public float propDeathDashDistance = 600;
    public float propReviveDashDistance = 1000;
    public float reviveDashDistance = 1000;

    public string eventURL = string.Empty;

    #region child config

    /// <summary>
    /// JsonIgnore keeps LitJson from touching the child configs, so they keep their constructed
    /// instances and are filled only by Load.
    /// </summary>
    [JsonIgnore]
    public GameConfig_Role role = new GameConfig_Role();

    [JsonIgnore]
    public GameConfig_Task task = new GameConfig_Task();
    [JsonIgnore]
    public GameConfig_TaskTarget taskTarget = new GameConfig_TaskTarget();

    [JsonIgnore]
    public GameConfig_Pet pet = new GameConfig_Pet();

    [JsonIgnore]
    public GameConfig_Language language = new GameConfig_Language();

    [JsonIgnore]
    public GameConfig_Prop prop = new GameConfig_Prop();

    [JsonIgnore]
    public GameConfig_Addition addition = new GameConfig_Addition();

    [JsonIgnore]
    public GameConfig_Shop shop = new GameConfig_Shop();

    [JsonIgnore]
    public GameConfig_DailyReward dailyReward = new GameConfig_DailyReward();

    #endregion

    public void Load ()
    {
        language.Load();
        role.Load();
        pet.Load();
        addition.Load();
        taskTarget.Load();
        task.Load();
        shop.Load();
        prop.Load();
        dailyReward.Load();
    }

    public void Init ()
    {

        // Keeps whole minutes and whole seconds and drops fractions: 300 gives 5 min 0 s, and 90.5
        // gives 1 min 30 s.
        lifeRecoverTimeSpan = new System.TimeSpan (0, Mathf.FloorToInt (lifeRecoverTime / 60),
                  Mathf.FloorToInt (lifeRecoverTime % 60));

        string[] sArray = null;

        bonusCoinNeedList.Clear ();
        // Each '#'-separated piece goes through ParseIntArg with 300 passed as its third argument.
        sArray = bonusCoinNeed.Split (new char[]{ '#' });
        for (int i = 0; i < sArray.Length; i++) {
            int val = GameUtils.ParseIntArg (sArray, i, 300);
            bonusCoinNeedList.Add (val);
        }

        if (bonusCoinNeedList.Count <= 0) {
            bonusCoinNeedList.Add (300);
        }

        reviveCostValueList.Clear ();
        sArray = reviveCostValue.Split (new char[]{ '#' });
        for (int i = 0; i < sArray.Length; i++) {
            int val = GameUtils.ParseIntArg (sArray, i, 20);
            reviveCostValueList.Add (val);
        }

        // Off Android, eventURL keeps the value read from JSON.
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }

        using (AndroidJavaClass jo = new AndroidJavaClass ("com.dh.hero.UnityBridge")) {

            eventURL = jo.CallStatic<string> ("getConfigUrl");
        }
    }

    /// <summary>
    /// Returns the cost of revive number n (zero-based) from the parsed list, or -1 for a negative
    /// n or one past the end. With [20, 40], n = 1 gives 40 and n = 2 gives -1. Init must have run
    /// first, since the list starts empty.
    /// </summary>
    public int GetReviveCost (int n)
    {
        if (n < 0) {
            return -1;
        }

        if (n >= reviveCostValueList.Count) {
            return -1;
        }

        return reviveCostValueList [n];
    }

    public static GameConfig LoadFromLocal ()
    {
        string jsonText = GameUtils.LoadDataFromFile ("Config/config", "json", false);
        return JsonMapper.ToObject<GameConfig> (jsonText);
    }

    /// <summary>
    /// Only Diamond and Coin have icon names; every other type gives an empty string.
    /// </summary>
    public static string GetCostIcon (TradeType type)
    {
        switch (type) {
        case TradeType.Diamond:
            return "diamond";
        case TradeType.Coin:
            return "coin";
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// Splits on ';', ':' and ',' alike and reads the pieces as id/value pairs; "1:0.1;31:2" gives
    /// (1, 0.1) and (31, 2). A trailing unpaired piece is dropped, and pairs whose id parses to 0
    /// are skipped.
    /// </summary>
    public static List<KeyValuePair<int, float>> ParseAdditionArgs (string args)
    {
        string[] ss = args.Split (new char[] { ';', ':', ',' });
        List<KeyValuePair<int, float>> ls = new List<KeyValuePair<int, float>> ();
        for (int i = 0; i + 1 < ss.Length; i += 2) {
            int idKey = GameUtils.ParseIntArg (ss, i);
            if (idKey == 0) {
                continue;
            }
            float val = GameUtils.ParseFloatArg (ss, i + 1);

            ls.Add (new KeyValuePair<int, float> (idKey, val));
        }

        return ls;
    }
}
