/*
 * Every frame, including in edit mode, writes colorValue into the property block and applies it to
 * the main material slot and to each extra slot.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicColorRenderProperties : RenderProperties
{
    [ColorUsage(false,true)]
    public Color colorValue;

    public int[] addtlMatIndices;
    protected void Update()
    {
        mpb.SetColor(nameID, colorValue);
        mr.SetPropertyBlock(mpb, matIndex);
        for (int i = 0; i < addtlMatIndices.Length; i++)
        {
            mr.SetPropertyBlock(mpb, addtlMatIndices[i]);
        }
    }
}
