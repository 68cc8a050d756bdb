// Stand-in for Unity's UnityEngine.UI layout and scrolling (LayoutRebuilder, VerticalLayoutGroup, ScrollRect): no layout pass here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        /// <summary>
        /// This stub lays out nothing; Unity recalculates the whole layout under the given root at
        /// once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        float verticalNormalizedPositionValue = 1f;

        public float verticalNormalizedPosition
        {
            get => verticalNormalizedPositionValue;
            set => verticalNormalizedPositionValue = Mathf.Clamp01(value);
        }
    }
}
