/*
 * Drives the player's local position each frame as a small state machine: resting at the left or
 * right climb position, jumping toward the opposite side, or falling off. A jump treats current x
 * divided by the jump target x as progress on the curves, advances it by the speed curve and sets
 * y from the height curve; a fall hands the motion to a ParabolaTween. Init has to run before any
 * other method because it caches the player transform they all use. Jump and fall endings are
 * reported through GamePlayer.OnMoveDone. Init also precomputes a shared jumpLine of sampled
 * points.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerMove : MonoBehaviour 
{
	public enum PlayerMoveStatus
	{
		Null, 
		StartIdle, 
		ClimbLeft, 
		ClimbRight, 
		JumpLeft, 
		JumpRight, 
		FallDown, 
		InFallDown
	}
	
	GamePlayer player;
	ParabolaTween parabolaTween;

	Transform playerTrans;

	Vector3 leftClimbPosition;
	Vector3 leftClimbScale;
	Vector3 rightClimbPosition;
	Vector3 rightClimbScale;

	/// <summary>
	/// Chooses GameTime.deltaTime over Unity's Time.deltaTime for jump steps.
	/// </summary>
	public bool useGameTime = true;
	float timePass;

	public float climbY = -1f;

	public float leftClimbX = -55f;
	public float rightClimbX = 55f;

	public float leftJumpX = -53f;
	public float rightJumpX = 53f;

	/// <summary>
	/// Curves are keyed from -1 to 1 because jump progress runs from about -1 at the departure side
	/// to 1 at arrival; the default height curve is flat zero, so a jump adds no height unless it
	/// is set in the inspector.
	/// </summary>
	public AnimationCurve jumpCurve = AnimationCurve.Linear(-1f, 0f, 1f, 0f);
	public AnimationCurve jumpSpeedCurve = AnimationCurve.Linear(-1f, 1f, 1f, 0.5f);
	public AnimationCurve fallDownSpeedCurve = AnimationCurve.Linear(-1f, 1f, 1f, 1f);

	public float startJumpWait = 0.4f;

	public float startJumpTime = 0.4f;
	public Vector3 startPosition = new Vector3(-40f, 78f, 15f);
	public Vector3 playerRotation = new Vector3(0f, 180f, 0f);
	public AnimationCurve startJumpCurve = AnimationCurve.Linear(0, 0f, 1f, 1f);
	public AnimationCurve startJumpYCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);

	/// <summary>
	/// Static, so it is shared by every instance, and each Init overwrites it.
	/// </summary>
	public static Vector3[] jumpLine = null;

	PlayerMoveStatus status = PlayerMoveStatus.Null;

	public void Init()
	{
		player = GamePlayer.Instance;
		playerTrans = player.transform;

		// Rest poses keep the z of the starting local position, take x from leftClimbX or
		// rightClimbX, and take y from climbY.
		leftClimbPosition = playerTrans.localPosition;
		rightClimbPosition = playerTrans.localPosition;
		
		leftClimbPosition.x = leftClimbX;
		leftClimbPosition.y = climbY;
		rightClimbPosition.x = rightClimbX;
		rightClimbPosition.y = climbY;	

		leftClimbScale = playerTrans.localScale;
		rightClimbScale = playerTrans.localScale;

		// Mirroring x on the right side turns the model to face the other way.
		rightClimbScale.x = -rightClimbScale.x;

		parabolaTween = GetComponent<ParabolaTween>();

		UpdateJumpLine(GameController.Instance.gameBaseMoveY);

		OnReset(true);
	}

	public void OnGameInit()
	{
		enabled = true;
		status = PlayerMoveStatus.StartIdle;
	}

	public void OnGameStart()
	{
		OnReset(false);
	}

	public void OnUpdate()
	{
		switch(status){
		case PlayerMoveStatus.JumpLeft:
			float deltaTime = 0f;
			
			if(useGameTime){
				deltaTime = GameTime.deltaTime;
			}else{
				deltaTime = Time.deltaTime;
			}

			Vector3 moveTargetLeft = playerTrans.localPosition;
			// Progress is recovered from the current x instead of being stored. From the right
			// rest x of 55, progress is 55 / -53, about -1.04. That is below the first curve key,
			// so the default speed curve returns its end value of 1. At the defaults a full
			// crossing takes roughly 2.8 seconds.
			float timeLeft = moveTargetLeft.x / leftJumpX;
			float speedLeft = jumpSpeedCurve.Evaluate(timeLeft);
			float nextTimeLeft = timeLeft + speedLeft * deltaTime;
			
			moveTargetLeft.x = nextTimeLeft * leftJumpX;
			moveTargetLeft.y = climbY + jumpCurve.Evaluate(nextTimeLeft);

			playerTrans.localPosition = moveTargetLeft;
			
			// Progress can overshoot 1, leaving x slightly past the target. Status stays JumpLeft,
			// so this fires every frame until a landing call changes it.
			if(nextTimeLeft >= 1f){
				player.OnMoveDone("leftJump");
			}
			break;
		case PlayerMoveStatus.JumpRight:
			float deltaTime2 = 0f;
			if(useGameTime){
				deltaTime2 = GameTime.deltaTime;
			}else{
				deltaTime2 = Time.deltaTime;
			}

			Vector3 moveTargetRight = playerTrans.localPosition;
			float timeRight = moveTargetRight.x / rightJumpX;
			float speedRight = jumpSpeedCurve.Evaluate(timeRight);
			float nextTimeRight = timeRight + speedRight * deltaTime2;
			
			moveTargetRight.x = nextTimeRight * rightJumpX;
			moveTargetRight.y = climbY + jumpCurve.Evaluate(nextTimeRight);

			playerTrans.localPosition = moveTargetRight;
			
			if(nextTimeRight >= 1f){
				player.OnMoveDone("rightJump");
			}
			break;
		// On the first fall frame, the model is faced by side and the tween's horizontal speed is
		// seeded from x / leftClimbX. For example, left rest x -55 reads the curve at 1, and right
		// rest x 55 reads it at -1. The code then falls straight into InFallDown so the tween also
		// moves this frame.
		case PlayerMoveStatus.FallDown:
			Vector3 fallPosition = playerTrans.localPosition;
			if(fallPosition.x < 0){
				playerTrans.localScale = leftClimbScale;
			}else{
				playerTrans.localScale = rightClimbScale;
			}

			if(parabolaTween){
				parabolaTween.target = playerTrans;
				parabolaTween.startSpeed.x = fallDownSpeedCurve.Evaluate(fallPosition.x / leftClimbX);
				parabolaTween.startSpeed.y = 0f;

				parabolaTween.Init();
			}

			status = PlayerMoveStatus.InFallDown;
			goto case PlayerMoveStatus.InFallDown;
		case PlayerMoveStatus.InFallDown:
			if(parabolaTween){
				parabolaTween.OnUpdate(false, true);
			}

			// A y of -100 ends the fall. As with jumps, the report repeats each frame until
			// another state is set.
			if(playerTrans.localPosition.y <= -100f){
				player.OnMoveDone("fallDown");
			}
			break;
		}
	}

	public void OnJumpLeft()
	{
		status = PlayerMoveStatus.JumpLeft;
	}

	public void OnLandLeft()
	{
		status = PlayerMoveStatus.ClimbLeft;

		OnReset(true);
	}

	public void OnJumpRight()
	{
		status = PlayerMoveStatus.JumpRight;
	}

	public void OnLandRight()
	{
		status = PlayerMoveStatus.ClimbRight;

		OnReset(false);
	}

	public void OnFallDown()
	{
		status = PlayerMoveStatus.FallDown;
	}

	/// <summary>
	/// Snaps to a rest pose and status and re-enables the component. Init and OnLandLeft use the
	/// left side; OnGameStart and OnLandRight use the right.
	/// </summary>
	public void OnReset(bool onLeft = true)
	{
		enabled = true;

		if(onLeft){
			playerTrans.localPosition = leftClimbPosition;
			playerTrans.localEulerAngles = playerRotation;
			playerTrans.localScale = leftClimbScale;

			status = PlayerMoveStatus.ClimbLeft;
		}else{
			playerTrans.localPosition = rightClimbPosition;
			playerTrans.localEulerAngles = playerRotation;
			playerTrans.localScale = rightClimbScale;

			status = PlayerMoveStatus.ClimbRight;
		}
	}

	/// <summary>
	/// Simulates a right jump from the left rest x with a fixed 0.05 step. It adds an upward drift
	/// that grows by speedUp per simulated second, so with speedUp 10 the offset is 10 after 20
	/// steps. z is fixed at -5.
	/// </summary>
	void UpdateJumpLine(float speedUp)
	{
		float checkInterval = 0.05f;
		List<Vector3> linePoints = new List<Vector3>();

		linePoints.Clear();

		Vector3 movePosition = Vector3.zero;
		movePosition.x = leftClimbX;
		movePosition.y = climbY;
		movePosition.z = -5f;
		linePoints.Add(movePosition);

		float yPassTime = 0;

		// The loop ends only when progress reaches 1, so jumpSpeedCurve has to return positive
		// speeds across its range.
		while(true){
			float timeRight = movePosition.x / rightJumpX;
			float speedRight = jumpSpeedCurve.Evaluate(timeRight);
			float nextTimeRight = timeRight + speedRight * checkInterval;

			movePosition.x = nextTimeRight * rightJumpX;
			movePosition.y = climbY + jumpCurve.Evaluate(nextTimeRight);

			yPassTime += speedUp * checkInterval;

			movePosition.y += yPassTime;

			linePoints.Add(movePosition);

			if(nextTimeRight >= 1f){
				break;
			}
		}

		jumpLine = linePoints.ToArray();
	}
}
