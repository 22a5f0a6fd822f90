/*
 * Passes the player's jump, land and fall events to a child PlayerTail, and named effect requests
 * to a child EffectController. Both are found in Start, and each call does nothing when its target
 * is missing.
 */
using UnityEngine;

public class PlayerEffectCtrl : MonoBehaviour 
{
	GamePlayer player;
	Transform playerTrans;

	PlayerTail playerTail = null;
	EffectController playerEffect = null;


	void Start () 
	{
		player = GamePlayer.Instance;
		playerTrans = player.transform;

		playerTail = GetComponentInChildren<PlayerTail>();
		playerEffect = GetComponentInChildren<EffectController>();
	}

	public void OnGameInit()
	{
		Hide(false);
		
		OnReset();
	}
	
	public void OnJumpLeft()
	{
		if(playerTail){
			playerTail.OnJumpLeft();
		}
	}
	
	public void OnJumpRight()
	{
		if(playerTail){
			playerTail.OnJumpRight();
		}
	}
	
	public void OnLandLeft()
	{
		if(playerTail){
			playerTail.OnLandLeft();
		}
	}
	
	public void OnLandRight()
	{
		if(playerTail){
			playerTail.OnLandRight();
		}
	}
	
	/// <summary>
	/// A fall stops the current tail and then deactivates the tail object; OnGameInit reactivates
	/// it before resetting.
	/// </summary>
	public void OnFallDown()
	{
		if(playerTail){
			playerTail.OnFallDown();
		}

		Hide(true);
	}

	public void UpdateTail(string tailTag)
	{
		if(playerTail){
			playerTail.PlayTail(tailTag);
		}
	}

	public void StopTail()
	{
		if(playerTail){
			playerTail.PlayTail(string.Empty);
		}
	}

	public void OnReset(bool isInShell = false, bool isInIron = false, bool isInMagnet = false)
	{
		if(playerTail){
			playerTail.OnReset();
		}
	}

	/// <summary>
	/// Hiding deactivates the tail's whole game object, so its particle systems stop rendering
	/// along with it.
	/// </summary>
	public void Hide(bool isHide)
	{
		if(playerTail){
			playerTail.gameObject.SetActive(!isHide);
		}
	}

	public void PlayEffect(string effect)
	{
		if(playerEffect){
			playerEffect.Play(effect);
		}
	}

	public void StopEffect(string effect)
	{
		if(playerEffect){
			playerEffect.Stop(effect);
		}
	}
}
