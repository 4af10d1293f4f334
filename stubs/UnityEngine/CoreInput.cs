// Stand-in for Unity's Input (UnityEngine): mouse and keys as the host sets them through Engine; Down/Up hold for the one frame they happened in.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, Space = 32
    }

    public static class Input
    {
        static readonly bool[] s_Held = new bool[3], s_PendingDown = new bool[3], s_PendingUp = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static readonly HashSet<KeyCode> s_KeysPendingDown = new HashSet<KeyCode>(), s_KeysPendingUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && (s_Held[button] || s_Down[button]);
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_Down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_Up[button];
        /// <summary>
        /// GetKey here is true only in the frame the key went down, exactly like GetKeyDown; in
        /// Unity it stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key);

        internal static void SetMouse(Vector3 position, int button, bool down)
        {
            mousePosition = position;
            if (button < 0 || button >= 3 || s_Held[button] == down) return;
            s_Held[button] = down;
            if (down) s_PendingDown[button] = true; else s_PendingUp[button] = true;
        }

        // A press: down in the next frame, up in the one after.
        internal static void PressKey(KeyCode key)
        {
            s_KeysPendingDown.Add(key);
            s_Pressed.Add(key);
        }

        // At the start of a frame: what happened since the last frame becomes this frame's Down/Up.
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_Down[i] = s_PendingDown[i];
                s_Up[i] = s_PendingUp[i];
                s_PendingDown[i] = s_PendingUp[i] = false;
            }
            s_Pressed.RemoveWhere(k =>
            {
                if (!s_KeysDown.Contains(k)) return false;
                s_KeysPendingUp.Add(k);
                return true;
            });
            s_KeysDown = new HashSet<KeyCode>(s_KeysPendingDown);
            s_KeysUp = new HashSet<KeyCode>(s_KeysPendingUp);
            s_KeysPendingDown.Clear();
            s_KeysPendingUp.Clear();
        }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) s_Held[i] = s_PendingDown[i] = s_PendingUp[i] = s_Down[i] = s_Up[i] = false;
            s_KeysPendingDown.Clear();
            s_KeysPendingUp.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            s_Pressed.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
