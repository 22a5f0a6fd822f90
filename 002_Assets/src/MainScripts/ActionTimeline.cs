/*
 * Runs callbacks at time offsets measured from Play, driven by an owner calling Update each frame,
 * since the class is no MonoBehaviour. Play sorts actionList by time and rewinds the clock and
 * cursor. Update advances the clock and fires actions in order until the next one is still in the
 * future.
 */
#region Namespaces

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

/// <summary>
/// This class is used to create a ActionTimeline object which delay calculation about game object's actions.
/// Use Play() to start.
/// </summary>
[Serializable]
public class ActionTimeline
{
	public bool useGameTime = false;
	public List<Action> actionList = new List<Action>();
	
	private bool isPlaying = false;
	private bool isPausing = false;
	private float passTime = 0;
	private int nowActionID = 0;
	
	public void Play()
	{
		// Resuming from Pause keeps the elapsed time and position instead of resorting and
		// rewinding.
		if (!isPausing)
		{
			SortAction();
			nowActionID = 0;
			passTime = 0;
		}
		isPlaying = true;
		isPausing = false;
	}
	public void Pause()
	{
		if (isPlaying)
		{
			isPausing = true;
			isPlaying = false;
		}
	}
	public void Stop()
	{
		isPausing = false;
		isPlaying = false;
	}
	public void Update()
	{
		if (!isPlaying)
			return;
		if (useGameTime)
			passTime += GameTime.deltaTime;
		else
			passTime += Time.deltaTime;
		
		// Several due actions fire in one frame; for example, times 0.5, 1.0 and 1.0 all fire
		// together once passTime reaches 1.02.
		while (nowActionID<actionList.Count)
		{
			if (actionList[nowActionID].time>passTime)
				break;
			Debug.Log("TimeLine ToggleAction");
			if (actionList[nowActionID].action != null)
				actionList[nowActionID].action();
			nowActionID++;
		}
		
		if (nowActionID >= actionList.Count)
			Stop();
	}
	
	public bool AddAction(float time, ActionDelegate action)
	{
		// Adding is refused while playing or paused, where the list would not be resorted before
		// Update continues.
		if (isPlaying)
			return false;
		if (isPausing)
			return false;
		Action actionItem = new Action();
		actionItem.time = time;
		actionItem.action = action;
		actionList.Add(actionItem);
		return true;
	}
	public void SortAction()
	{
		actionList.Sort(delegate(Action x, Action y)
		{
			return x.time.CompareTo(y.time);
		});
	}
	
	public delegate void ActionDelegate();

    [Serializable]
    public class Action
    {
        public float time;
        public ActionDelegate action;
    }
}
