/*
 * Central player controller that finds its sub-controllers among its children, turns input into
 * alternating wall jumps, and passes each game event (init, jump, land, fall, reset) on to the
 * base, body, effect, skill and buff controllers. Status records which wall the player clings to
 * or jumps toward; SendTouch, OnMoveDone and ResetPlayer move it between those states. Collisions
 * arrive through OnBoxTrigger and end in an attack, a buff absorbing the hit, or a fall reported
 * to GameController. Skill tags from attacks start a skill at three, and OnSkillEnd either resets
 * the player or drops it after a revive dash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GamePlayer : MonoBehaviour {
	public enum PlayerStatus {
		Unready,
		ClimbLeft,
		ClimbRight,
		JumpLeft,
		JumpRight,
		FallDown,
	}

    public static GamePlayer Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    public PlayerStatus status = PlayerStatus.Unready;
	public bool debugPlayer = false;
	
	private bool _inSkill = false;
	public bool inSkill {
		get { return _inSkill; }
	}
	
	/// <summary>
	/// Lock counter: each LockControl needs a matching ReleaseControl, and input is ignored while
	/// the count is above zero.
	/// </summary>
	private int controlLock = 0;
	
	public PlayerBaseCtrl playerBase;
	public PlayerBodyCtrl playerBody;
	public PlayerEffectCtrl playerEffect;
	public PlayerSkillCtrl playerSkill;
	public PlayerBuffManager playerBuff;
	
	// Use this for initialization
	void Start () {
		playerBase = GetComponentInChildren<PlayerBaseCtrl>();
		playerBody = GetComponentInChildren<PlayerBodyCtrl>();
		playerEffect = GetComponentInChildren<PlayerEffectCtrl>();
		playerSkill = GetComponentInChildren<PlayerSkillCtrl>();
		playerBuff = GetComponentInChildren<PlayerBuffManager>();
		
		status = PlayerStatus.Unready;
	}
	
	/// <summary>
	/// 运行中每帧执行一次的更新逻辑
	/// </summary>
	public void OnUpdate() {
		if (GameTime.pause) return;
		// Holding the input calls SendTouch every frame, but SendTouch only acts while climbing,
		// so a held press jumps again as soon as the player lands.
		if (Input.GetMouseButton(0) || Input.touchCount > 0 || Input.GetKey(KeyCode.Space)) {
			if(controlLock <= 0 && UICamera.hoveredObject == null){
				SendTouch();
			}
		}
		playerBase.OnUpdate();
		playerBody.OnUpdate();
		playerBuff.OnUpdate();
	}
	
	/// <summary>
	/// Sends the touch.
	/// </summary>
	public void SendTouch(){
		// Climbing right jumps left and climbing left jumps right; the first branch sets JumpLeft,
		// so the second check cannot also fire in the same call.
		if(status == PlayerStatus.ClimbRight){
            status = PlayerStatus.JumpLeft;
            playerBase.OnJumpLeft();
            playerBody.OnJumpLeft();
            playerEffect.OnJumpLeft();
            playerBuff.OnJump();
        }
        if (status == PlayerStatus.ClimbLeft)
        {
            status = PlayerStatus.JumpRight;
            playerBase.OnJumpRight();
            playerBody.OnJumpRight();
            playerEffect.OnJumpRight();
            playerBuff.OnJump();
        }
	}
	
	/// <summary>
	/// Raises the game init event.
	/// </summary>
	public void OnGameInit(){
		status = PlayerStatus.Unready;
		controlLock = 0;
		
		playerBase.OnGameInit();
		playerBody.OnGameInit();
		playerEffect.OnGameInit();
		playerSkill.OnGameInit();
		playerBuff.OnGameInit();
	}
	
	/// <summary>
	/// Raises the game start event.
	/// </summary>
	public void OnGameStart(){
		// A run starts with the player landed on the right wall, as if a right jump had just
		// finished.
		OnMoveDone("rightJump");
		
		//使用启动集气瓶加速球
		if(GameData.playerData.propStartShellCount > 0){
			// One stored start-shell item is spent per run, giving a shell that absorbs one hit,
			// and the lowered count is saved at once.
			playerBuff.inShell = true;
			GameData.playerData.propStartShellCount--;
			GameData.playerData.SaveToLocal();
		}
	}
	
	/// <summary>
	/// RunBody and JumpBody boxes check the enemy's killClimb or killJump flag to decide who is
	/// hurt; a JumpAttack box only attacks and never takes a hit; the Magnet box only pulls coins.
	/// </summary>
	public void OnBoxTrigger(UnitEnemy enemy, PlayerBox.BoxType type){
		switch(type){
			case PlayerBox.BoxType.RunBody:
				if(enemy.killClimb){
					GetHit(enemy);
				}
				else {
					Attack(enemy);
				}
				break;
			case PlayerBox.BoxType.JumpBody:
				if(enemy.killJump){
					GetHit(enemy);
				}
				else {
					Attack(enemy);
				}
				break;
			case PlayerBox.BoxType.JumpAttack:
				if(!enemy.killJump){
					Attack(enemy);
				}
				break;
			case PlayerBox.BoxType.Magnet:
				UnitCoin coin = enemy as UnitCoin;
				if(coin != null){
					coin.AttractToPlayer();
				}
				break;
		}
	}
	
	public void GetHit(UnitEnemy enemy){
		// Iron absorbs any number of hits, a shell absorbs one and is removed, and without either
		// the player falls.
		if(playerBuff && playerBuff.inIron){
			Attack(enemy);
			return;
		}
		if (playerBuff && playerBuff.inShell) {
            playerBuff.inShell = false;
			Attack(enemy);
			return;
		}
		OnFalldown();
	}
	
	//击中敌人
	public void Attack(UnitEnemy enemy, bool collectSkill = true){
		if(collectSkill){
			CollectSkill(enemy.skillTag);
		}
		if(playerEffect){
			playerEffect.UpdateTail(enemy.tailTag);
		}
		enemy.GetHit(this);
	}
	
	//触发落下结束游戏
	public void OnFalldown(){
		status = PlayerStatus.FallDown;
		
		playerBase.OnFallDown();
		playerBody.OnFallDown();
		playerEffect.OnFallDown();
        playerBuff.Hide(true);
		
		GameController.Instance.PauseMove();
	}
	
	//玩家使用闪现道具
	public void UseProp(int id){
		RuntimeData runtime = GameData.runtimeData;
		runtime.UseDashProp(id);
		if(runtime.isReviveDash){
			//由复活闪现进入游戏
			GameMain.Instance.OnRevive();
		}
		else {
			//玩家自己触发的技能效果
			playerSkill.PlaySkill("DashSkill");
		}
	}
	
	//复活玩家
	public void OnRevive(){
		ResetPlayer();
		//将玩家放在地图的最中间
		Vector3 pos = transform.localPosition;
		pos.x = 0;
		pos.y = -100f;
		transform.localPosition = pos;
		
		OnSkillStart("DashSkill");
		
		StartCoroutine(CoolDownAfterRevive());
	}
	
	IEnumerator CoolDownAfterRevive(){
		GameRule.Instance.StartCoolDown();
		yield return new WaitForSeconds(15f);
		GameRule.Instance.EndCoolDown();
    }
	
	/// <summary>
	/// Resets the player.
	/// </summary>
	public void ResetPlayer(){
        // ClimbRight or JumpRight resets onto the right wall; every other status, including
        // FallDown and Unready, resets onto the left, so a rightward jump lands climbing right.
        bool isLeft = true;
        if (status == PlayerStatus.ClimbRight) {
            isLeft = false;
        }
        if (status == PlayerStatus.JumpRight) {
            isLeft = false;
        }
        status = isLeft ? PlayerStatus.ClimbLeft : PlayerStatus.ClimbRight;
		
		playerBase.OnReset(isLeft);
		playerBody.OnReset();
		playerEffect.OnReset();
		playerSkill.OnReset();
        playerBuff.OnReset();
		GameData.runtimeData.ClearSkillTag();
	}
	
	/// <summary>
	/// Raises the move done event.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void OnMoveDone(string args){
		// args names the finished move and must not be null; strings other than the three handled
		// here are ignored.
		if (args.Equals("leftJump")) {
            status = PlayerStatus.ClimbLeft;
			playerBase.OnLandLeft();
			playerBody.OnLandLeft();
			playerEffect.OnLandLeft();
			playerBuff.OnLand();
		}
		else if(args.Equals("rightJump")){
            status = PlayerStatus.ClimbRight;
			playerBase.OnLandRight();
			playerBody.OnLandRight();
			playerEffect.OnLandRight();
			playerBuff.OnLand();
		}
		else if(args.Equals("fallDown")){
			// In debug mode a finished fall restarts the player on the left wall instead of
			// reporting it to GameController.
			if (debugPlayer) {
				OnGameInit();
                OnMoveDone("leftJump");
            }
            else {
                GameController.Instance.OnPlayerFallDown();
            }
		}
	}
	
	/// <summary>
	/// 锁定操作
	/// </summary>
	public void LockControl(){
		controlLock++;
	}
	
	/// <summary>
	/// 解锁操作
	/// </summary>
	public void ReleaseControl(){
		// Clamping at zero keeps unmatched releases from cancelling a later lock; for example, two
		// locks and one release leave the count at 1, still locked.
		controlLock--;
		if(controlLock < 0){
			controlLock = 0;
		}
	}
	
	/// <summary>
	/// 玩家收集技能标记
	/// </summary>
	public void CollectSkill(string skillTag){
        GameData.runtimeData.CollectSkillTag(skillTag);
        // RuntimeData holds the collected tags; at three or more the skill it names starts, and
        // OnSkillEnd clears the tags.
        if (GameData.runtimeData.skillTagCount >= 3){
            OnSkillStart(GameData.runtimeData.skillTag);
        }
	}
	
    public void OnSkillStart(string skillTag) {
		_inSkill = true;
        playerSkill.PlaySkill(skillTag);
    }

    public void OnSkillEnd() {
        RuntimeData runtime = GameData.runtimeData;
        runtime.ClearSkillTag();
        // A revive dash flagged to die afterwards detaches the role's body root and drops the
        // player; otherwise the player is reset onto a wall.
        if (runtime.isReviveDash && runtime.isDieAfterDash) {
            playerBody.role.SetBodyRoot(null);
            playerBody.role.ResetTransform();
            OnFalldown();
        }
        else {
            ResetPlayer();
        }
		_inSkill = false;
    }
}
