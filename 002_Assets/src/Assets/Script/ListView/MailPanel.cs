/*
 * Mailbox list built from GameMain.mail's EventList and FBRequestList, keeping only entries marked
 * isInMailbox. It shows an empty placeholder instead of the list when there are none, and rebuilds
 * on activation and on MailDataRefresh while visible. After a collected cell is removed, it
 * repositions the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailPanel : ListPanel
{
  public string key = "Mail";
  public GameObject listPart;
  public GameObject emptyPart;
  private int mailCount;

  public override void InitUI()
  {
    base.InitUI();
    ui.RegisterEvent("MailDataRefresh", () =>
    {
      if (NGUITools.GetActive(gameObject))
      {
        RefreshUI();
      }
    });
  }

  public override void RefreshUI()
  {
    base.RefreshUI();
    var mailList = GetMailList();

    // The count comes from the combined, filtered list, so zero covers both sources being empty.
    mailCount = mailList.Count;
    if (mailCount <= 0)
    {
      NGUITools.SetActive(emptyPart, true);
      NGUITools.SetActive(listPart, false);
    }
    else
    {
      NGUITools.SetActive(emptyPart, false);
      NGUITools.SetActive(listPart, true);

      for (int i = 0; i < mailCount; i++)
      {
        var mailData = mailList[i];
        // The list index is passed as the cell id, so cell names follow list order.
        if (mailData.isInMailbox)
        {
          CreateCell(i, mailData);
        }
      }
      // Alphabetic sorting on the zero-padded cell names keeps mail order, and the reposition is
      // applied without animation.
      uiGrid.animateSmoothly = false;
      uiGrid.sorting = UIGrid.Sorting.Alphabetic;
      uiGrid.repositionNow = true;
    }
  }

  public void RemoveCell(MailCell cell)
  {
    // The collected cell is only deactivated, not destroyed, and stays in cellList until the next
    // RefreshUI. With mail left, vertical sorting and smooth animation close the gap; with none,
    // the empty placeholder replaces the list.
    cell.gameObject.SetActive(false);

    var mailList = GetMailList();

    mailCount = mailList.Count;
    if (mailCount > 0)
    {
      uiGrid.animateSmoothly = true;
      uiGrid.sorting = UIGrid.Sorting.Vertical;
      uiGrid.repositionNow = true;
    }
    else
    {
      NGUITools.SetActive(emptyPart, true);
      NGUITools.SetActive(listPart, false);
    }
  }

  List<GameMail.Data> GetMailList()
  {
    var serverEventList = GameMain.mail.EventList;
    var fbRequestList = GameMain.mail.FBRequestList;
    var targetList = new List<GameMail.Data>();
    targetList.AddRange(serverEventList.FindAll(x => x.isInMailbox));
    targetList.AddRange(fbRequestList.FindAll(x => x.isInMailbox));
    return targetList;
  }
}
