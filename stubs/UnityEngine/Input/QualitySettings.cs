// Stand-in for Unity's UnityEngine.QualitySettings: the settings kept as values, nothing rendered.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// SetQualityLevel only stores the index, while Unity also applies that level's settings.
    /// </summary>
    public static class QualitySettings
    {
        internal static int qualityLevel;

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += Reset;
        }

        public static float shadowDistance { get; set; } = 150f;
        public static int masterTextureLimit { get; set; }
        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index)
        {
            qualityLevel = index;
        }

        static void Reset()
        {
            qualityLevel = 0;
            shadowDistance = 150f;
            masterTextureLimit = 0;
            vSyncCount = 1;
        }
    }
}
