/*
 * Shuttles a boat back and forth along x between leftX and rightX, with random pauses at each end.
 * Start picks a random first end and calls OnReset. OnReset snaps the boat to that end, mirrors
 * its scale and wave rotation to face the right way, and draws a new pause length. Update then
 * counts the pause, moves the boat, and calls OnReset again when it arrives.
 */
using System;
using UnityEngine;

public class BoatMove : MonoBehaviour {

	private enum BoatStatus
	{
		SleepLeft,
		SleepRight,
		ToRight,
		ToLeft,
	}

	public float speed = 1;
	public float leftX = 60;
	public float rightX = -60;
	public float minSleep = 1.0f;
	public float maxSleep = 5.0f;
	
	/// <summary>
	/// Scale for the left-end pose; rightScale is the same value with x negated, so the sprite is
	/// mirrored.
	/// </summary>
	private Vector3 leftScale;
	private Vector3 rightScale;
	private Vector3 moveDelta;

	private float passTime;
	private float nextRunTime;
	private ParticleSystem waves;
	private Quaternion leftWaveRotation;
	private Quaternion rightWaveRotation;
	private Transform boatTrans;
	private Transform waveTrans;
	private BoatStatus status;

	// Use this for initialization
	void Start () {
		boatTrans = transform;

		leftScale = boatTrans.localScale;
		rightScale = boatTrans.localScale;
		rightScale.x = -rightScale.x;

		moveDelta = Vector3.zero;

		waves = GetComponentInChildren<ParticleSystem> ();
		waveTrans = waves.transform;
		leftWaveRotation = waveTrans.localRotation;
		Vector3 angle = leftWaveRotation.eulerAngles;
		// The right-facing wave rotation is the left one turned 240 degrees around y.
		angle.y += 240;
		rightWaveRotation = Quaternion.Euler(angle);

		// The int overload of Random.Range excludes its max, so this yields 0 or 1, an even chance
		// of each end.
		if (UnityEngine.Random.Range (0, 2) == 1) {
			status = BoatStatus.SleepLeft;
		} else {
			status = BoatStatus.SleepRight;
		}
		OnReset ();
	}

	void OnReset() {
		passTime = 0f;
		// The float overload gives a pause between minSleep and maxSleep seconds, e.g. 1 to 5 with
		// the defaults.
		nextRunTime = UnityEngine.Random.Range (minSleep, maxSleep);

		Vector3 pos;
		if (status == BoatStatus.SleepLeft) {
			pos = boatTrans.localPosition;
			pos.x = leftX;
			boatTrans.localPosition = pos;
			boatTrans.localScale = leftScale;
			waveTrans.localRotation = leftWaveRotation;
		} else {
			pos = boatTrans.localPosition;
			pos.x = rightX;
			boatTrans.localPosition = pos;
			boatTrans.localScale = rightScale;
			waveTrans.localRotation = rightWaveRotation;
		}
	}

	// Update is called once per frame
	void Update () {
		// sleep
		switch (status) {
		case BoatStatus.SleepLeft:
			passTime += Time.deltaTime;
			if( passTime >= nextRunTime ) {
				// from left->right
				status = BoatStatus.ToRight;
			}
			break;
		case BoatStatus.SleepRight:
			passTime += Time.deltaTime;
			if( passTime >= nextRunTime ) {
				// from right->left
				status = BoatStatus.ToLeft;
			}
			break;
		case BoatStatus.ToLeft:
			// ToLeft moves toward positive x (leftX is 60 by default) and ToRight toward negative
			// x. Arrival is detected only once the boat passes the end; OnReset then snaps it
			// exactly onto that end.
			moveDelta.x = Time.deltaTime * speed;
			boatTrans.localPosition += moveDelta;
			if( boatTrans.localPosition.x > leftX ) {
				// to left end
				status = BoatStatus.SleepLeft;
				OnReset();
			}
			break;
		case BoatStatus.ToRight:
			moveDelta.x = -Time.deltaTime * speed;
			boatTrans.localPosition += moveDelta;
			if( boatTrans.localPosition.x < rightX ) {
				// to right end
				status = BoatStatus.SleepRight;
				OnReset();
			}
			break;
		}
	}
}
