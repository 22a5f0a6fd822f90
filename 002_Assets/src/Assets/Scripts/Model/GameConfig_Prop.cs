/*
 * Reads the props CSV into a map by id and, for rows marked in_shop, into a shop list in file
 * order that shares the same entries. Lookups by id give a localized description or an icon name,
 * with an empty string for unknown ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig_Prop : ConfigBase
{
    public enum PropType
    {
        Revive = 11,
        StartShell = 12,
        StartDashShort = 13,
        StartDashLong = 14,
        DeathDash = 15,
    }

    private List<Data> _shopList = new List<Data>();
    private Dictionary<int, Data> _propDict = new Dictionary<int, Data>();

    public GameConfig_Prop()
    {
        file = "Config/props";
        type = "csv";
    }

    public List<Data> shopList
    {
        get
        {
            return _shopList;
        }
    }

    public Dictionary<int, Data> propDict
    {
        get
        {
            return _propDict;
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

            Data d = new Data();
            d.id = Convert.ToInt32(idStr);
            d.name = Convert.ToString(rows[i]["name"]);
            d.descKey = Convert.ToString(rows[i]["desc_key"]);
            d.icon = Convert.ToString(rows[i]["icon"]);
            d.shopIcon = Convert.ToString(rows[i]["shop_icon"]);
            // Only a cell equal to 1 marks a shop item. Cost columns are read only in that case,
            // so other props keep the Coin type and zero cost set in Data.
            d.inShop = 1 == Convert.ToInt16(rows[i]["in_shop"]);
            if (d.inShop)
            {
                d.costType = (GameConfig.TradeType)Convert.ToInt32(rows[i]["cost_type"]);
                d.costValue = Convert.ToInt32(rows[i]["cost_value"]);
            }

            // A repeated id makes Add throw here, before the row can reach the shop list.
            _propDict.Add(d.id, d);

            if (d.inShop)
            {
                _shopList.Add(d);
            }
        }
    }

    public string GetDescription(int id)
    {
        Data val = null;
        _propDict.TryGetValue(id, out val);
        if (val == null) {
            return string.Empty;
        }

        GameConfig_Language language = GameData.gameConfig.language;

        // Missing keys fall back through GetString to English and then to the key itself.
        return language.GetString(val.descKey);
    }

    public string GetIcon(int id)
    {
        Data val = null;
        _propDict.TryGetValue(id, out val);
        if (val == null) {
            return string.Empty;
        }

        return val.icon;
    }

    /// <summary>
    /// Holds one prop row; the field initializers supply the values for columns the loader skips.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int id;
        public string name = string.Empty;
        public GameConfig.TradeType costType = GameConfig.TradeType.Coin;
        public int costValue;
        public string descKey = string.Empty;
        public string icon = string.Empty;
        public string shopIcon = string.Empty;
        public bool inShop;
    }
}
