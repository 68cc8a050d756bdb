// Stand-in for Unity's UnityEngine.UI Graphic and Image: they keep colour, material, sprite and fill; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color colorValue = Color.white;
        Material materialValue;

        public virtual Color color
        {
            get => colorValue;
            set => colorValue = value;
        }

        public virtual Material material
        {
            get => materialValue;
            set => materialValue = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// This stub marks nothing for rebuild; Unity flags the graphic's mesh to be regenerated.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
        }
    }

    public class Image : Graphic
    {
        float fillAmountValue = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => fillAmountValue;
            set => fillAmountValue = Mathf.Clamp01(value);
        }
    }
}
