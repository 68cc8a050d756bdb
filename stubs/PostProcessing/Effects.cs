// Stand-in for Post Processing v2's built-in effects that the game toggles or reads (Bloom, DepthOfField, MotionBlur, AmbientOcclusion, LensDistortion).
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public sealed class Bloom : PostProcessEffectSettings
    {
    }

    [Serializable]
    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    [Serializable]
    public sealed class MotionBlur : PostProcessEffectSettings
    {
    }

    [Serializable]
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
    }

    [Serializable]
    public sealed class LensDistortion : PostProcessEffectSettings
    {
    }
}
