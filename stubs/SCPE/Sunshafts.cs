// Stand-in for SC Post Effects' Sunshafts settings (namespace SCPE): a post-processing effect the options menu turns on and off.
using System;
using UnityEngine.Rendering.PostProcessing;

namespace SCPE
{
    [Serializable]
    public sealed class Sunshafts : PostProcessEffectSettings
    {
    }
}
