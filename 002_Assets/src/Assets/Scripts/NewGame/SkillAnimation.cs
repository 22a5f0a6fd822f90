/*
 * Plays named skill animations in step on two AnimationManagers, one for the skill effect and one
 * for the player. Each SkillAnimationData pairs the skill clip name with the player clip that runs
 * alongside it. Init must run before playing by name, because it builds the name lookup, while
 * playing by index reads the array directly. Either manager may be missing, and each call then
 * drives only the one that is present.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AnimationManager))]
public class SkillAnimation : MonoBehaviour
{
    [System.Serializable]
    public class SkillAnimationData
    {
        public string name;
        public string playerAnim;
    }

    public AnimationManager skillAnimation;
    public AnimationManager playerAnimation;
    public SkillAnimationData[] animations;

    private Dictionary<string, SkillAnimationData> animationDict = new Dictionary<string, SkillAnimationData>();

    public void Init()
    {
        if (skillAnimation)
        {
            skillAnimation.OnInit(true);
        }
        animationDict.Clear();
        for (int i = 0; i < animations.Length; ++i)
        {
            SkillAnimationData data = animations[i];
            if (data == null)
            {
                continue;
            }
            // Dictionary.Add throws on a repeated name, so each entry needs a distinct name. Null
            // entries are skipped.
            animationDict.Add(data.name, data);
        }
    }

    public void SetPlayerAnimationManager(AnimationManager animManager)
    {
        playerAnimation = animManager;
    }

    public void Play(string name, bool fade = false, bool queued = false)
    {
        SkillAnimationData data = null;
        animationDict.TryGetValue(name, out data);
        if (data == null)
        {
            return;
        }
        Play(data, fade, queued);
    }

    public void Play(int id, bool fade = false, bool queued = false)
    {
        if (id < 0 || id >= animations.Length)
        {
            return;
        }
        SkillAnimationData data = animations[id];
        Play(data, fade, queued);
    }

    /// <summary>
    /// queued and fade select CrossFadeQueued, PlayQueued or CrossFade on both managers. With
    /// neither flag set, both managers are stopped first and then Play is called.
    /// </summary>
    protected void Play(SkillAnimationData data, bool fade = false, bool queued = false)
    {
        if (queued)
        {
            if (fade)
            {
                if (skillAnimation)
                    skillAnimation.CrossFadeQueued(data.name, 1f);
                if (playerAnimation)
                    playerAnimation.CrossFadeQueued(data.playerAnim, 1f);
            }
            else
            {
                if (skillAnimation)
                    skillAnimation.PlayQueued(data.name, 1f);
                if (playerAnimation)
                    playerAnimation.PlayQueued(data.playerAnim, 1f);
            }
        }
        else if (fade)
        {
            if (skillAnimation)
                skillAnimation.CrossFade(data.name, 1f);
            if (playerAnimation)
                playerAnimation.CrossFade(data.playerAnim, 1f);
        }
        else
        {
            Stop();
            if (skillAnimation)
                skillAnimation.Play(data.name, 1f);
            if (playerAnimation)
                playerAnimation.Play(data.playerAnim, 1f);
        }
    }

    public void Stop()
    {
        if (skillAnimation)
        {
            skillAnimation.Stop();
        }
        if (playerAnimation)
        {
            playerAnimation.Stop();
        }
    }

    public bool IsPlaying()
    {
        // Reports only the skill manager. Without one the result is false, even if the player
        // manager is playing.
        if (skillAnimation)
        {
            return skillAnimation.IsPlaying();
        }
        return false;
    }
}
