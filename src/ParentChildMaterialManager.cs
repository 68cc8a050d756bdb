/*
 * At Start, gives each renderer in the lower LOD levels the material of the renderer at the same
 * index in LOD 0.
 */
using UnityEngine;

public class ParentChildMaterialManager : MonoBehaviour
{
    void Start()
    {
        var lodGroup = GetComponent<LODGroup>();

        if (lodGroup)
        {
            var lods = lodGroup.GetLODs();

            if (lods.Length > 1)
            {
                for (int i = 1; i < lods.Length; i++)
                {
                    for (int j = 0; j < lods[i].renderers.Length; j++)
                    {
                        // Renderers are matched by index, so LOD 0 needs at least as many
                        // renderers as each lower level.
                        lods[i].renderers[j].material = lods[0].renderers[j].material;
                    }
                    
                }
            }
        }
    }
}
