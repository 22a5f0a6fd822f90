/*
 * Reads the daily reward CSV into a list of reward type and value, with one entry per row that has
 * a non-empty day, kept in file order.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig_DailyReward : ConfigBase
{
    public GameConfig_DailyReward()
    {
        file = "Config/daily_reward";
        type = "csv";
    }

    public List<RewardData> rewardDatas = new List<RewardData>();

    public override void Init(string data)
    {
        List<Dictionary<string, object>> rows = CSVReader.Read(data);
        for (int i = 0; i < rows.Count; i++)
        {
            // The day column only filters rows and its value is not stored, so a reward's position
            // in the list is its only link to a day.
            string day = Convert.ToString(rows[i]["day"]);
            if (string.IsNullOrEmpty(day)) 
            {
                continue;
            }

            RewardData rd = new RewardData();
            rd.rewardType = Convert.ToInt32(rows[i]["reward_type"]);
            rd.rewardValue = Convert.ToInt32(rows[i]["reward_value"]);

            rewardDatas.Add(rd);
        }
    }
}
