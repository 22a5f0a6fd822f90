/*
 * Keeps one music source and the sound sources on a lazily made "AudioCenter" object, plus any
 * sources registered from elsewhere. Sound volume and mute are pushed to every registered source.
 * Music volume is a base volume times a scale that a fade can move. A Driver on the root object
 * advances that fade every frame. The mute flags live in GameData.playerConfig.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and sounds on AudioSources of its own (on an "AudioCenter" object it makes) and on the sources
/// registered with it; the mute flags are kept in GameData.playerConfig.
/// </summary>
public static class AudioCenter
{
    // runs the music volume tween
    private class Driver : MonoBehaviour
    {
        void Update()
        {
            // Unscaled time keeps a fade at its real-time length even when Time.timeScale changes.
            AudioCenter.UpdateTween(Time.unscaledDeltaTime);
        }
    }

    private static GameObject root;
    private static AudioSource bgm;
    private static AudioSource sound;
    private static Dictionary<string, AudioSource> keySounds = new Dictionary<string, AudioSource>();
    private static List<AudioSource> sounds = new List<AudioSource>();

    private static float bgmVolume = 1f;
    private static float soundVolume = 1f;
    private static float bgmVolumeScale = 1f;

    private static bool isTweening;
    private static float tweenFrom;
    private static float tweenTo;
    private static float tweenDuration;
    private static float tweenTime;

    private static GameObject Root()
    {
        // Unity's == null is also true once the object has been destroyed. The cached sources
        // lived on it, so their references are dropped and rebuilt on next use.
        if (root == null)
        {
            root = new GameObject("AudioCenter");
            root.AddComponent<Driver>();
            bgm = null;
            sound = null;
            keySounds.Clear();
        }
        return root;
    }

    private static AudioSource NewSource(bool isSound)
    {
        // All sources share the root object. A sound source is registered at once, so it starts
        // with the current volume and mute.
        AudioSource source = Root().AddComponent<AudioSource>();
        if (isSound)
        {
            RegisterSoundAudio(source);
        }
        return source;
    }

    #region Sound

    public static void PlaySound(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        if (sound == null)
        {
            sound = NewSource(true);
        }
        // PlayOneShot lets overlapping clips on this shared source mix instead of cutting each
        // other off.
        sound.PlayOneShot(clip);
    }

    // one channel per key: a sound replaces the last one played under its key
    public static void PlaySound(string key, AudioClip clip)
    {
        if (key == null)
        {
            PlaySound(clip);
            return;
        }
        AudioSource source;
        // A missing key and a destroyed source both leave null here. Either way a fresh source is
        // made and stored under the key.
        keySounds.TryGetValue(key, out source);
        if (source == null)
        {
            source = NewSource(true);
            keySounds[key] = source;
        }
        PlaySound(key, clip, source);
    }

    public static void PlaySound(string key, AudioClip clip, AudioSource source)
    {
        // With no source, this falls back to the keyed channel. A null key there goes on to the
        // shared one-shot source.
        if (source == null)
        {
            PlaySound(key, clip);
            return;
        }
        if (clip == null)
        {
            return;
        }
        RegisterSoundAudio(source);
        // Setting the clip and calling Play restarts the source. This is how a new sound under a
        // key cuts off the previous one.
        source.clip = clip;
        source.Play();
    }

    // the source follows the sound volume, mute and pause
    public static void RegisterSoundAudio(AudioSource source)
    {
        // Destroyed sources are pruned first. Contains keeps a source from being listed twice,
        // since it is registered again on every keyed play.
        sounds.RemoveAll(s => s == null);
        if (!sounds.Contains(source))
        {
            sounds.Add(source);
        }
        source.volume = soundVolume;
        // Until playerConfig exists, sound counts as not muted.
        source.mute = GameData.playerConfig != null && GameData.playerConfig.soundMute;
    }

    public static void MuteSound(bool isMute)
    {
        // playerConfig must already be set here, or this throws a NullReferenceException.
        GameData.playerConfig.soundMute = isMute;
        UpdateSoundVolume(soundVolume);
    }

    public static void UpdateSoundVolume(float volume)
    {
        soundVolume = volume;
        sounds.RemoveAll(s => s == null);
        for (int i = 0; i < sounds.Count; i++)
        {
            // Registering each source again reapplies soundVolume and the mute flag.
            RegisterSoundAudio(sounds[i]);
        }
    }

    /// <summary>
    /// Only the registered sound sources pause; the music source is not in this list.
    /// </summary>
    public static void GamePause(bool isPause)
    {
        sounds.RemoveAll(s => s == null);
        for (int i = 0; i < sounds.Count; i++)
        {
            if (isPause)
            {
                sounds[i].Pause();
            }
            else
            {
                sounds[i].UnPause();
            }
        }
    }

    #endregion

    #region BGM

    public static void PlayBGM(AudioClip clip)
    {
        if (bgm == null)
        {
            bgm = NewSource(false);
            bgm.loop = true;
            UpdateBGMVolume(bgmVolume);
        }
        // Asking for the clip that is already playing leaves it running instead of restarting it.
        if (bgm.clip == clip && bgm.isPlaying)
        {
            return;
        }
        bgm.clip = clip;
        bgm.Play();
    }

    public static void StopBGM()
    {
        if (bgm != null)
        {
            bgm.Stop();
        }
    }

    public static void MuteBGM(bool isMute)
    {
        GameData.playerConfig.bgmMute = isMute;
        UpdateBGMVolume(bgmVolume);
    }

    public static void UpdateBGMVolume(float volume)
    {
        bgmVolume = volume;
        if (bgm != null)
        {
            // The heard volume is base times scale, e.g. 0.8 × 0.5 gives 0.4.
            bgm.volume = bgmVolume * bgmVolumeScale;
            bgm.mute = GameData.playerConfig != null && GameData.playerConfig.bgmMute;
        }
    }

    public static void SetBGMVolumeScale(float scale)
    {
        // Setting the scale directly cancels any fade in progress, so the fade cannot overwrite it
        // next frame.
        isTweening = false;
        bgmVolumeScale = scale;
        UpdateBGMVolume(bgmVolume);
    }

    // moves the music volume scale to scale over duration seconds
    public static void TweenBGMVolumeScale(float duration, float scale)
    {
        // Root() makes sure the Driver exists, because nothing else advances the fade.
        Root();
        tweenFrom = bgmVolumeScale;
        tweenTo = scale;
        tweenDuration = duration;
        tweenTime = 0f;
        isTweening = true;
    }

    private static void UpdateTween(float deltaTime)
    {
        if (!isTweening)
        {
            return;
        }
        tweenTime += deltaTime;
        // A zero or negative duration jumps straight to the end. Example: fading from 1 to 0 over
        // 2 s, after 0.5 s t is 0.25 and the scale is 0.75.
        float t = tweenDuration > 0f ? Mathf.Clamp01(tweenTime / tweenDuration) : 1f;
        bgmVolumeScale = Mathf.Lerp(tweenFrom, tweenTo, t);
        // The fade ends on the frame t reaches 1, after the final value has been applied.
        isTweening = t < 1f;
        UpdateBGMVolume(bgmVolume);
    }

    #endregion
}
