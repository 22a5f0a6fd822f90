// Stand-in for Unity's Application and Debug. persistentDataPath comes from GAME_SAVE_DIR unless set; OpenURL is
// recorded in openedURLs; LoadLevelAsync calls levelLoader (set by the host) when its operation completes;
// Quit sends OnApplicationQuit and sets quitRequested; the platform is Android, the device the host stands in for.
// Debug writes to Debug.log (stderr by default) and keeps the exceptions caught from game callbacks in Debug.exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class Application
{
    static string dataPath;
    public static string persistentDataPath
    {
        get
        {
            string p = dataPath ?? Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(Path.GetTempPath(), "game-save");
            Directory.CreateDirectory(p);
            return p;
        }
        // Unity's persistentDataPath has no setter; here tests may set one.
        set => dataPath = value;
    }
    public static readonly List<string> openedURLs = new List<string>();
    public static Action<int> levelLoader;
    public static int loadedLevel { get; private set; }
    public static int targetFrameRate = -1;
    public static bool isPlaying => true;
    /// <summary>
    /// Always Android here; Unity reports the platform actually running.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.Android;
    public static bool quitRequested { get; private set; }

    public static void OpenURL(string url) => openedURLs.Add(url);
    public static void LoadLevel(int index) { loadedLevel = index; levelLoader?.Invoke(index); }
    public static AsyncOperation LoadLevelAsync(int index)
    {
        var op = new AsyncOperation { done = () => LoadLevel(index) };
        PlayerLoop.operations.Add(op);
        return op;
    }
    public static void Quit()
    {
        quitRequested = true;
        // Unlike Unity, the program keeps running after Quit.
        foreach (var b in PlayerLoop.comps.OfType<MonoBehaviour>().ToArray()) if (b && b.gameObject.activeInHierarchy) Messages.Call(b, "OnApplicationQuit");
    }
    internal static void Reset() { openedURLs.Clear(); quitRequested = false; loadedLevel = 0; }
}

public enum RuntimePlatform { Android = 11 }

public static class Debug
{
    public static TextWriter log = Console.Error;
    public static readonly List<Exception> exceptions = new List<Exception>();
    public static bool isDebugBuild => true;

    public static void Log(object message) => log.WriteLine(message ?? "Null");
    public static void Log(object message, Object context) => Log(message);
    public static void LogWarning(object message) => log.WriteLine("Warning: " + (message ?? "Null"));
    public static void LogWarning(object message, Object context) => LogWarning(message);
    public static void LogError(object message) => log.WriteLine("Error: " + (message ?? "Null"));
    public static void LogError(object message, Object context) => LogError(message);
    public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
    public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    public static void LogException(Exception exception)
    {
        exceptions.Add(exception);
        log.WriteLine("Exception: " + exception);
    }
}
