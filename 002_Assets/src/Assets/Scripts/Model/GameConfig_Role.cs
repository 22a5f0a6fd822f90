/*
 * Reads the role CSV and sorts rows by id range. Ids below 500 become full role entries, and 999
 * becomes a placeholder entry with only a hall model. Ids 1000 and 1001 fill minLvData and
 * maxLvData with timing values. GetLevelData then turns a role's level 1 values and per-upgrade
 * deltas into the timings for any level.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig_Role : ConfigBase
{
    /// <summary>
    /// Id markers read by Init: RoleIDMax is the exclusive upper bound for normal role ids, and the
    /// other three are the ids of special rows.
    /// </summary>
    public enum RoleType
    {
        RoleIDMax = 500,
        ComingSoon = 999,
        MinValue = 1000,
        MaxValue = 1001,
    }

    private List<Data> _roleDatas = new List<Data>();
    public LvData minLvData;
    public LvData maxLvData;

    public GameConfig_Role()
    {
        file = "Config/role";
        type = "csv";
    }

    public List<Data> roleDatas
    {
        get
        {
            return _roleDatas;
        }
    }

    public override void Init(string data)
    {
        List<Dictionary<string, object>> rows = CSVReader.Read(data);
        for (int i = 0; i < rows.Count; i++)
        {
            string idStr = Convert.ToString(rows[i]["id"]);
            if (string.IsNullOrEmpty(idStr))
            {
                continue;
            }

            int id = Convert.ToInt32(idStr);
            // Rows with ids from 500 to 998 or above 1001 match no branch and are ignored.
            if (id < (int)RoleType.RoleIDMax)
            {
                Data d = new Data();
                d.id = Convert.ToInt32(idStr);
                d.nameKey = Convert.ToString(rows[i]["name_key"]);
                d.icon = Convert.ToString(rows[i]["icon"]);
                d.maxLevel = Convert.ToInt32(rows[i]["max_level"]);
                // Cost columns are read only for roles that need buying; free roles keep TradeType
                // 0 (Money) and a cost of 0.
                d.isNeedBuy = Convert.ToBoolean(rows[i]["need_buy"]);
                if (d.isNeedBuy)
                {
                    d.costType = (GameConfig.TradeType)Convert.ToInt32(rows[i]["cost_type"]);
                    d.costValue = Convert.ToInt32(rows[i]["cost_value"]);
                }
                d.upgradeCostBase = Convert.ToInt32(rows[i]["cost_quality"]);

                d.lvBaseData = new LvData();
                d.lvBaseData.ironBuffTime = Convert.ToSingle(rows[i]["init_iron_time"]);
                d.lvBaseData.magnetBuffTime = Convert.ToSingle(rows[i]["init_magnet_time"]);
                d.lvBaseData.phoenixSkillTime = Convert.ToSingle(rows[i]["init_bird_time"]);
                d.lvBaseData.gorillaSkillTime = Convert.ToSingle(rows[i]["init_gorilla_time"]);
                d.lvBaseData.rocketSkillTime = Convert.ToSingle(rows[i]["init_rocket_time"]);

                d.buffTimeUpgradeDelta = Convert.ToSingle(rows[i]["buff_time_quality"]);
                d.skillTimeUpgradeDelta = Convert.ToSingle(rows[i]["skill_time_quality"]);
                d.coinAdditionBase = Convert.ToSingle(rows[i]["coin_addition_quality"]);
                d.scoreAdditionBase = Convert.ToSingle(rows[i]["score_addition_quality"]);

                d.gameModel = Convert.ToString(rows[i]["game_model"]);
                d.hallModel = Convert.ToString(rows[i]["hall_model"]);

                _roleDatas.Add(d);
            }
            else if (id == (int)RoleType.ComingSoon)
            {
                // The placeholder keeps only id and hallModel; its other fields stay at their
                // defaults, including a null lvBaseData.
                Data d = new Data();
                d.id = Convert.ToInt32(idStr);
                d.hallModel = Convert.ToString(rows[i]["hall_model"]);

                _roleDatas.Add(d);
            }
            else if (id == (int)RoleType.MinValue || id == (int)RoleType.MaxValue)
            {
                // These rows hold only the five timing columns; if either id appears twice, the
                // later row wins.
                LvData lv = new LvData();
                lv.ironBuffTime = Convert.ToSingle(rows[i]["init_iron_time"]);
                lv.magnetBuffTime = Convert.ToSingle(rows[i]["init_magnet_time"]);
                lv.phoenixSkillTime = Convert.ToSingle(rows[i]["init_bird_time"]);
                lv.gorillaSkillTime = Convert.ToSingle(rows[i]["init_gorilla_time"]);
                lv.rocketSkillTime = Convert.ToSingle(rows[i]["init_rocket_time"]);

                if (id == (int)RoleType.MinValue)
                {
                    minLvData = lv;
                }
                else if (id == (int)RoleType.MaxValue)
                {
                    maxLvData = lv;
                }
            }
        }
    }
            
    /// <summary>
    /// Each full five levels above 1 adds one delta to every timing: the skill delta for the three
    /// skill times and the buff delta for iron and magnet. The remaining levels add one more delta
    /// to single stats in the order iron, magnet, phoenix, gorilla, one per remainder step. For lv
    /// 8, upValue is 1 and exValue is 2, so every timing gets one delta and then iron and magnet
    /// each get one more. Level 1 returns the base values.
    /// </summary>
    public static LvData GetLevelData(Data baseData, int lv)
    {
        int upValue = (lv - 1) / 5;
        int exValue = (lv - 1) % 5;

        float upSkill = upValue * baseData.skillTimeUpgradeDelta;
        float upBuff = upValue * baseData.buffTimeUpgradeDelta;

        LvData lvData = new LvData();
        lvData.gorillaSkillTime = baseData.lvBaseData.gorillaSkillTime + upSkill;
        lvData.phoenixSkillTime = baseData.lvBaseData.phoenixSkillTime + upSkill;
        lvData.rocketSkillTime = baseData.lvBaseData.rocketSkillTime + upSkill;
        lvData.ironBuffTime = baseData.lvBaseData.ironBuffTime + upBuff;
        lvData.magnetBuffTime = baseData.lvBaseData.magnetBuffTime + upBuff;

        // Each check-then-decrement step hands out one extra delta while the remainder is above
        // zero; exValue 3 reaches iron, magnet and phoenix.
        if (exValue > 0)
        {
            lvData.ironBuffTime += baseData.buffTimeUpgradeDelta;
        }
        exValue--;

        if (exValue > 0)
        {
            lvData.magnetBuffTime += baseData.buffTimeUpgradeDelta;
        }
        exValue--;

        if (exValue > 0)
        {
            lvData.phoenixSkillTime += baseData.skillTimeUpgradeDelta;
        }
        exValue--;

        if (exValue > 0)
        {
            lvData.gorillaSkillTime += baseData.skillTimeUpgradeDelta;
        }
        exValue--;

        if (exValue > 0)
        {
            lvData.rocketSkillTime += baseData.skillTimeUpgradeDelta;
        }
        exValue--;

        return lvData;
    }

    /// <summary>
    /// Holds one role row; the two per-upgrade deltas are what GetLevelData adds to lvBaseData.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int id;
        public string nameKey;
        public string icon;
        public string gameModel;
        public string hallModel;
        public int maxLevel;
        public bool isNeedBuy;
        public GameConfig.TradeType costType;
        public int costValue;
        public int upgradeCostBase;

        public LvData lvBaseData; // 角色 Level 1 基础数据

        public float buffTimeUpgradeDelta;
        public float skillTimeUpgradeDelta;
        public float coinAdditionBase;
        public float scoreAdditionBase;
    }

    /// <summary>
    /// Timing values in the units of the CSV columns, used for level 1 bases, computed levels and
    /// the min/max rows.
    /// </summary>
    public class LvData
    {
        // time
        public float ironBuffTime;
        public float magnetBuffTime;
        public float phoenixSkillTime;
        public float gorillaSkillTime;
        public float rocketSkillTime;
    }
}
