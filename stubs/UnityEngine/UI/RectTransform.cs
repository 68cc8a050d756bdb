// Stand-in for Unity's UnityEngine.RectTransform: a Transform with anchors, pivot and size, its rect worked out from its parent's.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        internal Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get => anchorMinValue;
            set => anchorMinValue = value;
        }

        public Vector2 anchorMax
        {
            get => anchorMaxValue;
            set => anchorMaxValue = value;
        }

        public Vector2 pivot
        {
            get => pivotValue;
            set => pivotValue = value;
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => sizeDeltaValue = value;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector2(localPositionValue.x - r.x, localPositionValue.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference();
                localPositionValue = new Vector3(r.x + value.x, r.y + value.y, localPositionValue.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = parentRef is RectTransform p ? p.rect.size : Vector2.zero;
                float w = parentSize.x * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = parentSize.y * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // This stub returns silently on a null or short array; Unity logs an error before
            // returning.
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        // The point of the parent's rect, in its local space, that anchoredPosition is measured from.
        Vector2 AnchorReference()
        {
            if (!(parentRef is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            float ax = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
            float ay = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }
    }
}
