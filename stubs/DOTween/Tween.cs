// Stand-in for DOTween's tween types (DG.Tweening Tween, Tweener, Sequence, TweenerCore): real tweens advanced by the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public bool active { get; internal set; } = true;

        internal float duration;
        internal Ease ease = Ease.Unset;
        internal bool isIndependentUpdate;
        internal object target;
        internal TweenCallback onComplete;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;
        internal float elapsed;
        internal int createdFrame;
        internal Sequence sequenceParent;

        internal Tween()
        {
            createdFrame = Time.frameCount;
        }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal abstract void Startup();

        internal abstract void Goto(float time);

        internal void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
        }

        internal void Advance(float dt)
        {
            EnsureStarted();
            elapsed = Math.Min(elapsed + dt, duration);
            Goto(elapsed);
            if (active && elapsed >= duration) Finish();
        }

        internal void Finish()
        {
            if (isComplete) return;
            isComplete = true;
            isPlaying = false;
            onComplete?.Invoke();
            if (sequenceParent == null) Kill();
        }

        internal void CompleteNow()
        {
            if (!active || sequenceParent != null || isComplete) return;
            EnsureStarted();
            elapsed = duration;
            Goto(duration);
            Finish();
        }

        internal virtual void Kill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        struct Entry
        {
            public float start;
            public Tween tween;
        }

        readonly List<Entry> entries = new List<Entry>();
        float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return;
            TweenManager.Remove(t);
            t.sequenceParent = this;
            entries.Add(new Entry { start = atPosition, tween = t });
            lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.duration);
        }

        internal void AppendTween(Tween t) => Insert(duration, t);

        internal void JoinTween(Tween t) => Insert(lastStart, t);

        internal void AppendInterval(float interval)
        {
            duration += interval;
        }

        internal void PrependInterval(float interval)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                Entry e = entries[i];
                e.start += interval;
                entries[i] = e;
            }
            lastStart += interval;
            duration += interval;
        }

        internal override void Startup()
        {
        }

        internal override void Goto(float time)
        {
            float pos = duration <= 0f ? 0f : EaseCurves.Evaluate(ease == Ease.Unset ? Ease.Linear : ease, time / duration) * duration;
            if (time >= duration) pos = duration;
            pos = Math.Max(0f, Math.Min(duration, pos));
            for (int i = 0; i < entries.Count; i++)
            {
                Tween t = entries[i].tween;
                if (!active) return;
                if (t.isComplete || pos < entries[i].start) continue;
                if (t.TargetGone) { t.isComplete = true; continue; }
                float local = Math.Min(pos - entries[i].start, t.duration);
                t.EnsureStarted();
                t.elapsed = local;
                t.Goto(local);
                if (local >= t.duration) t.Finish();
            }
        }

        internal override void Kill()
        {
            if (!active) return;
            base.Kill();
            foreach (Entry e in entries)
            {
                e.tween.active = false;
                e.tween.isPlaying = false;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> lerp;
        T1 startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Goto(float time)
        {
            float t = duration <= 0f || time >= duration ? 1f : EaseCurves.Evaluate(ease == Ease.Unset ? Ease.OutQuad : ease, time / duration);
            setter(lerp(startValue, endValue, t));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }

    internal struct NoOptions
    {
    }
}
