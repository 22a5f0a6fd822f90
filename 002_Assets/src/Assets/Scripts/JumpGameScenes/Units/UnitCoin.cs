/*
 * A coin pickup run by a per-frame state machine. Play sets Init and calls Update at once, so the
 * coin is visible and collidable in the same frame. Running waits for the coin to leave the
 * screen. AttractToPlayer switches it to homing on the player. GetHit sends it through the pickup
 * effect and on to removal. isColliderEnable stops one coin from being counted twice, and InitArgs
 * chooses the rotation settings that the next Init applies.
 */
using UnityEngine;

public class UnitCoin : UnitEnemy
{
	enum UnitStatus
	{
		Idle,
		Init,
		Start,
		Running,
		InAttract,
		GetHit,
		InDie,
		Die,
	}
	
	public GameObject model;
	public float attractSpeed = 10f;
	public ParticleSystem effect;
	public float effectTime = 2f;
	public Animation rotateAnimation;
	public Transform rotateTrans;
	private bool isRotate = true;
	private float startRotate = 15f;
	
	// state
	private UnitStatus status;
	private float passTime;
	private Transform playerTrans;
	private Transform selfTrans;
	
	public bool isColliderEnable;
	
	
	public override void Play()
	{
		base.Play();
		this.status = UnitStatus.Init;
		// Calling Update directly applies the Init state now instead of on the next frame.
		this.Update();
	}
	
	
	void Update()
	{
		switch (this.status)
		{
		case UnitStatus.Init:
			// init self trans
			this.selfTrans = this.transform;
			// 可吃
			this.isColliderEnable = true;
			// enable collider
			if (base.collider2D)
			{
				base.collider2D.enabled = true;
			}
			// model
			if (this.model)
			{
				this.model.SetActive(true);
			}
			// effect
			if (this.effect)
			{
				this.effect.Clear();
				this.effect.Stop();
			}
			// start rotate
			this.rotateTrans.localEulerAngles = new Vector3(0f, this.startRotate, 0f);
			// With rotation on, the clip plays. With it off, the clip is sampled at time 0 and
			// stopped, so the coin holds the clip's first frame.
			if (this.isRotate)
			{
				if (this.rotateAnimation != null)
				{
					this.rotateAnimation.enabled = true;
					this.rotateAnimation.Play();
				}
			}
			else
			{
				if (this.rotateAnimation != null)
				{
					AnimationState ani = this.rotateAnimation[this.rotateAnimation.clip.name];
					ani.time = 0;
					this.rotateAnimation.Sample();
					this.rotateAnimation.Stop();
					this.rotateAnimation.enabled = false;
				}
			}
			// reset pass time
			this.passTime = 0f;
			
			// next state
			this.status = UnitStatus.Running;
		break;
		
		case UnitStatus.Running:
			// out of screen
			if (IsOutOfScreen(this.selfTrans))
			{
				// Die removes the unit on the next Update.
				this.status = UnitStatus.Die;
			}
		break;
		
		case UnitStatus.GetHit:
			// next state
			this.status = UnitStatus.InDie;
			// model hide
			if (this.model)
			{
				this.model.SetActive(false);
			}
			// play effect
			if (this.effect)
			{
				this.effect.Play();
			}
			
			//effect 进入队列 处理完 coinGroup.Update 离开屏幕再放
			CoinGroup.Instance.TrimCoinEffect(this.effect);
			
			// Each pickup adds to both the normal coin count and the bonus coin count.
			GameData.runtimeData.AddCoin();
			GameData.runtimeData.BonusAddCoin();
			// reset pass time
			this.passTime = 0f;
		break;
		
		case UnitStatus.InAttract:
			// If the player falls, homing stops and the coin goes back to Running from wherever it
			// now is.
			if (GamePlayer.Instance.status == GamePlayer.PlayerStatus.FallDown)
			{
				this.status = UnitStatus.Running;
			}
			else
			{
				// The direction is normalized, so the speed stays at attractSpeed per second of
				// game time whatever the distance. For example, 10 with a deltaTime of 0.02 moves
				// 0.2 units.
				Vector3 direction = (this.playerTrans.position - this.selfTrans.position);
				direction.Normalize();
				// translate
				this.selfTrans.Translate(direction * this.attractSpeed * GameTime.deltaTime, Space.World);
			}
		break;
		
		case UnitStatus.InDie:
			// This counts Unity's Time.deltaTime, not GameTime. The effect phase ends after
			// effectTime (2 by default) or as soon as the coin is off screen.
			this.passTime += Time.deltaTime;
			if (this.passTime >= this.effectTime || IsOutOfScreen(this.selfTrans))
			{
				this.status = UnitStatus.Die;
			}
		break;
		
		case UnitStatus.Die:
			// No case handles Idle, so Update does nothing until Play sets Init again.
			SceneBuild.Instance.DestroyUnit(this.selfTrans);
			// next state
			this.status = UnitStatus.Idle;
		break;
		}
	}
	
	
	public override void InitArgs(string args)
	{
		this.isRotate = true;
		this.startRotate = Random.Range(0f, 180f);
		if (string.IsNullOrEmpty(args))
		{
			return;
		}
		
		// Arguments are split on ';' or ':'. For example, "0:45" means no rotation and a start
		// angle of 45, and "1:random" means rotation with a random start angle from 0 to 180.
		string[] argsList = args.Split(';', ':');
		if (argsList == null)
		{
			return;
		}
		
		this.isRotate = GameUtils.ParseIntArg(argsList, 0, 1) == 1;
		string startRotateStr = GameUtils.ParseStringArg(argsList, 1, "random");
		if (startRotateStr.Equals("random"))
		{
			this.startRotate = Random.Range(0f, 180f);
		}
		else
		{
			this.startRotate = GameUtils.ParseFloatArg(argsList, 1, 0f);
		}
	}
	
	
	public override void GetHit(GamePlayer player)
	{
		// A second hit before the next Init returns here, so score, sound and coin count are
		// applied only once.
		if (!this.isColliderEnable)
		{
			return;
		}
		
		this.isColliderEnable = false;
		if (base.collider2D)
		{
			base.collider2D.enabled = false;
		}
		// hitSound is set before base.GetHit because the base method plays hitSound.
		this.hitSound = CoinGroup.Instance.GetHitSound();
		
		base.GetHit(player);
		// next state
		this.status = UnitStatus.GetHit;
	}
	
	public void AttractToPlayer()
	{
		// if is in attract state
		if (this.status == UnitStatus.InAttract)
		{
			return;
		}
		
		// next state
		this.status = UnitStatus.InAttract;
		// get player
		this.playerTrans = GamePlayer.Instance.playerBody.role.roleCenter;
	}
}
