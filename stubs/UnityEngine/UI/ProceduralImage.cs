// Stand-in for the Procedural UI Image plug-in (UnityEngine.UI.ProceduralImage): the image and the modifier base its shape scripts in src derive from.
using System;

namespace UnityEngine.UI.ProceduralImage
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        public ModifierID(string name)
        {
        }
    }

    public class ProceduralImage : Image
    {
    }

    [DisallowMultipleComponent]
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        Graphic graphic;

        protected Graphic _Graphic
        {
            get
            {
                if (graphic == null) graphic = GetComponent<Graphic>();
                return graphic;
            }
        }

        public abstract Vector4 CalculateRadius(Rect imageRect);
    }
}
