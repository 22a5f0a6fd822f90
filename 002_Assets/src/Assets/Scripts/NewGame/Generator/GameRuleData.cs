using UnityEngine;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// Root of the rule file; LitJson fills fields by name, and keys that are absent keep these
/// defaults.
/// </summary>
public class GameRuleData
{
    /// <summary>
    /// 比例时间表（游戏速度不变）
    /// </summary>
    public List<ScaleData> scales = new List<ScaleData>();

    /// <summary>
    /// 规则表
    /// </summary>
    public List<RuleData> rule = new List<RuleData>();

    /// <summary>
    /// 普通游戏生成间隔时间
    /// </summary>
    public float commonInterval = 20;

    /// <summary>
    /// 普通游戏生成器
    /// </summary>
    public RuleData common = new RuleData();

    /// <summary>
    /// 特殊游戏：碰撞球
    /// </summary>
    public RuleData bonus = new RuleData();

    /// <summary>
    /// 特殊游戏：绿手
    /// </summary>
    public RuleData greenHand = new RuleData();


    /// <summary>
    /// The GeneratorBase importer must be registered first, or the clip lists cannot be read.
    /// </summary>
    public static GameRuleData Load(string fileName)
    {
		string str = GameUtils.LoadDataFromFile(fileName, "json", false);
        return JsonMapper.ToObject<GameRuleData>(str);
    }

    public class ScaleData
    {
        /// <summary>
        /// 维持时间
        /// </summary>
        public float time = 20;

        /// <summary>
        /// 速度比例
        /// </summary>
        public float scale = 1f;
    }

    /// <summary>
    /// time is read only for entries of the rule table; common, bonus and greenHand do not use it.
    /// </summary>
    public class RuleData
    {
        /// <summary>
        /// 维持时间
        /// </summary>
        public float time = 20;

        /// <summary>
        /// 列表
        /// </summary>
        public List<GeneratorBase> clips = new List<GeneratorBase>();

        /// <summary>
        /// 规则难度调整
        /// </summary>
        public float ruleK = 1f;
    }
}
