/*
 * Registers a post-processing effect that runs after the stack and draws one full-screen pass with
 * the WaterDroplets shader. It hands the shader the _MainTex setting only when one is assigned.
 * The attribute's final true lets the effect run in the scene view too.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(NewAmplifyShaderPPSRenderer), PostProcessEvent.AfterStack, "WaterDropletsPPS", true)]
public sealed class WaterDropletsPPS : PostProcessEffectSettings
{
    [Tooltip("Screen")] 
    public TextureParameter _MainTex = new TextureParameter { };

}
public sealed class NewAmplifyShaderPPSRenderer : PostProcessEffectRenderer<WaterDropletsPPS>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("WaterDroplets"));
        if(settings._MainTex.value != null)
        {
            sheet.properties.SetTexture("_MainTex", settings._MainTex);
        }
        
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
