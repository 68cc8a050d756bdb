// Stand-in for UnityEngine.AnimationCurve, Keyframe, Gradient and its keys: real curve and gradient evaluation, no engine here.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, this one has no weights or weighted mode, so Evaluate treats every
    /// segment as unweighted cubic Hermite.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// In Unity, keys is a property whose getter returns a copy, so editing an element leaves
        /// the curve unchanged. Here keys is the live array: element edits change the curve at
        /// once, and the field can also be set to null.
        /// </summary>
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        [JsonIgnore] public int length => keys == null ? 0 : keys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // Cubic Hermite between the two keys around time, held at the end keys outside them.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
                return 0f;
            Keyframe first = keys[0];
            Keyframe last = keys[keys.Length - 1];
            if (keys.Length == 1 || time <= first.time)
                return first.value;
            if (time >= last.time)
                return last.value;
            int i = 1;
            while (i < keys.Length - 1 && keys[i].time < time)
                i++;
            Keyframe k0 = keys[i - 1];
            Keyframe k1 = keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// In Unity, colorKeys and alphaKeys are properties that hand out copies. Here they are the
        /// live arrays Evaluate reads, so editing an element changes the gradient directly.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        // Colour and alpha blend linearly between their keys; outside the keys they hold the end key.
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                int i = 0;
                while (i < colorKeys.Length && colorKeys[i].time < time)
                    i++;
                if (i == 0)
                    c = colorKeys[0].color;
                else if (i == colorKeys.Length)
                    c = colorKeys[colorKeys.Length - 1].color;
                else
                {
                    GradientColorKey a = colorKeys[i - 1];
                    GradientColorKey b = colorKeys[i];
                    float span = b.time - a.time;
                    c = span <= 0f ? b.color : Color.LerpUnclamped(a.color, b.color, (time - a.time) / span);
                }
            }
            float alpha = 1f;
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                int i = 0;
                while (i < alphaKeys.Length && alphaKeys[i].time < time)
                    i++;
                if (i == 0)
                    alpha = alphaKeys[0].alpha;
                else if (i == alphaKeys.Length)
                    alpha = alphaKeys[alphaKeys.Length - 1].alpha;
                else
                {
                    GradientAlphaKey a = alphaKeys[i - 1];
                    GradientAlphaKey b = alphaKeys[i];
                    float span = b.time - a.time;
                    alpha = span <= 0f ? b.alpha : a.alpha + (b.alpha - a.alpha) * (time - a.time) / span;
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
