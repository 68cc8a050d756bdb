/*
 * Gives a procedural UI image four separately set corner radii, each clamped to at least zero when
 * the inspector validates them.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier
{
    [SerializeField]
    private Vector4 radius;
    /// <summary>
    /// Marks the vertices dirty so the new radii are redrawn.
    /// </summary>
    public Vector4 Radius { get { return radius; } set { radius = value; _Graphic.SetVerticesDirty(); } }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        return radius;
    }

    protected void OnValidate()
    {
        radius.x = Mathf.Max(0f, radius.x);
        radius.y = Mathf.Max(0f, radius.y);
        radius.z = Mathf.Max(0f, radius.z);
        radius.w = Mathf.Max(0f, radius.w);
    }
}
