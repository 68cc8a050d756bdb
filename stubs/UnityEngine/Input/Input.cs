// Stand-in for Unity's legacy UnityEngine.Input: no keyboard or mouse reaches it here, so keys and buttons read as released.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButton(int button) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static float GetAxis(string axisName) => 0f;
    }
}
