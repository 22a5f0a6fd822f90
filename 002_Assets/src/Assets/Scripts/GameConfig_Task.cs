/*
 * Loads task definitions from a CSV config and indexes them for lookup. Init turns each row into a
 * TaskData and keeps only Daily and Normal rows. It files each kept row under its group and links
 * the tasks of one group into a chain through next, in file order. All kept tasks also go into one
 * id index, so GetTaskData finds either kind, while the group-id lists record groups in first-seen
 * order. The static helpers parse reward strings and ask the task-target config for a task's text
 * and icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GameConfig_Task : ConfigBase
{
    /// <summary>
    /// The CSV "type" column is cast straight to this enum, so 1 means Daily, 2 Normal and 3 Event;
    /// Init keeps only Daily and Normal rows.
    /// </summary>
    public enum TaskType
    {
        Null,
        Daily,
        Normal,
        Event,
    }

    [Serializable]
    public class TaskData
    {
        public struct Reward
        {
            public int rewardType;
            public int rewardValue;
        }

        public int id;
        public int groupID;
        public int targetID;
        public int targetValue;
        public List<Reward> reward;
        /// <summary>
        /// Id of the next task in the same group's chain, set when a later row of that group is
        /// read; the last task of a group keeps -1.
        /// </summary>
        public int next = -1;
    }

    /// <summary>
    /// Shared id index for daily and normal tasks alike, so an id repeated anywhere among kept rows
    /// makes Dictionary.Add throw during Init.
    /// </summary>
    private Dictionary<int, TaskData> taskDict = new Dictionary<int, TaskData>();
    private Dictionary<int, List<TaskData>> normalTaskDict = new Dictionary<int, List<TaskData>>();
    /// <summary>
    /// Group ids in the order their first row appears, which is also the order the group lists were
    /// created.
    /// </summary>
    private List<int> normalGroupList = new List<int>();
    private Dictionary<int, List<TaskData>> dailyTaskDict = new Dictionary<int, List<TaskData>>();
    private List<int> dailyGroupList = new List<int>();

    public GameConfig_Task()
    {
        file = "Config/task";
        type = "csv";
    }

    public List<int> NormalGroupList { get { return normalGroupList; } }
    public List<int> DailyGroupList { get { return dailyGroupList; } }

    public override void Init(string data)
    {
        List<Dictionary<string, object>> csvData = CSVReader.Read(data);
        for (int i = 0; i < csvData.Count; i++)
        {
            string idStr = Convert.ToString(csvData[i]["id"]);
            if (string.IsNullOrEmpty(idStr)) { continue; } // skip empty line

            // Every column is converted before the switch, so a missing column or a non-numeric
            // value throws even for rows that would be dropped.
            int type = Convert.ToInt32(csvData[i]["type"]);
            int id = Convert.ToInt32(idStr);
            int groupID = Convert.ToInt32(csvData[i]["group"]);

            TaskData taskData = new TaskData();
            taskData.id = id;
            taskData.groupID = groupID;
            taskData.targetID = Convert.ToInt32(csvData[i]["target_id"]);
            taskData.targetValue = Convert.ToInt32(csvData[i]["target_count"]);
            taskData.reward = ParseRewardsData(Convert.ToString(csvData[i]["reward"]));

            switch ((TaskType)type)
            {
                case TaskType.Daily:
                    List<TaskData> dailyTasks = null;
                    dailyTaskDict.TryGetValue(groupID, out dailyTasks);
                    if (null == dailyTasks)
                    {
                        dailyTasks = new List<TaskData>();
                        dailyTasks.Add(taskData);
                        dailyTaskDict.Add(groupID, dailyTasks);
                        dailyGroupList.Add(groupID);
                    }
                    else
                    {
                        // Links the previous tail to this row: for group rows 101, 102, 103 read
                        // in order, 101.next becomes 102, 102.next becomes 103, and 103.next stays
                        // -1.
                        dailyTasks[dailyTasks.Count - 1].next = taskData.id;
                        dailyTasks.Add(taskData);
                    }
                    taskDict.Add(id, taskData);
                    break;
                case TaskType.Normal:
                    List<TaskData> normalTasks = null;
                    normalTaskDict.TryGetValue(groupID, out normalTasks);
                    if (null == normalTasks)
                    {
                        normalTasks = new List<TaskData>();
                        normalTasks.Add(taskData);
                        normalTaskDict.Add(groupID, normalTasks);
                        normalGroupList.Add(groupID);
                    }
                    else
                    {
                        normalTasks[normalTasks.Count - 1].next = taskData.id;
                        normalTasks.Add(taskData);
                    }
                    taskDict.Add(id, taskData);
                    break;
                // Null, Event and unknown type values are dropped entirely, so GetTaskData returns
                // null for their ids.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the stored list in file order, or null when the group has no normal tasks; changes
    /// to the returned list change the config itself.
    /// </summary>
    public List<TaskData> GetNormalTaskList(int groupID)
    {
        List<TaskData> taskData = null;
        normalTaskDict.TryGetValue(groupID, out taskData);
        return taskData;
    }

    public List<TaskData> GetDailyTaskList(int groupID)
    {
        List<TaskData> taskData = null;
        dailyTaskDict.TryGetValue(groupID, out taskData);
        return taskData;
    }

    /// <summary>
    /// Null when the id did not come from a Daily or Normal row.
    /// </summary>
    public TaskData GetTaskData(int taskID)
    {
        TaskData taskData = null;
        taskDict.TryGetValue(taskID, out taskData);
        return taskData;
    }

    /// <summary>
    /// The int target value always converts to a non-null int?, so GetDescription takes its
    /// formatting path rather than returning the raw text.
    /// </summary>
    public static string GetTaskTargetDescription(TaskData task)
    {
        GameConfig_TaskTarget taskTarget = GameData.gameConfig.taskTarget;
        return taskTarget.GetDescription(task.targetID, task.targetValue);
    }

    public static string GetTaskIcon(TaskData task)
    {
        GameConfig_TaskTarget taskTarget = GameData.gameConfig.taskTarget;
        return taskTarget.GetIcon(task.targetID);
    }

    public static List<TaskData.Reward> ParseRewardsData(string args)
    {
        // All three separators are treated alike and values are paired by position, so "1:100;2:5"
        // gives parts 1, 100, 2, 5 and rewards (1,100) and (2,5).
        string[] parts = args.Split(new char[] { ';', ':', ',' });

        List<TaskData.Reward> rewards = new List<TaskData.Reward>();
        // The i + 1 < Length test drops an odd trailing part: "1:100;2" yields only (1,100), and
        // an empty string splits into one empty part and yields no rewards.
        for (int i = 0; i + 1 < parts.Length; i += 2)
        {
            int type = GameUtils.ParseIntArg(parts, i, 0);
            int value = GameUtils.ParseIntArg(parts, i + 1, 0);
            rewards.Add(new TaskData.Reward
            {
                rewardType = type,
                rewardValue = value,
            });
        }
        return rewards;
    }
}
