/*
 * Drives a timed flight skill as a per-frame state machine started by SkillStart. On its first
 * Update the player's body is taken over, and BuildSkillRule picks one of three fly animations
 * from the skill time, leaving the rest of that time as a glide phase. While gliding and flying,
 * the player moves in a straight line to moveTarget at moveSpeed, and the glide now and then plays
 * an extra action animation. The skill ends when the fly animation stops playing, which restores
 * time scale and movement and sets the climbing side.
 */
using UnityEngine;

public class PlayerSkill_Phoenix : PlayerSkillBase {

	private enum SkillStep
	{
		Idle = 0,
		SkillInit,
		PhoenixCenterMove,
        PhoenixGlide,
        PhoenixGlideWait,
        PhoenixFly,
        PhoenixFlyWait,
        SkillEnd
	}
	
	public float skillSpeedUp = 2f;
	
	public SkillAnimation anim;
    public Transform rootBone;
    public GameObject PhoenixBody;
    public BoxCollider2D PhoenixBox;
    public Transform PhoenixTrans;
	
	public bool doFlip = false;

    public PhoenixStrikeEffect strikeEffect;
	
	public Vector3 moveTarget = Vector3.zero;
	public float moveSpeed = 50f;
	/// <summary>
	/// Recomputed in PhoenixGlide from the distance to moveTarget; the 1 here is only a starting
	/// value.
	/// </summary>
	private float moveTime = 1f;
	private Vector3 moveDelta = Vector3.zero;
	
	public AudioClip flySound;
	
	public float skillTime = 5f;
    public float timeUseAnim1 = 5f;
    public float timeAnim1 = 4.5f;
    public float timeUseAnim2 = 8f;
    public float timeAnim2 = 7.5f;
    public float timeUseAnim3 = 10.5f;
    public float timeAnim3 = 10f;

    public float actionInterval = 0.6f;
    /// <summary>
    /// Chance, from 0 to 1, that each actionInterval checkpoint plays GlideAction.
    /// </summary>
    public float actionPercent = 0.6f;
    private float actionCheck;
	
	/// <summary>
	/// Seconds to glide before the fly animation, set by BuildSkillRule.
	/// </summary>
	private float glideTime;
    private string circleAnim;

	private SkillStep step = SkillStep.Idle;

	private float passTime;
	private bool inMove = false;
    private float movePass;

    override public void OnInit()
    {
        base.OnInit();

		if (anim)
		{
			anim.Init();
		}

        PhoenixSkillBox box = GetComponentInChildren<PhoenixSkillBox>();
        if (box)
        {
            // Trigger hits on the child box reach the same attack handler as this object's own
            // trigger.
            box.callbackTriggerEnter = OnTriggerEnter2D;
        }
    }

    override public void SkillStart()
    {
        step = SkillStep.SkillInit;
        
        // 凤凰次数
        GameData.runtimeData.phoenixSkillCount++;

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
            skillTime = 5f;
        }
        else
        {
            skillTime =  roleData.lvData.phoenixSkillTime;
        }

        skillTime = GameData.runtimeData.PhoenixSkillWithAddition(skillTime);
    }

	// Update is called once per frame
	void Update () {
		switch (step)
		{
		case SkillStep.SkillInit:
            GameTime.skillTimeScale = skillSpeedUp;

			// Forces a positive x scale; for a flipped skill, SkillEnd then sets ClimbLeft.
			if (doFlip)
			{
                Vector3 skillScale = playerTrans.localScale;
				if (skillScale.x < 0)
				{
                    skillScale.x = -skillScale.x;
				}
                playerTrans.localScale = skillScale;
			}				
			
            player.playerBody.role.SetBodyRoot(rootBone);
            player.playerBody.role.ResetTransform();
            player.playerBody.role.OnPhoenixSkillStart();
            player.playerBody.HideShadow(true);
            player.playerBase.DisableMove(true);
            player.playerEffect.PlayEffect("PhoenixSkillOn");
            player.playerEffect.PlayEffect("SkillOn");

            GameEffect.Instance.Play("SpeedUpLine");
			
			AnimationManager roleAnim = player.playerBody.role.animationManager;
			anim.SetPlayerAnimationManager(roleAnim);

            BuildSkillRule(skillTime);

			// No step ever sets PhoenixCenterMove; it serves only as a shared tail reached by goto
			// from the glide and fly waits.
			step = SkillStep.PhoenixGlide;
			break;

        case SkillStep.PhoenixGlide:
			if (anim)
			{
				anim.Play("Glide", false, false);
			}
			
			passTime = 0;
            actionCheck = 0f;

            // The first action check comes one interval into the glide.
            actionCheck += actionInterval;

			moveDelta = moveTarget - playerTrans.localPosition;
			// Example: a target 50 units away at moveSpeed 50 gives a moveTime of 1 s.
			moveTime = moveDelta.magnitude / moveSpeed;
			inMove = true;
            movePass = 0f;

            step = SkillStep.PhoenixGlideWait;
			break;

        case SkillStep.PhoenixGlideWait:
			passTime += Time.deltaTime;

            if (passTime >= actionCheck)
            {
                actionCheck += actionInterval;

                // An action starts only if at least one interval of glide remains; with glideTime
                // 1 and interval 0.6, the check at 0.6 s finds 0.4 s left and skips.
                if ((glideTime - passTime) >= actionInterval && (Random.Range(0f, 1f) < actionPercent) && anim)
                {
                    anim.Play("GlideAction", false, false);
                    anim.Play("Glide", false, true);
                }
            }

			if (passTime >= glideTime)
			{
				step = SkillStep.PhoenixFly;
			}
			// Falls through to the shared movement code so the player keeps moving while gliding.
			goto case SkillStep.PhoenixCenterMove;

		case SkillStep.PhoenixFly:
			if (anim)
			{
                anim.Play(circleAnim, true, false);
			}

            if (strikeEffect)
            {
                strikeEffect.Play();
            }

            AudioCenter.PlaySound("phoenix_fly", flySound);

			passTime = 0f;
			step = SkillStep.PhoenixFlyWait;
			break;

		case SkillStep.PhoenixFlyWait:
			passTime += Time.deltaTime;

			// The end of the fly animation is what ends the skill.
			if (anim && !anim.IsPlaying())
			{
				goto case SkillStep.SkillEnd;
			}
			goto case SkillStep.PhoenixCenterMove;

		case SkillStep.PhoenixCenterMove:

			if (inMove)
			{
                movePass += Time.deltaTime;
                // Linear approach from the start position: halfway through a 1 s move the player
                // is halfway there, and Mathf.Max holds it on moveTarget once movePass passes
                // moveTime.
                playerTrans.localPosition = moveTarget - moveDelta * Mathf.Max(0, 1f - movePass / moveTime);

                if (movePass >= moveTime)
				{
                    inMove = false;
				}
			}
			
			break;

		case SkillStep.SkillEnd:
            player.playerBase.DisableMove(false);
            GameTime.skillTimeScale = 1f;
            GameEffect.Instance.Stop("SpeedUpLine");
            
            player.playerEffect.PlayEffect("SkillOff");
            player.playerBody.role.OnPhoenixSkillEnd();

            // Without doFlip, the climbing side is swapped based on the current status; any other
            // status is kept.
            if (doFlip)
            {
                player.status = GamePlayer.PlayerStatus.ClimbLeft;
            }
            else if (player.status == GamePlayer.PlayerStatus.ClimbLeft || player.status == GamePlayer.PlayerStatus.JumpRight)
            {
                player.status = GamePlayer.PlayerStatus.ClimbRight;
            }
            else if (player.status == GamePlayer.PlayerStatus.ClimbRight || player.status == GamePlayer.PlayerStatus.JumpLeft)
            {
                player.status = GamePlayer.PlayerStatus.ClimbLeft;
            }

            if (this.skillCtrl != null)
            {
                skillCtrl.OnSkillEnd(this);
            }

            step = SkillStep.Idle;
			break;
		}

        // Keep the hitbox following the phoenix body
        if (PhoenixBox && PhoenixTrans)
        {
            // Runs every frame, in every step, so the hitbox tracks the animated body.
            PhoenixBox.transform.localPosition = PhoenixTrans.localPosition;
        }
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        UnitEnemy enemy = collider.gameObject.GetComponent<UnitEnemy>();
        if (enemy == null)
        {
            return;
        }

        player.Attack(enemy, false);
    }

	void OnMoveDone()
	{
		step = SkillStep.SkillEnd;
	}

    /// <summary>
    /// The highest tier whose threshold the skill time reaches wins. Example: skillTime 9 is below
    /// timeUseAnim3 (10.5) but reaches timeUseAnim2 (8), giving Fly2 with glideTime 9 - 7.5 = 1.5.
    /// skillTime 4 gives Fly1, with 4 - 4.5 clamped to 0.
    /// </summary>
    public void BuildSkillRule(float skillTime)
    {
        if (skillTime >= timeUseAnim3)
        {
            circleAnim = "Fly3";

            if (strikeEffect)
            {
                strikeEffect.OnReset("phoenix_3");
            }

            glideTime = skillTime - timeAnim3;
        }
        else if(skillTime >= timeUseAnim2)
        {
            circleAnim = "Fly2";

            if (strikeEffect)
            {
                strikeEffect.OnReset("phoenix_2");
            }
            
            glideTime = skillTime - timeAnim2;
        }
        else
        {
            circleAnim = "Fly1";

            if (strikeEffect)
            {
                strikeEffect.OnReset("phoenix_1");
            }

            glideTime = skillTime - timeAnim1;
            if (glideTime <= 0)
            {
                glideTime = 0;
            }
        }
    }
}
