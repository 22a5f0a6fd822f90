/*
 * Balcony obstacle that may carry a character who throws sub-units when the balcony scrolls down
 * to a set height. Update runs a state machine: Start resets visuals, BeforeShoot waits for that
 * height, and AfterShoot waits for the balcony to leave the screen. A hit leads through GetHit and
 * InDie, where the balcony breaks and the character falls, to Die, which hands the unit back to
 * SceneBuild. InitArgs reads the side, the chance of showing the character and the sub-unit
 * spawns.
 */
using UnityEngine;

public class UnitBalcony : UnitObstacle {
	private enum UnitStatus
	{
		Idle,
		Start,
		BeforeShoot,
		Shoot,
		AfterShoot,
		GetHit,
		InDie,
		Die
	}

	public GameObject charStandard;
	public GameObject charFallDown;
	public AudioClip charFallSound;
	private AnimationManager charAnimation;

	public int subUnitCount = 1;
	public string subUnit = "UnitBomb";
	public string[] subUnitArgs;
	public float shootY;
	public Transform shootPosition;
	public ParticleSystem particle;
	private Transform flare;
	private ParabolaTween parabolaTween;

	private Vector3 charPos;

	private UnitStatus status;

	private bool showChar;

	protected override void Init() {
		parabolaTween = GetComponent<ParabolaTween> ();
		// The falling pose's starting transform is backed up so that Die can restore it with
		// ResetTarget when the unit is reused.
		if (parabolaTween != null && charFallDown != null) {
			parabolaTween.target = charFallDown.transform;
			parabolaTween.BackupTarget();
		}
		charAnimation = GetComponent<AnimationManager> ();
		charAnimation.OnInit (false);

		base.Init ();
	}

	public override void Play() {
		base.Play ();

		if (!isLeft) {
			FlipUnit();
		}

		status = UnitStatus.Start;
		// Calling Update right away applies the Start reset in the same frame instead of waiting
		// for the next frame.
		Update ();
	}

	void Update () {
		switch (status) {
		case UnitStatus.Start:
			// reset
			collider2D.enabled = true;
			if( showChar ) {
				if( charStandard )
					charStandard.SetActive(true);
				if( charFallDown )
					charFallDown.SetActive(false);
				if( charAnimation )
					charAnimation.Play("Std");
			} else {
				if( charStandard )
					charStandard.SetActive(false);
				if( charFallDown )
					charFallDown.SetActive(false);
			}
			if( particle ) {
				particle.Stop();
				particle.Clear();
			}
			SetBroken( false );
			// Without a character nothing is thrown, and the balcony goes straight to waiting to
			// scroll off.
			if( showChar ) {
				// run
				status = UnitStatus.BeforeShoot;
			} else {
				status = UnitStatus.AfterShoot;
			}
			break;
		case UnitStatus.BeforeShoot:
			// Shoots once the balcony's world y reaches the camera y plus shootY.
			if( transform.position.y <= GameController.gCameraY + shootY ) {
				ShootSubUnits();
			}
			break;
		case UnitStatus.Shoot:
			ShootSubUnits();
			break;
		case UnitStatus.AfterShoot:
			// Returns the character to the standing loop once the attack animation has stopped.
			if( showChar && charAnimation && !charAnimation.IsPlaying() ) {
				charAnimation.Play ("Std");
			}
			if( IsOutOfScreen(transform) ) {
				status = UnitStatus.Die;
			}
			break;
		case UnitStatus.GetHit:
			if( showChar ) {
				if( charStandard )
					charStandard.SetActive(false);
				if( charFallDown ) {
					charFallDown.SetActive(true);
					AudioCenter.PlaySound(charFallSound);
					if( parabolaTween ) {
						// fall init
						parabolaTween.Init();
					}
				}
			}
			if( particle ) {
				particle.Play();
			}

			// break balcony
			flare = KillFlare.CreateFlare( transform, 1.5f );
			flare.localPosition += centerOffset;
			KillFlare.ScheduleFlare( flare, -1.0f );
			SetBroken(true);
			status = UnitStatus.InDie;
			break;
		case UnitStatus.InDie:
			if( showChar && charFallDown != null && parabolaTween ) {
				parabolaTween.OnUpdate(false, true);
			}
			if( brokenShow != null ) {
				for(int i = 0; i < brokenShow.Length; ++i) {
					// Broken pieces are hidden once their animation finishes; pieces with no
					// animation stay shown.
					if( brokenShow[i].animation != null && !brokenShow[i].animation.isPlaying ) {
						brokenShow[i].SetActive(false);
					}
				}
			}
			if( IsOutOfScreen(transform) ) {
				// With a falling character, the unit is released only after both the balcony and
				// the character have passed below the screen.
				if( showChar && charFallDown != null ) {
					if( IsOutOfScreen(charFallDown.transform) ) {
						status = UnitStatus.Die;
					}
				} else {
						status = UnitStatus.Die;
				}
			}
			break;
		case UnitStatus.Die:
			if( flare ) {
				KillFlare.ReleaseFlare( flare );
			}
			if( parabolaTween ) {
				parabolaTween.ResetTarget();
			}
			// Idle does nothing, so the unit stays inert until Play sets Start again.
			SceneBuild.Instance.DestroyUnit( transform );
			status = UnitStatus.Idle;
			break;
		}
	}

	private void ShootSubUnits() {
		if( showChar && charAnimation ) {
			charAnimation.Play("Atk");
		}

		// Each spawned unit takes the balcony's side and the matching entry of subUnitArgs, or
		// null when there are fewer entries than subUnitCount.
		for(int i = 0; i < subUnitCount; ++i) {
			UnitBase unit = SceneBuild.CreateUnit( subUnit );
			if( unit ) {
				Transform iTrans = unit.transform;
				iTrans.parent = transform.parent;
				Vector3 shootPos = shootPosition.position;
				iTrans.localPosition = shootPos;
				unit.isLeft = isLeft;
				if( subUnitArgs != null && subUnitArgs.Length > i ) {
					unit.InitArgs( subUnitArgs[i] );
				} else
					unit.InitArgs(null);
				unit.Play();
			}
		}
		status = UnitStatus.AfterShoot;
	}

	public override void InitArgs( string args ) {
		if (args == null)
			return;

		// Args are #-separated: side, chance of showing the character (default 0.5), sub-unit
		// count, then a ;-separated list of sub-unit args. A showRate of 0.3 shows the character
		// about 30 percent of the time.
		var strings = args.Split ('#');
		if (strings == null)
			return;
		
		isLeft = GameUtils.ParseLeftRightArg (strings, 0);

		float showRate = GameUtils.ParseFloatArg(strings, 1, 0.5f);
		showChar = UnityEngine.Random.Range( 0, 1.0f ) < showRate;

		subUnitCount = GameUtils.ParseIntArg (strings, 2);
		subUnitArgs = GameUtils.ParseStringArg (strings, 3).Split (';');
	}

	public override void GetHit( GamePlayer player ) {
		// A disabled collider marks a balcony that was already hit, so repeat hits are ignored and
		// the kill is counted once.
		if (collider2D && !collider2D.enabled)
			return;

		GameData.runtimeData.balconyKill++;

		base.GetHit (player);
		if( collider2D ) {
			collider2D.enabled = false;
		}
		// The break effects run on the next Update, not here.
		status = UnitStatus.GetHit;
	}
}
