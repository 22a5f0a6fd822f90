// Stand-in for Unity's Input: state the host sets between frames (keys, mouse buttons, mouse position, touches).
// A key or button pressed (or released) reads as GetKeyDown (GetKeyUp) during the next frame only.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// The host sets key state with SetKey. A press or release counts only when it changes the held
/// set, and EndFrame clears the down and up sets. Here touches has a public setter, unlike Unity's
/// Input.touches, which is read-only.
/// </summary>
public static class Input
{
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
    public static Vector3 mousePosition;
    public static Touch[] touches { get; set; } = new Touch[0];
    public static int touchCount => touches.Length;
    public static Touch GetTouch(int index) => touches[index];

    public static void SetKey(KeyCode key, bool down)
    {
        if (down ? held.Add(key) : held.Remove(key)) (down ? pressed : released).Add(key);
    }
    public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    public static bool GetKeyUp(KeyCode key) => released.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    public static bool anyKey => held.Count > 0;
    public static bool anyKeyDown => pressed.Count > 0;

    internal static void EndFrame() { pressed.Clear(); released.Clear(); }
    internal static void Reset() { held.Clear(); EndFrame(); touches = new Touch[0]; mousePosition = Vector3.zero; }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch
{
    public int fingerId, tapCount;
    public Vector2 position, deltaPosition;
    public float deltaTime;
    public TouchPhase phase;
}

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279,
    LeftShift = 304, LeftControl = 306, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
}
