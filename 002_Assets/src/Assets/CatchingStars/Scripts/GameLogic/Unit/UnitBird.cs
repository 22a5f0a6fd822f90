/*
 * Flying enemy that flies to a waiting point, hovers for waitTime, then dives to an attack point
 * and is released when it arrives. Movement is handed to a MoveTween whose completion callback
 * advances the state machine, so the Running state only idles until that callback fires. A hit
 * stops the tween, plays the fall animation and drops the model on a parabola. The unit is
 * released once the model leaves the screen.
 */
using UnityEngine;

public class UnitBird : UnitEnemy {
	private enum UnitStatus
	{
		Idle,
		Start,
		FlyIn,
		Wait,
		Attack,
		Running,
		GetHit,
		InDie,
		Die
	}
	
	public GameObject model;
	public float toWaitSpeed = 50;
	public float waitX = 60;
	public float waitY = 180;
	public float waitTime = 1.5f;
	public float attackX = -80;
	public float attackY = -5;
	public float attackSpeed = 100;
	public ParticleSystem particle;

	public float fallSpeedX = 25;

	private AnimationManager animationManager;
	private MoveTween moveTween;
	private ParabolaTween parabolaTween;

	private Transform flare;

	private UnitStatus status;

	private float passTime;

	protected override void Init() {
		animationManager = GetComponent<AnimationManager>();
		animationManager.OnInit (false);
		moveTween = GetComponent<MoveTween>();
		if( moveTween ) {
			moveTween.target = transform;
		}
		parabolaTween = GetComponent<ParabolaTween>();
		if (model && parabolaTween) {
			parabolaTween.target = model.transform;
			parabolaTween.BackupTarget();
		}
	}

	/// <summary>
	/// Each call multiplies attackSpeed by k on top of earlier calls; a later InitArgs replaces
	/// attackSpeed with its parsed value.
	/// </summary>
	public override void SetK( float k ) {
		base.SetK (k);
		attackSpeed *= k;
	}

	public override void Play() {
		base.Play ();
		
		if (!isLeft) {
			FlipUnit();
		}
		
		status = UnitStatus.Start;
		Update ();
	}
	
	void Update () {
		switch (status) {
		case UnitStatus.Start:
			// reset
			if( collider2D ) collider2D.enabled = true;
			if( particle ) {
				particle.Stop();
				particle.Clear();
			}
			if( animationManager ) {
				animationManager.Play("Fly");
			}

			status = UnitStatus.FlyIn;
			
			break;
		case UnitStatus.FlyIn:
			if( moveTween ) {
				moveTween.from = moveTween.target.localPosition;
				// Targets are given for the left side and mirrored by sign for the right, matching
				// FlipUnit.
				moveTween.to.x = isLeft? waitX: -waitX;
				moveTween.to.y = waitY;
				moveTween.to.z = moveTween.from.z;
				moveTween.speed = toWaitSpeed;
				// The callback runs when the tween arrives and moves the bird from Running to
				// Wait.
				moveTween.notify = delegate {
					status = UnitStatus.Wait;
				};
				moveTween.Play();
			}
			passTime = 0;
			status = UnitStatus.Running;
			break;
		case UnitStatus.Wait:
			// The hover is timed with GameTime.deltaTime rather than Time.deltaTime.
			passTime += GameTime.deltaTime;
			if( passTime >= waitTime ) {
				status = UnitStatus.Attack;
			}
			break;
		case UnitStatus.Attack:
			// set move
			if( moveTween ) {
				moveTween.from = moveTween.target.localPosition;
				moveTween.to.x = isLeft? attackX: -attackX;
				moveTween.to.y = attackY;
				moveTween.to.z = moveTween.from.z;
				moveTween.speed = attackSpeed;
				moveTween.notify = delegate {
					// A bird that reaches the attack point without being hit is released.
					status = UnitStatus.Die;
				};
				moveTween.Play();
			}
			// run
			status = UnitStatus.Running;
			break;
		case UnitStatus.Running:
			break;
		case UnitStatus.GetHit:
			// show
			if (particle) {
				particle.Play();
			}
			if( animationManager ) {
				animationManager.Play("Fall");
			}
			// move
			if( moveTween ) {
				moveTween.Stop();
			}
			// kill flare
			flare = KillFlare.CreateFlare( transform, 1.0f );
			KillFlare.ScheduleFlare( flare, -1.0f );
			// run parabola
			if( model && parabolaTween ) {
				parabolaTween.Init();
			}
			status = UnitStatus.InDie;
			break;
		case UnitStatus.InDie:
			// Without a model or a parabola, the bird is released on the next frame.
			if( model && parabolaTween ) {
				parabolaTween.OnUpdate(false, true);
				if( IsOutOfScreen(model.transform) ) {
					status = UnitStatus.Die;
				}
			} else {
				status = UnitStatus.Die;
			}
			break;
		case UnitStatus.Die:
			if( flare ) {
				KillFlare.ReleaseFlare( flare );
			}
			if( model && parabolaTween ) {
				parabolaTween.ResetTarget();
			}
			SceneBuild.Instance.DestroyUnit( transform );
			status = UnitStatus.Idle;
			break;
		}
	}

	public override void InitArgs( string args ) {
		if (args == null)
			return;
		
		// Args are #-separated: side, wait time (default 0.4) and attack speed (default 150).
		var strings = args.Split ('#');
		if (strings == null)
			return;

		isLeft = GameUtils.ParseLeftRightArg (strings, 0);
		waitTime = GameUtils.ParseFloatArg (strings, 1, 0.4f);
		attackSpeed = GameUtils.ParseFloatArg (strings, 2, 150);
	}

	public override void GetHit( GamePlayer player ) {
		if (collider2D && !collider2D.enabled)
			return;

		GameData.runtimeData.birdKill++;

		base.GetHit (player);
		if( collider2D ) {
			collider2D.enabled = false;
		}
		// The fall starts at +fallSpeedX. It is negated once for a player in JumpRight or
		// ClimbLeft and once more for a right-side bird, so with both, 25 stays 25.
		if( parabolaTween ) {
			parabolaTween.startSpeed.x = fallSpeedX;
			if( player.status == GamePlayer.PlayerStatus.JumpRight || player.status == GamePlayer.PlayerStatus.ClimbLeft ) {
				parabolaTween.startSpeed.x *= -1;
			}
			if( !isLeft ) {
				parabolaTween.startSpeed.x *= -1;
			}
		}
		status = UnitStatus.GetHit;
	}
}
