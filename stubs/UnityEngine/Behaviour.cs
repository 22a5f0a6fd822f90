// Stand-in for Unity's Behaviour and MonoBehaviour: enabled flag, the lifecycle messages (found by name by reflection,
// most-derived type first, private methods included), coroutines and Invoke; plus the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Sync works out whether a behaviour should be on: it must be enabled, its object must be active
/// in the hierarchy, and it must not be dying. Sync calls Toggled only when that state changes. In
/// MonoBehaviour, Sync first sends Awake once and stops coroutines when the object goes inactive or
/// is dying, and Toggled becomes OnEnable or OnDisable. Messages looks up each type and name once
/// and caches the result. An exception thrown inside a message goes to Debug.LogException and is
/// not rethrown.
/// </summary>
public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;
    [NonSerialized] internal bool on, dying;   // on: OnEnable sent and OnDisable not yet

    public bool enabled
    {
        get => m_Enabled;
        set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) Sync(); }
    }
    public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;

    internal override void Sync()
    {
        bool want = !dying && m_Enabled && go.activeInHierarchy;
        if (want != on) { on = want; Toggled(want); }
    }
    internal virtual void Toggled(bool on) { }
}

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool awoken, started;

    internal override void Sync()
    {
        if (!awoken && !dying && go.activeInHierarchy) { awoken = true; Messages.Call(this, "Awake"); }
        if (dying || !go.activeInHierarchy) PlayerLoop.StopCoroutines(this, null);
        base.Sync();
    }
    internal override void Toggled(bool on) => Messages.Call(this, on ? "OnEnable" : "OnDisable");

    public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
    public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutines(this, routine);
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, null);

    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        PlayerLoop.timers.Add(new PlayerLoop.Timer { owner = this, method = methodName, at = Time.timeD + time, rate = repeatRate, frame = Time.frameCount });
    public void CancelInvoke() => CancelInvoke(null);
    public void CancelInvoke(string methodName)
    {
        foreach (var t in PlayerLoop.timers) if (ReferenceEquals(t.owner, this) && (methodName == null || t.method == methodName)) t.dead = true;
    }
    public bool IsInvoking(string methodName) => PlayerLoop.timers.Any(t => !t.dead && ReferenceEquals(t.owner, this) && (methodName == null || t.method == methodName));
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal IEnumerator root;
    internal object wait;
    internal double until;
    internal int frame;
    internal bool done;
}

// Finds and calls message methods by name.
static class Messages
{
    static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

    static MethodInfo[] Find(Type t, string name)
    {
        if (cache.TryGetValue((t, name), out var found)) return found;
        found = Array.Empty<MethodInfo>();
        for (var k = t; k != null && k != typeof(MonoBehaviour) && found.Length == 0; k = k.BaseType)
            found = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters).ToArray();
        return cache[(t, name)] = found;
    }

    internal static object Invoke(MonoBehaviour b, string name, bool hasArg = false, Func<Type, object> arg = null)
    {
        var found = Find(b.GetType(), name);
        if (found.Length == 0) return null;
        var m = found.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? found[0];
        var ps = m.GetParameters();
        try { return m.Invoke(b, ps.Length == 0 ? null : new[] { arg?.Invoke(ps[0].ParameterType) }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        catch (ArgumentException e) { Debug.LogException(e); }
        return null;
    }

    // A message method returning IEnumerator runs as a coroutine, as in Unity.
    internal static void Call(MonoBehaviour b, string name, bool hasArg = false, Func<Type, object> arg = null)
    {
        if (Invoke(b, name, hasArg, arg) is IEnumerator e) b.StartCoroutine(e);
    }
}
