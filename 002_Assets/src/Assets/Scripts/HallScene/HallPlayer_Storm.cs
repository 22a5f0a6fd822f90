/*
 * Shows a storm object and an eye object in step with the character's animations. Both objects
 * start hidden. An idle action shows the storm for a time window. Entering show mode reveals the
 * storm and the eye after short delays, and exiting hides them after another delay. Each pending
 * timed toggle is held in a field and cancelled by StopStormActions or StopEyeActions before new
 * ones start, so an old delay cannot flip an object later.
 */
using UnityEngine;
using System.Collections;

public class HallPlayer_Storm : HallPlayerBase
{    
    public GameObject storm;
    public GameObject eye;

    public float zdStormStart = 0.4f;
    public float zdStormEnd = 0.4f;
    public float tsStormStart = 0.4f;
    public float tsStormEnd = 3.4f;

    public float zdEyeStart = 0.4f;
    public float zdEyeEnd = 0.4f;

    IEnumerator stormShowAction;
    IEnumerator stormHideAction;

    IEnumerator eyeShowAction;
    IEnumerator eyeHideAction;

    public override void OnActived()
    {
        base.OnActived();

        HideStorm(true);
        StopStormActions();

        HideEye(true);
        StopEyeActions();
    }

    public override void OnInactive()
    {
        base.OnInactive();

        HideStorm(true);
        StopStormActions();

        HideEye(true);
        StopEyeActions();
    }

    protected override void PlayAction()
    {
        base.PlayAction();
       
        //Storm
        HideStorm(true);
        StopStormActions();

        stormShowAction = HideStorm(false, tsStormStart);
        stormHideAction = HideStorm(true, tsStormEnd);

        StartCoroutine(stormShowAction);
        // Both delays count from this moment, so with the defaults the storm is visible from 0.4 s
        // to 3.4 s after the action starts.
        StartCoroutine(stormHideAction);
    }

    public override void OnEnterShow()
    {
		showAudioKey = "storm_show";

        base.OnEnterShow();

        //Storm
        HideStorm(true);
        StopStormActions();

        stormShowAction = HideStorm(false, zdStormStart);        
        // No hide coroutine is queued here, so the storm stays up until OnExitShow.
        StartCoroutine(stormShowAction);

        //Eye
        HideEye(true);
        StopEyeActions();

        eyeShowAction = HideEye(false, zdEyeStart);
        StartCoroutine(eyeShowAction);
    }

    public override void OnExitShow()
    {
        base.OnExitShow();

        //Storm
        HideStorm(false);
        // The storm is made visible at once in case the exit came before the show's delayed
        // reveal, then hidden after zdStormEnd. The eye below follows the same steps.
        StopStormActions();

        stormHideAction = HideStorm(true, zdStormEnd);
        StartCoroutine(stormHideAction);

        //Eye
        HideEye(false);
        StopEyeActions();

        eyeHideAction = HideEye(true, zdEyeEnd);
        StartCoroutine(eyeHideAction);
    }

    /// <summary>
    /// An isHide of true deactivates the object; a missing storm reference is skipped.
    /// </summary>
    void HideStorm(bool isHide)
    {
        if (storm)
        {
            storm.SetActive(!isHide);
        }       
    }

    IEnumerator HideStorm(bool isHide, float delay)
    {
        yield return new WaitForSeconds(delay);

        HideStorm(isHide);
    }

    void StopStormActions()
    {
        if (stormShowAction != null)
        {
            StopCoroutine(stormShowAction);
        }

        if (stormHideAction != null)
        {
            StopCoroutine(stormHideAction);
        }

        stormShowAction = null;
        stormHideAction = null;
    }

    void HideEye(bool isHide)
    {
        if (eye)
        {
            eye.SetActive(!isHide);
        }
    }

    IEnumerator HideEye(bool isHide, float delay)
    {
        yield return new WaitForSeconds(delay);

        HideEye(isHide);
    }

    void StopEyeActions()
    {
        if (eyeShowAction != null)
        {
            StopCoroutine(eyeShowAction);
        }

        if (eyeHideAction != null)
        {
            StopCoroutine(eyeHideAction);
        }

        eyeShowAction = null;
        eyeHideAction = null;
    }
}
