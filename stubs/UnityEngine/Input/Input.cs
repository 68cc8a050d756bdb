// Stand-in for Unity's legacy UnityEngine.Input: answers from keys, buttons, axes and a mouse position that the host or a test sets.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<int> s_MouseHeld = new HashSet<int>();
        static readonly HashSet<int> s_MouseDown = new HashSet<int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onFrameEnd += EndFrame;
            EngineLoop.onReset += Reset;
        }

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                if (s_Held.Add(key)) s_Down.Add(key);
            }
            else
            {
                s_Held.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed)
            {
                if (s_MouseHeld.Add(button)) s_MouseDown.Add(button);
            }
            else
            {
                s_MouseHeld.Remove(button);
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        public static bool GetMouseButton(int button) => s_MouseHeld.Contains(button);

        public static bool GetMouseButtonDown(int button) => s_MouseDown.Contains(button);

        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        static void EndFrame()
        {
            s_Down.Clear();
            s_MouseDown.Clear();
        }

        static void Reset()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_MouseHeld.Clear();
            s_MouseDown.Clear();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
