// Stand-in for NGUI's helpers: NGUITools (SetActive/GetActive/AddChild), BetterList<T>, RealTime and UICamera's hovered object.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    // As NGUI: activates the object; if none of its children is active itself, activates them too, recursively.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (!state) { go.SetActive(false); return; }
        Activate(go.transform);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++)
            Activate(t.GetChild(i));
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        // Unlike NGUI, the child does not take on the parent's layer here.
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }
}

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size = 0;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
        buffer[size++] = item;
    }

    public void Clear() { size = 0; }

    public T[] ToArray()
    {
        T[] a = new T[size];
        System.Array.Copy(buffer, a, size);
        return a;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++) yield return buffer[i];
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

// Time that ignores Time.timeScale.
public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public class UICamera : MonoBehaviour
{
    // The object under the pointer; nothing is hovered unless the host sets it.
    public static GameObject hoveredObject;
}
