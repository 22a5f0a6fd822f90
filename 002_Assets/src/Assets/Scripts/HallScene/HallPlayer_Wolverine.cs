/*
 * Makes each idle action either the base animation or a smoke burst, and stops any smoke on
 * entering show mode.
 */
using UnityEngine;

public class HallPlayer_Wolverine : HallPlayerBase
{    
    public ParticleSystem smoke;
 
    public override void OnActived()
    {
        base.OnActived();        
    }

    public override void OnEnterShow()
    {
		showAudioKey = "wolverine_show";

        base.OnEnterShow();

        StopSmoke();
    }

    public override void OnExitShow()
    {
        base.OnExitShow();
    }

    public void PlaySmoke()
    {
        if (smoke)
        {
            smoke.Play();
        }
    }

    public void StopSmoke()
    {
        if (smoke)
        {
            smoke.Stop();
        }
    }

    protected override void PlayAction()
    {
        if (Random.Range(0.0f, 1.0f) < 0.5f)
        {
            base.PlayAction();
        }
        else
        {
            PlaySmoke();
            // Half the time the smoke plays instead. The timer set to -5 adds 5 s before the next
            // interval starts counting.
            actionTimePass = -5;
        }
    }
}
