// Stand-in for Unity's rendering enums (UnityEngine.Rendering ShadowCastingMode, LightProbeUsage, ReflectionProbeUsage; MotionVectorGenerationMode, CameraClearFlags, LightShadows, TextureFormat).
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only two of Unity's four members; TwoSided and ShadowsOnly are absent.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode
    {
        Camera = 0,
        Object = 1
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public enum LightShadows
    {
        None = 0,
        Soft = 2
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }
}
