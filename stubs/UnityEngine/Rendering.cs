// Stand-in for Unity's rendering types as plain data (nothing is drawn): Renderer/MeshRenderer, Material, Shader,
// Mesh/MeshFilter, Texture/Texture2D (keeps the image bytes it was loaded from), Camera (main),
// LightmapSettings/LightmapData, and ParticleSystem (play/stop flags).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Renderer : Component
{
    public bool enabled = true;
    [SerializeField] Material[] m_Materials = new Material[0];
    public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }
    public Material[] sharedMaterials { get => materials; set => materials = value; }
    public Material material
    {
        // Gives back the first material itself, unlike Unity, whose material getter makes a copy
        // for this renderer on first access, so a change made through it here also reaches every
        // other renderer that holds the same material.
        get => m_Materials.Length > 0 ? m_Materials[0] : null;
        set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
    }
    public Material sharedMaterial { get => material; set => material = value; }
}

public class MeshRenderer : Renderer { }

public class Material : Object
{
    public Shader shader;
    public int renderQueue = -1;
    readonly Dictionary<string, object> props = new Dictionary<string, object>();
    public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
    public Material(Material source)
    {
        shader = source.shader;
        renderQueue = source.renderQueue;
        name = source.name;
        foreach (var kv in source.props) props[kv.Key] = kv.Value;
    }
    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public void SetFloat(string name, float value) => props[name] = value;
    public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
    public void SetColor(string name, Color value) => props[name] = value;
    public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
    public void SetTexture(string name, Texture value) => props[name] = value;
    public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
    internal override Object CopyAsset() => new Material(this);
}

public sealed class Shader : Object
{
    /// <summary>
    /// Any name gives a new shader with that name, so this never returns null, unlike Unity, which
    /// returns null for a shader it cannot find.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
    public static void WarmupAllShaders() { }
}

public sealed class Mesh : Object
{
    public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
    public Vector2[] uv = new Vector2[0];
    public Color[] colors = new Color[0];
    public int[] triangles = new int[0];
    public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
}

public class MeshFilter : Component
{
    [SerializeField] Mesh m_Mesh;
    /// <summary>
    /// Gives back the assigned mesh itself, or an empty new one if none is set, unlike Unity, whose
    /// mesh getter duplicates the shared mesh for this filter on first access.
    /// </summary>
    public Mesh mesh { get => m_Mesh ?? (m_Mesh = new Mesh()); set => m_Mesh = value; }
    public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
}

public class Texture : Object
{
    public int width, height;
}

public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

public class Texture2D : Texture
{
    byte[] data;
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

    // Keeps the bytes; reads the size from a PNG or JPEG header, or from the blank form EncodeToJPG writes.
    public bool LoadImage(byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0) return false;
        data = bytes;
        int Big(int i) => bytes[i] << 8 | bytes[i + 1];
        if (bytes.Length == 8) { width = BitConverter.ToInt32(bytes, 0); height = BitConverter.ToInt32(bytes, 4); }
        else if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == 'P') { width = Big(16) << 16 | Big(18); height = Big(20) << 16 | Big(22); }
        else if (bytes[0] == 0xFF && bytes[1] == 0xD8)
            for (int i = 2; i + 9 < bytes.Length && bytes[i] == 0xFF; i += 2 + Big(i + 2))
                if (bytes[i + 1] >= 0xC0 && bytes[i + 1] <= 0xC3) { height = Big(i + 5); width = Big(i + 7); break; }
        // Any non-empty array is kept and gives true, and an unrecognised header leaves the old
        // width and height; Unity returns false for data it cannot decode.
        return true;
    }
    // The loaded bytes; a blank texture encodes as its width and height (8 bytes).
    public byte[] EncodeToJPG(int quality = 75) => data ?? BitConverter.GetBytes(width).Concat(BitConverter.GetBytes(height)).ToArray();
    /// <summary>
    /// Returns the loaded bytes unchanged, so a texture loaded from a JPEG gives JPEG bytes here,
    /// where Unity encodes to PNG.
    /// </summary>
    public byte[] EncodeToPNG() => EncodeToJPG();
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
}

public sealed class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5;

    // The first enabled camera tagged "MainCamera".
    public static Camera main => PlayerLoop.comps.OfType<Camera>().FirstOrDefault(c => c.on && c.CompareTag("MainCamera"));
}

public sealed class LightmapData
{
    public Texture2D lightmapFar, lightmapNear;
}

public static class LightmapSettings
{
    public static LightmapData[] lightmaps = new LightmapData[0];
}

public sealed class ParticleSystem : Component
{
    public float duration = 5;
    public bool loop = true, playOnAwake = true;
    [NonSerialized] bool playing, wasActive;
    [NonSerialized] double startedAt;

    // Plays for duration seconds of scaled time, or until stopped when looping.
    public bool isPlaying => playing && (loop || Time.timeD - startedAt < duration);
    public bool isStopped => !isPlaying;
    public void Play(bool withChildren = true)
    {
        foreach (var p in Systems(withChildren)) if (!p.isPlaying) { p.playing = true; p.startedAt = Time.timeD; }
    }
    public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = false; }
    public void Clear(bool withChildren = true) { }
    public bool IsAlive(bool withChildren = true) => Systems(withChildren).Any(p => p.isPlaying);
    ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

    internal override void Sync()
    {
        bool active = gameObject.activeInHierarchy;
        if (active && !wasActive && playOnAwake) Play(false);
        if (!active) playing = false;
        wasActive = active;
    }
}
