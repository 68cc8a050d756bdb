// Stand-in for DOTween's entry points (DG.Tweening.DOTween, the tween list the engine loop advances each frame).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Lerps.Vector3));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float, float, NoOptions>(getter, setter, endValue, duration, Lerps.Float));
        }

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<double, double, NoOptions>(getter, setter, endValue, duration, Lerps.Double));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        public static Sequence Sequence(object target)
        {
            Sequence s = TweenManager.Add(new Sequence());
            s.target = target;
            return s;
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.onUpdate += Update;
            EngineLoop.onReset += Clear;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static int KillTarget(object target)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && Equals(t.target, target))
                {
                    t.Kill();
                    killed++;
                }
            }
            return killed;
        }

        static void Clear()
        {
            foreach (Tween t in tweens.ToArray())
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.sequenceParent != null) continue;
                if (t.createdFrame == Time.frameCount) continue;
                if (t.TargetGone)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }
    }

    internal static class Lerps
    {
        /// <summary>
        /// An eased factor above 1 gives exactly b in this stub, so OutBack and OutElastic stop at
        /// the end value, unlike DOTween, where they overshoot.
        /// </summary>
        internal static float Float(float a, float b, float t) => t >= 1f ? b : a + (b - a) * t;

        internal static double Double(double a, double b, float t) => t >= 1f ? b : a + (b - a) * t;

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float t) => t >= 1f ? b : new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float t) =>
            t >= 1f ? b : new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));

        internal static Color Color(Color a, Color b, float t) =>
            t >= 1f ? b : new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));

        internal static Quaternion Quaternion(Quaternion a, Quaternion b, float t) => t >= 1f ? b : UnityEngine.Quaternion.SlerpUnclamped(a, b, t);
    }
}
