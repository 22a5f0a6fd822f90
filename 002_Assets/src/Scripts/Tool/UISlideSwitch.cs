/*
 * Animated on/off toggle in which the on state matches tween factor 0 and the off state matches
 * factor 1, for both the thumb and the fill. DoSwitch flips the stored state, animates toward the
 * new end and reports the new state through OnChangeCallBack.
 */
using UnityEngine;

public class UISlideSwitch : MonoBehaviour
{
    public delegate void SwitchCallBack(bool isOn);

    public TweenPosition thumbTween;
    public UITweener fillTween;

    private bool switchOn = false;
    public SwitchCallBack OnChangeCallBack;

    public void Init(bool isOn)
    {
        if (isOn)
        {
            thumbTween.Sample(0f, true);
            fillTween.Sample(0f, true);
        }
        else
        {
            thumbTween.Sample(1f, true);
            fillTween.Sample(1f, true);
        }
        switchOn = isOn;
    }

    public void DoSwitch()
    {
        if (switchOn)
        {
            // Forcing the start factor before playing makes each switch animate over the full
            // range, even if the previous tween was still running.
            thumbTween.tweenFactor = 0f;
            thumbTween.PlayForward();
            fillTween.tweenFactor = 0f;
            fillTween.PlayForward();
            switchOn = false;
        }
        else
        {
            thumbTween.tweenFactor = 1f;
            thumbTween.PlayReverse();
            fillTween.tweenFactor = 1f;
            fillTween.PlayReverse();
            switchOn = true;
        }

        if(OnChangeCallBack!=null)
        {
            OnChangeCallBack(switchOn);
        }
    }
}
