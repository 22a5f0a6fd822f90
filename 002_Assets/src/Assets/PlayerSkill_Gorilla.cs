/*
 * Runs a timed skill as a per-frame state machine. SkillStart arms it, and the next Update takes
 * over the player's body. BuildSkillRule then turns the configured skill time into a queue of
 * timing, jump and run events. Update pulls these events one at a time. Each jump hands movement
 * to a JumpTween, whose landing callback moves the machine on, and each run segment lasts until
 * the deadline recorded for its time slot. When the queue is empty, the player's movement, time
 * scale and climbing side are restored and the skill controller is told the skill ended.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSkill_Gorilla : PlayerSkillBase
{
    // Used to store a event to play the animation
    [System.Serializable]
    public class SkillEvent
    {
        /// <summary>
        /// RecordTime carries a duration in time; Jump and Run leave it at zero and do not read it.
        /// </summary>
        public enum Type
        {
            Jump,
            Run,
            RecordTime,
        }

        public Type type;
        public float time;

        // Constructor
        public SkillEvent(Type type, float time = 0f)
        {
            this.type = type;
            this.time = time;
        }
    }

    [System.Serializable]
    public class SkillRuleData
    {
        public float timeSplit;       // The time range to use following jumpCount count of jumpping
        /// <summary>
        /// Compared against an int loop counter in BuildSkillRuleCmd, so a fractional value such as
        /// 2.5 yields three jumps.
        /// </summary>
        public float jumpCount;
    }

    /// <summary>
    /// GorillaJumpWait does nothing by itself; it is left only when the JumpTween notify callback
    /// set in OnInit switches to GorillaJumpLand.
    /// </summary>
    private enum SkillStep
    {
        Idle = 0,
        SkillInit,
        NextEvent,
        GorillaJump,
        GorillaJumpWait,
        GorillaJumpLand,
        GorillaWait,
        GorillaWaitNextJump,
        GorillaRun,
        GorillaRunWait,
        SkillEnd,
    }

    public float skillSpeedUp = 1f;

    public SkillAnimation anim;
    public Transform rootBone;
    public GameObject shadow;

    public AudioClip soundStart;
    public AudioClip soundJump;
    public AudioClip soundLand;
    public AudioClip soundRun;
    public AudioSource audioSource;

    /// <summary>
    /// In the player's local space, xMin and xMax bound each jump horizontally and yMax is its top;
    /// with these defaults x runs from -48 to 48 and y from 28 to 128.
    /// </summary>
    public Rect jumpRect = new Rect(-48f, 28f, 96f, 100f);
    public float jumpTime = 1.6f;

    public float shakeWaitTime = 0.5f;
    public float shakeMin = 4f;
    public float shakeMax = 8f;
    public float shakeTime = 0.5f;

    public float skillTime = 6f;

    public SkillRuleData[] rule;

    private SkillStep step = SkillStep.Idle;
    /// <summary>
    /// Absolute GameTime.unityTime at which the current run segment ends, set when a RecordTime
    /// event is read.
    /// </summary>
    private float timeRecord;
    private float passTime;
    /// <summary>
    /// Last id passed to anim.Play; id 0 is the run animation and higher ids are jump animations.
    /// </summary>
    private int nowAnimID;

    private JumpTween jumpTween;
    private bool toLeft = false;
    private bool isFirstJump = true;

    private Queue<SkillEvent> eventQue = new Queue<SkillEvent>();

    override public void OnInit()
    {
        base.OnInit();

        // The tween's landing callback is what moves the machine out of GorillaJumpWait.
        jumpTween = GetComponent<JumpTween>();
        if (jumpTween)
        {
            jumpTween.target = playerTrans;
            jumpTween.notify = () =>
            {
                step = SkillStep.GorillaJumpLand;
            };
        }

        if (anim)
        {
            anim.Init();
        }

        if (!audioSource)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource)
        {
            AudioCenter.RegisterSoundAudio(audioSource);
            // Looping keeps the run sound going until GorillaRunWait stops the source.
            audioSource.loop = true;
        }
    }

    override public void SkillStart()
    {
        // Only sets the step; the actual setup runs on the next Update.
        step = SkillStep.SkillInit;

        // 金刚次数
        GameData.runtimeData.gorillaSkillCount++;

        base.SkillStart();
    }

    override public void OnGameInit()
    {
        OnReset();
        base.OnGameInit();
    }

    override public void OnReset()
    {
        step = SkillStep.Idle;
        GameTime.skillTimeScale = 1f;
        LoadLevelConfig();
        base.OnReset();
    }

    private void LoadLevelConfig()
    {
        GameRole.Data roleData = GameMain.role.selectedRoleData;
        if (roleData == null)
        {
            // Fallback duration when no role is selected; the runtime addition below is applied to
            // either value.
            skillTime = 5f;
        }
        else
        {
            skillTime = roleData.lvData.gorillaSkillTime;
        }

        skillTime = GameData.runtimeData.GorillaSkillWithAddition(skillTime);
    }

    void Update()
    {
        switch (step)
        {
            case SkillStep.SkillInit:
                GameTime.skillTimeScale = skillSpeedUp;

                passTime = 0f;
                isFirstJump = true;

                // Takes over the player: the body is reparented under rootBone, movement is
                // disabled and the role's animation manager is handed to the skill animation.
                player.playerBody.role.SetBodyRoot(rootBone);
                
                player.playerBody.role.ResetTransform();
                player.playerBody.role.OnGorillaSkillStart();
                player.playerBody.HideShadow(true);
                player.playerBase.DisableMove(true);
                player.playerEffect.PlayEffect("SkillOn");

                AnimationManager roleAnim = player.playerBody.role.animationManager;
                anim.SetPlayerAnimationManager(roleAnim);

                // True when the player starts right of centre; GorillaJump inverts it before every
                // jump, so a player starting at x > 0 makes the first jump with toLeft false.
                toLeft = playerTrans.localPosition.x > 0f;

                if (shadow)
                {
                    shadow.SetActive(false);
                }

                // The queue is rebuilt from skillTime at every start, so a duration changed by
                // LoadLevelConfig takes effect on the next use.
                BuildSkillRule(skillTime);

                AudioCenter.PlaySound("gorilla_start", soundStart);

                step = SkillStep.NextEvent;
                break;

            case SkillStep.NextEvent:
                SkillEvent cmd = GetNextEvent();
                if (cmd == null)
                {
                    // An empty queue ends the skill in this same frame.
                    goto case SkillStep.SkillEnd;
                }

                switch (cmd.type)
                {
                    case SkillEvent.Type.RecordTime:
                        {
                            // The deadline is fixed when the slot starts, so the slot's jumps and
                            // landing pauses use up part of it and the following run only fills
                            // what is left; if the jumps overran, GorillaRunWait ends on its first
                            // check.
                            timeRecord = cmd.time + GameTime.unityTime;
                            step = SkillStep.NextEvent;
                        }
                        break;
                    case SkillEvent.Type.Jump:
                        step = SkillStep.GorillaJump;
                        break;
                    case SkillEvent.Type.Run:
                        step = SkillStep.GorillaRun;
                        break;
                }
                // Re-entering Update starts the chosen step in this same frame; consecutive
                // RecordTime events are chained through this recursion.
                Update();     // Call update to start playing the next command 
                break;

            case SkillStep.GorillaJump:
                // Each jump switches side, so jumps alternate between the two horizontal edges of
                // jumpRect.
                toLeft = !toLeft;

                PlayAnimation(true);
                InitJumpTween();
                
                // Do not play effect, when it's the first time jump 
                if (!isFirstJump)
                {
                    PlayJumpEffect();
                }
                isFirstJump = false;

                AudioCenter.PlaySound("gorilla_jump", soundJump);

                // Turn the direction to face
                Vector3 facingScale = playerTrans.localScale;
                // The x scale is made positive first and then negated for toLeft, so the new
                // facing never depends on the previous sign.
                if (facingScale.x < 0)
                {
                    facingScale.x = -facingScale.x;
                }

                if (toLeft)
                {
                    facingScale.x = -facingScale.x;
                }

                playerTrans.localScale = facingScale;

                if (shadow)
                {
                    shadow.SetActive(false);
                }

                step = SkillStep.GorillaJumpWait;
                break;

            case SkillStep.GorillaJumpWait:
                break;

            // Reached through the JumpTween notify callback once the jump lands.
            case SkillStep.GorillaJumpLand:
                PlayLandEffect();
                AudioCenter.PlaySound("gorilla_land", soundJump);

                if (shadow)
                {
                    shadow.SetActive(true);
                }

                game.gameCamera.CameraShake(shakeMin, shakeMax, shakeTime);
                // Skill-scaled time is frozen during the landing shake; GorillaWait counts with
                // Time.deltaTime, so its wait still runs out after shakeWaitTime.
                GameTime.skillTimeScale = 0f;

                passTime = 0;
                step = SkillStep.GorillaWait;
                break;

            case SkillStep.GorillaWait:
                passTime += Time.deltaTime;

                if (passTime >= shakeWaitTime)
                {
                    GameTime.skillTimeScale = skillSpeedUp;
                    step = SkillStep.GorillaWaitNextJump;
                }
                break;

            case SkillStep.GorillaWaitNextJump:
                // Moves the player by the world translate each frame until it is back at y 28 or
                // lower, the default bottom of jumpRect, before the next event is read.
                playerTrans.Translate(GameController.gWorldTranslate);

                if (playerTrans.localPosition.y <= 28f)
                {
                    step = SkillStep.NextEvent;
                }
                break;

            case SkillStep.GorillaRun:
                PlayAnimation(false);

                AudioCenter.PlaySound("gorilla_run", soundRun, audioSource);

                step = SkillStep.GorillaRunWait;
                break;

            case SkillStep.GorillaRunWait:
                // timeRecord was set by the RecordTime event queued before this run.
                if (GameTime.unityTime >= timeRecord)
                {
                    audioSource.Stop();
                    step = SkillStep.NextEvent;
                }
                break;

            case SkillStep.SkillEnd:
                player.playerBase.DisableMove(false);

                player.playerBody.role.OnGorillaSkillEnd();
                player.playerEffect.PlayEffect("SkillOff");

                GameTime.skillTimeScale = 1f;

                // The direction of the last jump picks which side the player climbs after the
                // skill.
                if (toLeft)
                {
                    player.status = GamePlayer.PlayerStatus.ClimbLeft;
                }
                else
                {
                    player.status = GamePlayer.PlayerStatus.ClimbRight;
                }

                if (this.skillCtrl != null)
                {
                    skillCtrl.OnSkillEnd(this);
                }

                step = SkillStep.Idle;
                break;
        }
    }

    /// <summary>
    /// Any UnitEnemy entering this trigger is attacked, whatever the current step.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider)
    {
        UnitEnemy enemy = collider.gameObject.GetComponent<UnitEnemy>();
        if (enemy == null)
        {
            return;
        }

        player.Attack(enemy, false);
    }

    #region Skill Control

    private void PlayLandEffect()
    {
        // The landing effect's side prefix follows toLeft, while PlayJumpEffect uses the opposite
        // side; both keep their spawned x and take the player's world y.
        string skillName = toLeft ? "left#gorilla_land" : "right#gorilla_land";
        UnitBase unit = SceneBuild.CreateUnit("UnitSkillEffect", skillName);
        if (unit)
        {
            Vector3 effectPos = unit.transform.position;
            effectPos.y = playerTrans.position.y;
            unit.transform.position = effectPos;
            unit.Play();
        }
    }

    private void PlayJumpEffect()
    {
        string skillName = toLeft ? "right#gorilla_jump" : "left#gorilla_jump";
        UnitBase unit = SceneBuild.CreateUnit("UnitSkillEffect", skillName);
        if (unit)
        {
            Vector3 effectPos = unit.transform.position;
            effectPos.y = playerTrans.position.y;
            unit.transform.position = effectPos;
            unit.Play();
        }
    }

    private void InitJumpTween()
    {
        if (!jumpTween)
            return;

        if (!toLeft)        // If move to left
        {
            jumpTween.reverseX = true;

            Vector3 pos = playerTrans.localPosition;
            // The rect runs from jumpRect.xMin to the player's x, and from its y up to
            // jumpRect.yMax; for a player at (40, 28) this gives x -48, y 28, width 88, height
            // 100.
            jumpTween.rect.Set(jumpRect.xMin, pos.y, pos.x - jumpRect.xMin, jumpRect.yMax - pos.y);
        }
        else
        {
            jumpTween.reverseX = false;

            Vector3 pos = playerTrans.localPosition;
            // Mirror case, from the player's x to jumpRect.xMax; for a player at (-40, 28) this
            // gives x -40, y 28, width 88, height 100.
            jumpTween.rect.Set(pos.x, pos.y, jumpRect.xMax - pos.x, jumpRect.yMax - pos.y);
        }

        jumpTween.time = jumpTime;
        // Stop before Play restarts the tween from the new rect even if a previous jump is still
        // running.
        jumpTween.Stop();
        jumpTween.Play();
    }

    private void PlayAnimation(bool isJump)
    {
        if (!anim)
            return;

        // Already playing the run animation : return;
        if (!isJump && nowAnimID == 0)
            return;

        // A jump picks a random animation
        int animId = 0;         // by default
        if (isJump)
        {
            // Integer Random.Range excludes its upper bound, so jumps use ids 1 to
            // animations.Length - 1 and never id 0.
            animId = Random.Range(1, anim.animations.Length);
        }

        nowAnimID = animId;
        anim.Play(animId, false, false);
    }

    /// <summary>
    /// Splits the time greedily: each rule, in array order, is used as often as the remaining time
    /// covers its timeSplit (i-- retries the same rule), and the remainder becomes a final run.
    /// Example with time 6 and rules {2.5 s, 2 jumps}, {1 s, 1 jump}: the first rule is used twice
    /// (6 to 3.5 to 1) and the second once (1 to 0). RecordTime 0 and Run then close the queue.
    /// </summary>
    private void BuildSkillRule(float time)
    {
        if (rule.Length <= 0)
        {
            return;
        }

        eventQue.Clear();

        for (int i = 0; i < rule.Length; i++)
        {
            if (time >= rule[i].timeSplit)
            {
                BuildSkillRuleCmd(rule[i]);

                time -= rule[i].timeSplit;
                i--;
            }
        }

        // Last set is to run
        eventQue.Enqueue(new SkillEvent(SkillEvent.Type.RecordTime, time));
        eventQue.Enqueue(new SkillEvent(SkillEvent.Type.Run));
    }

    private void BuildSkillRuleCmd(SkillRuleData data)
    {
        // The slot's deadline comes first, so its jumps and its run share timeSplit.
        eventQue.Enqueue(new SkillEvent(SkillEvent.Type.RecordTime, data.timeSplit));

        for (int i = 0; i < data.jumpCount; i++)
        {
            eventQue.Enqueue(new SkillEvent(SkillEvent.Type.Jump));
        }

        eventQue.Enqueue(new SkillEvent(SkillEvent.Type.Run));
    }

    private SkillEvent GetNextEvent()
    {
        if (eventQue.Count <= 0)
        {
            return null;
        }

        return eventQue.Dequeue();
    }
    #endregion
}
