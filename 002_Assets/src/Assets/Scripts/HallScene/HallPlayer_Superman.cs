/*
 * Adds no extra effects to the base character; it only sets its show sound key before the base
 * show logic runs.
 */
using UnityEngine;

public class HallPlayer_Superman : HallPlayerBase
{  
    public override void OnActived()
    {
        base.OnActived();
    }

    public override void OnEnterShow()
    {
		showAudioKey = "superman_show";

        base.OnEnterShow();
    }

    public override void OnExitShow()
    {
        base.OnExitShow();
    }   
}
