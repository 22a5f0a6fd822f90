/*
 * Moves target in a straight line towards "to" at a fixed speed, advanced by GameTime. It stops
 * exactly on "to" and calls notify once. Play continues from wherever target is. Pause records
 * whether the move was running, and Stop clears both flags.
 */
using UnityEngine;

// Moves target.localPosition towards "to" at speed (units per game second) and calls notify on arrival.
public class MoveTween : MonoBehaviour {

	public Transform target;
	public Vector3 from;
	public Vector3 to;
	public float speed = 10f;
	public System.Action notify;
	public bool isPausing;

	private bool isPlaying;

	public void Play() {
		if( target == null )
			target = transform;
		isPlaying = true;
		isPausing = false;
	}

	public void Pause() {
		isPausing = isPlaying;
		isPlaying = false;
	}

	public void Stop() {
		isPlaying = false;
		isPausing = false;
	}

	void Update() {
		if( !isPlaying )
			return;
		Vector3 delta = to - target.localPosition;
		float step = speed * GameTime.deltaTime;
		// When the distance left is no more than this frame's step, the target snaps to "to" so it
		// never overshoots. For example, speed 150 with a 0.02 s frame gives a step of 3.
		if( step < delta.magnitude ) {
			target.localPosition += delta.normalized * step;
			return;
		}
		target.localPosition = to;
		isPlaying = false;
		if( notify != null )
			notify();
	}
}
