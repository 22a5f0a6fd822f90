// Stand-in for Unity's Resources: text assets read from the files under Resources.root
// (<root>/<path>.<json|csv|txt|bytes>, images as .png/.jpg), and objects ("prefabs") the host registers by path.
// Also AsyncOperation/ResourceRequest (yieldable; isDone).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine;

public static class Resources
{
    public static string root;
    static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
    static readonly string[] textExtensions = { ".json", ".csv", ".txt", ".bytes" };

    public static void RegisterPrefab(string path, Object o) => registered[path] = o;

    public static Object Load(string path) => Load(path, typeof(Object));
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path, Type type)
    {
        if (registered.TryGetValue(path, out var o) && o && type.IsInstanceOfType(o)) return o;
        if (root == null) return null;
        string file = Path.Combine(root, path);
        if (type.IsAssignableFrom(typeof(TextAsset)))
            foreach (var ext in textExtensions) if (File.Exists(file + ext)) return Text(file + ext);
        if (type.IsAssignableFrom(typeof(Texture2D)))
            foreach (var ext in new[] { ".png", ".jpg" })
                if (File.Exists(file + ext))
                {
                    var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                    tex.LoadImage(File.ReadAllBytes(file + ext));
                    return tex;
                }
        return null;
    }

    public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
    public static Object[] LoadAll(string path, Type type)
    {
        string prefix = path.TrimEnd('/') + "/";
        var list = registered.Where(kv => kv.Key.StartsWith(prefix) && kv.Value && type.IsInstanceOfType(kv.Value)).Select(kv => kv.Value).ToList();
        string dir = root == null ? null : Path.Combine(root, path);
        // Only text files are read from the folder on disk, so images there are not returned,
        // though Unity's LoadAll returns every asset of the requested type.
        if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (textExtensions.Contains(Path.GetExtension(f))) list.Add(Text(f));
        return list.ToArray();
    }

    public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
    public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
    /// <summary>
    /// The load runs at once, so the request is already done when returned, where Unity's LoadAsync
    /// finishes over later frames.
    /// </summary>
    public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1 };
    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };

    static TextAsset Text(string file) => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
    internal static void Reset() => registered.Clear();
}

public class TextAsset : Object
{
    readonly byte[] data;
    public TextAsset() : this("") { }
    public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
    internal TextAsset(byte[] bytes) { data = bytes; }
    public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    public byte[] bytes => data;
    public override string ToString() => text;
}

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    public bool allowSceneActivation = true;
    public int priority;
    internal Action done;

    // Called by the player loop at the end of each frame: progress moves to 0.9, then the operation completes.
    internal void Step()
    {
        if (progress < 0.9f) progress = Math.Min(0.9f, progress + 0.3f);
        else if (allowSceneActivation) { progress = 1; isDone = true; done?.Invoke(); }
    }
}

public class ResourceRequest : AsyncOperation
{
    public Object asset { get; internal set; }
}
