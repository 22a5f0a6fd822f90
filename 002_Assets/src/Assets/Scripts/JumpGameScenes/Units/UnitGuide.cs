/*
 * A tutorial trigger. InitArgs turns an integer into a guide type. On Play, the four hint types
 * show a GreenHandUI hint and freeze Time.timeScale, while LockControl and UnlockControl only
 * change player control and remove the unit at once. Update counts unscaled time, so it keeps
 * running while the game is frozen. After showTime, a press hides the hint, restores the saved
 * time scale and removes the unit.
 */
using UnityEngine;

public class UnitGuide : UnitBase
{
    public enum GuideType
    {
        TouchGuide,
        KillGuide,
        SkillGuide,
        CoinGuide,
        /// <summary>
        /// These values are set explicitly, so InitArgs needs "10" or "11" to select them.
        /// </summary>
        LockControl = 10,
        UnlockControl = 11,
    }

    public float showTime = 3f;
    private GreenHandUI greenHandUI;
    private GuideType type;
    private float passTime;

    private float oldTimeScale = 1f;

    protected override void Init()
    {
        UIController ui = UIController.Instance;
        this.greenHandUI = ui.GetUIScript<GreenHandUI>(null);

        base.Init();
    }

    public override void Play()
    {
        base.Play();
        // The current time scale is saved before it is set to 0, so Update can restore it later,
        // for example 1 when no slow motion was active.
        this.oldTimeScale = Time.timeScale;
        switch (this.type)
        {
            case GuideType.TouchGuide:
                this.greenHandUI.ShowTouchGuide();
                Time.timeScale = 0f;
                break;

            case GuideType.KillGuide:
                this.greenHandUI.ShowKillGuide();
                Time.timeScale = 0f;
                break;

            case GuideType.SkillGuide:
                this.greenHandUI.ShowSkillGuide();
                Time.timeScale = 0f;
                break;

            case GuideType.CoinGuide:
                this.greenHandUI.ShowCoinGuide();
                Time.timeScale = 0f;
                break;

            case GuideType.LockControl:
                GamePlayer.Instance.LockControl();
                SceneBuild.Instance.DestroyUnit(this.transform);
                break;

            case GuideType.UnlockControl:
                GamePlayer.Instance.ReleaseControl();
                SceneBuild.Instance.DestroyUnit(this.transform);
                break;
        }
        this.passTime = 0f;
    }

    void Update()
    {
        // unscaledDeltaTime keeps counting while timeScale is 0. Scaled time would never reach
        // showTime.
        this.passTime += Time.unscaledDeltaTime;
        if (this.passTime < this.showTime)
        {
            return;
        }

        // A held mouse button or any active touch counts, so a press that began before showTime
        // still dismisses the hint once showTime passes.
        if (Input.GetMouseButton(0) || Input.touchCount > 0)
        {
            // hide tips
            switch (this.type)
            {
                case GuideType.TouchGuide:
                    this.greenHandUI.HideTouchGuide();
                    // send touch
                    GamePlayer.Instance.SendTouch();
                    Time.timeScale = this.oldTimeScale;
                    break;

                case GuideType.KillGuide:
                    this.greenHandUI.HideKillGuide();
                    // send touch
                    GamePlayer.Instance.SendTouch();
                    Time.timeScale = this.oldTimeScale;
                    break;

                // SkillGuide does not call SendTouch, so the press that dismisses it is not passed
                // on to the player.
                case GuideType.SkillGuide:
                    this.greenHandUI.HideSkillGuide();
                    Time.timeScale = this.oldTimeScale;
                    break;

                case GuideType.CoinGuide:
                    this.greenHandUI.HideCoinGuide();
                    // send touch
                    GamePlayer.Instance.SendTouch();
                    Time.timeScale = this.oldTimeScale;
                    break;
            }

            // remove
            SceneBuild.Instance.DestroyUnit(this.transform);
        }
    }

    #region initialization
    public override void InitArgs(string args)
    {
        // Convert.ToInt32 gives 0 (TouchGuide) for null and throws on non-numeric text. A number
        // with no matching case shows nothing in Play, and the unit is removed only after showTime
        // on the next press.
        this.type = (GuideType)System.Convert.ToInt32(args);
    }
    #endregion
}
