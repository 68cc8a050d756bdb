/*
 * Blurs the camera image as a post-processing effect. Init looks up the blur shader and builds a
 * Hammersley sample kernel once. Each Render uploads the kernel, blur radius and tint to a
 * property sheet, then records blits on the context command buffer: first down to a smaller size
 * (shader pass 1 or a plain copy), then a blur with pass 0, and, when the final blur size differs
 * from the screen, pass 2 from an extra texture into the destination. Every temporary texture
 * requested in a Render call is released in that same call.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public sealed class PostProcessBlurRenderer : PostProcessEffectRenderer<PostProcessBlurSettings>
{
    /// <summary>
    /// The shader and the kernel are set only in Init, which must run before Render uses them.
    /// </summary>
    Shader blurShader;
    Vector4[] hammersleyKernel;

    /// <summary>
    /// These ids name the temporary render textures, and the identifiers below wrap the same ids so
    /// blits can target them.
    /// </summary>
    static int kTempBlurAID = Shader.PropertyToID("_TempBlurA");
    static int kTempBlurBID = Shader.PropertyToID("_TempBlurB");
    static int kTempBlurResultID = Shader.PropertyToID("_TempResult");

    RenderTargetIdentifier tempBlurA;
    RenderTargetIdentifier tempBlurB;
    RenderTargetIdentifier tempBlurResult;

    static int kBlurRadiusID = Shader.PropertyToID("_BlurRadius"); // float
    static int kHammersleyKernelID = Shader.PropertyToID("_Hammersley"); // vec4
    static int kHammersleySizeID = Shader.PropertyToID("_KernelLength"); // int
    static int kTintColorID = Shader.PropertyToID("_Tint"); // vec4

    public override void Init()
    {
        blurShader = Shader.Find("PelreTix/PostProcessBlur");
        tempBlurA = new RenderTargetIdentifier(kTempBlurAID);
        tempBlurB = new RenderTargetIdentifier(kTempBlurBID);
        tempBlurResult = new RenderTargetIdentifier(kTempBlurResultID);

        // The kernel length is read from the settings only at Init time; Render reuses this array
        // and its length every frame.
        GenerateHammersley(settings._HammersleyKernelSize.value);

        base.Init();
    }

    public override void Release()
    {
        base.Release();

    }

    // converts an int value into a floating point value between 0.0 and 1.0
    float BitReverse(int val)
    {
        // Mirrors the bits of val around the binary point: bit i adds 2^-(i+1), so 1 gives 0.5, 2
        // gives 0.25, 3 gives 0.75 and 6 gives 0.375.
        float result = 0f;
        for (int i = 0; i < 32; i++)
        {
            if (((val >> i) & 1) == 1)
            {
                result += 1f / Mathf.Pow(2f, i + 1);
            }
        }
        return result;
    }

    // fills the hammersleyKernel buffer with hammersley sample points
    void GenerateHammersley(int size)
    {
        hammersleyKernel = new Vector4[size];

        float maxLength = 0f;
        Vector2 averageDistanceFromCenter = Vector2.zero;

        for (int i = 0; i < size; i++)
        {
            // Point i pairs an even step (i+1)/size with the bit-reversed index; with size 4 the
            // points are (0.25, 0.5), (0.5, 0.25), (0.75, 0.75) and (1, 0.125).
            hammersleyKernel[i] = new Vector4((i + 1) / (float)size,
                                              BitReverse(i + 1),
                                              0f, 0f);
            averageDistanceFromCenter.x += hammersleyKernel[i].x;
            averageDistanceFromCenter.y += hammersleyKernel[i].y;
        }

        averageDistanceFromCenter.x /= size;
        averageDistanceFromCenter.y /= size;

        // now shift each sample so the set is centered around zero
        for (int i = 0; i < size; i++)
        {
            hammersleyKernel[i].x -= averageDistanceFromCenter.x;
            hammersleyKernel[i].y -= averageDistanceFromCenter.y;

            maxLength = Mathf.Max(maxLength, hammersleyKernel[i].magnitude);
        }

        // now divide each coordinate by the max length so all samples are between -1 and 1, normalizing
        for (int i = 0; i < size; i++)
        {
            // Dividing by the largest distance puts the farthest point on the unit circle and all
            // the others inside it.
            hammersleyKernel[i] /= maxLength;

            Vector2 coordinate = ((Vector2)hammersleyKernel[i]);

            // z gets the inverse square root of the normalized distance, so a point at distance
            // 0.25 gets 2 and one at distance 1 gets 1; w stays zero.
            hammersleyKernel[i].z = Mathf.Pow(1f / coordinate.magnitude, 0.5f);
        }
    }

    public override void Render(PostProcessRenderContext context)
    {
        PropertySheet sheet = context.propertySheets.Get(blurShader);
        sheet.properties.SetFloat(kBlurRadiusID, settings._BlurRadius);
        sheet.properties.SetVectorArray(kHammersleyKernelID, hammersleyKernel);
        sheet.properties.SetInt(kHammersleySizeID, hammersleyKernel.Length);
        sheet.properties.SetColor(kTintColorID, settings._Tint.value);

        // Rounds the step setting to the nearest whole number and clamps it at zero, so 2.4 gives
        // 2 and 2.6 gives 3.
        int downScaleSteps = Mathf.Max((int)(settings._DownsampleSteps.value + 0.5f), 0);
        // This is the size after all downsampling; a 1920×1080 screen at scale 0.25 gives 480×270.
        Vector2Int downScaleDimensions = new Vector2Int((int)(context.screenWidth * settings._DownsampleScale.value), (int)(context.screenHeight * settings._DownsampleScale.value));

        Vector2Int blurFinalResolution = new Vector2Int((int)(context.screenWidth * settings._FinalBlurResScale.value), (int)(context.screenHeight * settings._FinalBlurResScale.value));
        // The blur goes into a separate texture, followed by pass 2 into the destination, only
        // when the final scale misses the exact screen size.
        bool needsExtraFinalRenderTexture = blurFinalResolution != new Vector2Int(context.screenWidth, context.screenHeight);

        switch (downScaleSteps)
        {
            case 0: // 1 temp renderTexture
                // With no downsample steps, a plain copy without the shader shrinks the image into
                // this texture before the blur pass.
                context.command.GetTemporaryRT(kTempBlurAID, downScaleDimensions.x, downScaleDimensions.y);

                if (needsExtraFinalRenderTexture)
                {
                    context.command.GetTemporaryRT(kTempBlurResultID, blurFinalResolution.x, blurFinalResolution.y);

                    RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, tempBlurA);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurA, tempBlurResult, sheet, 0);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurResult, context.destination, sheet, 2);

                    context.command.ReleaseTemporaryRT(kTempBlurResultID);
                }
                else
                {
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, tempBlurA);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurA, context.destination, sheet, 0);
                }

                context.command.ReleaseTemporaryRT(kTempBlurAID);
                break;
            case 1: // 1 temp renderTexture
                context.command.GetTemporaryRT(kTempBlurAID, downScaleDimensions.x, downScaleDimensions.y);

                if (needsExtraFinalRenderTexture)
                {
                    context.command.GetTemporaryRT(kTempBlurResultID, blurFinalResolution.x, blurFinalResolution.y);

                    // With one step, the shrink uses shader pass 1 instead of a plain copy.
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, tempBlurA, sheet, 1);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurA, tempBlurResult, sheet, 0);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurResult, context.destination, sheet, 2);

                    context.command.ReleaseTemporaryRT(kTempBlurResultID);
                }
                else
                {
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, tempBlurA, sheet, 1);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurA, context.destination, sheet, 0);
                }

                context.command.ReleaseTemporaryRT(kTempBlurAID);
                break;
            default: // 2 temp renderTexture with bilinear downsampling between them
                Vector2Int contextResolution = new Vector2Int(context.screenWidth, context.screenHeight);
                // Each step changes the size by an equal integer amount: going from 1920×1080 to
                // 480×270 in 3 steps gives (-480, -270), so the sizes are 1440×810, 960×540 and
                // 480×270. When the difference does not divide evenly, the last step stops short
                // of downScaleDimensions by the remainder.
                Vector2Int stepSize = (downScaleDimensions - contextResolution) / downScaleSteps;

                // downsample
                RenderTargetIdentifier sourceIdentifier = context.source;
                RenderTargetIdentifier destinationIdentifier = tempBlurA;
                RenderTargetIdentifier centralTempIdentifier = tempBlurB;

                int releaseTargetID = -1; // start at -1 to tell loop that there's nothing to release the first pass

                int firstRenderTextureID = kTempBlurAID;
                int secondRenderTextureID = kTempBlurBID;

                if (needsExtraFinalRenderTexture)
                    context.command.GetTemporaryRT(kTempBlurResultID, blurFinalResolution.x, blurFinalResolution.y);

                // downsample loop
                for (int i = 1; i <= downScaleSteps; i++)
                {
                    Vector2Int downScaleDimensionsForStep = contextResolution + (stepSize * i);

                    context.command.GetTemporaryRT(firstRenderTextureID, downScaleDimensionsForStep.x, downScaleDimensionsForStep.y);

                    // blit offscreen down one step
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, sourceIdentifier, destinationIdentifier, sheet, 1);

                    // release the texture that's no longer needed
                    if (releaseTargetID != -1)
                    {
                        context.command.ReleaseTemporaryRT(releaseTargetID); // release to prep for next step
                    }

                    sourceIdentifier = destinationIdentifier;
                    destinationIdentifier = centralTempIdentifier;

                    releaseTargetID = firstRenderTextureID;

                    firstRenderTextureID = secondRenderTextureID;
                    secondRenderTextureID = releaseTargetID;

                    centralTempIdentifier = sourceIdentifier;
                }

                // final blit out to source's destination
                if (needsExtraFinalRenderTexture)
                {
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, sourceIdentifier, tempBlurResult, sheet, 0);
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, tempBlurResult, context.destination, sheet, 2);
                    context.command.ReleaseTemporaryRT(kTempBlurResultID);
                }
                else
                {
                    RuntimeUtilities.BlitFullscreenTriangle(context.command, sourceIdentifier, context.destination, sheet, 0);
                }

                // After the loop, releaseTargetID names the last texture written, the only A/B
                // temporary still held.
                context.command.ReleaseTemporaryRT(releaseTargetID);
                break;
        }
    }
}
