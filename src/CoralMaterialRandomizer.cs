/*
 * Picks one random material index and applies it to every renderer of every LOD level, or to the
 * object's own MeshRenderer when no LODGroup is set. With the imposter option, the last LOD's
 * first renderer gets the matching imposter material instead. Runs in edit mode too, and locked
 * objects keep their material.
 */
using NaughtyAttributes;
using UnityEngine;

[ExecuteInEditMode]
public class CoralMaterialRandomizer : MonoBehaviour
{
    [SerializeField] private Material[] materials;
    [SerializeField] private Material[] imposterMaterials;
    [SerializeField] LODGroup lodGroup;
    [SerializeField] private bool useAmplifyImposter;
    
    private int index;
    
    [SerializeField] private bool locked;
        
    [Button]
    [ContextMenu("Randomize")]
    public void Randomize()
    {
        if (this.locked) return;
        // The same index is used for imposterMaterials, so that array needs at least as many
        // entries as materials.
        index = Random.Range(0, materials.Length);
        if (lodGroup != null)
        {
            LOD[] lods = lodGroup.GetLODs();
            for (int i = 0; i < lods.Length; i++)
            {
                foreach (Renderer renderer1 in lods[i].renderers)
                {
                   renderer1.sharedMaterial = materials[index];   
                }
            }
            if(useAmplifyImposter && imposterMaterials.Length > 0)
            {
                lods[lods.Length - 1].renderers[0].sharedMaterial = imposterMaterials[index];
            }
        }
        else
        {
            GetComponent<MeshRenderer>().sharedMaterial = materials[index];
        }
    }

    [Button]
    public void RandomizeAll()
    {
        // Covers every active randomizer in the loaded scenes; locked ones return early.
        CoralMaterialRandomizer[] crp = FindObjectsOfType<CoralMaterialRandomizer>();
        foreach (var crp1 in crp)
        {
            crp1.Randomize();
        }
    }
}
