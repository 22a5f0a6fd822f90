// Stand-in for Unity's Time and Screen: simulated time that the player loop advances by Time.frameTime each frame
// (deltaTime and time scaled by timeScale; unscaled values and realtimeSinceStartup unscaled, not wall clock).
namespace UnityEngine;

public static class Time
{
    public static float frameTime = 1f / 60f;
    public static float timeScale = 1;
    internal static double timeD, realD;

    public static float deltaTime { get; private set; } = frameTime;
    public static float unscaledDeltaTime { get; private set; } = frameTime;
    public static float time => (float)timeD;
    public static float unscaledTime => (float)realD;
    public static float realtimeSinceStartup => (float)realD;
    public static int frameCount { get; private set; }

    internal static void Advance()
    {
        frameCount++;
        unscaledDeltaTime = frameTime;
        deltaTime = frameTime * timeScale;
        timeD += deltaTime;
        realD += frameTime;
    }

    internal static void Reset()
    {
        frameCount = 0;
        timeD = realD = 0;
        timeScale = 1;
        deltaTime = unscaledDeltaTime = frameTime;
    }
}

public static class Screen
{
    public static int width = 720, height = 1280;
    public static float dpi = 320;
    public static int sleepTimeout = SleepTimeout.SystemSetting;
}

public static class SleepTimeout
{
    public const int NeverSleep = -1, SystemSetting = -2;
}
