/*
 * List row for one mail entry. The data setter takes a GameMail.Data, and RefreshUI shows its
 * title, button label, an icon loaded asynchronously over a default texture, and the first reward
 * if there is one. OnCollectClick grants the rewards and/or follows the mail's redirect; for
 * reward mails it slides the row out and asks the owning MailPanel to remove it.
 */
using UnityEngine;
using System;

public class MailCell : ListCell
{
  public UIDragScrollView dragScrollView;

  public UITexture icon;
  public Texture2D defaultIcon;
  public UILabel titleLabel;
  public UILabel buttonLabel;
  public GameObject rewardBlock;
  public UISprite rewardIcon;
  public UILabel rewardLabel;

  private GameMail.Data _data;
  public override object data
  {
    set
    {
      // A value of any other type leaves _data null, which RefreshUI treats as nothing to show.
      _data = value as GameMail.Data;
    }
  }

  public override void OnActive()
  {
    base.OnActive();
    dragScrollView.scrollView = scrollView;
    RefreshUI();
  }

  public override void RefreshUI()
  {
    base.RefreshUI();

    if (_data == null)
    {
      return;
    }
    titleLabel.text = _data.title;
    buttonLabel.text = _data.label;
    // The default texture is set first, so the row shows it until GetImage's callback supplies the
    // mail's own icon.
    icon.mainTexture = defaultIcon;
    icon.MakePixelPerfect();
    if (string.IsNullOrEmpty(_data.icon) == false)
    {
      GameMain.mail.GetImage(_data.icon, string.Empty, (Texture2D texture) =>
      {
        icon.mainTexture = texture;
        icon.MakePixelPerfect();
      });
    }

    // Only the first reward is displayed, even when the mail lists more.
    if (_data.isReward == false || _data.rewards == null || _data.rewards.Count <= 0)
    {
      NGUITools.SetActive(rewardBlock, false);
    }
    else
    {
      NGUITools.SetActive(rewardBlock, true);
      var reward = _data.rewards[0];
      rewardIcon.spriteName = reward.GetSprite();
      rewardLabel.text = string.Format("{0}", reward.rewardValue);
    }
  }

  string GetDateString(long date)
  {
    // The stamp is read as UTC ticks and the elapsed time is described by
    // GameUtils.GetTimeSpanDesc.
    var startTime = new DateTime(date, DateTimeKind.Utc);
    var nowTime = DateTime.UtcNow;
    var diffTime = nowTime - startTime;
    return GameUtils.GetTimeSpanDesc(diffTime);
  }

  public void OnCollectClick()
  {
    bool removeCell = false;

    // Removal follows isReward alone; a mail that only redirects stays in the list.
    if (_data.isReward)
    {
      PopupReward();
      removeCell = true;
    }
    if (_data.isRedirect)
    {
      GameMain.mail.Redirect(_data);
    }
    if (removeCell)
    {
      // The panel is cast to MailPanel, so this cell must have been created by a MailPanel.
      UIUtils.TweenRemoveCell(transform, rect.width, 0.2f, () =>
      {
        ((MailPanel)panel).RemoveCell(this);
      });
    }
  }

  /// <summary>
  /// Returns quietly unless there is at least one reward. It collects through GameMain.mail and
  /// shows a GiftGetBox with the first reward's sprite and value. The entry is then removed by fbID
  /// when one is set, or else as a server event by id. Finally it raises refresh events so the
  /// hall's counts and badges update.
  /// </summary>
  void PopupReward()
  {
    if (_data == null)
    {
      return;
    }
    if (_data.isReward == false)
    {
      return;
    }
    if (_data.rewards == null)
    {
      return;
    }
    if (_data.rewards.Count <= 0)
    {
      return;
    }
    var ui = UIController.Instance;
    var me = GameData.playerData;

    // collect rewards
    GameMain.mail.CollectRewards(_data);

    var reward = _data.rewards[0];

    // ui feedback
    var panel = ui.GetUIScript<GiftGetBox>();
    // The gift box's data is filled before the box is pushed, so it has these values when it
    // activates.
    panel.data.icon = rewardIcon.spriteName;
    panel.data.count = reward.rewardValue;
    ui.PushAndActivePanel<GiftGetBox>(false);

    // remove from list
    if (!string.IsNullOrEmpty(_data.fbID))
    {
      GameMain.mail.RemoveFBRequest(_data.fbID);
    }
    else
    {
      GameMain.mail.RemoveServerEvent(_data.id);
    }

    ui.ToggleEvent("RefreshPlayerProperty");
    ui.ToggleEvent("RefreshMessageNotification");
  }
}
