/*
 * Reads the shop CSV into a list of offers in file order. Each offer pairs what is bought
 * (buy_type, buy_value) with its price (cost_type, cost_value) as TradeType values, plus a text
 * key and an icon.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig_Shop : ConfigBase
{
    public GameConfig_Shop ()
    {
        file = "Config/shop";
        type = "csv";
    }

    private List<Data> shopDatas = new List<Data>();

    public List<Data> ShopDatas {
        get {
            return shopDatas;
        }
    }

    public override void Init(string data)
    {
        List<Dictionary<string, object>> rows = CSVReader.Read(data);
        for (int i = 0; i < rows.Count; i++)
        {
            // Rows with an empty id are skipped; the id is then converted from the raw cell, so a
            // non-numeric id throws.
            string idStr = Convert.ToString(rows[i]["id"]);
            if (string.IsNullOrEmpty(idStr))
            {
                continue;
            }

            Data d = new Data();
            d.id = Convert.ToInt32(rows[i]["id"]);
            d.buyType = (GameConfig.TradeType)Convert.ToInt32(rows[i]["buy_type"]);
            d.buyValue = Convert.ToInt32(rows[i]["buy_value"]);
            d.costType = (GameConfig.TradeType)Convert.ToInt32(rows[i]["cost_type"]);
            d.costValue = Convert.ToInt32(rows[i]["cost_value"]);
            d.descKey = Convert.ToString(rows[i]["desc_key"]);
            d.icon = Convert.ToString(rows[i]["icon"]);

            shopDatas.Add(d);
        }
    }

    /// <summary>
    /// Holds one shop row; the TradeType fields are raw integers cast to the enum, so numbers
    /// outside its named values pass through unchecked.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int id;
        public GameConfig.TradeType buyType;
        public int buyValue;
        public GameConfig.TradeType costType;
        public int costValue;
        public string descKey;
        public string icon;
    }
}
