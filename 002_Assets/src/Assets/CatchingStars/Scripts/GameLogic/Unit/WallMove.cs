/*
 * Scrolls two wall segments per side by the shared world translation to form an endless wall. Each
 * segment that drops below wallMinY is moved up two lengths. OnGameInit must run first, because it
 * stacks the segments and sets the recycle offset.
 */
using UnityEngine;

public class WallMove : MonoBehaviour {

	public Transform[] leftWall;
	public Transform[] rightWall;
	
	public float wallLength = 253.32f;
	public float wallX = 55;
	public float wallMinY = -84.44f;

	private Vector3 wallResetOffset;

	public void OnGameInit() {
		leftWall[0].localPosition = new Vector3(wallX, 0, 0);
		leftWall[1].localPosition = new Vector3(wallX, wallLength, 0);
		rightWall[0].localPosition = new Vector3(-wallX, 0, 0);
		rightWall[1].localPosition = new Vector3(-wallX, wallLength, 0);

		// Only y is set, so recycling moves a segment straight up: one at -85 goes to -85 + 506.64
		// = 421.64, above its partner at 168.32.
		wallResetOffset.y = wallLength * 2;
	}

	public void OnUpdate() {
		// wall move
		leftWall [0].localPosition = leftWall [0].localPosition + GameController.gWorldTranslate;
		leftWall [1].localPosition = leftWall [1].localPosition + GameController.gWorldTranslate;
		rightWall [0].localPosition = rightWall [0].localPosition + GameController.gWorldTranslate;
		rightWall [1].localPosition = rightWall [1].localPosition + GameController.gWorldTranslate;
		
		if (leftWall [0].localPosition.y < wallMinY) {
			leftWall[0].localPosition += wallResetOffset;
		}
		if (leftWall [1].localPosition.y < wallMinY) {
			leftWall[1].localPosition += wallResetOffset;
		}
		if (rightWall [0].localPosition.y < wallMinY) {
			rightWall[0].localPosition += wallResetOffset;
		}
		if (rightWall [1].localPosition.y < wallMinY) {
			rightWall[1].localPosition += wallResetOffset;
		}
	}
}
