// Stand-in for Unity's UnityEngine.Cursor and CursorLockMode: the cursor state kept as values.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += Reset;
        }

        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;

        static void Reset()
        {
            lockState = CursorLockMode.None;
            visible = true;
        }
    }
}
