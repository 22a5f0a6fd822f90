/*
 * Builds three task lists (normal, daily and event) by pairing task config or event JSON with the
 * player's saved progress, and keeps that progress up to date. Init maps named game events to
 * refresh-mask bits. RefreshTaskStatus then runs only the per-target delegates whose configured
 * mask shares that bit; they update taskDone and isFinished in place, and the result is copied
 * back into player data and saved. CollectTask marks a task collected, seeds its successor with
 * carried-over progress and rebuilds that list. Init must run first, because it sets compFunc,
 * taskConfig, me and the delegate table that every other method reads.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;


public class GameTask : MonoBehaviour
{
	/// <summary>
	/// Snapshot of one task built by BuildTaskData from config plus saved progress; refresh
	/// delegates mutate taskDone and isFinished on it, and PushToPlayerTaskData copies just those
	/// two back into player data.
	/// </summary>
	public class Data
	{
		public int id;
		public string desc = string.Empty;
		public string icon = string.Empty;
		public GameConfig_Task.TaskType type;
		public bool isDaily;
		public int targetId;
		public int taskDone;
		public int taskNeed = 1;
		public int rewardType;
		public int rewardValue;
		public bool isFinished;
		/// <summary>
		/// -1 means no follow-up task; CollectTask only builds a successor when this differs from
		/// -1.
		/// </summary>
		public int next = -1;
		/// <summary>
		/// Copied from player data; delegates 13 and 14 read its beginTime and endTime, so a task
		/// using those targets needs a non-null interval.
		/// </summary>
		public TimeInterval timeInterval;
	}


	private PlayerData me;

	private GameConfig_Task taskConfig;

	private EventData events;
	/// <summary>
	/// Normal and daily lists hold at most one task per config group; the event list holds one per
	/// JSON entry that passes the collected and time filters.
	/// </summary>
	private List<Data> _normalTask = new List<Data>();
	private List<Data> _dailyTask = new List<Data>();
	private List<Data> _eventTask = new List<Data>();

	/// <summary>
	/// Recounted whenever a list is rebuilt or its status refreshed, so they match the lists only
	/// after one of those calls.
	/// </summary>
	private int _normalTaskFinished;
	private int _dailyTaskFinished;
	private int _eventTaskFinished;

	/// <summary>
	/// Returns the live list rather than a copy, so callers that change it change this component's
	/// state.
	/// </summary>
	public List<Data> normalTask
	{
		get
		{
			return _normalTask;
		}
	}

	public List<Data> dailyTask
	{
		get
		{
			return _dailyTask;
		}
	}

	public List<Data> eventTask
	{
		get
		{
			return _eventTask;
		}
	}

	public int normalTaskFinished
	{
		get
		{
			return _normalTaskFinished;
		}
	}

	public int dailyTaskFinished
	{
		get
		{
			return _dailyTaskFinished;
		}
	}


	public int eventTaskFinished
	{
		get
		{
			return _eventTaskFinished;
		}
	}

	public int taskFinishedCount
	{
		get { return _normalTaskFinished + _dailyTaskFinished + _eventTaskFinished; }
	}

	public int totalTaskCount
	{
		get { return _normalTask.Count + _dailyTask.Count + _eventTask.Count; }
	}

	/// <summary>
	/// Orders finished tasks first, then by ascending id; e.g. ids 5 (open), 3 (finished), 2 (open)
	/// sort as 3, 2, 5.
	/// </summary>
	private Comparison<Data> compFunc;

	/// <summary>
	/// Subscribes with += and RegisterEvent, so each call adds another full set of handlers.
	/// </summary>
	public void Init()
	{
		compFunc = delegate(Data a, Data b)
			{
				return a.isFinished == b.isFinished ? a.id.CompareTo(b.id) : b.isFinished.CompareTo(a.isFinished);
			};

		taskConfig = GameData.gameConfig.task;
		me = GameData.playerData;

		// Calls RemoveAllDailyTask before RefreshTask so that the rebuilt daily list reads player
		// data after that removal.
		me.eventDateChanged += () =>
		{
			//check if daily task should be removed
			me.RemoveAllDailyTask();


			RefreshTask();
		};

		EventManager gameEvent = GameController.Instance.gameEvent;

		// Each named game event maps to one RefreshMask bit; RefreshTaskStatus then runs only
		// delegates whose target mask includes that bit.
		gameEvent.RegisterEvent("GameEnd", () =>
			{
				RefreshTaskStatus((int)GameConfig_TaskTarget.RefreshMask.GameEnd);
			});
		gameEvent.RegisterEvent("TaskChanged", () =>
			{
				RefreshTaskStatus((int)GameConfig_TaskTarget.RefreshMask.TaskChange);
			});
		gameEvent.RegisterEvent("FBStatusChanged", () =>
			{
				RefreshTaskStatus((int)GameConfig_TaskTarget.RefreshMask.FBEvent);
			});
		gameEvent.RegisterEvent("RoleAndPetStatusChanged", () =>
			{
				RefreshTaskStatus((int)GameConfig_TaskTarget.RefreshMask.RoleAndPetEvent);
			});
		gameEvent.RegisterEvent("PurchaseInShop", () =>
			{
				RefreshTaskStatus((int)GameConfig_TaskTarget.RefreshMask.ShopEvent);
			});

		events = GameData.eventData;
		// A change in event data rebuilds only the event list, then toggles TaskChanged, which is
		// handled by the TaskChange registration above.
		events.onEventsRefreshCallback += () =>
			{
				RefreshEventTask();
				gameEvent.ToggleEvent("TaskChanged");
			}
			;

		//如果任务目标有反射委托，在这里进行登记
		RegisterTaskRefreshDelegate();


		// Comes after RegisterTaskRefreshDelegate because the TaskChanged toggle inside
		// RefreshTask leads to a status refresh that looks up those delegates.
		RefreshTask();
	}

	/// <summary>
	/// Rebuilds all three lists from config, saved progress and event JSON, then toggles
	/// TaskChanged so delegates with the TaskChange bit run on the fresh lists.
	/// </summary>
	public void RefreshTask()
	{
		RefreshNormalTask();
		RefreshDailyTask();
		RefreshEventTask();

		EventManager gameEvent = GameController.Instance.gameEvent;
		gameEvent.ToggleEvent("TaskChanged");
	}

	public delegate void TaskRefreshDelegate(Data data);

	//这个里面的id必须和task_target中的对应，否则将无法进行刷新
	private Dictionary<int, TaskRefreshEvent> taskRefreshEvents = new Dictionary<int, TaskRefreshEvent>();

	/// <summary>
	/// Pairs a delegate with the mask read from task_target config for the same id.
	/// </summary>
	public class TaskRefreshEvent
	{
		public int refreshMask;
		public TaskRefreshDelegate refreshEvent;
	}

	/// <summary>
	/// 刷新所有task的状态
	/// </summary>
	public void RefreshTaskStatus(int refreshMask)
	{
		//normal 任务顺序需要按照是否完成和其id来排序
		_normalTaskFinished = 0;
		// Looks up the delegate by targetId; e.g. with refreshMask 0b0001 and a target mask of
		// 0b0110 the AND is 0, so the delegate is skipped and the task is only counted.
		for (int i = 0; i < _normalTask.Count; i++)
		{
			//执行委托
			TaskRefreshEvent refreshEvent = null;
			taskRefreshEvents.TryGetValue(_normalTask[i].targetId, out refreshEvent);

			if (refreshEvent != null && (refreshMask & refreshEvent.refreshMask) != 0)
			{
				// The delegate changes the Data in place; pushing it to player data lets the
				// progress survive the next list rebuild, which reads from player data.
				refreshEvent.refreshEvent(_normalTask[i]);
				//update task data in player data
				PushToPlayerTaskData(_normalTask[i]);
			}

			// Counted after the delegate runs, so a task finished in this pass is counted.
			if (_normalTask[i].isFinished)
				_normalTaskFinished++;
		}
		// Sorted only after the loop, because sorting inside it would reorder the entries being
		// walked by index.
		_normalTask.Sort(compFunc);


		//daily 任务顺序需要按照是否完成和其id来排序
		_dailyTaskFinished = 0;
		for (int j = 0; j < _dailyTask.Count; j++)
		{
			//执行委托
			TaskRefreshEvent refreshEvent = null;
			taskRefreshEvents.TryGetValue(_dailyTask[j].targetId, out refreshEvent);

			if (refreshEvent != null && (refreshMask & refreshEvent.refreshMask) != 0)
			{
				refreshEvent.refreshEvent(_dailyTask[j]);
				PushToPlayerTaskData(_dailyTask[j]);
			}

			if (_dailyTask[j].isFinished)
				_dailyTaskFinished++;
		}
		_dailyTask.Sort(compFunc);


		//event 任务顺序需要按照是否完成和其id来排序
		_eventTaskFinished = 0;
		for (int j = 0; j < _eventTask.Count; j++)
		{
			//执行委托
			TaskRefreshEvent refreshEvent = null;
			taskRefreshEvents.TryGetValue(_eventTask[j].targetId, out refreshEvent);

			if (refreshEvent != null && (refreshMask & refreshEvent.refreshMask) != 0)
			{
				// eventTask is the public property over the same _eventTask list.
				refreshEvent.refreshEvent(eventTask[j]);
				PushToPlayerTaskData(_eventTask[j]);
			}

			if (_eventTask[j].isFinished)
				_eventTaskFinished++;
		}
		_eventTask.Sort(compFunc);


		// One save covers the progress pushed for all three lists.
		me.SaveToLocal();

		UIController.Instance.ToggleEvent("RefreshTaskPanel");
		UIController.Instance.ToggleEvent("RefreshMessageNotification");
	}

	/// <summary>
	/// Copies only taskDone and isFinished, plus isCollected when asked; writes nothing if GetTask
	/// returns null. isCollected is only ever set to true here, never cleared.
	/// </summary>
	private void PushToPlayerTaskData(Data data, bool isCollected = false)
	{
		PlayerData.TaskData playerTaskData = me.GetTask(data.id);

		if (playerTaskData != null)
		{
			playerTaskData.taskDone = data.taskDone;
			playerTaskData.isFinished = data.isFinished;
			if (isCollected)
				playerTaskData.isCollected = true;
		}
	}

	/// <summary>
	/// For each group, walks its tasks in config order and shows the first one not yet collected;
	/// the break keeps it to one task per group. Example: group 10, 11, 12 with 10 collected shows
	/// 11, and a fully collected group shows nothing.
	/// </summary>
	private void RefreshNormalTask()
	{
		_normalTask.Clear();
		_normalTaskFinished = 0;

		List<int> normalGroupList = taskConfig.NormalGroupList;
		for (int i = 0; i < normalGroupList.Count; i++)
		{
			List<GameConfig_Task.TaskData> config = taskConfig.GetNormalTaskList(normalGroupList[i]);
			for (int j = 0; j < config.Count; j++)
			{
				int taskId = config[j].id;

				PlayerData.TaskData playerTaskData = me.GetTask(taskId);
				// Set before the collected check, so collected entries are also flagged;
				// BuildTaskData copies this flag into Data.isDaily.
				playerTaskData.isDailyTask = false;

				//skip the all the task id that already collected in current group
				if (playerTaskData.isCollected)
					continue;

				if (playerTaskData.isFinished)
					_normalTaskFinished++;

				_normalTask.Add(BuildTaskData(GameConfig_Task.TaskType.Normal, config[j], playerTaskData));
				break;
			}
		}
		// Persists the isDailyTask flags written in the loop.
		me.SaveToLocal();

		_normalTask.Sort(compFunc);

		UIController.Instance.ToggleEvent("RefreshMessageNotification");
	}


	/// <summary>
	/// Same group walk as RefreshNormalTask, but it flags entries as daily and builds Daily-type
	/// data.
	/// </summary>
	private void RefreshDailyTask()
	{
		_dailyTask.Clear();
		_dailyTaskFinished = 0;

		List<int> dailyGroupList = taskConfig.DailyGroupList;
		for (int i = 0; i < dailyGroupList.Count; i++)
		{
			List<GameConfig_Task.TaskData> config = taskConfig.GetDailyTaskList(dailyGroupList[i]);
			for (int j = 0; j < config.Count; j++)
			{
				PlayerData.TaskData playerTaskData = me.GetTask(config[j].id);
				playerTaskData.isDailyTask = true;

				//the first task of the group that is not collected yet is shown
				if (playerTaskData.isCollected)
					continue;

				if (playerTaskData.isFinished)
					_dailyTaskFinished++;

				_dailyTask.Add(BuildTaskData(GameConfig_Task.TaskType.Daily, config[j], playerTaskData));
				break;
			}
		}
		me.SaveToLocal();

		_dailyTask.Sort(compFunc);

		UIController.Instance.ToggleEvent("RefreshMessageNotification");
	}

	/// <summary>
	/// Returns the successor as found in the rebuilt list of the same type, or null when there is
	/// no successor or it is not in that list.
	/// </summary>
	public Data CollectTask(Data data)
	{
		Data nextData = null;
		//save the collected events..
		PushToPlayerTaskData(data, true);
		//find the next task..
		if (data.next != -1)
		{
			int nextDataId = data.next;
			GameConfig_Task.TaskData config = taskConfig.GetTaskData(nextDataId);
			PlayerData.TaskData nextPlayerTaskData = me.GetTask(nextDataId);
			nextData = BuildTaskData(data.type, config, nextPlayerTaskData);
			// Carries progress forward; e.g. taskDone 7 on the collected task and taskNeed 5 on
			// the next one makes the successor finished at once.
			nextData.taskDone = data.taskDone;
			if (nextData.taskDone >= nextData.taskNeed)
				nextData.isFinished = true;
			// Pushed before the rebuild below, because the rebuild reads progress from player data
			// and would otherwise show the successor's old values.
			PushToPlayerTaskData(nextData);
		}

		me.SaveToLocal();

		// Rebuilds only the collected task's list; since collected tasks are skipped, its group
		// now shows the next uncollected task.
		switch (data.type)
		{
			case GameConfig_Task.TaskType.Daily:
				RefreshDailyTask();
				break;
			case GameConfig_Task.TaskType.Normal:
				RefreshNormalTask();
				break;
			case GameConfig_Task.TaskType.Event:
				RefreshEventTask();
				break;
		}

		EventManager gameEvent = GameController.Instance.gameEvent;
		gameEvent.ToggleEvent("TaskChanged");


		// The Data built above is dropped in favour of the instance held in the list, which later
		// status refreshes will mutate.
		if (nextData != null)
		{
			int nextId = nextData.id;
			nextData = null;
			switch (data.type)
			{
				case GameConfig_Task.TaskType.Daily:
					nextData = _dailyTask.Find(delegate(Data x)
					{
						return x.id == nextId;
					});
					break;
				case GameConfig_Task.TaskType.Normal:
					nextData = _normalTask.Find(delegate(Data x)
					{
						return x.id == nextId;
					});
					break;
				case GameConfig_Task.TaskType.Event:
					nextData = _eventTask.Find(delegate(Data x)
					{
						return x.id == nextId;
					});
					break;
			}
		}
		return nextData;
	}

	/// <summary>
	/// Combines config values (id, target, need, rewards, next) with saved values (done, finished,
	/// daily flag, interval).
	/// </summary>
	private Data BuildTaskData(GameConfig_Task.TaskType type, GameConfig_Task.TaskData taskConfigData, PlayerData.TaskData playerTaskData)
	{
		Data data = new Data();

		data.id = taskConfigData.id;
		data.type = type;
		data.desc = GameConfig_Task.GetTaskTargetDescription(taskConfigData);
		data.icon = GameConfig_Task.GetTaskIcon(taskConfigData);
		data.isDaily = playerTaskData.isDailyTask;
		data.timeInterval = playerTaskData.timeInterval;
		data.targetId = taskConfigData.targetID;

		data.taskNeed = taskConfigData.targetValue;
		data.taskDone = playerTaskData.taskDone;

		if (taskConfigData.reward.Count <= 0)
		{
			data.rewardType = 0;
			data.rewardValue = 0;
		}
		else
		{
			// Range with int bounds excludes the upper bound, e.g. Count 3 gives index 0, 1 or 2;
			// the pick is remade on every build, so rebuilding a list may show a different reward
			// for the same task.
			int rewardId = UnityEngine.Random.Range(0, taskConfigData.reward.Count);
			GameConfig_Task.TaskData.Reward reward = taskConfigData.reward[rewardId];
			data.rewardType = reward.rewardType;
			data.rewardValue = reward.rewardValue;
		}

		data.isFinished = playerTaskData.isFinished;
		data.next = taskConfigData.next;

		return data;
	}

	/// <summary>
	/// Calls RemoveAllOutTimeTask and saves before parsing, so the rebuilt list reads player data
	/// after that removal.
	/// </summary>
	private void RefreshEventTask()
	{
		PlayerData me = GameData.playerData;
		me.RemoveAllOutTimeTask();
		me.SaveToLocal();


		ParseEventsData();
	}


	/// <summary>
	/// Expects events.events to be a JSON object whose "task_event" value is an array. An empty
	/// string leaves the list empty without logging, saving or notifying; a parse exception, a null
	/// value or a non-array logs an error and also leaves it empty.
	/// </summary>
	private void ParseEventsData()
	{
		_eventTask.Clear();
		_eventTaskFinished = 0;

		JsonData json = null;
		try
		{
			string jsonString = events.events;

			if (string.IsNullOrEmpty(jsonString))
				return;

			json = JsonMapper.ToObject(jsonString);
			json = json["task_event"];
		}
		catch (Exception e)
		{
			Debug.LogError("Task Events Data Parse Error!");
			Debug.LogError(e.StackTrace);
			return;
		}

		if (json == null)
		{
			Debug.LogError("Task Events Data Parse Error!");
			return;
		}

		if (!json.IsArray)
		{
			Debug.LogError("Task Events Data Parse Error!");
			return;
		}


		for (int i = 0; i < json.Count; i++)
		{
			JsonData child = json[i];
			int id = GameUtils.GetIntValue(child, "id", 0);

			PlayerData.TaskData taskData = me.GetTask(id);

			// Collected event tasks are dropped from the list entirely.
			if (taskData.isCollected)
				continue;

			string timeInterval = GameUtils.GetStringValue(child, "time_interval", string.Empty);
			TimeInterval time = ParseTimeInfo(timeInterval);
			// Entries whose interval does not include the current time are skipped and not
			// counted.
			if (!GameUtils.IsNowInTimeInterval(time))
				continue;

			//statistics all task finished state
			if (taskData.isFinished)
				_eventTaskFinished++;

			// Written into player task data so BuildTaskData reads them back, and persisted by the
			// save after the loop.
			taskData.timeInterval = time;


			bool dailyTask = GameUtils.GetBoolValue(child, "daily_task", false);
			taskData.isDailyTask = dailyTask;


			// A config entry is built from JSON fields because event tasks have no static config;
			// next is not assigned here.
			GameConfig_Task.TaskData taskConfigData = new GameConfig_Task.TaskData();
			taskConfigData.id = id;
			taskConfigData.groupID = 0;
			taskConfigData.targetID = GameUtils.GetIntValue(child, "target_id", 0);
			taskConfigData.targetValue = GameUtils.GetIntValue(child, "target_count", 0);
			string reward = GameUtils.GetStringValue(child, "reward", string.Empty);
			taskConfigData.reward = GameConfig_Task.ParseRewardsData(reward);

			_eventTask.Add(BuildTaskData(GameConfig_Task.TaskType.Event, taskConfigData, taskData));
		}

		_eventTask.Sort(compFunc);
		me.SaveToLocal();

		UIController.Instance.ToggleEvent("RefreshMessageNotification");
	}

	/// <summary>
	/// Expects "&lt;kind&gt;-&lt;a&gt;-&lt;b&gt;" with at least three dash-separated parts, picked
	/// by the first character of kind; returns null for shorter input, an empty kind or any kind
	/// other than 'w' or 't'.
	/// </summary>
	private TimeInterval ParseTimeInfo(string str)
	{
		string[] strList = str.Split('-');
		if (strList.Length < 3)
			return null;

		if (strList[0].Length <= 0)
			return null;

		switch (strList[0][0])
		{
			// a and b are DayOfWeek numbers (Sunday is 0). Example: on a Wednesday, "w-1-5" steps
			// back to Monday 00:00:00, then forward from Monday 23:59:59 to Friday 23:59:59.
			case 'w':
				TimeInterval time = new TimeInterval();
				DayOfWeek from = (DayOfWeek)GameUtils.ParseLongArg(strList, 1, 0);
				DayOfWeek end = (DayOfWeek)GameUtils.ParseLongArg(strList, 2, 0);
				DateTime nowTime = DateTime.Now;
				// Local date parts are labelled Utc, so ToUniversalTime below leaves them
				// unchanged and the ticks hold local wall-clock times.
				DateTime beginTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0, DateTimeKind.Utc);
				DateTime endTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 23, 59, 59, DateTimeKind.Utc);
				TimeSpan oneDay = new TimeSpan(24, 0, 0);

				// Seven steps at most, so the loop stops even when no day matches.
				for (int i = 0; i < 7; i++)
				{
					if (beginTime.DayOfWeek != from)
						beginTime -= oneDay;
				}
				endTime = beginTime + new TimeSpan(23, 59, 59);
				for (int i = 0; i < 7; i++)
				{
					if (endTime.DayOfWeek != end)
						endTime += oneDay;
				}

				time.beginTime = beginTime.ToUniversalTime().Ticks;
				time.endTime = endTime.ToUniversalTime().Ticks;
				return time;
			// a and b are epoch values, each converted to ticks by ConvertEpochTimeToTicks.
			case 't':
				TimeInterval time2 = new TimeInterval();
				time2.beginTime = GameUtils.ParseLongArg(strList, 1, 0);
				time2.beginTime = GameUtils.ConvertEpochTimeToTicks(time2.beginTime);
				time2.endTime = GameUtils.ParseLongArg(strList, 2, 0);
				time2.endTime = GameUtils.ConvertEpochTimeToTicks(time2.endTime);
				return time2;
		}

		return null;
	}

	#region 需要反射进行更新的
	/// <summary>
	/// The mask comes from task_target config for the same id, so config decides which game events
	/// run each delegate.
	/// </summary>
	private TaskRefreshEvent BuildTaskRefreshEvent(int id, TaskRefreshDelegate taskRefreshDelegate)
	{
		var taskTargetConfig = GameData.gameConfig.taskTarget;
		return new TaskRefreshEvent
		{
			refreshMask = taskTargetConfig.GetRefreshMask(id),
			refreshEvent = taskRefreshDelegate
		};
	}

	/// <summary>
	/// Keys must match targetId values from config or JSON. Some delegates add per-run counters
	/// (+=), some keep a maximum and some set an absolute count; none of them sets isFinished back
	/// to false.
	/// </summary>
	private void RegisterTaskRefreshDelegate()
	{
		//Normal 任务
		#region normal
		taskRefreshEvents[1] = BuildTaskRefreshEvent(1, delegate (Data data)
		{
			// Adds one for each refresh whose mask matches.
			data.taskDone++;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		//Normal 任务
		taskRefreshEvents[2] = BuildTaskRefreshEvent(2, delegate (Data data)
		{
			// Keeps the best score seen, so a lower score never reduces progress.
			int score = GameData.runtimeData.score;
			if (score > data.taskDone)
			{
				data.taskDone = score;
			}

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[3] = BuildTaskRefreshEvent(3, delegate (Data data)
		{
			int coin = GameData.runtimeData.coinCount;

			// Adds this run's coinCount, so the total accumulates across refreshes.
			data.taskDone += coin;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[4] = BuildTaskRefreshEvent(4, delegate (Data data)
		{
			// Uses one less than the number of rank entries; e.g. 5 entries gives 4, and 0 entries
			// gives 0.
			int rank = GameMain.rank.RankDatas.Count;
			if (rank <= 0)
			{
				data.taskDone = 0;
			}
			else
			{
				data.taskDone = rank - 1;
			}
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[5] = BuildTaskRefreshEvent(5, delegate (Data data)
		{
			var pd = GameData.playerData;

			// Changes only isFinished, leaving taskDone as it was.
			int goldCount = pd.diamondBuyTotal;
			if (goldCount > 0)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[6] = BuildTaskRefreshEvent(6, delegate (Data data)
		{
			int ironGet = GameData.runtimeData.ironGet;
			data.taskDone += ironGet;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[7] = BuildTaskRefreshEvent(7, delegate (Data data)
		{
			int shellGet = GameData.runtimeData.shellGet;
			data.taskDone += shellGet;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[8] = BuildTaskRefreshEvent(8, delegate (Data data)
		{
			int count = GameData.runtimeData.magnetGet;
			data.taskDone += count;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});
		taskRefreshEvents[9] = BuildTaskRefreshEvent(9, delegate (Data data)
		{
			int count = GameData.runtimeData.gorillaSkillCount;
			data.taskDone += count;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[10] = BuildTaskRefreshEvent(10, delegate (Data data)
		{
			int count = GameData.runtimeData.phoenixSkillCount;
			data.taskDone += count;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[11] = BuildTaskRefreshEvent(11, delegate (Data data)
		{
			int count = GameData.runtimeData.rocketSkillCount;
			data.taskDone += count;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[12] = BuildTaskRefreshEvent(12, delegate (Data data)
		{
			// Distance is truncated to int and only raises progress.
			int distance = (int)GameData.runtimeData.distance;
			if (distance > data.taskDone)
			{
				data.taskDone = distance;
			}

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});
		#endregion
		//Daily 任务
		#region daily
		taskRefreshEvents[13] = BuildTaskRefreshEvent(13, delegate (Data data)
		{
			var pd = GameData.playerData;
			// ToLocalTime leaves a Local-kind value unchanged, so the stored ticks are read as
			// local wall-clock time, matching how ParseTimeInfo stores them.
			DateTime startTime = new DateTime(data.timeInterval.beginTime, DateTimeKind.Local);
			DateTime endTime = new DateTime(data.timeInterval.endTime, DateTimeKind.Local);
			startTime = startTime.ToLocalTime();
			endTime = endTime.ToLocalTime();
			TimeSpan oneDay = new TimeSpan(24, 0, 0);
			// Counts days from the interval start that have a login stamp, and only ever raises
			// taskDone. Example: start Monday, now Wednesday, logins Monday and Wednesday gives c
			// = 2.
			int c = 0;
			while (true)
			{
				int st = GameUtils.GetDateStamp(startTime);
				if (pd.loginStamp.Contains(st))
					c++;
				startTime += oneDay;
				if (startTime > DateTime.Now)
					break;
				if (DateTime.Now > endTime)
					break;
			}
			if (c > data.taskDone)
			{
				data.taskDone = c;
			}
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});
		taskRefreshEvents[14] = BuildTaskRefreshEvent(14, delegate (Data data)
		{
			var pd = GameData.playerData;
			DateTime startTime = new DateTime(data.timeInterval.beginTime, DateTimeKind.Local);
			DateTime endTime = new DateTime(data.timeInterval.endTime, DateTimeKind.Local);
			startTime = startTime.ToLocalTime();
			endTime = endTime.ToLocalTime();
			TimeSpan oneDay = new TimeSpan(24, 0, 0);
			// Counts the run of consecutive login days up to the last day checked; a gap resets
			// it. Example: logins Mon, Tue, Thu with now Thursday gives 1.
			int c = 0;
			while (true)
			{

				int st = GameUtils.GetDateStamp(startTime);
				if (pd.loginStamp.Contains(st))
					c++;
				else
					c = 0;
				startTime += oneDay;
				if (startTime > DateTime.Now)
					break;
				if (DateTime.Now > endTime)
					break;
			}

			// Overwritten rather than maxed, so it can fall, though isFinished stays true once
			// set.
			data.taskDone = c;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});
		taskRefreshEvents[15] = BuildTaskRefreshEvent(15, delegate (Data data)
		{
			int petCount = GameData.playerData.pets.Count;
			data.taskDone = petCount;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[16] = BuildTaskRefreshEvent(16, delegate (Data data)
		{
			int roleCount = GameData.playerData.roles.Count;
			data.taskDone = roleCount;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[17] = BuildTaskRefreshEvent(17, delegate (Data data)
		{
			data.taskDone += GameData.runtimeData.videoFreeReviveUse;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[18] = BuildTaskRefreshEvent(18, delegate (Data data)
		{
			data.taskDone += GameData.runtimeData.finalReviveUse;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[19] = BuildTaskRefreshEvent(19, delegate (Data data)
		{
			var dict = GameData.playerData.roles;
			// Starts at 1, so the result is at least 1 even with no roles or only lower values.
			int level = 1;
			foreach (var pair in dict)
			{
				if (pair.Value > level)
				{
					level = pair.Value;
				}
			}
			data.taskDone = level;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[20] = BuildTaskRefreshEvent(20, delegate (Data data)
		{
			var pd = GameData.playerData;

			int goldCount = pd.diamondBuyTotal;
			// Uses the absolute purchase total, not a per-run amount.
			data.taskDone = goldCount;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[21] = BuildTaskRefreshEvent(21, delegate (Data data)
		{
			data.taskDone += GameData.runtimeData.birdKill;

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[22] = BuildTaskRefreshEvent(22, delegate (Data data)
		{
			data.taskDone += GameData.runtimeData.monkyKill;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[23] = BuildTaskRefreshEvent(23, delegate (Data data)
		{
			data.taskDone += GameData.runtimeData.bombKill;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[24] = BuildTaskRefreshEvent(24, delegate (Data data)
		{
			int coin = GameData.runtimeData.coinCount;
			data.taskDone += coin;
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[25] = BuildTaskRefreshEvent(25, delegate (Data data)
		{
			bool isFBConnected = GameData.playerData.isFBConnected;
			// Changes only isFinished, leaving taskDone as it was.
			if (isFBConnected)
			{
				data.isFinished = true;
			}
		});
		#endregion
		//成就 achievement
		#region achievement
		taskRefreshEvents[101] = BuildTaskRefreshEvent(101, delegate (Data data)
		{
			// Adds one per matching refresh in which the run's flag is set.
			if (GameData.runtimeData.reviveUse)
			{
				data.taskDone++;
			}

			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[102] = BuildTaskRefreshEvent(102, delegate (Data data)
		{
			if (GameData.runtimeData.dash1Use)
			{
				data.taskDone++;
			}
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});

		taskRefreshEvents[103] = BuildTaskRefreshEvent(103, delegate (Data data)
		{
			if (GameData.runtimeData.deathDashUse)
			{
				data.taskDone++;
			}
			if (data.taskDone >= data.taskNeed)
			{
				data.isFinished = true;
			}
		});
		#endregion
	}
	#endregion
}
