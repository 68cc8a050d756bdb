/*
 * Settings for a post-processing blur, drawn by PostProcessBlurRenderer after the stack. The
 * fields hold radius, downsampling, sample count, final resolution scale and tint.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(PostProcessBlurRenderer), PostProcessEvent.AfterStack, "PostProcess Blur", true)]
public sealed class PostProcessBlurSettings : PostProcessEffectSettings
{
    [Tooltip("Blur Radius"), Range(0f, 0.1f)]
    public FloatParameter _BlurRadius = new FloatParameter { value = 0f };
    [Tooltip("Resolution to downsample scale to before applying the blur"), Range(0f, 1f)]
    public FloatParameter _DownsampleScale = new FloatParameter { value = 1f };
    [Tooltip("Number of downstample steps when going from screen resolution to the percent specified by Downsample Scale")]
    public FloatParameter _DownsampleSteps = new FloatParameter { value = 2 };
    [Tooltip("Blur Samples (prime numbers work best)")]
    public IntParameter _HammersleyKernelSize = new IntParameter { value = 13 };
    [Tooltip("Resolution scale of the final blurred image. Set this value as low as possible for the best performance"), Range(0f, 1f)]
    public FloatParameter _FinalBlurResScale = new FloatParameter { value = 1f };
    [Tooltip("Blur Tint")]
    public ColorParameter _Tint = new ColorParameter { value = Color.white };

    /// <summary>
    /// Support depends only on the enabled toggle, so the effect runs even with zero blur radius.
    /// </summary>
    public override bool IsEnabledAndSupported(PostProcessRenderContext context)
    {
        return enabled.value;
    }
}
