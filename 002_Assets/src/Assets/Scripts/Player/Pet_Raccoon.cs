/*
 * The raccoon pet turns 90 degrees about y to face the other way instead of mirroring its scale.
 */
using UnityEngine;

public class Pet_Raccoon : PetBase {

	public override void FlipX (bool isFlip){
		if(isFlip){
			Vector3 angle = Vector3.zero;
			angle.y = 90;
			petTrans.localEulerAngles = angle;
		}
		else {
			petTrans.localEulerAngles = Vector3.zero;
		}
	}
}
