// Stand-in for Unity's legacy Animation (clips with a length and events, no curves): a playing clip runs its length
// at its state's speed, then stops and rewinds unless it loops; events fire as the clip passes their time, sent as
// messages to the Animation's GameObject. Also AnimationCurve/Keyframe (Hermite evaluation, as Unity) and the enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

public sealed class AnimationEvent
{
    public float time;
    public string functionName;
    public string stringParameter;
    public float floatParameter;
    public int intParameter;
    public Object objectReferenceParameter;
    public SendMessageOptions messageOptions;
    public AnimationState animationState { get; internal set; }
}

public sealed class AnimationClip : Object
{
    /// <summary>
    /// This length can be set and defaults to one second, while in Unity the length is read-only
    /// and comes from the clip's curves.
    /// </summary>
    public float length = 1;
    public float frameRate = 60;
    public WrapMode wrapMode;
    public bool legacy = true;
    readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
    public AnimationEvent[] events
    {
        get => eventList.ToArray();
        set { eventList.Clear(); foreach (var e in value) AddEvent(e); }
    }
    public void AddEvent(AnimationEvent e)
    {
        eventList.Add(e);
        eventList.Sort((a, b) => a.time.CompareTo(b.time));
    }
}

public sealed class AnimationState
{
    public string name;
    public AnimationClip clip { get; internal set; }
    public float time, speed = 1, weight;
    public bool enabled;
    public int layer;
    public WrapMode wrapMode;
    public float length => clip.length;
    public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
}

public sealed class Animation : Behaviour, IEnumerable
{
    [SerializeField] AnimationClip m_Clip;
    [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
    [SerializeField] List<string> m_Names = new List<string>();
    public WrapMode wrapMode;
    [NonSerialized] List<AnimationState> states;
    [NonSerialized] readonly Queue<string> queued = new Queue<string>();

    public AnimationClip clip
    {
        get => m_Clip;
        set { m_Clip = value; if (value != null && !m_Clips.Contains(value)) AddClip(value, value.name); }
    }

    List<AnimationState> States()
    {
        if (states == null)
        {
            states = new List<AnimationState>();
            for (int i = 0; i < m_Clips.Count; i++) states.Add(NewState(m_Clips[i], m_Names[i]));
        }
        return states;
    }
    AnimationState NewState(AnimationClip c, string n) =>
        new AnimationState { name = n, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };

    public void AddClip(AnimationClip clip, string newName)
    {
        m_Clips.Add(clip);
        m_Names.Add(newName);
        states?.Add(NewState(clip, newName));
    }
    public AnimationClip GetClip(string name) { int i = m_Names.IndexOf(name); return i < 0 ? null : m_Clips[i]; }
    public int GetClipCount() => m_Clips.Count;
    public AnimationState this[string name] => States().Find(s => s.name == name);
    public IEnumerator GetEnumerator() => States().ToArray().GetEnumerator();

    public bool isPlaying => States().Exists(s => s.enabled);
    public bool IsPlaying(string name) => this[name]?.enabled == true;

    public bool Play() => m_Clip != null && Play(m_Clip.name);
    public bool Play(PlayMode mode) => Play();
    // A clip that is already playing keeps its time; the others stop.
    public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
    {
        var s = this[animation];
        if (s == null) return false;
        queued.Clear();
        // The play mode is ignored, and every other playing state stops whatever its layer, while
        // Unity's StopSameLayer leaves states on other layers playing.
        foreach (var o in States()) if (o != s && o.enabled) { o.enabled = false; o.time = 0; }
        s.enabled = true;
        s.weight = 1;
        return true;
    }
    /// <summary>
    /// This switches at once with no blending and ignores fadeLength, while Unity fades the weights
    /// over that time.
    /// </summary>
    public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
    public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
    {
        var s = this[animation];
        if (s == null) return null;
        // This hands back, and later plays, the clip's own state, while Unity makes and returns a
        // queued copy of the state.
        if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation, mode); s.time = 0; }
        else queued.Enqueue(animation);
        return s;
    }
    public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) =>
        PlayQueued(animation, queue, mode);

    public void Stop() { queued.Clear(); foreach (var s in States()) { s.enabled = false; s.time = 0; } }
    public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
    public void Rewind() { foreach (var s in States()) s.time = 0; }
    public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0; }
    /// <summary>
    /// This does nothing here, while Unity applies the playing states to the object at once.
    /// </summary>
    public void Sample() { }

    // Called by the player loop each frame with the scaled delta time.
    internal void Advance(float dt)
    {
        foreach (var s in States().ToArray()) if (s.enabled) Step(s, dt);
        if (!isPlaying && queued.Count > 0)
        {
            var next = this[queued.Dequeue()];
            next.time = 0;
            next.enabled = true;
        }
    }

    void Step(AnimationState s, float dt)
    {
        float len = s.length, prev = s.time, next = prev + dt * s.speed;
        // PingPong wraps round like Loop here and always runs forward, while Unity plays a
        // PingPong clip back and forth.
        bool loop = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong, clamp = s.wrapMode == WrapMode.ClampForever;
        var fire = new List<AnimationEvent>();
        var events = s.clip.events;
        void Pass(float from, float to, bool end) =>
            fire.AddRange(from <= to ? events.Where(e => e.time >= from && (e.time < to || end && e.time <= to))
                                     : events.Where(e => e.time <= from && (e.time > to || end && e.time >= to)).Reverse());
        if (s.speed >= 0 && next >= len)
        {
            if (prev < len || !clamp) Pass(prev, len, true);
            if (loop && len > 0) { next %= len; Pass(0, next, false); }
            else if (clamp) next = len;
            else { s.enabled = false; next = 0; }
        }
        else if (s.speed < 0 && next <= 0)
        {
            if (prev > 0 || !clamp) Pass(prev, 0, true);
            if (loop && len > 0) { next = len + next % len; Pass(len, next, false); }
            else if (clamp) next = 0;
            else { s.enabled = false; next = 0; }
        }
        else Pass(prev, next, false);
        s.time = next;
        foreach (var e in fire)
        {
            e.animationState = s;
            gameObject.Send(e.functionName, true, t =>
                t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter :
                t == typeof(AnimationEvent) ? e : typeof(Object).IsAssignableFrom(t) ? e.objectReferenceParameter : (object)null);
        }
    }
}

[Serializable]
public struct Keyframe
{
    public float time, value, inTangent, outTangent;
    public Keyframe(float time, float value) : this(time, value, 0, 0) { }
    public Keyframe(float time, float value, float inTangent, float outTangent)
    {
        this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
    }
}

[Serializable]
public sealed class AnimationCurve
{
    public Keyframe[] keys;
    public AnimationCurve() { keys = new Keyframe[0]; }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
    public int length => keys.Length;
    public Keyframe this[int index] => keys[index];

    public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
    public int AddKey(Keyframe key)
    {
        var list = keys.ToList();
        // A key at a time that is already taken goes in after the existing key here, while Unity
        // adds nothing and returns -1.
        int i = list.FindIndex(k => k.time > key.time);
        if (i < 0) i = list.Count;
        list.Insert(i, key);
        keys = list.ToArray();
        return i;
    }

    // Cubic Hermite between neighbouring keys using their tangents; clamped outside the keys.
    public float Evaluate(float t)
    {
        int n = keys.Length;
        if (n == 0) return 0;
        if (t <= keys[0].time) return keys[0].value;
        if (t >= keys[n - 1].time) return keys[n - 1].value;
        int i = 1;
        while (keys[i].time < t) i++;
        Keyframe a = keys[i - 1], b = keys[i];
        float dt = b.time - a.time;
        if (dt <= 0 || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
        float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
        return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
        return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
    }
    public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
}
