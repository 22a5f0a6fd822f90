/*
 * Deactivates its game object once the current frame has finished, through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class AnimationEndEvent : MonoBehaviour
{
	IEnumerator OnAnimationEnd()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }
}
