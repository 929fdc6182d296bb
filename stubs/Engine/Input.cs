// Stand-in for the Unity engine's Input (UnityEngine), for running the game's scripts without Unity.
// The host sets the mouse through Engine.SetMouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 mouse;
        static bool held;
        static bool down;
        static bool up;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        // While held.
        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        // Only in the first frame after the press.
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        // Only in the first frame after the release.
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        internal static void Set(float x, float y, bool pressed)
        {
            mouse = new Vector3(x, y, 0f);
            if (pressed && !held)
                down = true;
            if (!pressed && held)
                up = true;
            held = pressed;
        }

        internal static void EndFrame()
        {
            down = false;
            up = false;
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            held = false;
            down = false;
            up = false;
        }
    }
}
