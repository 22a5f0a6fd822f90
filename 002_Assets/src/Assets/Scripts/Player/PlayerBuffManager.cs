/*
 * Tracks the player's iron, magnet and shell buffs as flags whose setters start or end the
 * matching child buff only when the value changes. Iron and magnet are timed: a time above zero
 * turns them on, and OnUpdate counts down until the setter turns them off at zero; the shell stays
 * until GetHit uses it up. The manager also moves the shared buff centre between the role's run
 * and jump offsets and can hide the visuals of every buff.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerBuffManager : MonoBehaviour {
	
	public Transform buffCenter;
	
	public EffectController effect;
	public PlayerBuff_Shell buffShell;
	public PlayerBuff_Iron buffIron;
	public PlayerBuff_Magnet buffMagnet;
	public PlayerBuff_Clear buffClear;
	
	public bool isHide;
	
    public Vector3 runCenter = new Vector3(8.5f, 6.5f, -7f);
    public Vector3 jumpCenter = new Vector3(0, 8.5f, -7f);
	
	private bool _inIron = false;
    public bool inIron {
        get { return _inIron; }
        set
        {
            // While iron is on the shell visual is hidden, and when iron ends the shell visual is
            // restored to match _inShell.
            if (_inIron == value) return;
            _inIron = value;
            if (buffIron) {
                if (_inIron) {
                    buffIron.StartBuff();
                    if(buffShell)buffShell.isHide = true;
                }
                else {
                    buffIron.EndBuff();
                    if(buffShell){
                        buffShell.isHide = false;
                        buffShell.SetBuff(_inShell);
                    }
                }
            }
        }
    }
	
	private float _ironTime = 0f;
    public float ironTime {
        get { return _ironTime; }
        set {
            _ironTime = value;
            // Any value at or below zero ends iron and clamps the time to 0; for example, ironTime
            // 5 runs out after five seconds of OnUpdate, and OnGameInit uses -1 to force it off.
            if (_ironTime <= 0) {
                inIron = false;
                _ironTime = 0f;
            }
            else {
                inIron = true;
            }
        }
    }

	private bool _inMagnet = false;
    public bool inMagnet {
        get { return _inMagnet; }
        set {
            if (_inMagnet == value) return;
            _inMagnet = value;
            if (buffMagnet) {
                if (_inMagnet)
                    buffMagnet.StartBuff();
                else
                    buffMagnet.EndBuff();
            }
        }
    }

	private float _magnetTime = 0f;
    public float magnetTime {
        get { return _magnetTime; }
        set {
            _magnetTime = value;
            if (_magnetTime <= 0) {
                inMagnet = false;
                _magnetTime = 0f;
            }
            else {
                inMagnet = true;
            }
        }
    }

	private bool _inShell;
    public bool inShell {
        get { return _inShell; }
        set {
            if (_inShell == value) return;
            _inShell = value;
            if (buffShell) {
                if (_inShell)
                    buffShell.StartBuff();
                else
                    buffShell.EndBuff();
            }
        }
    }
	
	private GamePlayer player;
	private Transform playerTrans;
	private List<PlayerBuffBase> buffList = new List<PlayerBuffBase>();
	
	/// <summary>
	/// Missing buff references are filled in from children, null entries in buffList are skipped,
	/// and OnReset relies on GamePlayer.Instance having been set in its Awake.
	/// </summary>
	private void Start() {
		player = GamePlayer.Instance;
		playerTrans = player.transform;
		
		if(!buffShell)buffShell = GetComponentInChildren<PlayerBuff_Shell>();
		if(!buffIron)buffIron = GetComponentInChildren<PlayerBuff_Iron>();
		if(!buffMagnet)buffMagnet = GetComponentInChildren<PlayerBuff_Magnet>();
		if(!buffClear)buffClear = GetComponentInChildren<PlayerBuff_Clear>();
		if(!effect)effect = GetComponentInChildren<EffectController>();
		
		buffList.Add(buffShell);
		buffList.Add(buffIron);
		buffList.Add(buffMagnet);
		buffList.Add(buffClear);
		
		for (int i = 0; i < buffList.Count; i++) {
			if(buffList[i]){
				buffList[i].OnInit();
				buffList[i].SetEffect(effect);
			}
		}
		OnReset();
	}
	
	/// <summary>
	/// 运行中每帧执行一次的更新逻辑
	/// </summary>
	public void OnUpdate() {
		if (inIron)ironTime -= Time.deltaTime;
		if (inMagnet)magnetTime -= Time.deltaTime;
	}
	
	public void OnGameInit() {
		Hide(false);
		inShell = false;
		ironTime = -1f;
		magnetTime = -1f;
		OnReset();
	}
	
	public void OnJump(){
		if(buffCenter){
			buffCenter.localPosition = jumpCenter;
			buffCenter.localScale = playerTrans.localScale;
		}
	}
	
	public void OnLand(){
		if(buffCenter){
			buffCenter.localPosition = runCenter;
			buffCenter.localScale = playerTrans.localScale;
		}
	}
	
	public void ResetBuff(){
		// Assigning a flag to itself does nothing because the setters return when nothing changes,
		// so the SetBuff calls are what reapply each buff's visuals.
		inShell = _inShell;
		if(buffShell)buffShell.SetBuff(_inShell);
		
		inIron = _inIron;
		if(buffIron)buffIron.SetBuff(_inIron);
		
		inMagnet = _inMagnet;
		if(buffMagnet)buffMagnet.SetBuff(_inMagnet);
	}
	
	public void OnReset(){
		// Run and jump centre offsets come from the current role, which can be replaced on each
		// game init.
		PlayerRoleBase role = player.playerBody.role;
		if(role){
			runCenter = role.runBuffCenter;
			jumpCenter = role.jumpBuffCenter;
			if(buffCenter){
				buffCenter.localPosition = runCenter;
				buffCenter.localScale = playerTrans.localScale;
			}
		}
		
		if(buffShell){
			buffShell.OnReset();
		}
		if(buffIron){
			buffIron.OnReset();
		}
		if(buffMagnet){
			buffMagnet.OnReset();
		}
		ResetBuff();
	}
	
	public void Hide(bool isHide){
		this.isHide = isHide;
		for (int i = 0; i < buffList.Count; i++) {
			if(buffList[i])buffList[i].isHide = isHide;
		}
		// Unhiding reapplies the current buff visuals that were held back while hidden.
		if(!isHide){
			ResetBuff();
		}
	}
}
