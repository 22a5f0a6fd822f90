// Stand-in for Unity's AudioSource and AudioClip (no sound): a source plays its clip for the clip's length
// (in unscaled time, divided by pitch) or until stopped; looping plays until stopped.
using System;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    public float length = 1;
}

public sealed class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop, mute;
    public float volume = 1, pitch = 1;
    [NonSerialized] bool playing, paused;
    [NonSerialized] double started, pausedAt;

    public bool isPlaying => playing && !paused && clip != null && (loop || Time.realD - started < clip.length / Math.Abs(pitch));
    public void Play() { playing = true; paused = false; started = Time.realD; }
    public void Stop() { playing = paused = false; }
    public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.realD; } }
    public void UnPause() { if (paused) { paused = false; started += Time.realD - pausedAt; } }
    public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    internal override void Toggled(bool on) { if (!on) Stop(); }
}
