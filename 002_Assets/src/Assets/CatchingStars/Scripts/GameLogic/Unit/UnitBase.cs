/*
 * Shared base for scrolling game units. It runs Init lazily on the first Play, picks the side from
 * args, mirrors units placed on the right, and removes a unit through SceneBuild once it falls
 * below the screen bottom.
 */
using UnityEngine;


public class UnitBase : MonoBehaviour {
	public static string gDefaultUnitName = "_UnitDefault";
	
	public static float gBaseY = -84.44f;
	public static float gTopY = 220;

	protected bool isInitialized;

	public bool isLocal = true;
	
	public bool isLeft = true;
	protected float clipK = 1;
	
	protected virtual void Init() {
		isInitialized = true;
	}

	void Update() {
		if (IsOutOfScreen (transform)) {
			SceneBuild.Instance.DestroyUnit (transform);
		}
	}

	public virtual void InitArgs(string args) {
		isLeft = GameUtils.ParseLeftRightArg (args);
	}

	public virtual void SetK( float k ) {
		clipK = k;
	}

	public virtual void FlipUnit() {
		// Mirrors around x = 0: a unit at x 40 with scale x 1 ends at x -40 with scale x -1.
		Vector3 pos = transform.localPosition;
		pos.x = -pos.x;
		transform.localPosition = pos;
		Vector3 scale = transform.localScale;
		scale.x = -scale.x;
		transform.localScale = scale;
	}

	public virtual void Play() {
		if (!isInitialized) {
			Init();
		}
	}

	public static bool IsOutOfScreen( Transform obj ) {
		// A unit counts as off screen at or below gBaseY relative to the camera: with camera y 100
		// the limit is 15.56.
		if (obj.position.y <= gBaseY + GameController.gCameraY) {
				return true;		
		}
		return false;
	}

}
