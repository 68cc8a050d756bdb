/*
 * Rounds only the two corners along one chosen edge of a procedural UI image and leaves the other
 * two square.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{
    public enum ProceduralImageEdge { Top, Bottom, Left, Right }

    [SerializeField]
    private float radius;
    public float Radius { get { return radius; } set { radius = value; _Graphic.SetVerticesDirty(); } }

    [SerializeField]
    private ProceduralImageEdge side;
    public ProceduralImageEdge Side { get { return side; } set { side = value; } }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        // Each edge sets the two components it shares, so with radius 8 Top gives (8, 8, 0, 0) and
        // Right gives (0, 8, 8, 0); x and y lie on the top edge, z and w on the bottom.
        switch (side)
        {
            case ProceduralImageEdge.Top: return new Vector4(radius, radius, 0, 0);
            case ProceduralImageEdge.Right: return new Vector4(0, radius, radius, 0);
            case ProceduralImageEdge.Bottom: return new Vector4(0, 0, radius, radius);
            case ProceduralImageEdge.Left: return new Vector4(radius, 0, 0, radius);
            // An out-of-range enum value gives no rounding at all.
            default: return new Vector4(0, 0, 0, 0);
        }
    }
}
