// Stand-in for Post Processing v2's PostProcessLayer: blends the volumes' overrides into its own settings each frame; renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Blends all scene volumes over fresh defaults for each requested effect type, on first
    /// request and every frame; ResetHistory is empty and nothing renders.
    /// </summary>
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

        public Antialiasing antialiasingMode = Antialiasing.None;

        private readonly Dictionary<Type, PostProcessEffectSettings> _settings = new Dictionary<Type, PostProcessEffectSettings>();
        private readonly Dictionary<Type, PostProcessEffectSettings> _defaults = new Dictionary<Type, PostProcessEffectSettings>();

        public T GetSettings<T>() where T : PostProcessEffectSettings
        {
            if (!_settings.TryGetValue(typeof(T), out PostProcessEffectSettings effect))
            {
                effect = (T)Activator.CreateInstance(typeof(T));
                effect.name = typeof(T).Name;
                _settings[typeof(T)] = effect;
                _defaults[typeof(T)] = (T)Activator.CreateInstance(typeof(T));
                Blend(typeof(T), effect);
            }
            return (T)effect;
        }

        public void ResetHistory()
        {
        }

        private void LateUpdate()
        {
            foreach (KeyValuePair<Type, PostProcessEffectSettings> pair in _settings) Blend(pair.Key, pair.Value);
        }

        /// Starts from the defaults, then applies each volume's overridden parameters by its weight, lowest priority first.
        private void Blend(Type type, PostProcessEffectSettings target)
        {
            List<ParameterOverride> targetParams = target.parameters;
            List<ParameterOverride> defaultParams = _defaults[type].parameters;
            for (int i = 0; i < targetParams.Count; i++) targetParams[i].SetValue(defaultParams[i]);

            // No layer-mask filter, and the layer's own position is the point, unlike Post
            // Processing v2's volume mask and trigger.
            List<PostProcessVolume> volumes = new List<PostProcessVolume>(FindObjectsOfType<PostProcessVolume>());
            volumes.Sort((a, b) => a.priority.CompareTo(b.priority));
            Vector3 point = transform.position;
            foreach (PostProcessVolume volume in volumes)
            {
                if (!volume.isActiveAndEnabled || volume.sharedProfile == null) continue;
                PostProcessEffectSettings source = volume.sharedProfile.Find(type);
                if (source == null) continue;
                float w = volume.WeightAt(point);
                if (w <= 0f) continue;
                List<ParameterOverride> sourceParams = source.parameters;
                for (int i = 0; i < targetParams.Count; i++)
                {
                    if (sourceParams[i].overrideState) targetParams[i].Interp(targetParams[i], sourceParams[i], w);
                }
            }
        }
    }
}
