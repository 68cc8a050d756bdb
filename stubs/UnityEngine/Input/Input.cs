// Stand-in for Unity's legacy UnityEngine.Input: keys that the host or a test presses (Press, Release, Tap, as the Rewired stand-in's actions); no mouse reaches it, so its buttons read as released.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onFrameEnd += EndFrame;
            EngineLoop.onReset += Reset;
        }

        public static Vector3 mousePosition => Vector3.zero;

        public static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);

        public static void Tap(KeyCode key)
        {
            Press(key);
            tapped.Add(key);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetMouseButton(int button) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static float GetAxis(string axisName) => 0f;

        static void EndFrame()
        {
            down.Clear();
            held.ExceptWith(tapped);
            tapped.Clear();
        }

        static void Reset()
        {
            held.Clear();
            down.Clear();
            tapped.Clear();
        }
    }
}
