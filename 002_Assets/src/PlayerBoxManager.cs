/*
 * Switches a list of PlayerBox components on and off by movement phase. Boxes tagged Any or Jump
 * are active only in the air, and all others only on the ground. DisableBox turns every box off
 * and blocks further switching until EnableBox is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerBoxManager : MonoBehaviour 
{
	public enum BoxTime
	{
		Any, 
		Jump, 
		Run, 
		Magnet
	}

	[System.Serializable]
	public class BoxData
	{
		public BoxTime time = BoxTime.Any;
		public PlayerBox box;
	}

	public List<BoxData> boxList = new List<BoxData>();
	bool isEnabled = true;

	public void OnJump()
	{
		if(!isEnabled){
			return;
		}

		for(int i = 0; i < boxList.Count; i++){
			if(boxList[i].time == BoxTime.Any || boxList[i].time == BoxTime.Jump){
				boxList[i].box.enabled = true;
			}else{
				boxList[i].box.enabled = false;
			}
		}
	}

	public void OnLand()
	{
		if(!isEnabled){
			return;
		}

		for(int i = 0; i < boxList.Count; i++){
			if(boxList[i].time == BoxTime.Any || boxList[i].time == BoxTime.Jump){
				boxList[i].box.enabled = false;
			}else{
				boxList[i].box.enabled = true;
			}
		}
	}

	public void EnableBox()
	{
		isEnabled = true;
	}

	public void DisableBox()
	{
		isEnabled = false;

		for(int i = 0; i < boxList.Count; i++){
			boxList[i].box.enabled = false;
		}
	}

	/// <summary>
	/// EnableBox has to come first, because OnLand returns without switching anything while boxes
	/// are disabled.
	/// </summary>
	public void OnReset()
	{
		EnableBox();
		OnLand();
	}
}
