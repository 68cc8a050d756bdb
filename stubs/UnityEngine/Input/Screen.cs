// Stand-in for Unity's UnityEngine.Screen, Display, Resolution and FullScreenMode: a window size kept as values, nothing shown.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Display reports a fixed 1920 by 1080 system size, where Unity reads the real monitor, and
    /// Screen starts from that size and returns to it on reset.
    /// </summary>
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();

        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class Screen
    {
        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += Reset;
        }

        public static int width { get; private set; } = Display.main.systemWidth;
        public static int height { get; private set; } = Display.main.systemHeight;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        static void Reset()
        {
            width = Display.main.systemWidth;
            height = Display.main.systemHeight;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }
}
