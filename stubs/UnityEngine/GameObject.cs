// Stand-in for Unity's GameObject and Component: components, active flags with OnEnable/OnDisable cascading,
// GetComponent* (Unity 4: the "InChildren" forms skip inactive objects unless asked), tags, Find, SendMessage,
// and the Unity 4 shortcuts (collider2D, collider, animation, renderer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public sealed class GameObject : Object
{
    internal bool selfActive = true;
    internal readonly List<Component> comps = new List<Component>();
    public Transform transform { get; }
    /// <summary>
    /// Any string is taken here, while Unity accepts only tags defined in the project, and its
    /// CompareTag, FindWithTag and FindGameObjectsWithTag reject undefined tags instead of just
    /// finding no match.
    /// </summary>
    public string tag = "Untagged";
    public int layer;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        transform = (Transform)Attach(new Transform());
        PlayerLoop.objects.Add(this);
        foreach (var t in components) AddComponent(t);
    }

    public GameObject gameObject => this;
    public bool activeSelf => selfActive;
    public bool activeInHierarchy => selfActive && !destroyed && (transform.p == null || transform.p.gameObject.activeInHierarchy);
    public bool CompareTag(string t) => tag == t;

    public void SetActive(bool value)
    {
        if (selfActive == value || destroyed) return;
        selfActive = value;
        Propagate();
    }

    // Brings every component of this subtree in line with its active state (Awake, OnEnable, OnDisable).
    internal void Propagate()
    {
        foreach (var c in comps.ToArray()) if (!c.destroyed) c.Sync();
        foreach (var k in transform.kids.ToArray()) if (k.gameObject.selfActive) k.gameObject.Propagate();
    }

    internal Component Attach(Component c)
    {
        c.go = this;
        comps.Add(c);
        PlayerLoop.comps.Add(c);
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                if (need != null && GetComponent(need) == null) AddComponent(need);
        var c = Attach((Component)Activator.CreateInstance(type, true));
        c.Sync();
        return c;
    }

    public T GetComponent<T>() { foreach (var c in comps) if (c is T x && !c.destroyed) return x; return default; }
    public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
    public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
    public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        if (includeInactive || activeInHierarchy) Collect(list, includeInactive);
        return list.ToArray();
    }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
        GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
    void Collect<T>(List<T> list, bool includeInactive)
    {
        foreach (var c in comps) if (c is T x && !c.destroyed) list.Add(x);
        foreach (var k in transform.kids) if (includeInactive || k.gameObject.selfActive) k.gameObject.Collect(list, includeInactive);
    }

    /// <summary>
    /// The options argument is passed nowhere, unlike Unity, where RequireReceiver logs an error
    /// when no component has the method.
    /// </summary>
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
        Send(methodName, value != null, _ => value);
    public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, false, null);
    // Calls the method on every MonoBehaviour of an active object (enabled or not); arg picks the value by parameter type.
    internal void Send(string method, bool hasArg, Func<Type, object> arg)
    {
        if (!activeInHierarchy) return;
        foreach (var c in comps.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Messages.Call(b, method, hasArg, arg);
    }

    public static GameObject Find(string name)
    {
        bool rooted = name.StartsWith("/");
        string[] parts = name.Trim('/').Split('/');
        foreach (var g in PlayerLoop.objects.ToArray())
        {
            if (!g || g.name != parts[0] || (rooted && g.transform.p != null) || !g.activeInHierarchy) continue;
            var t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }
    public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.objects.Where(g => g && g.tag == tag && g.activeInHierarchy).ToArray();

    public Collider2D collider2D => GetComponent<Collider2D>();
    public Collider collider => GetComponent<Collider>();
    public Animation animation => GetComponent<Animation>();
    public Renderer renderer => GetComponent<Renderer>();
}

public class Component : Object
{
    [NonSerialized] internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go?.name; set => go.name = value; }
    public string tag { get => go.tag; set => go.tag = value; }
    public bool CompareTag(string t) => go.tag == t;

    // Called when the component is added or its object's active state may have changed.
    internal virtual void Sync() { }

    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type type) => go.GetComponent(type);
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public Component[] GetComponents(Type type) => go.GetComponents(type);
    public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
    public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
    public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);

    public Collider2D collider2D => go.collider2D;
    public Collider collider => go.collider;
    public Animation animation => go.animation;
    public Renderer renderer => go.renderer;
}
