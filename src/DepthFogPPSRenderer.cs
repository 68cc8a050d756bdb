/*
 * Draws the post-processing source into the destination with a full-screen triangle, without
 * clearing the destination first.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering;

public sealed class DepthFogPPSRenderer : PostProcessEffectRenderer<DepthFogPPSSettings>
{
    public override void Render(PostProcessRenderContext context)
    {
        context.command.BlitFullscreenTriangle(context.source, context.destination, false);
    }
}
