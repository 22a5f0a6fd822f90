/*
 * Reads the pet CSV into an ordered list of pet entries with names, star, price, icon and model
 * names, and skill bonuses, keeping file order and skipping rows with an empty id.
 */
using System;
using System.Collections.Generic;

public class GameConfig_Pet : ConfigBase
{
    private List<Data> _petDatas = new List<Data>();

    public GameConfig_Pet()
    {
        file = "Config/pet";
        type = "csv";
    }

    public List<Data> petDatas
    {
        get
        {
            return _petDatas;
        }
    }

    public override void Init(string data)
    {
        List<Dictionary<string, object>> rows = CSVReader.Read(data);

        // Clearing first means a repeated Init replaces the list rather than appending to it.
        _petDatas.Clear();

        for (int i = 0; i < rows.Count; i++)
        {
            string idStr = Convert.ToString(rows[i]["id"]);
            if (string.IsNullOrEmpty(idStr))
            {
                continue;
            }

            Data d = new Data();
            d.id = Convert.ToInt32(idStr);
            d.nameKey = Convert.ToString(rows[i]["name_key"]);
            d.star = Convert.ToInt32(rows[i]["star"]);
            d.costType = (GameConfig.TradeType)Convert.ToInt32(rows[i]["cost_type"]);
            d.costValue = Convert.ToInt32(rows[i]["cost_value"]);
            // The skill column is parsed into id/value pairs by GameConfig.ParseAdditionArgs, so
            // "1:0.1" gives (1, 0.1).
            d.addition = GameConfig.ParseAdditionArgs(Convert.ToString(rows[i]["skill"]));
            d.icon = Convert.ToString(rows[i]["icon"]);
            d.uiModel = Convert.ToString(rows[i]["shop_icon_model"]);
            d.hallModel = Convert.ToString(rows[i]["hall_model"]);
            d.gameModel = Convert.ToString(rows[i]["game_model"]);

            _petDatas.Add(d);
        }
    }

    /// <summary>
    /// Holds one pet row; costType is the raw cost_type integer cast to TradeType, and addition
    /// holds the skill bonus pairs.
    /// </summary>
    public class Data
    {
        public int id;
        public string nameKey;
        public int star;
        public GameConfig.TradeType costType;
        public int costValue;
        public List<KeyValuePair<int, float>> addition;
        public string icon;
        public string uiModel;
        public string hallModel;
        public string gameModel;
    }
}
