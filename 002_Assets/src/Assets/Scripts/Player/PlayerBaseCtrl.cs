/*
 * Relays player lifecycle, jump and land events to the optional PlayerMove component, skipping
 * each call when none is assigned.
 */
using UnityEngine;

public class PlayerBaseCtrl : MonoBehaviour {
	
	public PlayerMove playerMove;
	
	// Use this for initialization
	void Start () {
		if (playerMove) {
			playerMove.Init();
		}
	}
	
	public void OnGameInit(){
		// Init first resets movement onto the left wall, OnReset's default, before PlayerMove runs
		// its own init.
		OnReset();
		if (playerMove) {
			playerMove.OnGameInit();
		}
	}
	
	public void OnGameStart(){
		if (playerMove) {
			playerMove.OnGameStart();
		}
	}
	
	/// <summary>
	/// 运行中每帧执行一次的更新逻辑
	/// </summary>
	public void OnUpdate(){
		// DisableMove clears enabled, which stops these per-frame updates without removing the
		// component.
		if (playerMove != null && playerMove.enabled) {
			playerMove.OnUpdate();
		}
	}
	
	private void OnJump() {
	}
	
	public void OnJumpLeft(){
		if (playerMove) {
			playerMove.OnJumpLeft();
		}
		OnJump();
	}
	
	public void OnJumpRight(){
		if (playerMove) {
			playerMove.OnJumpRight();
		}
		OnJump();
	}
	
	private void OnLand() {
	}
	
	public void OnLandLeft(){
		if (playerMove) {
			playerMove.OnLandLeft();
		}
		OnLand();
	}
	
	public void OnLandRight(){
		if (playerMove) {
			playerMove.OnLandRight();
		}
		OnLand();
	}
	
	public void OnFallDown(){
		if (playerMove) {
			playerMove.OnFallDown();
		}
	}
	
	public void OnReset(bool isLeft = true){
		if (playerMove) {
			playerMove.OnReset(isLeft);
		}
	}
	
	public void DisableMove(bool isDisable){
		if (playerMove) {
			playerMove.enabled = !isDisable;
		}
	}
}
