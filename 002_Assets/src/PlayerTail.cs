/*
 * Plays at most one named particle tail at a time and turns it to match the player's phase. It
 * uses one rotation for resting on the left, a mirrored one for the right, and one with x set to
 * 90 degrees for jumps. All three are derived in Start from the first tail's local rotation. The
 * current rotation is remembered so that a tail started later picks it up.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerTailData
{
	public string name;
	public ParticleSystem particle;
}

public class PlayerTail : MonoBehaviour 
{
	public PlayerTailData[] tails;

	Dictionary<string, PlayerTailData> tailDict = new Dictionary<string, PlayerTailData>();
	PlayerTailData nowTail = null;

	Quaternion jumpTailRotation;
	Quaternion leftTailRotation;
	Quaternion rightTailRotation;

	Quaternion nowRotation;

	void Start () 
	{
		for(int i = 0; i < tails.Length; ++i){
			// Dictionary.Add throws on a duplicate tail name.
			tailDict.Add(tails[i].name, tails[i]);
		}

		if(tails.Length > 0){
			leftTailRotation = tails[0].particle.transform.localRotation;
			
			Vector3 reverseEulerAngle = leftTailRotation.eulerAngles;
			// Mirroring turns a left x angle of 30 degrees into 150 degrees on the right. The jump
			// rotation keeps y and z and sets x to 90.
			reverseEulerAngle.x = 180f - reverseEulerAngle.x;
			
			rightTailRotation = Quaternion.Euler(reverseEulerAngle);
			
			reverseEulerAngle.x = 90f;
			jumpTailRotation = Quaternion.Euler(reverseEulerAngle);
		}

		OnReset();
	}

	public void OnReset()
	{
		for(int i = 0; i < tails.Length; ++i){
			tails[i].particle.Stop();
		}

		nowTail = null;
		nowRotation = leftTailRotation;
	}

	public void PlayTail(string tailName)
	{
		// An empty name returns early and leaves the current tail playing; a null name throws
		// here.
		if(tailName.Length <= 0){
			return;
		}

		if(nowTail != null){
			nowTail.particle.Stop();
		}

		nowTail = null;

		PlayerTailData tailData = null;
		// An unknown name leaves no tail playing, because the previous one has already been
		// stopped.
		tailDict.TryGetValue(tailName, out tailData);

		if(tailData != null){
			tailData.particle.Play();
			nowTail = tailData;
			nowTail.particle.transform.localRotation = nowRotation;
		}
	}

	public void StopTail()
	{
		if(nowTail != null){
			nowTail.particle.Stop();
			nowTail.particle.Clear();
		}

		nowTail = null;
	}

	void OnJump()
	{
		nowRotation = jumpTailRotation;
		if(nowTail != null){
			nowTail.particle.transform.localRotation = nowRotation;
		}
	}

	public void OnJumpLeft()
	{
		OnJump();
	}

	public void OnJumpRight()
	{
		OnJump();
	}

	void OnLand()
	{
		if(nowTail != null){
			nowTail.particle.transform.localRotation = nowRotation;
		}	
	}

	public void OnLandLeft()
	{
		nowRotation = leftTailRotation;
		OnLand();
	}

	public void OnLandRight()
	{
		nowRotation = rightTailRotation;
		OnLand();
	}

	public void OnFallDown()
	{
		StopTail();
	}
}
