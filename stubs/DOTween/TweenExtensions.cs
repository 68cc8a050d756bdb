// Stand-in for DOTween's TweenExtensions (DG.Tweening): control and queries on the tweens of this stand-in.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete) t.CompleteNow();
            t.Kill();
        }

        public static void Complete(this Tween t)
        {
            if (t == null) return;
            t.CompleteNow();
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            if (t == null || !t.active) return false;
            if (t.sequenceParent != null) return t.sequenceParent.IsPlaying();
            return t.isPlaying;
        }

        /// <summary>
        /// Returns a WaitUntil here; DOTween returns a YieldInstruction.
        /// </summary>
        public static WaitUntil WaitForCompletion(this Tween t)
        {
            return new WaitUntil(() => t == null || !t.active || t.isComplete);
        }
    }
}
