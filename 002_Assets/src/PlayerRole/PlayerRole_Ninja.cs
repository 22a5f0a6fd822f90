/*
 * Ninja role with the same timed intro jump as the base pattern. It adds a weapon object and a
 * flare particle system: both are shown in the air, hidden on landing and falling, and hidden for
 * most skills. startTrail is configured at game init and normalTrail at StartJump. StartJump also
 * plays a StartJump effect and restarts its MoveTween.
 */
using UnityEngine;

public class PlayerRole_Ninja : PlayerRoleBase 
{
	public Transform skeletonSkin;

	public GameObject weapon;
	public ParticleSystem weaponFlare;

	public AnimationCurve startJumpY;

	public AudioClip startAudio;

	public PlayerTrail startTrail;
	public PlayerTrail normalTrail;

	public Vector3 startPosition = new Vector3(53f, 67f, -2f);
	public Vector3 startJumpPosition = new Vector3(40f, 67f, -2f);
	public Vector3 startJumpTarget = new Vector3(-50f, 28f, -5f);

	bool isInJumping = false;

	public float jumpTime = 0.6f;
	float passTime;

	public override void OnCreate()
	{
		base.OnCreate();
	}

	public override void OnGameInit()
	{
		base.OnGameInit();
		
		HideWeapon(false);
		HideWeaponFlare(true);
		
		animationManager.Play("StartIdle", 1f);

		playerTrans.localPosition = startPosition;

		isInJumping = false;

		if(startTrail){
			startTrail.OnStart();
		}
	}
	
	public override void OnGameStart()
	{
		base.OnGameStart();
		
		HideWeapon(true);
		HideWeaponFlare(true);
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		if(isInJumping){
			// The intro uses Time.deltaTime, and progress is not clamped, so the final frame may
			// overshoot startJumpTarget slightly.
			passTime += Time.deltaTime;
			float jumpAmount = passTime / jumpTime;

			Vector3 jumpPosition = Vector3.Lerp(startJumpPosition, startJumpTarget, jumpAmount);
			jumpPosition.y += startJumpY.Evaluate(jumpAmount);

			playerTrans.localPosition = jumpPosition;

			if(jumpAmount >= 1f){
				StartGame();
			}
		}
	}
	
	public override void OnJump()
	{
		base.OnJump();
		
		HideWeapon(false);
		HideWeaponFlare(false);
	}
	
	public override void OnLand()
	{
		base.OnLand();
		
		HideWeapon(true);
		HideWeaponFlare(true);
	}
	
	public override void OnFall()
	{
		base.OnFall();
		
		HideWeapon(true);
		HideWeaponFlare(true);
	}

	public override void OnReset()
	{
		base.OnReset();
	}
	
	public override void OnGorillaSkillStart()
	{
		base.OnGorillaSkillStart();
		
		HideWeapon(true);
		HideWeaponFlare(true);
	}
	
	public override void OnPhoenixSkillStart()
	{
		base.OnPhoenixSkillStart();
		
		// The Phoenix skill keeps the weapon visible but the flare off, while the other skills
		// hide both.
		HideWeapon(false);
		HideWeaponFlare(true);
	}
	
	public override void OnRocketSkillStart()
	{
		base.OnRocketSkillStart();
		
		HideWeapon(true);
		HideWeaponFlare(true);
	}

	public override void OnDashSkillStart()
	{
		base.OnDashSkillStart();
		
		HideWeapon(true);
		HideWeaponFlare(true);
	}

	/// <summary>
	/// Also resets the skeleton skin, which the base ResetTransform does not touch. Note that the
	/// skin's scale goes to one, not to roleScale.
	/// </summary>
	public override void ResetTransform()
	{
		base.ResetTransform();
		skeletonSkin.localPosition = Vector3.zero;
		skeletonSkin.localEulerAngles = Vector3.zero;
		skeletonSkin.localScale = Vector3.one;
	}

	public void StartJump()
	{
		animationManager.Play("StartJump", 1f);

		game.StartMove();
		game.StartBGM();

		isInJumping = true;

		passTime = 0f;

		HideWeapon(true);

		if(normalTrail){
			normalTrail.OnStart();
		}

		GameObject jumpEffect = GameEffect.Instance.Play("StartJump");

		// Expects the effect object to carry a MoveTween. Moving it to from before Play restarts
		// the motion from its beginning.
		MoveTween move = jumpEffect.GetComponent<MoveTween>();
		move.transform.position = move.from;
		move.Play();
	}

	/// <summary>
	/// The new modifier hides the base version, which is skipped because StartJump already played
	/// the animation and started the move and music.
	/// </summary>
	public new void StartGame()
	{
		isInJumping = false;

		game.OnGameStart();
	}

	public void PlayStartAudio()
	{
		AudioCenter.PlaySound(startAudio);
	}

	void HideWeapon(bool isHide)
	{
		if(weapon){
			weapon.SetActive(!isHide);
		}
	}

	public void HideWeaponFlare(bool isHide)
	{
		if(weaponFlare){
			if(isHide){
				// Clearing before stopping removes particles already emitted, so the flare
				// vanishes at once instead of fading out.
				weaponFlare.Clear();
				weaponFlare.Stop();
			}else{
				weaponFlare.Play();
			}
		}
	}
}
