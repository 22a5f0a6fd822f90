// Stand-in for Unity's Object: identity, "a destroyed object equals null", Instantiate (a deep copy of a
// GameObject hierarchy whose serialised fields are copied and remapped to the copies), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

/// <summary>
/// Copies and destroys objects through the stub's own player loop; the notes below mark where calls
/// behave other than Unity's.
/// </summary>
public class Object
{
    static int lastId;
    [NonSerialized] int id = ++lastId;
    [NonSerialized] string objName = "";
    [NonSerialized] internal bool destroyed;

    public virtual string name { get => objName; set => objName = value; }
    public int GetInstanceID() => id;
    public override string ToString() => name + " (" + GetType().Name + ")";
    public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
    public override int GetHashCode() => id;

    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b)
    {
        bool x = a, y = b;
        return x && y ? ReferenceEquals(a, b) : x == y;
    }
    public static bool operator !=(Object a, Object b) => !(a == b);

    internal virtual Object CopyAsset() => (Object)MemberwiseClone();

    /// <summary>
    /// A null original reaches original.CopyAsset() in Clone and throws NullReferenceException,
    /// whereas Unity throws ArgumentException for a null original.
    /// </summary>
    public static Object Instantiate(Object original) => Clone(original, null);
    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
        Clone(original, t => { t.position = position; t.rotation = rotation; });

    public static void Destroy(Object obj, float t = 0) { if (obj) PlayerLoop.doomed.Add((obj, Time.timeD + t)); }
    /// <summary>
    /// allowDestroyingAssets is ignored and assets are killed like scene objects; Unity refuses to
    /// destroy an asset unless it is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => PlayerLoop.Kill(obj);
    /// <summary>
    /// Empty body: nothing is kept alive, and PlayerLoop.Reset destroys this object like any other.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }

    // Instantiate: copy the tree inactive, copy fields with remapping, then activate the copy (Awake/OnEnable).
    static Object Clone(Object original, Action<Transform> place)
    {
        GameObject src = original is Component c ? c.gameObject : original as GameObject;
        if (src == null)
        {
            var copy = original.CopyAsset();
            copy.id = ++lastId;
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject root = CopyTree(src, null, map);
        foreach (var pair in map)
            if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map, 0);
        root.name = src.name + "(Clone)";
        place?.Invoke(root.transform);
        root.SetActive(src.activeSelf);
        return (Object)map[original];
    }

    static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
    {
        var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
        g.selfActive = parent != null && src.activeSelf;
        map[src] = g;
        map[src.transform] = g.transform;
        Transform t = g.transform, st = src.transform;
        t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
        if (parent != null) { t.p = parent; parent.kids.Add(t); }
        foreach (var sc in src.comps)
            if (!(sc is Transform) && !sc.destroyed) map[sc] = g.Attach((Component)Activator.CreateInstance(sc.GetType(), true));
        foreach (var k in st.kids) CopyTree(k.gameObject, t, map);
        return g;
    }

    // Unity's serialised fields: public or [SerializeField], not static/readonly/[NonSerialized], of a serialisable type.
    static void CopyFields(object from, object to, Type t, Dictionary<object, object> map, int depth)
    {
        for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
    }

    static bool Serialized(Type t)
    {
        if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || t.Assembly == typeof(object).Assembly) return false;
        return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
    }

    static object CopyValue(object v, Dictionary<object, object> map, int depth)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var m) ? m : o;
            case string _: return v;
            case Array a:
                var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return arr;
            case IList l when v.GetType().IsGenericType:
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) list.Add(CopyValue(x, map, depth));
                return list;
        }
        Type t = v.GetType();
        if (t.IsValueType) return v;
        if (depth > 8) return null;
        object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, copy, t, map, depth + 1);
        return copy;
    }
}
