/*
 * Drives a hall character. While idle it plays an Action clip at random intervals and returns to
 * Idle. In show mode it plays ShowIn, queues Show and plays a sound. The owner calls OnActived
 * once, OnUpdate each frame, and OnEnterShow or OnExitShow to switch modes. Subclasses override
 * PlayAction and the show hooks to add effects.
 */
using UnityEngine;

public class HallPlayerBase : MonoBehaviour
{
    public AnimationManager animationManager;

    public float actionMinInterval = 3.0f;
    public float actionMaxInterval = 10.0f;

    protected bool isInShow = false;

    protected float actionTimePass = 0.0f;
    protected float nextActionTime = 0.0f;
    protected string showAudioKey = null;

    public AudioClip showAudio;
    public AudioClip bgAudio;

    public virtual void OnActived()
    {
        isInShow = false;

        animationManager.OnInit(true);
        animationManager.Play("Idle", 1.0f);

        nextActionTime = Random.Range(actionMinInterval, actionMaxInterval);
    }

    public virtual void OnInactive()
    {
    }

    public virtual void OnUpdate()
    {
        if (isInShow)
        {
            OnShowUpdate();
        }
        else
        {
            OnNormalUpdate();
        }
    }

    protected virtual void OnNormalUpdate()
    {
        actionTimePass += Time.unscaledDeltaTime;

        if (actionTimePass >= nextActionTime)
        {
            actionTimePass = 0;
            nextActionTime = Random.Range(actionMinInterval, actionMaxInterval);
            PlayAction();
        }
    }

    protected virtual void PlayAction()
    {
        animationManager.CrossFade("Action", 1.0f);
        animationManager.CrossFadeQueued("Idle", 1.0f);

        // The negative start delays the next action by the clip's length. With a 2 s Action and
        // nextActionTime 5, the next action fires 7 s after this one starts.
        actionTimePass = -animationManager.GetTimeLength("Action");
    }

    protected virtual void OnShowUpdate()
    {
    }

    public virtual void OnEnterShow()
    {
        isInShow = true;

        animationManager.CrossFade("ShowIn", 1.0f);
        animationManager.CrossFadeQueued("Show", 1.0f);

        // Subclasses must set showAudioKey before calling this.
        AudioCenter.PlaySound(showAudioKey, showAudio, null);
    }

    public virtual void OnExitShow()
    {
        isInShow = false;

        animationManager.CrossFade("ShowOut", 1.0f);
        animationManager.CrossFadeQueued("Idle", 1.0f);

        actionTimePass = 0;
    }
}
