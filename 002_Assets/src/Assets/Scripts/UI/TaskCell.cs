/*
 * A single task row. RefreshUI draws the icon, reward, progress, timer and collect button from a
 * GameTask.Data, and Update re-checks timed tasks periodically. OnCollectClick pays the reward,
 * shows GiftGetBox and asks GameMain.task for the follow-up task. The row then slides out, and
 * once the tween ends the owning SubTaskPanel inserts any follow-up and removes this cell.
 */
using UnityEngine;

public class TaskCell : ListCell
{
	public UISprite taskIcon;	
	public UILabel descriptionLabel;
	public GameObject rewardBlock;
	public UISprite rewardIcon;
	public UILabel rewardLabel;
	public GameObject propRewardBlock;
	public UISprite propRewardIcon;
	public UILabel propRewardLabel;
	
	public UIProgressBar progressBar;
	public UILabel progressLabel;
	
	public GameObject button;
	public GameObject noButton;

	public UIWidget timerCenter;
	public UILabel timerLabel;
	
	private GameTask.Data _data;
	private float refreshTimePass = 0f;
	public float refreshTimeInterval = 30f;

	public override object data
	{
		set {
			_data = value as GameTask.Data;
		}
	}

	public override void OnActive ()
	{
		base.OnActive();
		RefreshUI();
	}

	void Update()
	{
		if(_data == null)
		{
			return;
		}
		if(_data.timeInterval != null && !_data.isFinished)
		{
			// Unscaled time keeps the check running when timeScale changes. The check runs every
			// refreshTimeInterval seconds, 30 by default.
			refreshTimePass += Time.unscaledDeltaTime;		
			if(refreshTimePass >= refreshTimeInterval)
			{
				refreshTimePass = 0;
				// Once the task's time window has passed, a global event asks for the task data to
				// be reloaded instead of updating the label.
				if(!GameUtils.IsNowInTimeInterval(_data.timeInterval))
				{
					UIController ui = UIController.Instance;
					ui.ToggleEvent("EventTaskDataChanged");
				}
				else
				{
					timerLabel.text = GameUtils.GetTimeRemaining(_data.timeInterval);
					UIUtils.CenterChildWidgets(timerCenter);
				}
			}
		}
	}
	
	public override void RefreshUI ()
	{
		base.RefreshUI ();
		if(_data == null)return;
		
		taskIcon.spriteName = _data.icon;
		descriptionLabel.text = _data.desc;
		if(_data.rewardType < (int)GameConfig.TradeType.PropBegin)
		{
			NGUITools.SetActive(rewardBlock ,true);
			NGUITools.SetActive(propRewardBlock ,false);
			rewardIcon.spriteName = GameConfig.GetCostIcon((GameConfig.TradeType)_data.rewardType);
			rewardLabel.text = string.Format("{0}",_data.rewardValue); 
		}
		else
		{
			NGUITools.SetActive(rewardBlock ,false);
			NGUITools.SetActive(propRewardBlock ,true);
			GameConfig_Prop config_prop = GameData.gameConfig.prop;
			GameConfig_Prop.Data data_prop = null;
			config_prop.propDict.TryGetValue(_data.rewardType, out data_prop);
			// A prop id missing from the config shows an empty sprite.
			propRewardIcon.spriteName = data_prop != null ? data_prop.icon : string.Empty; 
			propRewardLabel.text = string.Format("x{0}",_data.rewardValue); 
		}
		progressBar.value = (float)(_data.taskDone) / (float)(_data.taskNeed);
		// Only the label is clamped, e.g. 7 done of 5 needed reads 5/5.
		int done = _data.taskDone;
		if(done > _data.taskNeed)
		{
			done = _data.taskNeed;
		}

		progressLabel.text = string.Format("{0}/{1}",done , _data.taskNeed);
		if(_data.timeInterval != null && !_data.isFinished)
		{
			NGUITools.SetActive(timerCenter.gameObject,true);
			timerLabel.text = GameUtils.GetTimeRemaining(_data.timeInterval);
			UIUtils.CenterChildWidgets(timerCenter);
		}else
		{
			NGUITools.SetActive(timerCenter.gameObject,false);
		}	
		
		if(_data.isFinished)
		{
			NGUITools.SetActive(button, true);
			NGUITools.SetActive(noButton, false);
		}
		else
		{
			NGUITools.SetActive(button, false);
			NGUITools.SetActive(noButton, true);
		}
	}
	/// <summary>
	/// Re-centers the timer widgets each time a timed, unfinished cell is enabled again.
	/// </summary>
	void OnEnable()
	{
		if(_data == null)
		{
			return;
		}
		if(_data.timeInterval != null && !_data.isFinished)
		{
			UIUtils.CenterChildWidgets(timerCenter);
		}		
	}
	
	public void OnCollectClick(TaskCell cell)
	{
		if(_data == null)return;
		UIController ui = UIController.Instance;
		PlayerData playerdata = GameData.playerData;
		string iconImg = string.Empty;
		if(_data.rewardType < (int)GameConfig.TradeType.PropBegin)
		{
			playerdata.Earn((GameConfig.TradeType)_data.rewardType, _data.rewardValue);
			if(_data.rewardType == (int)GameConfig.TradeType.Coin)
			{
				GameMain.analytics.TaskRewardCoin(_data.rewardValue);
			}
			// The popup icon is copied from the sprite that RefreshUI already set.
			iconImg = rewardIcon.spriteName;
		}
		else
		{
			int cnt = playerdata.GetPropCount(_data.rewardType);
			playerdata.SetPropCount(_data.rewardType, cnt + _data.rewardValue);
			playerdata.SaveToLocal();
			GameConfig_Prop.PropType type = (GameConfig_Prop.PropType)(_data.rewardType);
			GameMain.analytics.TaskRewardItem(type.ToString(),_data.rewardValue);
			iconImg = propRewardIcon.spriteName;
		}

		var giftUI = ui.GetUIScript<GiftGetBox>();
		giftUI.data.icon = iconImg;
		giftUI.data.count = _data.rewardValue;
		ui.PushAndActivePanel<GiftGetBox>(false);
		
		// The task is collected using the data of the cell passed in. A null result means there is
		// no follow-up task.
		GameTask.Data nextTask = GameMain.task.CollectTask(cell._data);
		
		if(nextTask == null)
		{
			// The cell is removed only after the 0.2 second slide finishes.
			UIUtils.TweenRemoveCell(transform ,this.rect.width ,0.2f ,
			  ()=>{(panel as SubTaskPanel).RemoveCell(this);});
		}
		else
		{
			UIUtils.TweenRemoveCell(transform ,this.rect.width ,0.2f ,
			  ()=>{(panel as SubTaskPanel).InsertCell(nextTask);(panel as SubTaskPanel).RemoveCell(this);});	
		}

		// These events fire right away, before the removal tween completes.
		ui.ToggleEvent("RefreshPlayerProperty");
		ui.ToggleEvent("RefreshMessageNotification");
	}

}
