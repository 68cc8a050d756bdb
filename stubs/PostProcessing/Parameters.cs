// Stand-in for Post Processing v2's parameter overrides (ParameterOverride<T> and the typed parameters): values kept, blended by weight.
using System;
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Holds each effect parameter's value with an override flag and blends it toward a target by a
    /// weight, as Post Processing v2 does.
    /// </summary>
    [Serializable]
    public abstract class ParameterOverride
    {
        public bool overrideState;

        internal abstract void SetValue(ParameterOverride other);

        internal abstract void Interp(ParameterOverride from, ParameterOverride to, float t);
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() : this(default(T), false)
        {
        }

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        /// Values that cannot blend switch to the target as soon as the weight is above zero.
        public virtual void Interp(T from, T to, float t)
        {
            value = t > 0f ? to : from;
        }

        internal override void SetValue(ParameterOverride other) => value = ((ParameterOverride<T>)other).value;

        internal override void Interp(ParameterOverride from, ParameterOverride to, float t) =>
            Interp(((ParameterOverride<T>)from).value, ((ParameterOverride<T>)to).value, t);

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
        public override void Interp(float from, float to, float t) => value = from + (to - from) * t;
    }

    [Serializable]
    public sealed class IntParameter : ParameterOverride<int>
    {
        public override void Interp(int from, int to, float t) => value = (int)(from + (to - from) * t);
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color>
    {
        public override void Interp(Color from, Color to, float t) => value = Color.LerpUnclamped(from, to, t);
    }

    [Serializable]
    public sealed class Vector3Parameter : ParameterOverride<Vector3>
    {
        public override void Interp(Vector3 from, Vector3 to, float t) => value = from + (to - from) * t;
    }

    /// <summary>
    /// No blend override here, so a texture jumps to the target once the weight is above zero; Post
    /// Processing v2 blends the two textures.
    /// </summary>
    [Serializable]
    public sealed class TextureParameter : ParameterOverride<Texture>
    {
    }
}
