// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): graphic, canvas group and rect transform tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.color, x => target.color = x, endValue, duration, Lerps.Color);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Lerps.Float);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.alpha, x => target.alpha = x, endValue, duration, Lerps.Float);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, Lerps.Vector2);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(x, p.y);
            }, endValue, duration, Lerps.Float);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, Lerps.Vector2);
        }
    }
}
