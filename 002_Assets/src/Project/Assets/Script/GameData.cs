/*
 * Holds the game's shared data behind static accessors and builds it in a fixed order. The
 * GameData component registers itself in Awake. InitGameData then sets GameUtils.secretKey, loads
 * and initializes the game config, points the child EventData at the config's event URL, and loads
 * the player's saved data and settings. PlayerData stores progress, currencies, props, tasks,
 * login streak, and social and ad timestamps. It saves itself as JSON through GameUtils after most
 * changes and falls back to a bundled default when nothing is saved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameData : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so InitGameData must run after this component has awoken.
    /// </summary>
    public static GameData Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Created eagerly, unlike the other data, which stays null until InitGameData runs.
    /// </summary>
    private static RuntimeData _runtimeData = new RuntimeData();
    public static RuntimeData runtimeData { get { return _runtimeData; } }

    private static EventData _eventData;
    public static EventData eventData { get { return _eventData; } }

    private static PlayerData _playerData;
    public static PlayerData playerData { get { return _playerData; } }

    private static PlayerConfig _playerConfig;
    public static PlayerConfig playerConfig { get { return _playerConfig; } }

    private static GameConfig _gameConfig;
    public static GameConfig gameConfig { get { return _gameConfig; } }


    public string secretKeyString;

    public static void InitGameData()
    {
        // Set first so it is in place before any config or user data is loaded.
        GameUtils.secretKey = GameUtils.StringToBytes(Instance.secretKeyString);
        GameUtils.RegisterUnityJsonMapper();
        _gameConfig = GameConfig.LoadFromLocal();
        _gameConfig.Load();
        _gameConfig.Init();

        // Needs an EventData on this object or a child, and gameConfig must already be initialized
        // to supply its URL.
        _eventData = Instance.GetComponentInChildren<EventData>();
        _eventData.eventsURL = gameConfig.eventURL;
        _eventData.Init();

        _playerData = PlayerData.LoadFromLocal();
        _playerConfig = PlayerConfig.LoadFromLocal();
        _playerConfig.Init();
    }

}

public class PlayerData
{

    public class TaskData
    {
        public int id;
        public bool isFinished;
        public bool isCollected;
        public int taskDone;
        public bool isDailyTask;
        public TimeInterval timeInterval;
    }

    public class LifeReciveRequest
    {
        public string id;
        public string sender;
        public long time;
        public bool isValid;
    }

    public event System.Action eventDateChanged;

    public bool isGreenHand = true;

    public bool isPurchased;
    public int playRoundCount;

    public int lifeCount = 10;
    public int diamondBuyTotal;
    public long lifeRecoverStamp;
    public bool isInfiniteLifeForever;
    public bool isInLifeInfinite;
    public long lifeInfiniteTimeStamp;
    public float lifeInfiniteDuration = 7200;

    public int diamondCount = 20;

    public int bestScore;
    public int coinCount;

    public int propStartShellCount;
    public int propStartDashACount;
    public int propStartDashBCount;
    public int propDeathDashCount;
    public int propReviveCount;

    public Dictionary<string, int> roles = new Dictionary<string, int>();
    public int selectedRole;

    public List<int> pets = new List<int>();
    public int selectedPet;

    public int lastLoginStamp;

    public int lastLoginRewardStamp;
    public int loginRewardDays;
    public bool loginRewardGet;
    public List<int> loginStamp = new List<int>();
    public List<TaskData> tasks = new List<TaskData>();
    public Dictionary<string, string> collectedReward = new Dictionary<string, string>();

    public bool isFBConnected;
    public Dictionary<string, int> fbFriendLifeSendTimeStamp = new Dictionary<string, int>();
    public Dictionary<string, LifeReciveRequest> fbLifeReciveRequests = new Dictionary<string, LifeReciveRequest>();

    public long adReviveTimeStamp;

    public bool isPlayerRated;
    public long rateBoxShowTimeStamp;

    public bool isSpecialGiftPackGet;
    public bool isLifeGiftPackGet;
    public long lifeGiftPackShowTimeStamp;

    /// <summary>
    /// Returns the balance left after paying, with a negative result meaning a shortfall; InfLife
    /// and other types give 0. With 20 diamonds, a cost of 25 returns -5.
    /// </summary>
    public int Afford(GameConfig.TradeType type, int value)
    {
        switch (type)
        {
            case GameConfig.TradeType.Diamond:
                return diamondCount - value;
            case GameConfig.TradeType.Coin:
                return coinCount - value;
            case GameConfig.TradeType.Life:
                return lifeCount - value;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// Deducts only when the balance covers the cost and saves only then; on a shortfall it returns
    /// the negative difference and leaves the balance as it was.
    /// </summary>
    public int Pay(GameConfig.TradeType type, int value)
    {
        int result = 0;
        switch (type)
        {
            case GameConfig.TradeType.Diamond:
                result = diamondCount - value;
                if (diamondCount >= value)
                {
                    diamondCount -= value;
                }
                break;
            case GameConfig.TradeType.Coin:
                result = coinCount - value;
                if (coinCount >= value)
                {
                    coinCount -= value;
                }
                break;
            case GameConfig.TradeType.Life:
                result = lifeCount - value;
                if (lifeCount >= value)
                {
                    lifeCount -= value;
                }
                break;
            default:
                break;
        }
        if (result >= 0)
        {
            SaveToLocal();
        }
        return result;
    }

    public void Earn(GameConfig.TradeType type, int value)
    {

        switch (type)
        {
            case GameConfig.TradeType.Diamond:
                diamondCount += value;
                break;
            case GameConfig.TradeType.Coin:
                coinCount += value;
                break;
            case GameConfig.TradeType.Life:
                lifeCount += value;
                break;
            case GameConfig.TradeType.InfLife:
                // A value of 0 grants infinite life permanently; any other value is a count of
                // configured durations.
                if (0 == value)
                {
                    isInfiniteLifeForever = true;
                    isLifeGiftPackGet = true;
                }
                else
                {
                    float infLifeAdd = GameData.gameConfig.lifeInfiniteDuration;
                    // A new period starts now in UTC ticks, while an active one is extended, so
                    // two grants of 1 with a duration of 3600 give 7200 in total.
                    if (!isInLifeInfinite)
                    {
                        isInLifeInfinite = true;
                        lifeInfiniteTimeStamp = System.DateTime.UtcNow.Ticks;
                        lifeInfiniteDuration = value * infLifeAdd;
                    }
                    else
                    {
                        isInLifeInfinite = true;
                        lifeInfiniteDuration += value * infLifeAdd;
                    }
                }
                break;
            default:
                break;
        }
        SaveToLocal();
    }

    public int GetPropCount(int id)
    {
        switch ((GameConfig_Prop.PropType)id)
        {
            case GameConfig_Prop.PropType.StartDashShort:
                return propStartDashACount;
            case GameConfig_Prop.PropType.StartDashLong:
                return propStartDashBCount;
            case GameConfig_Prop.PropType.DeathDash:
                return propDeathDashCount;
            case GameConfig_Prop.PropType.Revive:
                return propReviveCount;
            case GameConfig_Prop.PropType.StartShell:
                return propStartShellCount;
            default:
                break;
        }
        return 0;
    }

    public void SetPropCount(int id, int value)
    {
        switch ((GameConfig_Prop.PropType)id)
        {
            case GameConfig_Prop.PropType.StartDashShort:
                propStartDashACount = value;
                break;
            case GameConfig_Prop.PropType.StartDashLong:
                propStartDashBCount = value;
                break;
            case GameConfig_Prop.PropType.DeathDash:
                propDeathDashCount = value;
                break;
            case GameConfig_Prop.PropType.Revive:
                propReviveCount = value;
                break;
            case GameConfig_Prop.PropType.StartShell:
                propStartShellCount = value;
                break;
            default:
                break;
        }
        SaveToLocal();
    }

    /// <summary>
    /// Finds the record by id or appends a new empty one, so callers always get a record; a new
    /// record is not saved here.
    /// </summary>
    public TaskData GetTask(int taskID)
    {
        TaskData taskData = tasks.Find(x => { return x.id == taskID; });
        if (null == taskData)
        {
            taskData = new TaskData();
            taskData.id = taskID;
            tasks.Add(taskData);
        }
        return taskData;
    }

    public void RemoveAllDailyTask()
    {
        tasks.RemoveAll(x => { return x.isDailyTask; });
    }

    public void RemoveAllOutTimeTask()
    {
        // Tasks without a time interval are kept; those with one are removed once now falls
        // outside it.
        tasks.RemoveAll(x =>
        {
            if(null == x.timeInterval)
            {
                return false;
            }

            if (GameUtils.IsNowInTimeInterval(x.timeInterval))
            {
                return false;
            }
            return true;
        });
    }

    public void SetFriendLifeSend(string fbID)
    {
        // Local date packed as Year*10000 + Month*100 + Day, giving one value per calendar day.
        DateTime now = DateTime.Now;
        int stamp = now.Year * 10000 + now.Month * 100 + now.Day;
        fbFriendLifeSendTimeStamp[fbID] = stamp;
    }

    /// <summary>
    /// True if nothing is recorded for the friend or the last send was on another local day, which
    /// allows one send per friend per day.
    /// </summary>
    public bool IsAvilibleForSendLife(string fbID)
    {
        int lastTime = 0;
        fbFriendLifeSendTimeStamp.TryGetValue(fbID, out lastTime);
        if (0 == lastTime)
        {
            return true;
        }

        DateTime now = DateTime.Now;
        int stamp = now.Year * 10000 + now.Month * 100 + now.Day;
        if (lastTime != stamp)
        {
            return true;
        }
        return false;
    }

    public bool IsAvailableForAdRevive()
    {
        DateTime now = DateTime.UtcNow;
        // The stamp holds UTC ticks; the default 0 is the earliest DateTime, so the first check
        // passes.
        DateTime last = new DateTime(adReviveTimeStamp);
        TimeSpan daltaTime = (now - last);
        return daltaTime.TotalSeconds > GameData.gameConfig.adReviveTimeInterval;
    }

    public void UseVideoAdRevive()
    {
        DateTime now = DateTime.UtcNow;
        adReviveTimeStamp = now.Ticks;
    }

    public void SaveToLocal()
    {
        GameUtils.SaveUserData("player", Serialize());
    }

    /// <summary>
    /// Empties the saved slot and rebuilds from the bundled default through LoadFromLocal. It then
    /// copies every public field onto this instance so that existing references see the reset
    /// values. Subscribers to the event remain, since its backing field is not public.
    /// </summary>
    public void ClearLocalData()
    {
        GameUtils.SaveUserData("player", string.Empty);
        PlayerData fresh = LoadFromLocal();
        foreach (System.Reflection.FieldInfo field in typeof(PlayerData).GetFields())
        {
            field.SetValue(this, field.GetValue(fresh));
        }
    }

    public static PlayerData LoadFromLocal()
    {
        string data = GameUtils.LoadUserData("player");
        if (string.IsNullOrEmpty(data))
        {
            // Nothing is saved yet, so the bundled default profile is used; if that is missing
            // too, data is passed on unchanged.
            TextAsset t = Resources.Load<TextAsset>("Config/default_player");
            if (t)
            {
                data = t.text;
            }
        }
        return Deserialize(data);
    }

    public string Serialize()
    {
        return LitJson.JsonMapper.ToJson(this);
    }

    public static PlayerData Deserialize(string data)
    {
        PlayerData playerData = LitJson.JsonMapper.ToObject<PlayerData>(data);
        // Falls back to a fresh instance with its field initializer values when the parser yields
        // null.
        if (null == playerData)
        {
            playerData = new PlayerData();
        }
        return playerData;
    }

    /// <summary>
    /// Runs the day logic only on the first call of a new day, then always saves.
    /// </summary>
    public void Init()
    {
        int stamp = GameUtils.GetTodayDateStamp();
        if (!stamp.Equals(lastLoginStamp))
        {
            lastLoginStamp = stamp;
            loginStamp.Add(stamp);

            //计算登录天数
            DateTime yesterday = DateTime.Now - new TimeSpan(1, 0, 0, 0);
            int yesterdaystamp = GameUtils.GetDateStamp(yesterday);
            // The streak continues only if the last reward stamp is yesterday's; otherwise it
            // restarts at 0, and reaching 9 wraps it to 0, so it stays within 0 to 8.
            if (yesterdaystamp == lastLoginRewardStamp)
            {
                loginRewardDays++;
            }
            else
            {
                loginRewardDays = 0;
            }

            if (loginRewardDays >= 9)
            {
                loginRewardDays = 0;
            }

            // Re-arms today's login reward and tells subscribers the date changed.
            loginRewardGet = false;
            if (null != eventDateChanged)
            {
                eventDateChanged();
            }
        }
        SaveToLocal();
    }
}
