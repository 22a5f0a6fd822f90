/*
 * Runs the rocket dash skill as a per-frame state machine in Update. SkillStart only sets step to
 * SkillInit; the next Update sets up the role, effects and audio. The skill then repeats
 * dash-and-linger turns between random points on alternating sides, lands, and calls
 * skillCtrl.OnSkillEnd. BuildSkillRule derives the turn count and turn length from the runtime
 * dash distance. Steps chain within one frame through goto case, and the movement steps finish in
 * MissileRotate to spin the body. GameTime.skillTimeScale is raised for the run and set back to 1
 * at SkillEnd and in OnReset.
 */
using UnityEngine;

public class PlayerSkill_Dash : PlayerSkillBase {
    public Transform body;
    public Transform missileBody;
    public Transform missileFire;
    public Transform rootBone;
    public AudioSource audioSource;
    public AudioClip audioStart;
    public AudioClip audioLoop;

    public MeshRenderer meshRenderer;
    public Material normalMaterial;
    public Material deathMaterial;

    private ParticleSystem[] missileFireParticle;

    private int turnCount;
    private int nowTurnCount;
    private Vector3 nowVelocity;
    private Vector3 dashTarget;
    private Vector3 lingerTarget;
    private Vector3 targetPos;
    private bool isDeathDash;

    private SkillStep step;
    private enum SkillStep {
        Idle,
        SkillInit,
        MissileStartDash,
        MissileDashing,
        MissileStartLinger,
        MissileLingering,
        MissileStartLand,
        MissileLanding,
        MissileRotate,
        SkillRunEnd,
        SkillEnd
    }

    private float passTime;
    public float skillSpeedUp = 1f;

    public float rotateSpeed = 360f;
    public string roleAnimName = "Rocket";
    public float skillTime = 6f;
    public float turnMinTime = 2f;  // 最小修正时间
    private float realTurnTime = 2f;    // 实际修正时间，回合数不足时温和增加
    /// <summary>
    /// Dash area as x, y, width, height. The defaults give x in 40..50 and y in 100..200 before the
    /// side flip.
    /// </summary>
    public Rect playRect = new Rect(40f, 100f, 10f, 100f);

    public float dashSmoothTime = 1f;
    public float dashMaxSpeed = 80f;
    public float lingerSmoothTime = 2f;
    public float lingerMaxSpeed = 40f;

    public Vector3 landTarget = new Vector3(55f, 28f, -5f);
    public Vector3 deathLandTarget = new Vector3(0f, 50f, -5f);
    public float landSmoothTime = 2f;
    public float landMaxSpeed = 40f;
    public float landReserveTime = 0.5f;



    public override void OnInit() {
        base.OnInit();
        if (missileFire) {
            // Cached once so that SkillInit can clear and restart every fire particle.
            missileFireParticle = missileFire.GetComponentsInChildren<ParticleSystem>();
        }

        if (!audioSource) {
            audioSource = GetComponent<AudioSource>();
        }
        if (audioSource) {
            AudioCenter.RegisterSoundAudio(audioSource);

            // The loop clip is preloaded and set to loop. The same source is passed to the
            // rocket_loop sound and stopped at SkillEnd.
            audioSource.clip = audioLoop;
            audioSource.loop = true;
        }
    }

    public override void SkillStart() {
        step = SkillStep.SkillInit;
        base.SkillStart();
    }

    public override void OnGameInit() {
        // Resets first, so a new game starts with step Idle, time scale 1 and the object inactive.
        OnReset();
        base.OnGameInit();
    }

    public override void OnReset() {
        step = SkillStep.Idle;
        GameTime.skillTimeScale = 1f;
        base.OnReset();
    }

    void Update() {
        switch (step) {
            case SkillStep.SkillInit:
                GameTime.skillTimeScale = skillSpeedUp;
                passTime = 0f;
                playerTrans.localScale = Vector3.one;
                // Attaches the role body to this skill's rootBone and resets its transform before
                // the role animation (default "Rocket") plays.
                player.playerBody.role.SetBodyRoot(rootBone);
                player.playerBody.role.ResetTransform();
                player.playerBody.role.OnDashSkillStart();
                player.playerBody.role.Play(roleAnimName);
                player.playerBody.HideShadow(true);

                player.playerBase.DisableMove(true);
                player.playerEffect.PlayEffect("SkillOn");
                if (missileBody) {
                    missileBody.gameObject.SetActive(true);
                }
                if (missileFire) {
                    missileFire.gameObject.SetActive(true);
                }
                if (missileFireParticle != null) {
                    for (int i = 0; i < missileFireParticle.Length; i++) {
                        missileFireParticle[i].Clear();
                        missileFireParticle[i].Play();
                    }
                }
                AudioCenter.PlaySound("rocket_start", audioStart);
                AudioCenter.PlaySound("rocket_loop", audioLoop, audioSource);

                GameEffect.Instance.Play("SpeedUpLine");

                // Velocity carries over between the dash and landing SmoothDamp calls and is
                // zeroed only here.
                nowVelocity = Vector3.zero;
                BuildSkillRule();
                nowTurnCount = 0;
                if (isDeathDash) {
                    meshRenderer.material = deathMaterial;
                } else {
                    meshRenderer.material = normalMaterial;
                }
                step = SkillStep.MissileStartDash;
                break;
            case SkillStep.MissileStartDash:
                nowTurnCount++;
                // Once all turns are used, this jumps straight to landing in the same frame. With
                // turnCount 0 the very first pass lands.
                if (nowTurnCount > turnCount) {
                    goto case SkillStep.MissileStartLand;
                }
                passTime = 0f;
                dashTarget.x = Random.Range(playRect.xMin, playRect.xMax);
                dashTarget.y = Random.Range(playRect.yMin, playRect.yMax);
                dashTarget.z = playerTrans.localPosition.z;
                // Puts the target on the far side of x 0, so each turn crosses over: from x 45 the
                // next target lies in -50..-40.
                if (playerTrans.localPosition.x > 0f) {
                    dashTarget.x *= -1f;
                }
                step = SkillStep.MissileDashing;
                // Movement starts next frame; this frame only spins the body.
                goto case SkillStep.MissileRotate;
            case SkillStep.MissileDashing:
                passTime += GameTime.deltaTime;
                Vector3 position = playerTrans.localPosition;
                position = Vector3.SmoothDamp(position, dashTarget, ref nowVelocity, dashSmoothTime, dashMaxSpeed);
                playerTrans.localPosition = position;
                Vector3 difference = dashTarget - position;
                // Coming within 5 units counts as arrived. passTime is not reset here, so
                // lingering only fills what is left of realTurnTime after the dash.
                if (difference.magnitude < 5f) {
                    step = SkillStep.MissileStartLinger;
                }
                goto case SkillStep.MissileRotate;
            case SkillStep.MissileStartLinger:
                goto case SkillStep.MissileLingering;
            case SkillStep.MissileLingering:
                passTime += GameTime.deltaTime;
                if (passTime >= realTurnTime) {
                    step = SkillStep.MissileStartDash;
                }
                goto case SkillStep.MissileRotate;
            case SkillStep.MissileStartLand:
                passTime = 0f;
                if (isDeathDash) {
                    targetPos = deathLandTarget;
                } else {
                    targetPos = landTarget;
                    // landTarget x is forced positive, then negated when the player is right of 0.
                    // With the default (55, 28), a player at x 45 lands at (-55, 28).
                    if (targetPos.x < 0f) {
                        targetPos.x *= -1f;
                    }
                    if (playerTrans.localPosition.x > 0f) {
                        targetPos.x *= -1f;
                    }
                }
                
                step = SkillStep.MissileLanding;
                // Unlike a dash, landing moves in this same frame.
                goto case SkillStep.MissileLanding;
            case SkillStep.MissileLanding:

                passTime += GameTime.deltaTime;
                Vector3 landPosition = playerTrans.localPosition;
                landPosition = Vector3.SmoothDamp(landPosition, targetPos, ref nowVelocity, landSmoothTime, landMaxSpeed);
                playerTrans.localPosition = landPosition;
                Vector3 landDifference = targetPos - landPosition;
                if (landDifference.magnitude < 5f) {
                    step = SkillStep.SkillEnd;
                }
                goto case SkillStep.MissileRotate;
            case SkillStep.MissileRotate:
                if (body) {
                    // The spin uses Time.deltaTime, while the moves use GameTime.deltaTime.
                    body.Rotate(0f, rotateSpeed*Time.deltaTime, 0f, Space.Self);
                }
                break;
            case SkillStep.SkillEnd:
                GameTime.skillTimeScale = 1f;
                UnitBase hitUnit = SceneBuild.CreateUnit("UnitSkillEffect", "left#missile");
                if (hitUnit) {
                    hitUnit.transform.localPosition = playerTrans.localPosition;
                    hitUnit.Play();
                }

                if (audioSource) {
                    audioSource.Stop();
                }

                player.playerBody.role.OnDashSkillEnd();
                player.playerBase.DisableMove(false);
                player.playerEffect.PlayEffect("SkillOff");
                GameEffect.Instance.Stop("SpeedUpLine");
                // Climb direction follows the landing side. The default deathLandTarget has x 0,
                // so a death dash sets ClimbRight.
                if (targetPos.x > 0f) {
                    player.status = GamePlayer.PlayerStatus.ClimbLeft;
                } else {
                    player.status = GamePlayer.PlayerStatus.ClimbRight;
                }
                if (skillCtrl != null) {
                    skillCtrl.OnSkillEnd(this);
                }

                // Returning to Idle makes later Updates do nothing until SkillStart.
                step = SkillStep.Idle;
                break;
        }
    }

    void OnTriggerEnter2D(Collider2D collider) {
        UnitEnemy enemy = collider.GetComponent<UnitEnemy>();
        if (enemy == null) {
            return;
        }
        // Any collider carrying UnitEnemy is attacked, with false as the second argument.
        player.Attack(enemy, false);
    }

    private void BuildSkillRule() {
        // Worked example: dashDistance 252 gives skillTime 6. With the default landReserveTime,
        // delayTime is 5.5, turnCount is floor(5.5 / 2) = 2, and realTurnTime is 2.75, so the two
        // turns stretch evenly to fill the time.
        skillTime = GameData.runtimeData.dashDistance / 42f;

        isDeathDash = GameData.runtimeData.isDieAfterDash;

        float delayTime = skillTime - landReserveTime;
        turnCount = Mathf.FloorToInt(delayTime / turnMinTime);

        realTurnTime = delayTime / turnCount;
    }
}
