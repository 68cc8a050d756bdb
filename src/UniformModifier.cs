/*
 * Applies one radius to all four corners of a procedural UI image; setting Radius marks the
 * vertices dirty so the image is redrawn.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{
    [SerializeField]
    private float radius;

    public float Radius
    {
        get { return radius; }
        set
        {
            radius = value; _Graphic.SetVerticesDirty();
        }
    }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        float rad = radius;
        return new Vector4(rad, rad, rad, rad);
    }
}
