/*
 * Task screen with normal, daily and event tabs, each a SubTaskPanel given the matching list from
 * GameMain.task. A RefreshTaskPanel event triggers the quick redraw, and showing and hiding play
 * optional tweens.
 */
using UnityEngine;

public class TaskPanel : GameUI
{
	public SubTaskPanel normalTaskPanel;
	public SubTaskPanel dailyTaskPanel;
	public SubTaskPanel eventTaskPanel;	
	public string key = "Message";

	public UITweener inTween;
	public UITweener outTween;

	public override void InitUI ()
	{
		base.InitUI();
		ui.RegisterEvent("RefreshTaskPanel" ,()=>{
			RefreshUIQuick();
		} );
	}

	public override void ShowPanel()
	{
		// An already active panel returns here, which also keeps the in-tween from restarting.
		if(NGUITools.GetActive(gameObject))
			return;
		Debug.Log("ShowPanel: " + gameObject, gameObject);
		if (inTween)
		{
			if (outTween)
			{
				outTween.tweenFactor = 0.0f;
				outTween.enabled = false;
			}
			base.ShowPanel();
			// Sampling at 0 resets the panel to the tween's start before playing.
			inTween.Sample(0f,true);
			inTween.tweenFactor = 0.0f;
			inTween.PlayForward();
		}
		else
		{
			base.ShowPanel();
		}
	}

	public override void HidePanel()
	{
		if(!NGUITools.GetActive(gameObject))
			return;
		Debug.Log("HidePanel: " + gameObject, gameObject);
		if(outTween)
		{
			if (inTween)
			{
				inTween.tweenFactor = 0.0f;
				inTween.enabled = false;
			}
			// Clearing handlers first stops repeated hides from stacking several HidePanel calls.
			// Deactivation waits for the out-tween to finish.
			outTween.onFinished.Clear();
            outTween.AddOnFinished(new EventDelegate(delegate()
            {
				base.HidePanel();
            }));
			outTween.Sample(0f,true);
			outTween.tweenFactor = 0.0f;
			outTween.PlayForward();
		}
		else
		{
			base.HidePanel();
		}
	}
	
	public override void OnActive ()
	{
		base.OnActive();
		RefreshUI();
	}

	public void RefreshUI()
	{
		normalTaskPanel.taskList = GameMain.task.normalTask;
		normalTaskPanel.RefreshUI();
		dailyTaskPanel.taskList = GameMain.task.dailyTask;
		dailyTaskPanel.RefreshUI();
		eventTaskPanel.taskList = GameMain.task.eventTask;
		eventTaskPanel.RefreshUI();
	}
	
	/// <summary>
	/// Reassigns the lists so the tabs see the current ones, but keeps the existing cells.
	/// </summary>
	public void RefreshUIQuick()
	{
		normalTaskPanel.taskList = GameMain.task.normalTask;
		normalTaskPanel.RefreshUIQuick();
		dailyTaskPanel.taskList = GameMain.task.dailyTask;
		dailyTaskPanel.RefreshUIQuick();
		eventTaskPanel.taskList = GameMain.task.eventTask;
		eventTaskPanel.RefreshUIQuick();
	}
}
