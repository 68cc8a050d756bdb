// Stand-in for Unity's UnityEngine.Light and RenderSettings: lighting settings kept as values; nothing is lit.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        float intensityValue = 1f;
        Color colorValue = Color.white;
        LightShadows shadowsValue = LightShadows.None;

        public float intensity
        {
            get => intensityValue;
            set => intensityValue = value;
        }

        public Color color
        {
            get => colorValue;
            set => colorValue = value;
        }

        public LightShadows shadows
        {
            get => shadowsValue;
            set => shadowsValue = value;
        }
    }

    public static class RenderSettings
    {
        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += Reset;
        }

        public static Material skybox { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
        public static bool fog { get; set; }

        static void Reset()
        {
            skybox = null;
            ambientSkyColor = default;
            ambientEquatorColor = default;
            ambientGroundColor = default;
            reflectionIntensity = 1f;
            fog = false;
        }
    }
}
