// Stand-in for the game engine (UnityEngine): input, set by the host. A key pressed with Press is
// down, and a mouse button pressed with PressMouse comes up, in the frame that follows; the mouse
// position is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> _buttonsUp = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static void Press(KeyCode key) { _keysDown.Add(key); }
        public static void PressMouse(int button) { _buttonsUp.Add(button); }

        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return _buttonsUp.Contains(button); }
        public static bool anyKeyDown { get { return _keysDown.Count > 0 || _buttonsUp.Count > 0; } }

        internal static void EndFrame()
        {
            _keysDown.Clear(); _buttonsUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode { Escape = 27, Space = 32 }
}
