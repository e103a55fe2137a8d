// Stand-in for the Unity engine: Input (mouse, touches, device orientation). Nothing reads real devices:
// the host and tests set the state through the Set* calls below; a press or release shows in
// GetMouseButtonDown/Up during the first frame that runs after it was set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3];
        static readonly int[] downFrame = { -1, -1, -1 };
        static readonly int[] upFrame = { -1, -1, -1 };
        static Touch[] touchList = new Touch[0];
        static readonly Dictionary<KeyCode, (bool held, int down, int up)> keys = new Dictionary<KeyCode, (bool, int, int)>();

        // the frame that a change made now is seen in: the next one that runs
        static int NextFrame => Time.frameCount + (EngineLoop.InFrame ? 0 : 1);

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => Valid(button) && held[button];
        public static bool GetMouseButtonDown(int button) => Valid(button) && downFrame[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => Valid(button) && upFrame[button] == Time.frameCount;

        public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out var k) && k.held;
        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var k) && k.down == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var k) && k.up == Time.frameCount;

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Length) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get; private set; } = DeviceOrientation.LandscapeLeft;

        static bool Valid(int button)
        {
            if (button < 0) throw new ArgumentException("Invalid mouse button index.");
            return button < held.Length;
        }

        // ---- stand-in setters (host and tests) ----
        public static void SetMousePosition(Vector3 position) { mouse = position; }

        /// <summary>Presses (true) or releases (false) a mouse button.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (held[button] == pressed) return;
            held[button] = pressed;
            if (pressed) downFrame[button] = NextFrame; else upFrame[button] = NextFrame;
        }

        /// <summary>Presses (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            keys.TryGetValue(key, out var k);
            if (k.held == pressed) return;
            if (pressed) k = (true, NextFrame, k.up); else k = (false, k.down, NextFrame);
            keys[key] = k;
        }

        /// <summary>The touches of the coming frames (none: pass nothing).</summary>
        public static void SetTouches(params Touch[] current) { touchList = current ?? new Touch[0]; }

        public static void SetDeviceOrientation(DeviceOrientation orientation) { deviceOrientation = orientation; }

        /// <summary>Back to no buttons, no touches, mouse at (0,0).</summary>
        public static void ResetState()
        {
            mouse = Vector3.zero;
            for (int i = 0; i < held.Length; i++) { held[i] = false; downFrame[i] = upFrame[i] = -1; }
            touchList = new Touch[0];
            keys.Clear();
            deviceOrientation = DeviceOrientation.LandscapeLeft;
        }
    }
}
