// Stand-in for Unity's UnityEngine.ScreenCapture: there is no renderer, so no screenshot is written.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
