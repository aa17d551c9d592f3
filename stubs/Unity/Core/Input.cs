// Stand-in for the Unity engine: Input (keys, mouse buttons, mouse position and axes) fed by Engine's typed commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static Vector3 mouse = new Vector3(960f, 540f, 0f);
        private static Vector3 mouseAtFrameStart = new Vector3(960f, 540f, 0f);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Screen pixels, origin bottom left; starts at the centre of a 1920x1080 screen.</summary>
        public static Vector3 mousePosition => mouse;

        /// <summary>"Mouse X"/"Mouse Y": the mouse's move this frame in pixels.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return mouse.x - mouseAtFrameStart.x;
                case "Mouse Y": return mouse.y - mouseAtFrameStart.y;
                default: return 0f;
            }
        }

        // ---- fed by Engine ----

        /// <summary>The key goes down for the next frame and stays held until Release.</summary>
        internal static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }

        /// <summary>The key goes up for the next frame.</summary>
        internal static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }

        internal static void MoveMouse(Vector2 delta) => mouse = new Vector3(mouse.x + delta.x, mouse.y + delta.y, 0f);

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseAtFrameStart = mouse;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mouse = mouseAtFrameStart = new Vector3(960f, 540f, 0f);
        }
    }
}
