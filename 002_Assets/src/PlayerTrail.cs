/*
 * OnStart copies the inspector-set velocity, length and start and end heights into the
 * TrailRenderEx and moves its transform to trailPosition. Fields changed later take effect only on
 * the next OnStart call.
 */
using UnityEngine;

public class PlayerTrail : MonoBehaviour 
{
	public TrailRenderEx trailBody;
	Transform trailTrans;

	public Vector3 trailPosition = new Vector3(-3f, 0f, 0f);
	public Vector3 trailVelocity = new Vector3(0f, -100f, 0f);
	public float trailLength = 50f;
	public float trailHeightStart = 1.5f;
	public float trailHeightEnd = 5f;

	public void OnStart()
	{
		trailTrans = trailBody.transform;
		trailBody.velocity = trailVelocity;
		trailBody.length = trailLength;
		trailBody.heightStart = trailHeightStart;
		trailBody.heightEnd = trailHeightEnd;
		trailTrans.localPosition = trailPosition;
	}
}
