/*
 * Task list tab fed by taskList. RefreshUI builds a cell per task, while RefreshUIQuick only
 * redraws existing cells. RemoveCell and InsertCell let a collected task slide out and its
 * follow-up slide in. Each of them switches between emptyPart and listPart by the list count.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubTaskPanel : ListPanel
{
	public GameObject listPart;
	public GameObject emptyPart;
	public string key = "Task";
	private System.Collections.Generic.List<GameTask.Data> _taskList;
	public System.Collections.Generic.List<GameTask.Data> taskList
	{
		private get{return _taskList;}
		set{_taskList = value;}
	}
	
	public override void RefreshUI ()
	{
		base.RefreshUI();
		int count = 0;
		if(_taskList != null)
		{
			count = _taskList.Count;
		}
		if(count <=0)
		{
			NGUITools.SetActive(emptyPart ,true);
			NGUITools.SetActive(listPart ,false);
		}
		else
		{
			NGUITools.SetActive(emptyPart ,false);
			NGUITools.SetActive(listPart ,true);

			for(int i=0; i < count;i++)
			{
				GameTask.Data data = _taskList[i];				
				CreateCell(i, data);
			}
			uiGrid.animateSmoothly = false;
			uiGrid.sorting = UIGrid.Sorting.Alphabetic;
		    uiGrid.repositionNow=true;
		}

		
	}
	
	public void RefreshUIQuick()
	{
		int count = 0;
		if(_taskList != null)
		{
			count = _taskList.Count;
		}
		if(count <=0)
		{
			NGUITools.SetActive(emptyPart ,true);
			NGUITools.SetActive(listPart ,false);
		}
		else
		{
			// When tasks remain, part visibility is left unchanged and no cells are created or
			// removed.
			foreach(ListCell cell in cellList)
			{
				cell.RefreshUI();
			}
		}
	}

	public void RemoveCell(TaskCell cell)
	{
	    // The cell is deactivated rather than destroyed, and the grid then repositions the active
	    // ones.
	    cell.gameObject.SetActive(false);
		int count = 0;
		if(_taskList != null)
		{
			count = _taskList.Count;
		}
		if(count <=0)
		{
			NGUITools.SetActive(emptyPart ,true);
			NGUITools.SetActive(listPart ,false);
		}
		else
		{
			uiGrid.animateSmoothly = true;
			uiGrid.sorting = UIGrid.Sorting.Vertical;
		    uiGrid.repositionNow=true;
		}
	}
	
	public void InsertCell(GameTask.Data taskData)
	{
		Vector3 min = Vector3.zero;
		for(int i=0;i< cellList.Count;i++)
		{
		    if(cellList[i].gameObject.activeInHierarchy)
			{
				Transform trans = cellList[i].transform;
		        if(trans.localPosition.y < min.y)
				{
					min = trans.localPosition;
				}
			}
		}
		// Places the new cell just below the lowest active one so that Vertical sorting puts it
		// last. For example, cells at 0, -100 and -200 put it at -201.
		min.y -= 1;
		var cellObj = CreateCell(-1 ,taskData);
		Transform t = cellObj.transform;
		t.localPosition = min;
		uiGrid.animateSmoothly = true;
		uiGrid.sorting = UIGrid.Sorting.Vertical;
		uiGrid.repositionNow=true;
		
	}

}
