/*
 * Reapplies the inherited float property every frame, including in edit mode.
 */
using UnityEngine;
[ExecuteInEditMode]
public class DynamicRenderProperties: RenderProperties
{
    protected void Update()
    {
        SetProperty();
    }
}
