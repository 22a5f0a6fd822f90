/*
 * Base for pets: OnCreate caches the transform and zeroes its local pose, and FlipX mirrors the
 * pet by negating its x scale.
 */
using UnityEngine;

public class PetBase : MonoBehaviour {
	
	protected Transform petTrans;
	
	public virtual void OnCreate(){
		petTrans = transform;
		ResetTransform();
	}
	
	public virtual void FlipX(bool isFlip){
		if(isFlip){
			Vector3 tmp = Vector3.one;
			tmp.x *= -1;
			petTrans.localScale = tmp;
		}
		else {
			petTrans.localScale = Vector3.one;
		}
	}

	public virtual void ResetTransform(){
		petTrans.localPosition = Vector3.zero;
		petTrans.localEulerAngles = Vector3.zero;
		petTrans.localScale = Vector3.one;
	}
}
