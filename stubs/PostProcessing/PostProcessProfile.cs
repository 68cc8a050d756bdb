// Stand-in for Post Processing v2's PostProcessProfile: a list of effect settings.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// TryGetSettings accepts subclasses of T, while Post Processing v2 matches only the exact
    /// type.
    /// </summary>
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings effect in settings)
            {
                if (effect is T t)
                {
                    outSetting = t;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }

        internal PostProcessEffectSettings Find(Type type)
        {
            foreach (PostProcessEffectSettings effect in settings)
            {
                if (effect != null && effect.GetType() == type) return effect;
            }
            return null;
        }
    }
}
