/*
 * Places coins and manages coin feedback for the whole scene through a static instance set in
 * Awake. The static generators turn a loaded point list, or a straight vertical run, into
 * positions at the fixed depth gCoinZ. Each position goes to a caller-supplied creator, or to
 * CreateCoin if none is given. Load reads every JSON point list under Resources/Coin into a
 * dictionary that GetPoints serves. GetHitSound moves to later clips as hits come in quick
 * succession, and the effect queue caps how many coin particle effects stay alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using Umeng;

/// <summary>
/// 刷金币的脚本
/// 全局监听
/// </summary>
public class CoinGroup : MonoBehaviour
{
    public AudioClip[] hitSounds;      //碰撞音乐
    public float hitSoundRevert = 1;     //碰撞音乐复原时间
    public float hitSoundChange = 2;      //碰撞音乐改变计数
    public float hitSoundInterval = 0.5f; //碰撞音乐播放时间间隔

    public int maxCoinEffectCount = 10;

    private Queue<ParticleSystem> coinEffectQueue = new Queue<ParticleSystem>();
    /// <summary>
    /// hitSoundLevel counts hits in the current combo, lastHitSoundTime is the time of the last
    /// hit, and lastHitSoundPlay is the time of the last hit that actually returned a clip.
    /// </summary>
    private float lastHitSoundPlay = 0;
    private int hitSoundLevel = 0;
    private float lastHitSoundTime = 0;

    /// <summary>
    /// Point lists are keyed by TextAsset name, and each list is sorted by ascending y.
    /// </summary>
    private Dictionary<string, Vector3[]> coinListDict = new Dictionary<string, Vector3[]>();

    public static CoinGroup Instance { get; private set; }

    public static Transform InstTrans { get; private set; }

    public static float gProbability = -1;
    public static float gCoinZ = -5f;


    public static void CreateCoin(Vector3 pos, string args)
    {
        // UnitCoin is spawned from SceneBuild's coin pool, and its position is set before InitArgs
        // and Play. If CreateUnit returns null, nothing is placed.
        UnitCoin unit = SceneBuild.CreateUnit("UnitCoin", null) as UnitCoin;
        if (unit != null)
        {
            unit.transform.localPosition = pos;
            unit.InitArgs(args);
            unit.Play();
        }
    }

    public delegate void CoinCreateFunc(Vector3 pos, string args);

    /// <summary>
    /// 生成给定列表
    /// </summary>
    public static void GenerateCoin_PointList(bool isLeft, float posY, Vector3[] points, string args = null, CoinCreateFunc func = null)
    {
        for (int i = 0; i < points.Length; ++i)
        {
            Vector3 pos = points[i];
            // Point lists are laid out for the left side, and the right side mirrors x: (30, 10)
            // with posY 100 becomes (-30, 110, gCoinZ).
            if (!isLeft)
            {
                pos.x = -pos.x;
            }
            pos.y += posY;
            pos.z = gCoinZ;

            if (func != null)
            {
                func(pos, args);
            }
            else
            {
                CoinGroup.CreateCoin(pos, args);
            }
        }
    }

    /// <summary>
    /// 生成顺序变化的直线金币
    /// </summary>
    public static void GenerateCoin_Run(bool isLeft, float coinY, int coinCount = 10, float coinInterval = 10f, float leftX = 45, string args = null, CoinCreateFunc func = null)
    {
        // Coins stand in one column at x = leftX (or -leftX on the right), with y stepping by
        // coinInterval: coinY 0, count 3 and interval 10 give y 0, 10 and 20.
        for (int i = 0; i < coinCount; ++i)
        {
            Vector3 pos = new Vector3();
            pos.x = isLeft ? leftX : -leftX;
            pos.y = coinY;
            pos.z = gCoinZ;

            if (func != null)
            {
                func(pos, args);
            }
            else
            {
                CoinGroup.CreateCoin(pos, args);
            }
            coinY += coinInterval;
        }
    }

    public static Vector3[] GetPoints(string file)
    {
        Vector3[] points = null;
        // Keys are asset names, so file "a" matches an asset named coin_a. An unknown name leaves
        // points null, and this needs Awake to have set Instance.
        Instance.coinListDict.TryGetValue("coin_" + file, out points);
        return points;
    }

    private void Awake()
    {
        Instance = this;
        InstTrans = transform;
    }

    public static void LoadCoinData()
    {
        Instance.Load();
    }

    public void Load()
    {
        TextAsset[] list = Resources.LoadAll<TextAsset>("Coin");
        for (int i = 0; i < list.Length; ++i)
        {
            Vector3[] points = JsonMapper.ToObject<Vector3[]>(list[i].text);
            // Sorting makes each list run in ascending y, whatever the order in the file.
            Array.Sort<Vector3>(points, (a, b) =>
            {
                return a.y.CompareTo(b.y);
            });
            // Add throws on a name that is already present, so Load must run only once per
            // instance.
            coinListDict.Add(list[i].name, points);
        }
    }

    public void OnGameInit()
    {
        // Clears the combo so that a new game starts again at the first hit sound.
        hitSoundLevel = 0;
        lastHitSoundTime = 0;
        lastHitSoundPlay = 0;
    }

    /// <summary>
    /// 获取碰撞音乐
    /// 根据碰撞次数决定大小
    /// </summary>
    public AudioClip GetHitSound()
    {
        if (hitSounds.Length <= 0)
            return null;

        //刷新碰撞次数
        float time = GameTime.unityTime;
        // A gap longer than hitSoundRevert ends the combo. Every hit, even one that returns no
        // clip because of hitSoundInterval, refreshes the timer and adds to the count.
        if (time - lastHitSoundTime > hitSoundRevert)
        {
            hitSoundLevel = 0;
        }
        lastHitSoundTime = time;
        ++hitSoundLevel;

        //限制播放时间
        if (time - lastHitSoundPlay < hitSoundInterval)
            return null;

        //返回音效
        lastHitSoundPlay = time;
        // The level is divided as a float. With hitSoundChange 2 and three clips, hits 1 to 3 give
        // clip 0, hits 4 and 5 give clip 1, and hit 6 onward gives clip 2. The clamp keeps the
        // index within the array.
        int index = Mathf.Clamp(Mathf.FloorToInt(hitSoundLevel / hitSoundChange), 1, hitSounds.Length);
        return hitSounds[index - 1];
    }

    /// <summary>
    /// 收集金币，限制特效数量，并设置缓冲区
    /// 如果上限值以下创建特效，只有超过过限值时需要改变
    /// </summary>
    public void TrimCoinEffect(ParticleSystem effect)
    {
        // When this returns, the queue holds at most maxCoinEffectCount effects, because the
        // oldest ones are stopped and cleared first.
        coinEffectQueue.Enqueue(effect);
        while (coinEffectQueue.Count > maxCoinEffectCount)
        {
            ParticleSystem queEffect = coinEffectQueue.Dequeue();
            queEffect.Stop();
            queEffect.Clear();
        }
    }

    /// <summary>
    /// 更新特效缓冲区
    /// 把已经消失的特效删掉
    /// </summary>
    private void UpdateCoinEffectQueue()
    {
        // Only finished effects at the front are dropped. The scan stops at the first effect still
        // alive, so finished effects queued behind it wait.
        while (coinEffectQueue.Count > 0)
        {
            ParticleSystem effect = coinEffectQueue.Peek();
            if (!effect.IsAlive())
            {
                coinEffectQueue.Dequeue();
                continue;
            }
            break;
        }
    }

    private void Update()
    {
        UpdateCoinEffectQueue();
    }
}
