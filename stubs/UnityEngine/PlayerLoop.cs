// Stand-in for Unity's player loop, driven by the host: RunFrame runs one frame in Unity's order
// (Start, Update, coroutines, Invoke, animations, 2D triggers, LateUpdate, end-of-frame coroutines, Destroy),
// Reset destroys everything and clears the engine's state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Advances a frame only when the host calls RunFrame, walking the stub's own lists of objects,
/// components, coroutines, timers and pending destroys.
/// </summary>
public static class PlayerLoop
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Component> comps = new List<Component>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Timer> timers = new List<Timer>();
    internal static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
    internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

    internal sealed class Timer
    {
        internal MonoBehaviour owner;
        internal string method;
        internal double at;
        internal float rate;
        internal int frame;
        internal bool dead;
    }

    public static void RunFrame()
    {
        Time.Advance();
        for (int i = 0; i < comps.Count; i++)
            if (comps[i] is MonoBehaviour b && b.on && !b.started) { b.started = true; Messages.Call(b, "Start"); }
        // Only Update and LateUpdate are sent: FixedUpdate is never called, and 2D trigger
        // messages come after Update and animations, whereas Unity runs physics and its trigger
        // callbacks in the fixed step before Update.
        ForScripts("Update");
        RunCoroutines(false);
        RunTimers();
        for (int i = 0, n = comps.Count; i < n; i++) if (comps[i] is Animation a && a.on) a.Advance(Time.deltaTime);
        Collider2D.Step();
        ForScripts("LateUpdate");
        RunCoroutines(true);
        for (int i = 0; i < doomed.Count; i++)
            if (doomed[i].at <= Time.timeD + 1e-6) { var o = doomed[i].obj; doomed.RemoveAt(i--); Kill(o); }
        Input.EndFrame();
        comps.RemoveAll(c => c.destroyed);
        objects.RemoveAll(g => g.destroyed);
        foreach (var op in operations.ToArray()) op.Step();
        operations.RemoveAll(op => op.isDone);
    }

    public static void Reset()
    {
        foreach (var g in objects.ToArray()) if (g && g.transform.parent == null) Kill(g);
        foreach (var g in objects) g.destroyed = true;
        foreach (var c in comps) c.destroyed = true;
        objects.Clear(); comps.Clear(); coroutines.Clear(); timers.Clear(); doomed.Clear(); operations.Clear();
        Collider2D.touching.Clear();
        Time.Reset();
        Input.Reset();
        Resources.Reset();
        Application.Reset();
        LightmapSettings.lightmaps = new LightmapData[0];
        Debug.exceptions.Clear();
    }

    static void ForScripts(string message)
    {
        for (int i = 0, n = comps.Count; i < n; i++)
            if (comps[i] is MonoBehaviour b && b.on && b.started) Messages.Call(b, message);
    }

    // Destroy now: OnDisable, then OnDestroy for what was awake, then detach and mark destroyed.
    internal static void Kill(Object o)
    {
        if (!o) return;
        if (o is GameObject g)
        {
            var tree = new List<GameObject>();
            void Gather(GameObject x) { tree.Add(x); foreach (var k in x.transform.kids) Gather(k.gameObject); }
            Gather(g);
            foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c is Behaviour b) { b.dying = true; b.Sync(); }
            foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.destroyed) Messages.Call(m, "OnDestroy");
            foreach (var x in tree)
            {
                x.transform.p?.kids.Remove(x.transform);
                x.destroyed = true;
                foreach (var c in x.comps) c.destroyed = true;
            }
        }
        else if (o is Component c)
        {
            // Destroying a Transform returns silently here, where Unity logs an error and keeps
            // the component.
            if (c is Transform) return;
            if (c is Behaviour b) { b.dying = true; b.Sync(); }
            if (c is MonoBehaviour m && m.awoken) Messages.Call(m, "OnDestroy");
            c.gameObject.comps.Remove(c);
            c.destroyed = true;
        }
        else o.destroyed = true;
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) return null;
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner, root = routine };
        c.stack.Push(routine);
        coroutines.Add(c);
        Step(c);
        return c;
    }

    // routine null: all of the owner's coroutines.
    internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
    {
        foreach (var c in coroutines)
            if (ReferenceEquals(c.owner, owner) && (routine == null || c.root == routine)) c.done = true;
    }

    // Runs the coroutine until its next yield; nested IEnumerators run inside it.
    static void Step(Coroutine c)
    {
        while (!c.done)
        {
            var top = c.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; return; }
            if (c.done) return;
            if (!more)
            {
                c.stack.Pop();
                if (c.stack.Count == 0) c.done = true;
                continue;
            }
            if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
            c.wait = top.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.timeD + w.seconds;
            return;
        }
    }

    static bool Ready(Coroutine c, bool endOfFrame)
    {
        object w = c.wait;
        if (w is WaitForEndOfFrame) return endOfFrame;
        if (endOfFrame || Time.frameCount <= c.frame) return false;
        switch (w)
        {
            case null: return true;
            case WaitForSeconds _: return Time.timeD >= c.until - 1e-6;
            case Coroutine k: return k.done;
        }
        var isDone = w.GetType().GetProperty("isDone");
        return isDone == null || isDone.PropertyType != typeof(bool) || (bool)isDone.GetValue(w);
    }

    static void RunCoroutines(bool endOfFrame)
    {
        foreach (var c in coroutines.ToArray())
        {
            if (c.done) continue;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
            else if (Ready(c, endOfFrame)) Step(c);
        }
        coroutines.RemoveAll(c => c.done);
    }

    static void RunTimers()
    {
        foreach (var t in timers.ToArray())
        {
            if (t.dead) continue;
            if (!t.owner) { t.dead = true; continue; }
            if (Time.timeD < t.at - 1e-6 || Time.frameCount <= t.frame) continue;
            if (t.rate > 0) t.at += t.rate; else t.dead = true;
            Messages.Call(t.owner, t.method);
        }
        timers.RemoveAll(t => t.dead);
    }
}
