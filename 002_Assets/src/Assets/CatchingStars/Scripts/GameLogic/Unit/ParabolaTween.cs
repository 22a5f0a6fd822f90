using UnityEngine;

// Throws target from where it is with startSpeed, falling under gravity, one OnUpdate at a time.
public class ParabolaTween : MonoBehaviour {

	public Transform target;
	public Vector3 startSpeed;
	public float gravity = 100f;

	private Vector3 speed;
	private Vector3 backupPosition;
	private Quaternion backupRotation;
	private Vector3 backupScale;

	public void Init() {
		if( target == null )
			target = transform;
		speed = startSpeed;
	}

	// isWorld: move target.position (else localPosition); useGameTime: GameTime.deltaTime (else Time.deltaTime)
	public void OnUpdate( bool isWorld, bool useGameTime = false ) {
		float deltaTime = useGameTime ? GameTime.deltaTime : Time.deltaTime;
		Vector3 delta = speed * deltaTime;
		speed.y -= gravity * deltaTime;
		if( isWorld )
			target.position += delta;
		else
			target.localPosition += delta;
	}

	// keep target's local transform, to put it back when the unit is used again
	public void BackupTarget() {
		backupPosition = target.localPosition;
		backupRotation = target.localRotation;
		backupScale = target.localScale;
	}

	public void ResetTarget() {
		target.localPosition = backupPosition;
		target.localRotation = backupRotation;
		target.localScale = backupScale;
	}
}
