// Stand-in for the game engine (UnityEngine): input, set by the host. Keys and mouse buttons
// pressed with Press/PressMouse count as down for the next frame; the mouse position is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<int> _buttonsDown = new HashSet<int>();
        private static readonly HashSet<int> _buttonsHeld = new HashSet<int>();
        private static readonly HashSet<int> _buttonsUp = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        /// <summary>The host's side: the key goes down now and up again at the end of the frame.</summary>
        public static void Press(KeyCode key) { _keysDown.Add(key); _keysUp.Add(key); }
        public static void Hold(KeyCode key, bool held)
        {
            if (held) { _keysDown.Add(key); _keysHeld.Add(key); }
            else { _keysHeld.Remove(key); _keysUp.Add(key); }
        }
        public static void PressMouse(int button) { _buttonsDown.Add(button); _buttonsUp.Add(button); }
        public static void HoldMouse(int button, bool held)
        {
            if (held) { _buttonsDown.Add(button); _buttonsHeld.Add(button); }
            else { _buttonsHeld.Remove(button); _buttonsUp.Add(button); }
        }

        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return _keysDown.Contains(key) || _keysHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key) && !_keysHeld.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return _buttonsDown.Contains(button); }
        public static bool GetMouseButton(int button) { return _buttonsDown.Contains(button) || _buttonsHeld.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return _buttonsUp.Contains(button) && !_buttonsHeld.Contains(button); }
        public static bool anyKeyDown { get { return _keysDown.Count > 0 || _buttonsDown.Count > 0; } }
        public static bool anyKey { get { return anyKeyDown || _keysHeld.Count > 0 || _buttonsHeld.Count > 0; } }

        internal static void EndFrame()
        {
            _keysDown.Clear(); _keysUp.Clear(); _buttonsDown.Clear(); _buttonsUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame(); _keysHeld.Clear(); _buttonsHeld.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
