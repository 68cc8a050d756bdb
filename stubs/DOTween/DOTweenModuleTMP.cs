// Stand-in for DOTween's TextMeshPro module (DG.Tweening.DOTweenModuleTMP): colour and fade tweens on TMP_Text.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleTMP
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.color, x => target.color = x, endValue, duration, Lerps.Color);
        }

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions.Tween(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Lerps.Float);
        }
    }
}
