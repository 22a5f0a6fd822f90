/*
 * Drives the hall screen. It fills the top bar with coins, diamonds and lives, counts down life
 * recovery, timed infinite life and the life gift pack offer, and shows task and mail badges.
 * InitUI registers the sub panels and the UI and game events once. ShowPanel plays the entry
 * tweens only when the hall is hidden. OnActive redraws everything and, on a first entry, opens
 * the daily reward or start-up ad. A private Status tracks which bottom bar and sub panel are
 * showing, and OpenPanel, BackToNormal and OnBackClick keep it in step with the UIController panel
 * stack, where panels are identified by their type name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HallUI : GameUI
{
  [Header("Top Bar")]
  public Transform topBar;
  public TweenPosition topBarTween;
  public UISprite lifeIcon;
  public UILabel bestScoreLabel;
  public UILabel lifeCountLabel;
  public UILabel lifeRecoverTimeLabel;
  public UILabel coinCountLabel;
  public UILabel diamondCountLabel;
  public float lifeTimeRefreshInterval = 0.5f;
  /// <summary>
  /// Real time accumulated since the last throttled life refresh. The interval is subtracted rather
  /// than reset to zero, so leftover time carries over: 0.53 s with a 0.5 s interval leaves 0.03.
  /// </summary>
  private float lifeTimeRefreshPass = 0;
  public GameObject lifeNormalBlock;
  public GameObject lifeInfiniteBlock;
  public UISpriteAnimation lifeInfiniteAni;
  public UILabel lifeInfiniteTimeLabel;

  [Header("Left Button")]
  public Transform leftButton;
  public TweenPosition leftButtonTween;

  [Header("Right Button")]
  public Transform rightButton;
  public TweenPosition rightButtonTween;
  public UISprite newMail;
  public UISprite newTask;
  public GameObject specialGiftPack;
  public GameObject lifeGiftPack;
  public UILabel lifeGiftPackTimeLabel;
  public float lifeGiftPackTimeRefreshInterval = 0.5f;
  /// <summary>
  /// Same throttle as lifeTimeRefreshPass, but for the gift pack countdown. It only advances while
  /// the pack is visible.
  /// </summary>
  private float lifeGiftPackTimeRefreshPass = 0;

  [Header("Normal Bottom Bar")]
  public Transform normalBottom;
  public TweenPosition normalBottomTween;
  public UIButton playButton;
  public UISprite playLabel;
  public UISprite roleButtonIcon;
  public UISprite petButtonIcon;
  public GameObject taskDot;
  public UILabel taskNumber;
  public GameObject mailDot;
  public UILabel mailNumber;

  [Header("Ready Bottom Bar")]
  public Transform readyBottom;
  public TweenPosition readyBottomTween;

  [Header("Sub Panels")]
  public ShopPanel shopPanel;
  public RankPanel rankPanel;
  public PropPanel propPanel;
  public RolePanel rolePanel;
  public PetPanel petPanel;
  public TaskPanel taskPanel;
  public MailPanel mailPanel;

  /// <summary>
  /// Hall sub-mode. Status is set by OnActive, OnInactive, the selector openers, OnReadyClick and
  /// BackToNormal, and the openers check it so they skip reopening the mode already shown.
  /// </summary>
  public enum Status
  {
    Hide,
    Normal,
    RoleSelector,
    PetSelector,
    Ready
  }
  private Status status;

  /// <summary>
  /// Starts true and is set back to true by the player data's eventDateChanged, so OnActive runs
  /// OnFirstEnterHall once per such reset.
  /// </summary>
  private bool _isFirstHallEnter = true;
  public bool isFirstHallEnter
  {
    get
    {
      return _isFirstHallEnter;
    }
  }

  /// <summary>
  /// Registers the seven sub panels with the UIController so they can be pushed by type name, and
  /// wires handlers for events raised elsewhere through ToggleEvent.
  /// </summary>
  public override void InitUI()
  {
    base.InitUI();

    var me = GameData.playerData;

    // sub panel
    ui.RegisterPanel(shopPanel);
    ui.RegisterPanel(rankPanel);
    ui.RegisterPanel(propPanel);
    ui.RegisterPanel(rolePanel);
    ui.RegisterPanel(petPanel);
    ui.RegisterPanel(taskPanel);
    ui.RegisterPanel(mailPanel);

    // ui events
    ui.RegisterEvent("RefreshPlayerProperty", RefreshPlayerProperty);
    ui.RegisterEvent("RefreshMessageNotification", RefreshMessageNotification);
    // Both play-button handlers ignore the event while the hall is inactive or the button is
    // unassigned. The label sprite is tweened to the button's disabled or default colour over the
    // button's own duration, so it changes in step with the button.
    ui.RegisterEvent("DisablePlayButton", () =>
    {
      if (NGUITools.GetActive(this) && playButton != null)
      {
        playButton.isEnabled = false;
        if (playLabel != null)
        {
          TweenColor.Begin(playLabel.gameObject, playButton.duration, playButton.disabledColor);
        }
      }
    });
    ui.RegisterEvent("EnablePlayButton", () =>
    {
      if (NGUITools.GetActive(this) && playButton != null)
      {
        playButton.isEnabled = true;
        if (playLabel != null)
        {
          TweenColor.Begin(playLabel.gameObject, playButton.duration, playButton.defaultColor);
        }
      }
    });

    // game events
    var ge = GameController.Instance.gameEvent;
    // A purchase in the shop grants one InfLife unit through Earn, then forces the life area to
    // redraw at once instead of waiting for the throttled Update.
    ge.RegisterEvent("PurchaseInShop", () =>
    {
      me.Earn(GameConfig.TradeType.InfLife, 1);
      RefreshLifeTimeStamp();
    });

    me.eventDateChanged += () =>
    {
      _isFirstHallEnter = true;
    };
  }

  public override void ShowPanel()
  {
    if (!NGUITools.GetActive(gameObject))
    {
      // Sampling at factor 0 before PlayForward makes each entry start from the tween's start
      // position rather than wherever the last play ended.
      topBarTween.Sample(0f, true);
      topBarTween.tweenFactor = 0f;
      topBarTween.PlayForward();
      base.ShowPanel();
      if (leftButton)
      {
        NGUITools.SetActive(leftButtonTween.gameObject, true);
      }
      if (rightButton)
      {
        NGUITools.SetActive(rightButtonTween.gameObject, true);
      }
      NGUITools.SetActive(normalBottomTween.gameObject, true);
      normalBottomTween.Sample(0f, true);
      normalBottomTween.tweenFactor = 0f;
      normalBottomTween.PlayForward();
      // The ready bar is hidden, the play button re-enabled and every sub panel hidden, so the
      // hall always reopens in the normal layout.
      NGUITools.SetActive(readyBottom.gameObject, false);
      ui.ToggleEvent("EnablePlayButton");
      HideAllSubPanel();
    }
  }

  public override void HidePanel()
  {
    if (NGUITools.GetActive(gameObject))
    {
      base.HidePanel(); // depend on tween position for hide animation
    }
  }

  public override void OnActive()
  {
    base.OnActive();
    // Setting the pass to a full interval makes the first throttled Update refresh immediately:
    // interval plus deltaTime already reaches the threshold.
    lifeTimeRefreshPass = lifeTimeRefreshInterval;
    RefreshUI();
    status = Status.Normal;
    // Tells the hall controller the role selector is closed (argument false), matching status
    // being reset to Normal.
    HallController.Instance.OnExitRoleSelector(false);

    // The flag is cleared after OnFirstEnterHall, so the reward or ad panel is pushed only once
    // until eventDateChanged sets it again.
    if (_isFirstHallEnter)
    {
      OnFirstEnterHall();
      _isFirstHallEnter = false;
    }
  }

  public override void OnInactive()
  {
    base.OnInactive();
    status = Status.Hide;
  }

  public void RefreshUI()
  {
    RefreshPlayerProperty();
    RefreshLifeTimeStamp();
    RefreshRoleIcon();
    RefreshPetIcon();
    RefreshMessageNotification();
  }

  void RefreshPlayerProperty()
  {
    var me = GameData.playerData;

    if (coinCountLabel)
    {
      // n0 gives thousands separators and no decimals, for example 1234567 becomes 1,234,567 under
      // an English culture.
      coinCountLabel.text = me.coinCount.ToString("n0");
    }
    if (diamondCountLabel)
    {
      diamondCountLabel.text = me.diamondCount.ToString("n0");
    }
    if (lifeCountLabel)
    {
      lifeCountLabel.text = me.lifeCount.ToString();
    }
  }

  /// <summary>
  /// Shows the time left in the life gift pack's display window. With forceUpdate false (from
  /// Update) it runs at most once per lifeGiftPackTimeRefreshInterval of real time, and it returns
  /// early while the pack is hidden.
  /// </summary>
  void RefreshLifeGiftPackTimeLabel(bool forceUpdate = true)
  {
    if (!NGUITools.GetActive(lifeGiftPack))
    {
      return;
    }

    if (!forceUpdate)
    {
      lifeGiftPackTimeRefreshPass += RealTime.deltaTime;
      if (lifeGiftPackTimeRefreshPass < lifeGiftPackTimeRefreshInterval)
      {
        return;
      }
      lifeGiftPackTimeRefreshPass -= lifeGiftPackTimeRefreshInterval;
    }

    var me = GameData.playerData;
    var gameConfig = GameData.gameConfig;

    // The show stamp is stored as ticks. Once the elapsed time exceeds lifeGiftPackShowDuration
    // the pack is hidden; otherwise the remainder is shown as mm:ss. With a duration of 600 and
    // 125.7 s elapsed, 474.3 is left, floored to 474 and shown as 07:54.
    var stampTime = new DateTime(me.lifeGiftPackShowTimeStamp);
    var nowTime = DateTime.UtcNow;
    var diffTime = nowTime - stampTime;
    if (diffTime.TotalSeconds > gameConfig.lifeGiftPackShowDuration)
    {
      NGUITools.SetActive(lifeGiftPack, false);
    }
    else
    {
      var left = gameConfig.lifeGiftPackShowDuration - Convert.ToSingle(diffTime.TotalSeconds);
      var t = Mathf.FloorToInt(left);
      lifeGiftPackTimeLabel.text = string.Format("{0:00}:{1:00}", t / 60, t % 60);
    }
  }

  /// <summary>
  /// Redraws the life area in one of three modes: permanent infinite life, timed infinite life, or
  /// normal lives with a recovery countdown. It is throttled like the gift pack label when
  /// forceUpdate is false. It also credits recovered lives and saves the player, so it changes data
  /// as well as display.
  /// </summary>
  void RefreshLifeTimeStamp(bool forceUpdate = true)
  {
    if (!forceUpdate)
    {
      lifeTimeRefreshPass += RealTime.deltaTime;
      if (lifeTimeRefreshPass < lifeTimeRefreshInterval)
      {
        return;
      }
      lifeTimeRefreshPass -= lifeTimeRefreshInterval;
    }

    var me = GameData.playerData;
    var gameConfig = GameData.gameConfig;

    // normal to infinite
    if (me.isInfiniteLifeForever)
    {
      lifeInfiniteAni.enabled = true;
      NGUITools.SetActive(lifeInfiniteBlock, true);
      NGUITools.SetActive(lifeNormalBlock, false);
      lifeInfiniteTimeLabel.text = "full";
      return;
    }
    else if (me.isInLifeInfinite)
    {
      lifeInfiniteAni.enabled = true;
      NGUITools.SetActive(lifeInfiniteBlock, true);
      NGUITools.SetActive(lifeNormalBlock, false);
      // Timed infinite life ends lifeInfiniteDuration seconds after lifeInfiniteTimeStamp. While
      // it runs, the time left shows as h:mm:ss, so 1 h 5 min 9 s reads 1:05:09. Once it has
      // expired, the flag is cleared and saved, and the same call falls through to the normal-life
      // display.
      var startTime = new DateTime(me.lifeInfiniteTimeStamp, DateTimeKind.Utc);
      var endTime = startTime.AddSeconds(me.lifeInfiniteDuration);
      var nowTime = DateTime.UtcNow;
      if (endTime < nowTime)
      {
        me.isInLifeInfinite = false;
        me.SaveToLocal();
      }
      else
      {
        var diff = endTime - nowTime;
        var result = string.Format(@"{0}:{1:00}:{2:00}", diff.Hours, diff.Minutes, diff.Seconds);
        lifeInfiniteTimeLabel.text = result;
        return;
      }
    }
    lifeInfiniteAni.enabled = false;
    // Reached both when infinite life never applied and when a timed period has just expired;
    // restores the plain life sprite and the normal block.
    lifeIcon.spriteName = "life";
    NGUITools.SetActive(lifeInfiniteBlock, false);
    NGUITools.SetActive(lifeNormalBlock, true);
    // Stamina
    if (lifeRecoverTimeLabel)
    {
      if (me.lifeCount < gameConfig.lifeMaxCount)
      {
        // Lives regenerate one per lifeRecoverTimeSpan since lifeRecoverStamp, up to lifeMaxCount,
        // and the strict comparison means exactly one span is not yet enough. For example, with a
        // 30 min span, 3 of 8 lives and 70 min elapsed, two spans are consumed: lives become 5 and
        // 10 min is left over.
        var stampTime = new DateTime(me.lifeRecoverStamp, DateTimeKind.Utc);
        var nowTime = DateTime.UtcNow;
        var diffTime = nowTime - stampTime;
        bool saveLife = false;
        while (diffTime > gameConfig.lifeRecoverTimeSpan)
        {
          diffTime -= gameConfig.lifeRecoverTimeSpan;
          me.lifeCount++;
          saveLife = true;
          if (me.lifeCount >= gameConfig.lifeMaxCount)
          {
            break;
          }
        }
        if (saveLife)
        {
          // Moves the stamp to now minus the leftover partial span, so time already counted toward
          // the next life is kept. In the example, the stamp becomes 10 minutes ago.
          me.lifeRecoverStamp = (nowTime - diffTime).Ticks;
          me.SaveToLocal();
        }
        if (me.lifeCount < gameConfig.lifeMaxCount)
        {
          // Time until the next life as m:ss; with 10 min left over on a 30 min span, it reads
          // 20:00.
          diffTime = gameConfig.lifeRecoverTimeSpan - diffTime;
          lifeRecoverTimeLabel.text = string.Format("{0}:{1:00}", diffTime.Minutes, diffTime.Seconds);
        }
      }
      // Checked separately so both lives that reached the maximum in the loop and lives already at
      // the maximum show full.
      if (me.lifeCount >= gameConfig.lifeMaxCount)
      {
        lifeRecoverTimeLabel.text = "full";
      }
    }
    if (lifeCountLabel)
    {
      lifeCountLabel.text = me.lifeCount.ToString();
    }
  }

  void RefreshRoleIcon()
  {
    roleButtonIcon.spriteName = GameMain.role.GetSelectedRoleIcon();
  }

  void RefreshPetIcon()
  {
    petButtonIcon.spriteName = GameMain.pet.GetSelectedPetIcon();
  }

  /// <summary>
  /// Shows the task and mail badges when there are finished tasks or new mails, then decides
  /// whether the life and special gift packs appear.
  /// </summary>
  void RefreshMessageNotification()
  {
    if (newTask)
    {
      var taskCount = GameMain.task.taskFinishedCount;
      NGUITools.SetActive(newTask.gameObject, taskCount > 0);
    }
    if (newMail)
    {
      var mailCount = GameMain.mail.newMailCount;
      NGUITools.SetActive(newMail.gameObject, mailCount > 0);
    }

    var me = GameData.playerData;

    // life
    if (me.isInfiniteLifeForever)
    {
      me.isLifeGiftPackGet = true;
      me.SaveToLocal();
    }
    if (me.isLifeGiftPackGet)
    {
      NGUITools.SetActive(lifeGiftPack, false);
    }
    else
    {
      var gameConfig = GameData.gameConfig;
      // The life pack cycles. Once more than lifeGiftPackShowInterval seconds have passed since
      // the stamp, the stamp is reset to now and the pack shown again. Past
      // lifeGiftPackShowDuration it is hidden; within it, the pack shows with its countdown. With
      // duration 600 and interval 3600: shown with 05:00 left at 300 s, hidden at 1000 s,
      // restarted at 4000 s.
      var stampTime = new DateTime(me.lifeGiftPackShowTimeStamp);
      var nowTime = DateTime.UtcNow;
      var diffTime = nowTime - stampTime;
      if (diffTime.TotalSeconds > gameConfig.lifeGiftPackShowInterval)
      {
        me.lifeGiftPackShowTimeStamp = nowTime.Ticks;
        me.SaveToLocal();
        NGUITools.SetActive(lifeGiftPack, true);
        RefreshLifeGiftPackTimeLabel();
      }
      else if (diffTime.TotalSeconds > gameConfig.lifeGiftPackShowDuration)
      {
        NGUITools.SetActive(lifeGiftPack, false);
      }
      else
      {
        NGUITools.SetActive(lifeGiftPack, true);
        RefreshLifeGiftPackTimeLabel();
      }
    }
    // special
    if (me.isSpecialGiftPackGet)
    {
      NGUITools.SetActive(specialGiftPack, false);
    }
    else
    {
      NGUITools.SetActive(specialGiftPack, true);
    }
  }

  /// <summary>
  /// Polls both countdowns in throttled mode every frame. They accumulate RealTime.deltaTime, which
  /// is unscaled time.
  /// </summary>
  void Update()
  {
    RefreshLifeTimeStamp(false);
    RefreshLifeGiftPackTimeLabel(false);
  }

  /// <summary>
  /// From the bare hall, the panel is pushed on top. From another sub panel, that panel is backed
  /// out through BackToNormal and popped first, so only one sub panel sits above the hall.
  /// Requesting the panel already on top does nothing, and a null ui skips everything.
  /// </summary>
  public void OpenPanel(GameUI panel)
  {
    if (ui == null)
    {
      return;
    }

    var currentUI = ui.GetCurrentPanel();
    if (currentUI.Equals(typeof(HallUI).Name))
    {
      ui.PushAndActivePanel(panel.GetType().Name, false);
    }
    else if (currentUI.Equals(panel.GetType().Name) == false)
    {
      BackToNormal();
      ui.PopAndInactivePanel(currentUI);
      ui.PushAndActivePanel(panel.GetType().Name, false);
    }
  }

  /// <summary>
  /// Status is set after OpenPanel because OpenPanel may call BackToNormal, which ends by setting
  /// Normal. The right button column is hidden here and restored in BackToNormal.
  /// </summary>
  public void OpenRoleSelector()
  {
    if (status != Status.RoleSelector)
    {
      OpenPanel(rolePanel);
      HallController.Instance.OnEnterRoleSelector(true);
      status = Status.RoleSelector;
      normalBottom.gameObject.SetActive(true);
      readyBottom.gameObject.SetActive(false);
      rightButton.gameObject.SetActive(false);
    }
  }

  public void OpenRoleSelectorWithID(int roleID)
  {
    if (status != Status.RoleSelector)
    {
      // The role ID is set on the role panel before it opens. Nothing happens if the selector is
      // already open.
      rolePanel.showRoleID = roleID;
      OpenRoleSelector();
    }
  }

  public void OpenPetSelector()
  {
    if (status != Status.PetSelector)
    {
      OpenPanel(petPanel);
      status = Status.PetSelector;
    }
  }

  /// <summary>
  /// Restores the normal layout from the role selector or ready state, but only when the matching
  /// panel is on top of the stack. Otherwise it returns early and leaves status unchanged, so a
  /// panel pushed above it, such as the shop, does not reset it. Any other state simply becomes
  /// Normal.
  /// </summary>
  public void BackToNormal()
  {
    if (status == Status.RoleSelector)
    {
      if (ui.GetCurrentPanel().Equals(rolePanel.GetType().Name) == false)
      {
        return;
      }
      HallController.Instance.OnExitRoleSelector(true);
      normalBottom.gameObject.SetActive(true);
      readyBottom.gameObject.SetActive(false);
      rightButton.gameObject.SetActive(true);
      ui.ToggleEvent("EnablePlayButton");
    }
    if (status == Status.Ready)
    {
      if (ui.GetCurrentPanel().Equals(propPanel.GetType().Name) == false)
      {
        return;
      }
      normalBottom.gameObject.SetActive(true);
      readyBottom.gameObject.SetActive(false);
      rightButton.gameObject.SetActive(true);
    }
    status = Status.Normal;
  }

  /// <summary>
  /// Swaps in the ready bottom bar for the prop panel. Status is assigned after OpenPanel for the
  /// same reason as in OpenRoleSelector.
  /// </summary>
  public void OnReadyClick()
  {
    OpenPanel(propPanel);
    status = Status.Ready;
    normalBottom.gameObject.SetActive(false);
    readyBottom.gameObject.SetActive(true);
    rightButton.gameObject.SetActive(false);
  }

  /// <summary>
  /// Pushes the shop with PushPanel only when it is not already on top, then calls ShowShopPanel
  /// with the requested type either way.
  /// </summary>
  public void OpenShopPanel(string type)
  {
    var currentUI = ui.GetCurrentPanel();
    if (currentUI.Equals(typeof(ShopPanel).Name) == false)
    {
      ui.PushPanel(typeof(ShopPanel).Name);
    }
    shopPanel.ShowShopPanel(type);
  }

  public void OpenSettingPanel()
  {
    ui.PushAndActivePanel<SettingPanel>(false);
  }

  /// <summary>
  /// Restores the hall layout, then pops the top panel. The panel now on top is re-activated,
  /// except when the popped one was the shop.
  /// </summary>
  public void OnBackClick()
  {
    if (ui == null)
    {
      return;
    }
    BackToNormal();
    var panel = ui.GetCurrentPanel();
    ui.PopAndInactivePanel(panel);
    if (panel.Equals(typeof(ShopPanel).Name))
    {
      return;
    }
    ui.ActiveCurrentPanel(false);
  }

  /// <summary>
  /// Starting costs one life unless infinite life is active. With no lives, it opens the shop's
  /// can't-afford flow with itself as the retry callback. At full lives, the recovery timer starts
  /// now, because recovery is only counted below the maximum: 5 of 5 lives leaves 4, with the next
  /// one due one span from now.
  /// </summary>
  public void OnStartGameClick()
  {
    var me = GameData.playerData;
    var config = GameData.gameConfig;
    if (me.isInfiniteLifeForever || me.isInLifeInfinite)
    {
      // free
    }
    else
    {
      if (me.lifeCount <= 0)
      {
        ShopPanel.CanNotAfford(GameConfig.TradeType.Life, 1, OnStartGameClick);
        return;
      }
      if (me.lifeCount == config.lifeMaxCount)
      {
        me.lifeRecoverStamp = DateTime.UtcNow.Ticks;
      }
      me.lifeCount--;
      me.SaveToLocal();
    }
    GameMain.Instance.OnGameInit();
  }

  /// <summary>
  /// Called on each ShowPanel so no sub panel from a previous visit remains visible.
  /// </summary>
  void HideAllSubPanel()
  {
    NGUITools.SetActive(shopPanel.gameObject, false);
    NGUITools.SetActive(rankPanel.gameObject, false);
    NGUITools.SetActive(propPanel.gameObject, false);
    NGUITools.SetActive(rolePanel.gameObject, false);
    NGUITools.SetActive(petPanel.gameObject, false);
    NGUITools.SetActive(taskPanel.gameObject, false);
    NGUITools.SetActive(mailPanel.gameObject, false);
  }

  /// <summary>
  /// Assigns ui from UIController.Instance. If the login reward flag is unset, the daily reward
  /// panel opens first and the start-up ad follows only after it closes; otherwise the ad opens at
  /// once.
  /// </summary>
  void OnFirstEnterHall()
  {
    var me = GameData.playerData;
    ui = UIController.Instance;
    if (!me.loginRewardGet)
    {
      var panel = ui.PushAndActivePanel<DailyRewardPanel>(false);
      panel.SetCloseCallback(() =>
      {
        StartCoroutine(ShowStartUpNextFrame());
      });
    }
    else
    {
      ui.PushAndActivePanel<StartUpAD>(false);
    }
  }

  /// <summary>
  /// Defers pushing the ad until the end of the frame in which the reward panel's close callback
  /// ran.
  /// </summary>
  IEnumerator ShowStartUpNextFrame()
  {
    yield return new WaitForEndOfFrame();
    ui.PushAndActivePanel<StartUpAD>(false);
  }
}
