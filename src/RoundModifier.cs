/*
 * Makes every corner radius half of the shorter side, so a 100×40 image gets radius 20 and fully
 * rounded ends.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        float magn = Mathf.Min(imageRect.width, imageRect.height) * .5f;
        return new Vector4(magn, magn, magn, magn);
    }
}
