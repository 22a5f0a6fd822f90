/*
 * Runs a timed rocket skill as a per-frame state machine started by SkillStart. After the player's
 * body is taken over, BuildSkillRule divides the skill time into equal turns. Each turn dashes
 * with SmoothDamp to a random point on the far side of the screen, then waits out the rest of the
 * turn. After the last turn the rocket glides to landTarget, spawns an effect, restores movement
 * and time scale, and sets the climbing side. Every moving step ends in MissileRotate, which spins
 * the body.
 */
using UnityEngine;

public class PlayerSkill_Rocket : PlayerSkillBase {

	private enum SkillStep
	{
		Idle = 0,
		SkillInit,
		MissileStartDash,
        MissileDashing,
        MissileStartLinger,
        MissileLingering,
        MissileStartLand,
        MissileLanding,
        MissileRotate,
        SkillRunEnd,
        SkillEnd,
	}
	
	public float skillSpeedUp = 1f;
	
	public Transform body;
	public Transform missileBody;
	public Transform missileFire;
	
	public Transform rootBone;

	private ParticleSystem[] missileFireParticle;
	
	public float rotateSpeed = 360f;
	
	public string roleAnimName = "Rocket";
	
	public AudioSource audioSource;
	public AudioClip audioStart;
	public AudioClip audioLoop;
	
	public float skillTime = 6f;			// 战斗时间
	
	// Rocket Path
	// 最小转向时间
	public float turnMinTime = 2f;
	/// <summary>
	/// Length of one turn, dash plus linger, computed by BuildSkillRule.
	/// </summary>
	private float realTurnTime = 2f;
	private int turnCount;				// 总共转向次数
	private int nowTurnCount;				// 当前转向次数
	
	/// <summary>
	/// With these defaults, dash targets have x from 40 to 50 and y from 100 to 200; x is mirrored
	/// to the negative side when the player is at x &gt; 0.
	/// </summary>
	public Rect playRect = new Rect(40f, 100f, 10f, 100f);				// 随机转向区域
    public float dashSmoothTime = 1f;
    public float dashMaxSpeed = 80f;
    /// <summary>
    /// Carried from dash to dash and into landing so that changes of direction keep momentum;
    /// zeroed at SkillInit.
    /// </summary>
    private Vector3 nowVelocity;									        // 惯性速度

    private Vector3 dashTarget;
	
	public float lingerSmoothTime = 2f;
    public float lingerMaxSpeed = 40f;
	private Vector3 lingerTarget;
	
	public Vector3 landTarget = new Vector3(55f, 28f, -5f);
    public float landSmoothTime = 2f;
    public float landMaxSpeed = 40f;
    /// <summary>
    /// Seconds of skillTime held back from the turns for the landing.
    /// </summary>
    public float landReserveTime = 0.5f;
	
	private SkillStep step = SkillStep.Idle;
	
	private float passTime;				// 累计经过的时间

    override public void OnInit()
    {
        base.OnInit();

		if (missileFire)
		{
			missileFireParticle = missileFire.GetComponentsInChildren<ParticleSystem>();
		}

        if (!audioSource)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource)
        {
            AudioCenter.RegisterSoundAudio(audioSource);
            // Looping keeps the rocket_loop sound going until SkillEnd stops the source.
            audioSource.loop = true;
        }
    }

    override public void SkillStart()
    {
        step = SkillStep.SkillInit;

        // 火箭次数
        GameData.runtimeData.rocketSkillCount++;    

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
            skillTime = roleData.lvData.rocketSkillTime;
        }

        skillTime = GameData.runtimeData.RocketSkillWithAddition(skillTime);
    }

	// Update is called once per frame
	void Update () {
		switch (step )
		{
		case SkillStep.SkillInit:
            GameTime.skillTimeScale = skillSpeedUp;
			passTime = 0f;

			// Clears any mirrored x scale before the flight.
			playerTrans.localScale = Vector3.one;

            player.playerBody.role.SetBodyRoot(rootBone);
            player.playerBody.role.ResetTransform();
            player.playerBody.role.OnRocketSkillStart();
            player.playerBody.role.Play(roleAnimName);  
            player.playerBody.HideShadow(true);
            player.playerBase.DisableMove(true);
            player.playerEffect.PlayEffect("SkillOn");
				
			if (missileBody)
			{
				missileBody.gameObject.SetActive(true);
			}

			if (missileFire)
			{
				missileFire.gameObject.SetActive(true);
			}
			
			if (missileFireParticle != null)
			{
				for (int i = 0 ; i < missileFireParticle.Length; i++ )
				{
					// Clear before Play so particles left from a previous flight do not show.
					missileFireParticle[i].Clear();
					missileFireParticle[i].Play();
				}
			}
			
			AudioCenter.PlaySound("rocket_start", audioStart);
			AudioCenter.PlaySound("rocket_loop", audioLoop, audioSource);

            GameEffect.Instance.Play("SpeedUpLine");

			
			nowVelocity = Vector3.zero;

            BuildSkillRule(skillTime);

			nowTurnCount = 0;
			step = SkillStep.MissileStartDash;
			break;
		
		case SkillStep.MissileStartDash:
			// The counter runs from 1 to turnCount for real turns; the call after the last one
			// goes to landing.
			nowTurnCount++;
			if (nowTurnCount > turnCount)
			{
				goto case SkillStep.MissileStartLand;
			}

			// passTime is reset only here, so dash and linger together use realTurnTime.
			passTime = 0f;

			dashTarget.x = Random.Range(playRect.xMin, playRect.xMax);
			dashTarget.y = Random.Range(playRect.yMin, playRect.yMax);
			dashTarget.z = playerTrans.localPosition.z;
			
			if (playerTrans.localPosition.x > 0f)
			{
				// Aims at the side opposite the player's current x.
				dashTarget.x *= -1f;
			}

            step = SkillStep.MissileDashing;
			goto case SkillStep.MissileRotate;
		
		case SkillStep.MissileDashing:
			passTime += Time.deltaTime;

            // 冲刺 惯性
            Vector3 localPos = playerTrans.localPosition;
            localPos = Vector3.SmoothDamp(localPos, dashTarget, ref nowVelocity, dashSmoothTime, dashMaxSpeed);
            playerTrans.localPosition = localPos;

            // 判断终止条件（到达 5 范围）
            Vector3 delta = dashTarget - localPos;
            // Getting within 5 units counts as arrival, since SmoothDamp eases in toward the
            // target.
            if (delta.magnitude < 5.0f)
			{
                step = SkillStep.MissileStartLinger;
			}
			goto case SkillStep.MissileRotate;
		
		case SkillStep.MissileStartLinger:
			goto case SkillStep.MissileLingering;
		
		// The rocket does not move while lingering; it only waits until the turn's time is used
		// up.
		case SkillStep.MissileLingering:
			passTime += Time.deltaTime;

			if (passTime >= realTurnTime)
			{
				step = SkillStep.MissileStartDash;
			}
			goto case SkillStep.MissileRotate;
	
		case SkillStep.MissileStartLand:
			passTime = 0f;

            // landTarget is a persistent field, so its x is made positive before mirroring;
            // otherwise the previous flight's sign would carry over.
            if (landTarget.x < 0f)
            {
                landTarget.x *= -1f;
            }
            
            if (playerTrans.localPosition.x > 0f)
			{
				// As with the dashes, the landing goes to the side opposite the player's current
				// x.
				landTarget.x *= -1f;
			}

            step = SkillStep.MissileLanding;
			goto case SkillStep.MissileLanding;
		
		case SkillStep.MissileLanding:
			passTime += Time.deltaTime;

            // 降落 惯性
            Vector3 localPos2 = playerTrans.localPosition;
            localPos2 = Vector3.SmoothDamp(localPos2, landTarget, ref nowVelocity, landSmoothTime, landMaxSpeed);
            playerTrans.localPosition = localPos2;

            // 判断终止条件（到达5范围）
            Vector3 delta2 = landTarget - localPos2;
            if (delta2.magnitude < 5.0f)
            {
                step = SkillStep.SkillEnd;
            }

			goto case SkillStep.MissileRotate;
		
		case SkillStep.MissileRotate:
			if (body)
            {
				// Spins about local Y at rotateSpeed degrees per second on every frame of dashing,
				// lingering and landing.
				body.Rotate(0f, rotateSpeed * Time.deltaTime, 0f, Space.Self);
			}
			break;
		
		case SkillStep.SkillEnd:
            GameTime.skillTimeScale = 1f;

            UnitBase unit = SceneBuild.CreateUnit("UnitSkillEffect", "left#missile");
            if (unit)
            {
                unit.transform.localPosition = playerTrans.localPosition;
                unit.Play();
            }
            
            if (audioSource)
            {
                audioSource.Stop();
            }

            player.playerBody.role.OnRocketSkillEnd();
            player.playerBase.DisableMove(false);
            player.playerEffect.PlayEffect("SkillOff");
            GameEffect.Instance.Stop("SpeedUpLine");

            // The climbing side follows the side on which the landing target was placed.
            if (landTarget.x > 0f)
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
    void OnTriggerEnter2D(Collider2D collider)
    {
        UnitEnemy enemy = collider.GetComponent<UnitEnemy>();
        if (enemy == null)
        {
            return;
        }

        player.Attack(enemy, false);
    }
		
    /// <summary>
    /// Example: time 6 and landReserveTime 0.5 leave 5.5 s; with turnMinTime 2 that gives
    /// floor(2.75) = 2 turns of 2.75 s each, so no turn is shorter than turnMinTime.
    /// </summary>
    private void BuildSkillRule(float time)
    {
        float realPlayTime = time - landReserveTime;        // 降落后停止的飞行时间

        turnCount = Mathf.FloorToInt(realPlayTime / turnMinTime);
        realTurnTime = realPlayTime / turnCount;
    }
}
