/*
 * Pulls the pet toward a follow target under outside control: OnGameInit resets position and
 * velocity, then each OnUpdate call damps the pet toward the target's radius and flips it to face
 * the target. Start falls back to this object's transform.
 */
using UnityEngine;

public class PetMove : MonoBehaviour {

    public Transform petTransform;
    public Transform followTarget;


    public float followRadius = 10;
    public float followSpeed = 100;
    public Vector3 graviational = new Vector3(0, -10, 0);
    public float xMinDelta = 10;
    public float smoothTime = 1;
    public Vector3 defaultPosition = new Vector3(0, 120, 0);

    private Vector3 nowVelocity = Vector3.zero;

    void Start () {
	    if(!petTransform)
        {
            petTransform = transform;
        }
	}
	public void OnGameInit () {
        petTransform.position = defaultPosition;
        nowVelocity = Vector3.zero;
    }
	public void OnUpdate ()
    {
        Vector3 target = followTarget.position - petTransform.position;
        // Moves only when both the horizontal gap and the full distance are large enough;
        // otherwise the position stays put.
        if (Mathf.Abs(target.x) > xMinDelta && target.magnitude > followRadius)
        {

            nowVelocity += graviational * Time.deltaTime;
            // Aims at the point followRadius short of the target, so the pet settles at the radius
            // rather than on the target.
            Vector3 vecLimit = (followTarget.position) - target.normalized * followRadius;
            petTransform.position = Vector3.SmoothDamp(petTransform.position, vecLimit, ref nowVelocity, smoothTime,
                followSpeed);

        }
        Vector3 scale = petTransform.localScale;
        // Same signs mean facing away, e.g. target.x = 5 with scale.x = 1 flips scale.x to -1.
        if (target.x * scale.x > 0)
        {
            scale.x = scale.x * -1;
            petTransform.localScale = scale;
        }
    }
}
