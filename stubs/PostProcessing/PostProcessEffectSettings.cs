// Stand-in for Post Processing v2's PostProcessEffectSettings, PostProcessAttribute and PostProcessEvent.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Base effect settings with an enabled switch, plus the effect attribute and its injection
    /// points.
    /// </summary>
    public enum PostProcessEvent { BeforeTransparent = 0, BeforeStack = 1, AfterStack = 2 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;
        public readonly PostProcessEvent eventType;
        public readonly string menuItem;
        public readonly bool allowInSceneView;

        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
            this.renderer = renderer;
            this.eventType = eventType;
            this.menuItem = menuItem;
            this.allowInSceneView = allowInSceneView;
        }
    }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { overrideState = true, value = false };

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value;
        }

        /// Every parameter field, in a fixed order for the type.
        internal List<ParameterOverride> parameters
        {
            get
            {
                // A new list is built on each read, where Post Processing v2 gathers it once when
                // the settings are enabled.
                List<ParameterOverride> list = new List<ParameterOverride>();
                foreach (FieldInfo info in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (typeof(ParameterOverride).IsAssignableFrom(info.FieldType) && info.GetValue(this) is ParameterOverride p)
                        list.Add(p);
                }
                return list;
            }
        }
    }
}
