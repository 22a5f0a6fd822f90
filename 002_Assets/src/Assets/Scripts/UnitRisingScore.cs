/*
 * Floating score label that rises and fades along two curves over time seconds, then hands itself
 * back through SceneBuild.DestroyUnit. InitArgs sets the digits and Play sets the starting
 * position.
 */
using UnityEngine;

public class UnitRisingScore : UnitBase {

	public NumberRenderer number;

	public float scoreZ = 5f;
	public float maxX = 40f;
	public float minX = -40f;

	public AnimationCurve alphaCurve = AnimationCurve.Linear(0, 1, 1, 0);
	public AnimationCurve yCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public float time = 1.2f;

	private float passTime = 0;
	private Transform selfTrans;
	private Vector3 oldPos = Vector3.zero;

	public override void Play() {
		selfTrans = transform;
		oldPos = selfTrans.localPosition;
		// x is kept within minX..maxX and z is set to scoreZ. Each frame's rise is added to this
		// stored base, not to the current position.
		oldPos.x = Mathf.Clamp(oldPos.x, minX, maxX);
		oldPos.z = scoreZ;
		selfTrans.localPosition = oldPos;
		base.Play();
		passTime = 0;
	}

	void Update() {
		passTime += Time.deltaTime;
		// t runs from 0 to 1 over the lifetime. With time 1.2, at 0.6 s t = 0.5, and the default
		// curves give alpha 0.5 and a rise of 0.5.
		float t = passTime / time;
		if (t > 1) {
			SceneBuild.Instance.DestroyUnit(transform);
		} else {
			float alpha = alphaCurve.Evaluate(t);
			float y = yCurve.Evaluate(t);

			number.SetAlpha(alpha);
			Vector3 pos = oldPos;
			pos.y += y;
			selfTrans.localPosition = pos;
		}
	}

	public override void InitArgs(string args) {
		number.SetNumber(args);
	}
}
