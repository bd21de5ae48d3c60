// Stand-in for UnityEngine.Input and KeyCode (Unity engine). The state is fed by the console
// (press, hold, release, axis, mouse): a pressed key is down for one frame. KeyCode keeps Unity's
// documented numbers, since the game scans and compares them. Own implementation.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PressQueue = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_HoldQueue = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_ReleaseQueue = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PressedThisFrame = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only ResetAll and EndFrame set this in the stub, and both set it to zero, so it always
        /// reads zero; in Unity it reports the scroll wheel's movement.
        /// </summary>
        public static Vector2 mouseScrollDelta { get; private set; }

        internal static void ResetAll()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_PressQueue.Clear(); s_HoldQueue.Clear();
            s_ReleaseQueue.Clear(); s_PressedThisFrame.Clear(); s_Axes.Clear();
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
        }

        // ---- fed by the console ----
        /// <summary>The key goes down at the next frame and up at the frame after.</summary>
        public static void Press(KeyCode key) { s_PressQueue.Add(key); }
        public static void Hold(KeyCode key) { s_HoldQueue.Add(key); }
        public static void Release(KeyCode key) { s_ReleaseQueue.Add(key); }
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }
        public static void SetMousePosition(Vector3 p) { mousePosition = p; }

        internal static void BeginFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            foreach (KeyCode k in s_PressedThisFrame) { s_Held.Remove(k); s_Up.Add(k); }
            s_PressedThisFrame.Clear();
            foreach (KeyCode k in s_ReleaseQueue) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseQueue.Clear();
            foreach (KeyCode k in s_HoldQueue) if (s_Held.Add(k)) s_Down.Add(k);
            s_HoldQueue.Clear();
            foreach (KeyCode k in s_PressQueue)
            {
                if (s_Held.Add(k)) s_Down.Add(k);
                s_PressedThisFrame.Add(k);
            }
            s_PressQueue.Clear();
        }
        internal static void EndFrame() { mouseScrollDelta = Vector2.zero; }

        // ---- read by the game ----
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws an ArgumentException for an
        /// axis that is not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
        Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
        Joystick1Button18, Joystick1Button19,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5,
        Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11,
        Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17,
        Joystick2Button18, Joystick2Button19,
    }
}
