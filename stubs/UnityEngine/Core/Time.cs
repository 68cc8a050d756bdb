// Stand-in for Unity's UnityEngine.Time: frame and fixed-step clocks driven by EngineLoop.
namespace UnityEngine
{
    /// <summary>
    /// realtimeSinceStartup returns the same value as unscaledTime, so it moves only when the
    /// internal fields are advanced, unlike Unity, which reads a real clock that also advances
    /// within a frame.
    /// </summary>
    public static class Time
    {
        internal static double timeValue;
        internal static double fixedTimeValue;
        internal static double unscaledTimeValue;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static int frameCountValue;
        internal static bool inFixedStep;
        static float timeScaleValue = 1f;
        static float fixedDeltaTimeValue = 0.02f;

        internal static void Reset()
        {
            timeValue = 0;
            fixedTimeValue = 0;
            unscaledTimeValue = 0;
            deltaTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            frameCountValue = 0;
            inFixedStep = false;
            timeScaleValue = 1f;
            fixedDeltaTimeValue = 0.02f;
        }

        public static float time => inFixedStep ? (float)fixedTimeValue : (float)timeValue;

        public static float deltaTime => inFixedStep ? fixedDeltaTimeValue : deltaTimeValue;

        public static float fixedTime => (float)fixedTimeValue;

        public static float fixedDeltaTime
        {
            get => fixedDeltaTimeValue;
            set => fixedDeltaTimeValue = value < 0.0001f ? 0.0001f : value;
        }

        public static float unscaledTime => (float)unscaledTimeValue;

        public static float unscaledDeltaTime => unscaledDeltaTimeValue;

        public static float realtimeSinceStartup => (float)unscaledTimeValue;

        public static int frameCount => frameCountValue;

        public static float timeScale
        {
            get => timeScaleValue;
            set => timeScaleValue = value < 0f ? 0f : value;
        }
    }
}
