// Stand-in for DOTween's physics module (DG.Tweening.DOTweenModulePhysics): rigidbody moves through MovePosition.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModulePhysics
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Rigidbody target, Vector3 endValue, float duration)
        {
            return ShortcutExtensions.Vector3Tween(target, () => target.position, target.MovePosition, endValue, duration);
        }
    }
}
