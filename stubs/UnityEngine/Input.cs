// Stand-in for Unity's input, not the real thing: keys, mouse and axes are set by the host (the device stand-in).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new(), pressedThisFrame = new();
        static readonly Dictionary<string, float> axes = new();

        // ---- host side ----
        /// <summary>A key that goes down counts as pressed (GetKeyDown) until the end of the next frame.</summary>
        public static void SetKey(KeyCode key, bool down) { if (!down) held.Remove(key); else if (held.Add(key)) pressedThisFrame.Add(key); }
        /// <summary>Stays at this value until set again.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;
        /// <summary>Reset to zero at the end of each frame.</summary>
        public static void SetMouseScrollDelta(Vector2 delta) => mouseScrollDelta = delta;

        internal static void EndFrame()
        {
            pressedThisFrame.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        // ---- game side ----
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static Vector2 mouseScrollDelta { get; private set; }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    // Unity's names and numbers; Mouse0..Mouse6 in a row, with a member after them.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock = 301, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330,
    }
}
