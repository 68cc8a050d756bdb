// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): transform, material and light tweens of this stand-in.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Lerps.Vector3);
            t.target = target;
            return TweenManager.Add(t);
        }

        internal static Tweener Tween<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> lerp)
        {
            var t = new TweenerCore<T, T, NoOptions>(getter, setter, endValue, duration, lerp);
            t.target = target;
            return TweenManager.Add(t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tween(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, Lerps.Float);
        }

        /// <summary>
        /// The mode argument is ignored here, and the rotation always slerps toward
        /// Quaternion.Euler(endValue), whereas DOTween uses the mode to choose how the rotation is
        /// tweened.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tween(target, () => target.rotation, x => target.rotation = x, Quaternion.Euler(endValue), duration, Lerps.Quaternion);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tween(target, () => target.localRotation, x => target.localRotation = x, Quaternion.Euler(endValue), duration, Lerps.Quaternion);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Tween(target, () => target.rotation, x => target.rotation = x, endValue, duration, Lerps.Quaternion);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Tween(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration, Lerps.Float);
        }

        public static int DOKill(this Material target)
        {
            return TweenManager.KillTarget(target);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return Tween(target, () => target.GetColor(property), x => target.SetColor(property, x), endValue, duration, Lerps.Color);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return Tween(target, () => target.color, x => target.color = x, endValue, duration, Lerps.Color);
        }
    }
}
