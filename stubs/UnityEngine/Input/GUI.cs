// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIContent, FontStyle, Event): no renderer, so labels draw nothing.
namespace UnityEngine
{
    public enum FontStyle
    {
        Bold = 1
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public class GUIContent
    {
    }

    public class Event
    {
    }

    public static class GUI
    {
        public static int depth { get; set; }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
