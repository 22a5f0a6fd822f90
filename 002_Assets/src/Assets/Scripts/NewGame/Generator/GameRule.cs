/*
 * Decides which generator clip runs next and drives it each frame. Start registers the JSON
 * importer for generators and the bonus and green-hand handlers, so it has to run before
 * OnGameInit loads the rule data. OnGameInit resets all state and starts the first clip. After
 * that, MoveNext runs whenever a clip ends, or at once when an event or the cooldown switches
 * mode. It picks a rule table by mode priority, then a random clip from that table. OnUpdate is
 * called from outside and advances both the current clip and the scene movement.
 */
using UnityEngine;
using System;

public class GameRule : MonoBehaviour
{
    /// <summary>
    /// 文件名
    /// </summary>
    public string dataFile = "rule";
    public GameRuleData data;
    public GeneratorBase nowClip;

    //是否正在生成
    public bool isGenerating = true; 
    public bool isMoving = false;

    //当前规则的ID
    private int nowRuleID = -1;
    //当前规则的时间戳
    private float ruleTimeStamp = 0;

    //当前规则的JBBLv
    private int nowScaleLv = -1;
    private float scaleTimeStamp = 0;

    //当前的游戏比例
    public float gameScale = 1f;

    //特殊游戏：碰撞球，绿手
    private float commonTimeStamp = 0;
    /// <summary>
    /// Index into data.rule used while the ball cooldown is on.
    /// </summary>
    public int coolDownRuleID = 5;
    private bool isInBonus = false;
    private bool isInCoolDown = false;
    private bool isInGreenHand = false;

    #region singleton

    public static GameRule Instance { get; private set; }

    #endregion singleton

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GeneratorBase.RegisterJsonMapper();

        EventManager evt = GameController.Instance.gameEvent;
        // The flag is set before MoveNext so the bonus table is chosen, which replaces the clip
        // that was running. The notify goes on whichever clip MoveNext chose, so that clip's end
        // raises BonusEnd instead of moving on directly.
        evt.RegisterEvent("BonusBegin", () =>
        {
            isInBonus = true;
            MoveNext();
            UnitBase unit = SceneBuild.CreateUnit("UnitBonus", null);
            unit.Play();

            //等当前生成器结束后，切换到下一个，结束bonus状态
            if (nowClip != null)
            {
                nowClip.notify = () =>
                {
                    evt.ToggleEvent("BonusEnd");
                };
            }
        });

        evt.RegisterEvent("BonusEnd", () =>
        {
            isInBonus = false;
            MoveNext();
        });

        evt.RegisterEvent("HighScoreEffect", () => 
		{
            UnitBase unit = SceneBuild.CreateUnit("UnitNewRecord",null);
            unit.Play();
		});

        // Same flow as the bonus: green hand outranks every other mode in MoveNext, and the chosen
        // clip's end raises GreenHandEnd.
        evt.RegisterEvent("GreenHandBegin", () =>
        {
            //转为绿手状态
            isInGreenHand = true;
            MoveNext();
            //等当前生成器结束后，切换到下一个，结束绿手状态
            if (nowClip != null)
            {
                nowClip.notify = () =>
                {
                    evt.ToggleEvent("GreenHandEnd");
                };
            }
        });
        evt.RegisterEvent("GreenHandEnd", () =>
        {
            isInGreenHand = false;
            MoveNext();
        });
    }

    public void OnGameInit()
    {
        // Load depends on the importer registered in Start, because rule files list each clip as a
        // type and file pair.
        Load();
        SceneBuild.Instance.OnGameInit();

		nowClip = null;
        nowRuleID = -1;
        ruleTimeStamp = 0;
        nowScaleLv = -1;
        scaleTimeStamp = 0;
        gameScale = 1f;

        isMoving = false;
        isGenerating = true;

        isInBonus = false;
        isInGreenHand = false;
        isInCoolDown = false;

        // Starting the common timer here means the first common game waits a full commonInterval.
        commonTimeStamp = GameTime.time;
        CoinGroup.Instance.OnGameInit();

        MoveNext();
    }

    public void Load()
    {
        data = GameRuleData.Load("Rule/" + dataFile);
    }

    public void OnUpdate()
    {
        if (isGenerating && nowClip != null)
        {
            nowClip.OnUpdate();
        }
        if (isMoving)
        {
            SceneBuild.Instance.OnUpdate();
        }
    }

    /// <summary>
    /// 更新游戏比例
    /// </summary>
    /// <returns></returns>
    public float UpdateGameScale()
    {
        // Steps through data.scales the same way as the rule table. With scales {20 s, 1} and {30
        // s, 1.2}, the first call gives 1 and a call 20 s or more later gives 1.2. The last entry
        // is then kept, and only its timer restarts.
        if (nowScaleLv < 0)
        {
            nowScaleLv = 0;
            GameRuleData.ScaleData scale = data.scales[nowScaleLv];
            gameScale = scale.scale;
            scaleTimeStamp = GameTime.unityTime;
        }
        else
        {
            GameRuleData.ScaleData scale = data.scales[nowScaleLv];
            if (GameTime.unityTime - scaleTimeStamp >= scale.time)
            {
                if (nowScaleLv + 1 < data.scales.Count)
                {
                    ++nowScaleLv;
                }
                scale = data.scales[nowScaleLv];
                scaleTimeStamp = GameTime.unityTime;
            }
            gameScale = scale.scale;
        }
        return gameScale;
    }

    /// <summary>
    /// 开始进入球CD
    /// </summary>
    public void StartCoolDown()
    {
        // Switches to the cooldown table right away, dropping the current clip.
        isInCoolDown = true;
        MoveNext();
    }

    /// <summary>
    /// 球CD结束
    /// </summary>
    public void EndCoolDown()
    {
        // Only clears the flag. The cooldown clip keeps running, and the next MoveNext chooses
        // normally.
        isInCoolDown = false;
    }

    /// <summary>
    /// 进入下一个规则
    /// </summary>
    public void MoveNext()
    {
        GameRuleData.RuleData rule = null;

        //绿手状态优先级最高
        if (isInGreenHand && data.greenHand.clips.Count > 0)
        {
            rule = data.greenHand;
        }
        //特殊游戏，时间到
        else if (isInBonus && data.bonus.clips.Count > 0)
        {
            rule = data.bonus;
        }
        else if (isInCoolDown)
        {
            rule = data.rule[coolDownRuleID];
        }
        //普通游戏
        else if (GameTime.time - commonTimeStamp >= data.commonInterval && data.common.clips.Count > 0)
        {
            commonTimeStamp = GameTime.time;
            rule = data.common;
        }
        else
        {
            //切换表内规则
            float time = GameTime.unityTime;
            if (nowRuleID == -1)
            {
                //第一次
                nowRuleID = 0;
                ruleTimeStamp = time;
                rule = data.rule[nowRuleID];
            }
            else
            {
                rule = data.rule[nowRuleID];
                // The table index moves at most one step per call, and only when a clip ends, so a
                // rule can run past its time. With times 20 and 30, a clip ending 25 s after rule
                // 0 began moves to rule 1, and the last rule is kept from then on.
                if (time - ruleTimeStamp >= rule.time)
                {
                    if (nowRuleID + 1 < data.rule.Count)
                    {
                        ++nowRuleID;
                    }
                    ruleTimeStamp = time;
                    rule = data.rule[nowRuleID];
                }
            }
        }

        if (rule == null)
        {
            Debug.LogError(string.Format("Error! no rule {0}!", nowRuleID));
            return;
        }

        //随机选取规则
        int nowClipID = UnityEngine.Random.Range(0, rule.clips.Count);
        nowClip = rule.clips[nowClipID];
        // The rule factor is set before OnStart so that units spawned by this clip use this
        // table's ruleK.
        nowClip.SetRuleK(rule.ruleK);

        nowClip.OnStart();
    }
}
