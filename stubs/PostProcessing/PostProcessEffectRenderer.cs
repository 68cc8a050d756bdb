// Stand-in for Post Processing v2's effect renderers, render context, property sheets and RuntimeUtilities: nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Renderer, context and property sheet types; both blit helpers have empty bodies, where Post
    /// Processing v2 records a fullscreen draw.
    /// </summary>
    public abstract class PostProcessEffectRenderer
    {
        public virtual void Init()
        {
        }

        public virtual void Release()
        {
        }

        public abstract void Render(PostProcessRenderContext context);
    }

    public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
    {
        public T settings { get; internal set; }
    }

    public sealed class PostProcessRenderContext
    {
        public CommandBuffer command { get; set; }
        public RenderTargetIdentifier source { get; set; }
        public RenderTargetIdentifier destination { get; set; }
        public int screenWidth { get; set; }
        public int screenHeight { get; set; }
        public PropertySheetFactory propertySheets { get; set; } = new PropertySheetFactory();
    }

    public sealed class PropertySheet
    {
        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
    }

    public sealed class PropertySheetFactory
    {
        private readonly Dictionary<Shader, PropertySheet> _sheets = new Dictionary<Shader, PropertySheet>();
        private readonly PropertySheet _nullShaderSheet = new PropertySheet();

        public PropertySheet Get(Shader shader)
        {
            // A null shader returns a shared sheet, where Post Processing v2 throws.
            if (shader is null) return _nullShaderSheet;
            if (!_sheets.TryGetValue(shader, out PropertySheet sheet))
            {
                sheet = new PropertySheet();
                _sheets[shader] = sheet;
            }
            return sheet;
        }
    }

    public static class RuntimeUtilities
    {
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, bool clear = false)
        {
        }

        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false)
        {
        }
    }
}
