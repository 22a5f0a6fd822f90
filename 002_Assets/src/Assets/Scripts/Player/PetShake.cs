/*
 * Bobs a pet in place by setting its local x to a sine and its y to a cosine of elapsed time; with
 * the default equal ranges and speeds it traces a circle of radius 5.
 */
using UnityEngine;

public class PetShake : MonoBehaviour {
	
	public bool inShake = true;
	
	public Transform petTrans;
	
	public float rangeX = 5;
	public float rangeY = 5;
	
	public float speedX = 3;
	public float speedY = 3;
	
	private float passTime;
	
	private float posX;
	private float posY;
	
	private void Start() {
		if(!petTrans){
			petTrans = transform;
		}
	}
	
	void Update() {
		if (inShake) {
			
			passTime += Time.deltaTime;
			
			posX = Mathf.Sin(passTime * speedX) * rangeX;
			posY = Mathf.Cos(passTime * speedY) * rangeY;
			
			Vector3 pos = petTrans.localPosition;
			pos.x = posX;
			pos.y = posY;
			petTrans.localPosition = pos;
		}
	}
}
