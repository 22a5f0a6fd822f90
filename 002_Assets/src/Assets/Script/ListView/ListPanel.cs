/*
 * Base scrolling list panel that keeps its ListCell rows under a grid, rebuilding them on each
 * activation, with optional position tweens for showing and hiding. When an out tween exists,
 * HidePanel only starts it, and the real base hide runs in OnOutTweenEnd once the tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListPanel : GameUI
{
  public UIScrollView uiScrollView;
  public UIGrid uiGrid;
  public Transform prefabCell;

  public TweenPosition inTween;
  public TweenPosition outTween;

  protected List<ListCell> cellList = new List<ListCell>();

  public override void InitUI()
  {
    base.InitUI();

    if (inTween)
    {
      // Clearing onFinished first keeps repeated InitUI calls from stacking duplicate callbacks.
      inTween.onFinished.Clear();
      inTween.AddOnFinished(new EventDelegate(OnInTweenEnd));
    }

    if (outTween)
    {
      outTween.onFinished.Clear();
      outTween.AddOnFinished(new EventDelegate(OnOutTweenEnd));
    }
  }

  public override void ShowPanel()
  {
    Debug.Log("ShowPanel: " + gameObject, gameObject);
    if (inTween)
    {
      if (outTween)
      {
        // Stops and rewinds the out tween so a hide still in progress cannot finish and call
        // OnOutTweenEnd, hiding the panel right after it was shown.
        outTween.tweenFactor = 0f;
        outTween.enabled = false;
      }
      base.ShowPanel();
      inTween.Sample(0f, true);
      inTween.tweenFactor = 0f;
      inTween.PlayForward();
    }
    else
    {
      base.ShowPanel();
    }
  }
  
  public override void HidePanel()
  {
    Debug.Log("HidePanel: " + gameObject, gameObject);
    if (outTween)
    {
      if (inTween)
      {
        // Likewise stops the in tween so it does not keep playing during the slide-out.
        inTween.tweenFactor = 0f;
        inTween.enabled = false;
      }
      outTween.Sample(0f, true);
      outTween.tweenFactor = 0f;
      outTween.PlayForward();
    }
    else
    {
      base.HidePanel();
    }
  }

  public virtual void OnInTweenEnd()
  {
  }

  public virtual void OnOutTweenEnd()
  {
    base.HidePanel();
  }

  public override void OnActive()
  {
    base.OnActive();
    RefreshUI();
  }

  /// <summary>
  /// Destroys every cell and empties cellList; subclasses call this first and then recreate their
  /// cells.
  /// </summary>
  public virtual void RefreshUI()
  {
    for (int i = 0; i < cellList.Count; i++)
    {
      NGUITools.SetActive(cellList[i].gameObject, false);
      Destroy(cellList[i].gameObject);
    }
    cellList.Clear();
  }

  /// <summary>
  /// Reuses cellList[id] when that slot exists and id is not -1; otherwise it instantiates the
  /// prefab under the grid and appends it. Names are zero-padded by list index (cell_007), so
  /// alphabetic grid sorting keeps creation order.
  /// </summary>
  public GameObject CreateCell(int id, object data)
  {
    GameObject cell = null;
    ListCell listCell = null;
    int createID = id;
    if (id < cellList.Count && id != -1)
    {
      listCell = cellList[id];
      cell = listCell.gameObject;
      NGUITools.SetActive(cell, true);
    }
    else
    {
      cell = NGUITools.AddChild(uiGrid.gameObject, prefabCell.gameObject);
      listCell = cell.GetComponent<ListCell>();
      cellList.Add(listCell);

      createID = cellList.Count - 1;
    }
    cell.name = string.Format("cell_{0:000}", createID);
    listCell.panel = this;
    listCell.grid = uiGrid;
    listCell.scrollView = uiScrollView;
    listCell.data = data;
    listCell.OnActive();
    return cell;
  }
}
