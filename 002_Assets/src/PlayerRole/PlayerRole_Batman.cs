/*
 * Batman role with an intro jump from a start position onto the play area. The jump is lerped over
 * jumpTime with an added height curve. The role swaps to a mesh cloak while airborne and a trail
 * cloak on the ground, and shows the weapon flare only during jumps. StartJump begins the intro,
 * and OnUpdate advances it each frame, calling StartGame once it completes.
 */
using UnityEngine;

public class PlayerRole_Batman : PlayerRoleBase 
{
	public GameObject weaponFlare;
	public AnimationCurve startJumpY;

	public AudioClip startAudio;

	public Renderer trailClock;
	public Renderer meshClock;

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
		
		HideWeaponFlare(true);
		UseMeshCloak();

		playerTrans.localPosition = startPosition;

		isInJumping = false;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		if(isInJumping){
			// The intro uses Time.deltaTime, and jumpAmount is not clamped. With jumpTime 0.6, a
			// frame ending at passTime 0.62 gives about 1.03, so the last frame can land slightly
			// past the target.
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

	public void StartJump()
	{
		animationManager.Play("StartJump", 1f);
		
		// The move and music start here, at the start of the intro, so StartGame only has to start
		// the game itself.
		game.StartMove();
		game.StartBGM();

		HideWeaponFlare(false);
		UseMeshCloak();

		isInJumping = true;

		passTime = 0f;
	}

	/// <summary>
	/// The new modifier hides the base StartGame, so only calls made through this class run this
	/// version.
	/// </summary>
	public new void StartGame()
	{
		HideWeaponFlare(true);

		isInJumping = false;

		game.OnGameStart();
	}
	
	/// <summary>
	/// Repeats the base jump steps instead of calling base, so that Jump can be played with 3
	/// rather than 1 as its second argument.
	/// </summary>
	public override void OnJump()
	{
		if(animationManager){
			animationManager.Play("Jump", 3f);
		}
		
		if(boxManager){
			boxManager.OnJump();
		}
		
		AudioCenter.PlaySound(jumpSound);

		HideWeaponFlare(false);

		UseMeshCloak();
	}
	
	/// <summary>
	/// Landing and falling switch to the trail cloak after the base behaviour has run.
	/// </summary>
	public override void OnLand()
	{
		base.OnLand();
		HideWeaponFlare(true);
		UseTrailCloak();
	}
	
	public override void OnFall()
	{
		base.OnFall();
		HideWeaponFlare(true);
		UseTrailCloak();
	}
	
	public override void OnSkillStart()
	{
		base.OnSkillStart();
		
		HideWeaponFlare(true);
		UseTrailCloak();
	}

	void HideWeaponFlare(bool isHide)
	{
		if(weaponFlare){
			weaponFlare.SetActive(!isHide);
		}
	}

	void UseTrailCloak()
	{
		if(meshClock){		
			meshClock.enabled = false;
		}
		
		if(trailClock){
			trailClock.enabled = true;
		}
	}

	void UseMeshCloak()
	{		
		if(meshClock){		
			meshClock.enabled = true;
		}
		
		if(trailClock){
			trailClock.enabled = false;
		}
	}

	public void PlayStartAudio()
	{
		AudioCenter.PlaySound(startAudio);
	}

	void FlipX(bool isFlip)
	{
		if(isFlip){
			Vector3 scale = roleScale;
			scale.x = -scale.x;
			roleBody.localScale = scale;
		}else{
			roleBody.localScale = roleScale;
		}
	}
}
