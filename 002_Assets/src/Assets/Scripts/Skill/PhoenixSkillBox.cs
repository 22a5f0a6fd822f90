/*
 * Forwards every 2D trigger entry on this object to callbackTriggerEnter, and does nothing while
 * no callback is assigned.
 */
using UnityEngine;

public class PhoenixSkillBox : MonoBehaviour {

    public delegate void CallbackTriggerEnter(Collider2D collider);
    public CallbackTriggerEnter callbackTriggerEnter;
	
    private void OnTriggerEnter2D(Collider2D collider) {
        if (callbackTriggerEnter != null) {
            callbackTriggerEnter.Invoke(collider);
        }
    }
	
}
