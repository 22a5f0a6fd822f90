/*
 * Thrown bomb that flies on a parabola while spinning its model at a random rate, and blows up
 * when hit. Play resets the collider, model and fire effect. StartRun sets the throw velocity and
 * spin, and Running advances the parabola until the bomb falls below the screen. A hit hides the
 * model and swaps the fire effect for the blow-up effect before the bomb is released through
 * SceneBuild.
 */
using UnityEngine;

public class UnitBomb : UnitEnemy {
	private enum UnitStatus
	{
		Idle,
		Start,
		StartRun,
		Running,
		GetHit,
		InDie,
		Die
	}
	
	public GameObject model;

	/// <summary>
	/// Each axis of the spin is drawn between these bounds, in degrees per second.
	/// </summary>
	public Vector3 rotateSpeedMin = new Vector3(-20, -20, 320);
	public Vector3 rotateSpeedMax = new Vector3(20, 20, 400);
	private Vector3 rotateSpeed = Vector3.zero;
	private float throwX = 100;
	private float throwY = 50;

	private Transform flare;
	private ParabolaTween parabolaTween;

	private EffectController effect;

	private UnitStatus status;

	protected override void Init(){
		parabolaTween = GetComponent<ParabolaTween> ();
		effect = GetComponent<EffectController> ();
	}
	
	public override void Play() {
		base.Play ();

		status = UnitStatus.Start;
		Update();
	}
	
	void Update () {
		switch (status) {
		case UnitStatus.Start:
			// reset
			if( collider2D ) collider2D.enabled = true;
			if( model ) model.SetActive( true );
			if( effect ) {
				effect.Stop( "BlowUp" );
				effect.Stop( "Fire" );
				effect.Play( "Fire" );
			}
			// fall init
			status = UnitStatus.StartRun;
			
			break;
		case UnitStatus.StartRun:
			if( parabolaTween ) {
				// set move cast
				parabolaTween.startSpeed.x = throwX;
				parabolaTween.startSpeed.y = throwY;
				// Only the magnitude of throwX is used and the side decides the sign: throwX -100
				// becomes 100, and a left-side bomb then gets -100.
				if( parabolaTween.startSpeed.x <= 0) {
					parabolaTween.startSpeed.x *= -1;
				}
				if( isLeft ) {
					parabolaTween.startSpeed.x *= -1;
				}
				parabolaTween.Init();
			}

			// set rotate speed
			rotateSpeed.x = UnityEngine.Random.Range( rotateSpeedMin.x, rotateSpeedMax.x );
			rotateSpeed.y = UnityEngine.Random.Range( rotateSpeedMin.y, rotateSpeedMax.y );
			rotateSpeed.z = UnityEngine.Random.Range( rotateSpeedMin.z, rotateSpeedMax.z );
			
			if( model ) {
				// A random starting orientation is added on top of the random spin.
				model.transform.Rotate( UnityEngine.Random.Range( 0f, 360f ), UnityEngine.Random.Range( 0f, 360f ), UnityEngine.Random.Range( 0f, 360f ) );
			}
			
			status = UnitStatus.Running;
			break;
		case UnitStatus.Running:
			if( model ) {
				model.transform.Rotate( rotateSpeed * Time.deltaTime );
			}
			if( parabolaTween ) {
				parabolaTween.OnUpdate( true );
			}
			if( IsOutOfScreen( transform ) ) {
				status = UnitStatus.Die;
			}
			break;
		case UnitStatus.GetHit:
			if( model ) {
				model.gameObject.SetActive( false );
			}
			if( effect ) {
				effect.Stop( "Fire" );
				effect.Play( "BlowUp" );
			}
			
			// kill flare
			flare = KillFlare.CreateFlare( transform, 1.0f );
			KillFlare.ScheduleFlare( flare, -1.0f );
			status = UnitStatus.InDie;
			break;
		case UnitStatus.InDie:
			// The parabola is no longer advanced here; the bomb waits until the hidden model's
			// transform is below the screen before release.
			if( model && IsOutOfScreen( model.transform ) ) {
				status = UnitStatus.Die;
			}
			break;
		case UnitStatus.Die:
			if( flare ) {
				KillFlare.ReleaseFlare( flare );
			}
			if( effect ) {
				effect.Stop( "BlowUp" );
				effect.Stop( "Fire" );
			}
			SceneBuild.Instance.DestroyUnit( transform );
			status = UnitStatus.Idle;
			break;
		}
	}

	public override void InitArgs( string args ) {
		// Args are comma-separated throwX and throwY, with defaults 100 and 50. They are read only
		// once parabolaTween is set, which Init does on the first Play; otherwise throwX and
		// throwY keep their current values.
		if (args != null && parabolaTween) {
			var strings = args.Split(',');
			throwX = GameUtils.ParseFloatArg (strings, 0, 100);
			throwY = GameUtils.ParseFloatArg (strings, 1, 50);
		}
	}
	
	public override void GetHit( GamePlayer player ) {
		// A disabled collider means the bomb was already hit, so the kill is counted once.
		if (collider2D && !collider2D.enabled)
			return;

		GameData.runtimeData.bombKill++;

		base.GetHit (player);
		if( collider2D ) {
			collider2D.enabled = false;
		}
		status = UnitStatus.GetHit;
		
	}
}
