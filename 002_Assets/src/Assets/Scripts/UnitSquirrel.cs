/*
 * Enemy that runs back and forth between two x turn points until it leaves the screen. Update runs
 * a state machine: Start resets the collider, particles, animation and speed, then StartRun sets
 * the facing. When hit, it plays particles and a fall animation, launches its model along a
 * ParabolaTween, and is destroyed once the model is off screen.
 */
using UnityEngine;

public class UnitSquirrel : UnitEnemy {

	public GameObject model;

	/// <summary>
	/// When isLeft, the unit moves toward +x and turns at leftX. Otherwise it moves toward -x and
	/// turns at rightX.
	/// </summary>
	public float leftX = 45;
	public float rightX = -45;
	public float walkSpeed = 30;

	public ParticleSystem particle;

	public float quickMaxY = 40f;
	public float quickSpeed = 30f;

	public float fallSpeedX = 25f;

	private enum UnitStatus {
		Idle,
		Start,
		StartRun,
		Running,
		GetHit,
		InDie,
		Die,
	}

	private AnimationManager animationManager;
	private ParabolaTween parabolaTween;

	/// <summary>
	/// Holds the unflipped scale recorded in Init. The facing is always derived from this value.
	/// </summary>
	private Vector3 baseScale = Vector3.one;

	private Transform flare;
	private UnitStatus status;
	private float nowSpeed;

	protected override void Init () {
		animationManager = GetComponent<AnimationManager>();
		animationManager.OnInit();
		baseScale = transform.localScale;
		parabolaTween = GetComponent<ParabolaTween>();
		if(model && parabolaTween) {
			parabolaTween.target = model.transform;
			parabolaTween.BackupTarget();
		}
	}

	public override void Play() {
		base.Play();
		status = UnitStatus.Start;
		Update();
	}

	void Update() {
		switch(status) {
			case UnitStatus.Start: // 初始化
				if(collider2D) {
					collider2D.enabled = true;
				}

				if(particle) {
					particle.Stop();
					particle.Clear();
				}

				if(animationManager) {
					animationManager.Play("Run");
				}

				nowSpeed = walkSpeed;

				// Falls straight into StartRun so the facing is set in the same frame.
				goto case UnitStatus.StartRun;
			case UnitStatus.StartRun: // 初始化RUN
				if(!isLeft) {
					transform.localScale = baseScale;
				} else {
					// The x scale is negated only while it is being applied, then restored, so
					// baseScale never stays flipped.
					baseScale.x = -baseScale.x;
					transform.localScale = baseScale;
					baseScale.x = -baseScale.x;
				}
				status = UnitStatus.Running;
				break;
			case UnitStatus.Running: // 跑
				Vector3 delta = Vector3.zero;
				delta.x = (isLeft ? nowSpeed : -nowSpeed) * GameTime.deltaTime;
				transform.localPosition += delta;

				// For example, at x = 44 with isLeft and a 30 × 0.05 step, x reaches 45.5 ≥ 45 and
				// the unit turns. If its y is at most quickMaxY (40), it also switches to
				// quickSpeed.
				if( (isLeft && transform.localPosition.x >= leftX) || (!isLeft && transform.localPosition.x <= rightX) ) {
					if(transform.localPosition.y <= quickMaxY) {
						nowSpeed = quickSpeed;
					}
					isLeft = !isLeft;
					status = UnitStatus.StartRun;
				}

				if(UnitBase.IsOutOfScreen(transform)) {
					status = UnitStatus.Die;
				}

				break;
			case UnitStatus.GetHit: // 被打中
				if(particle) {
					particle.Play();
				}
				if(animationManager) {
					animationManager.Play("Fall");
				}
				flare = KillFlare.CreateFlare(transform);
				KillFlare.ScheduleFlare(flare);
				if(model && parabolaTween) {
					parabolaTween.Init();
				}
				status = UnitStatus.InDie;
				break;
			case UnitStatus.InDie:
				if(model && parabolaTween) {
					// InDie moves forward only while both model and tween exist, and ends once the
					// model is off screen.
					parabolaTween.OnUpdate(true, true);
					if(UnitBase.IsOutOfScreen(model.transform)) {
						status = UnitStatus.Die;
					}
				}
				break;
			case UnitStatus.Die: //死亡
				if(flare) {
					KillFlare.ReleaseFlare(flare);
				}
				if(model && parabolaTween) {
					parabolaTween.ResetTarget();
				}
				SceneBuild.Instance.DestroyUnit(transform);
				status = UnitStatus.Idle;
				break;
		}
	}

	public override void FlipUnit() {
    	Vector3 localPos = transform.localPosition;
    	localPos.x = -localPos.x;
    	transform.localPosition = localPos;
    }

    /// <summary>
    /// Scales both speeds by k. InitArgs overwrites both, so if InitArgs runs after SetK the
    /// scaling is lost.
    /// </summary>
    public override void SetK(float k) {
    	base.SetK(k);
    	walkSpeed *= k;
    	quickSpeed *= k;
    }

	public override void InitArgs(string args) {
		if(args == null) {
			return;
		}

		// Expected format is "side;offsetX;walkSpeed;quickSpeed". A missing offset is picked at
		// random between rightX and leftX. walkSpeed defaults to 30, and quickSpeed defaults to
		// the parsed walkSpeed.
		string[] argList = args.Split(';');
		if(argList == null) {
			return;
		}

		isLeft = GameUtils.ParseLeftRightArg(argList, 0);

		Vector3 delta = Vector3.zero;
		delta.x = GameUtils.ParseFloatArg(argList, 1, Random.Range(leftX, rightX));
		transform.localPosition += delta;

		walkSpeed = GameUtils.ParseFloatArg(argList, 2, 30);

		quickSpeed = GameUtils.ParseFloatArg(argList, 3, walkSpeed);
	}

	/// <summary>
	/// Reverses direction and restarts from Start, which also resets the speed to walkSpeed.
	/// </summary>
	public void OnRunCompleted() {
		isLeft = !isLeft;
		status = UnitStatus.Start;
	}

	public override void GetHit(GamePlayer player) {
		if(collider2D && !collider2D.enabled) {
			return;
		}
		
		// Counts the kill in runtimeData before base.GetHit. A second hit is filtered out above,
		// so it is not counted.
		GameData.runtimeData.monkyKill++;
		base.GetHit(player);

		if(collider2D) {
			collider2D.enabled = false;
		}

		// The fall starts at fallSpeedX and is negated once if the player is JumpRight or
		// ClimbLeft, and again if isLeft. For example, JumpRight with isLeft gives +25.
		if(parabolaTween) {
			parabolaTween.startSpeed.x = fallSpeedX;
			if(player.status == GamePlayer.PlayerStatus.JumpRight || player.status == GamePlayer.PlayerStatus.ClimbLeft) {
				parabolaTween.startSpeed.x *= -1;
			}
			if(isLeft) {
				parabolaTween.startSpeed.x *= -1;
			}
		}

		status = UnitStatus.GetHit;
	}
}
