/*
 * Loads the skill CSV into a map from id to its kind and text key. It turns an id plus a number
 * into a formatted label, or an id into a localized description. GetDescription depends on the
 * language table of the global GameData.gameConfig having been loaded.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig_Addition : ConfigBase
{
    private Dictionary<int, Data> _additions = new Dictionary<int, Data>();

    public GameConfig_Addition ()
    {
        file = "Config/skill";
        type = "csv";
    }

    /// <summary>
    /// Rows with an empty id are skipped; a repeated id makes Dictionary.Add throw, leaving only
    /// the rows before it loaded.
    /// </summary>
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

            Data d = new Data();
            d.id = Convert.ToInt32(idStr);
            d.type = (AdditionType)Convert.ToInt32(rows[i]["skill_type"]);
            d.descKey = Convert.ToString(rows[i]["desc_key"]);

            _additions.Add(d.id, d);
        }
    }

    public string GetDescription(int id)
    {
        Data val = null;
        _additions.TryGetValue(id, out val);
        if (val == null) {
            return string.Empty;
        }

        // Text comes through GetString, so a missing key falls back to the default language and
        // then to the key itself.
        GameConfig_Language language = GameData.gameConfig.language;

        return language.GetString(val.descKey);
    }

    /// <summary>
    /// Formats val by the id's kind: PercentUpgrade with 10 gives "+10%", and SecondUpgrade with
    /// 2.5 gives "+2.5s". Unknown ids and other kinds give null, not an empty string.
    /// </summary>
    public string GetAdditionLabel(int id, float val)
    {
        Data tmp = null;
        _additions.TryGetValue(id, out tmp);

        if (tmp == null) {
            return null;
        }

        switch (tmp.type)
        {
            case AdditionType.PercentUpgrade:
                return string.Format("+{0}%", val);

            case AdditionType.SecondUpgrade:
                return string.Format("+{0}s", val);

            default:
                return null;
        }
    }

    public enum AdditionType
    {
        PercentUpgrade = 0,
        SecondUpgrade = 1,
    }

    public enum AdditionIDType
    {
        CoinAddition = 1,
        ScoreAddition = 2,

        MagnetTimePercentAddition = 31,
        MagnetTimeSecondsAddition = 32,

        IronTimePercentAddition = 41,
        IronTimeSecondsAddition = 42,

        PhoenixSkillTimePercentAddition = 51,
        PhoenixSkillTimeSecondsAddition = 52,

        GorillaSkillTimePercentAddition = 61,
        GorillaSkillTimeSecondsAddition = 62,

        RocketSkillTimePercentAddition = 71,
        RocketSkillTimeSecondsAddition = 72,
    }

    [Serializable]
    public class Data
    {
        public int id;
        public AdditionType type;
        public string descKey;
    }
}
