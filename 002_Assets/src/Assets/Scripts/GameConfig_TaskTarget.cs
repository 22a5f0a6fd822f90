/*
 * Loads task-target rows from CSV into an id index and answers per-target lookups for localized
 * description, icon and refresh mask. Each lookup returns a neutral value, an empty string or 0,
 * for an unknown id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GameConfig_TaskTarget : ConfigBase
{
    /// <summary>
    /// Bit flags meant to be tested against TaskTargetData.refreshMask; ALL sets the low eight bits
    /// and so covers every named flag.
    /// </summary>
    public enum RefreshMask
    {
        GameEnd = 1 << 0,
        ShopEvent = 1 << 1,
        RoleAndPetEvent = 1 << 2,
        TaskChange = 1 << 3,
        FBEvent = 1 << 4,
        ALL = 0xFF,
    }

    [Serializable]
    public class TaskTargetData
    {
        public int id;
        public string descKey = string.Empty;
        public string icon = string.Empty;
        public int refreshMask;
    }

    private Dictionary<int, TaskTargetData> taskTargetData = new Dictionary<int, TaskTargetData>();

    public GameConfig_TaskTarget()
    {
        file = "Config/task_target";
        type = "csv";
    }

    public override void Init(string data)
    {
        List<Dictionary<string, object>> csvData = CSVReader.Read(data);
        for (int i = 0; i < csvData.Count; i++)
        {
            string idStr = Convert.ToString(csvData[i]["id"]);
            if (string.IsNullOrEmpty(idStr)) { continue; } // skip empty line

            TaskTargetData targetData = new TaskTargetData();
            targetData.id = Convert.ToInt32(idStr);
            targetData.descKey = Convert.ToString(csvData[i]["desc_key"]);
            targetData.icon = Convert.ToString(csvData[i]["icon"]);
            // The refresh_time column holds a flag combination, for example 9 means GameEnd plus
            // TaskChange.
            targetData.refreshMask = Convert.ToInt32(csvData[i]["refresh_time"]);

            // A repeated id makes Add throw.
            taskTargetData.Add(targetData.id, targetData);
        }
    }

    /// <summary>
    /// With val null the localized text is returned unchanged; otherwise the text is used as a
    /// format string with {0} standing for the count.
    /// </summary>
    public string GetDescription(int id, int? val)
    {
        TaskTargetData task = null;
        taskTargetData.TryGetValue(id, out task);
        if (null == task)
        {
            return string.Empty;
        }

        GameConfig_Language language = GameData.gameConfig.language;
        string desc = language.GetString(task.descKey);

        if (null == val)
        {
            return desc;
        }

        // A '#' separates a singular form from a plural format: with "Kill a bird#Kill {0} birds",
        // val 1 returns the first part unformatted and val 3 returns "Kill 3 birds".
        if (desc.Contains("#"))
        {
            string[] parts = desc.Split('#');
            if (1 == val)
            {
                return parts[0];
            }
            else
            {
                return string.Format(parts[1], val);
            }
        }
        else
        {
            return string.Format(desc, val);
        }
    }

    public string GetIcon(int id)
    {
        TaskTargetData task = null;
        taskTargetData.TryGetValue(id, out task);
        if (null == task)
        {
            return string.Empty;
        }
        return task.icon;
    }

    public int GetRefreshMask(int id)
    {
        TaskTargetData task = null;
        taskTargetData.TryGetValue(id, out task);
        if (null == task)
        {
            return 0;
        }
        return task.refreshMask;
    }
}
