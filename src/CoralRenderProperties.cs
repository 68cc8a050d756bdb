/*
 * Writes four named shader colors, each taken from its own palette array at the shared index, into
 * the inherited mpb. It then applies mpb to mr and to the first renderer of each LOD level.
 * OnEnable and Refresh reapply the current index, Randomize draws a new one, and the All variants
 * repeat this for every instance found in the scene.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

/*
    Use this in tandem with a CoralMaterialRandomizer to randomize a coral's
    properties.
 */
[ExecuteInEditMode]
public class CoralRenderProperties : RenderProperties
{
    private bool testMode = false;
    public int index;
    
    public string nameID1;
    [ColorUsage(false, true)] public Color[] color1;
    public string nameID2;
    [ColorUsage(false, true)] public Color[] color2;
    public string nameID3;
    [ColorUsage(false, true)] public Color[] color3;
    public string nameID4;
    [ColorUsage(false, true)] public Color[] color4;
    
    [SerializeField] LODGroup lodGroup;

    protected override void OnEnable()
    {
        SetProperties(this);
    }

    [Button]
    [ContextMenu("Refresh")]
    public void Refresh()
    {
        SetProperties(this);
    }

    /// <summary>
    /// All four color arrays need an entry at index. Randomize draws index only from color1's
    /// length, so the other three arrays must be at least that long.
    /// </summary>
    private void SetProperties(CoralRenderProperties crp = null)
    {
        mpb.SetColor(nameID1, crp.color1[this.index]);
        mpb.SetColor(nameID2, crp.color2[this.index]);
        mpb.SetColor(nameID3, crp.color3[this.index]);
        mpb.SetColor(nameID4, crp.color4[this.index]);

        mr.SetPropertyBlock(mpb);

        UpdateLODMPB();
    }

    [Button]
    public void RefreshAll()
    {
        CoralRenderProperties[] crp = FindObjectsOfType<CoralRenderProperties>();
        Teltavex.LogError("crp" + crp.Length);
        foreach (var crp1 in crp)
        {
            // With testMode, every instance is painted from this object's palettes, still at its
            // own index.
            crp1.SetProperties(testMode ? this : crp1);
        }
    }

    [Button]
    [ContextMenu("Randomize")]
    public void Randomize()
    {
        index = Random.Range(0, color1.Length);
        // Goes through OnEnable so the new index reaches the renderers at once.
        OnEnable();
    }

    [Button]
    public void RandomizeAll()
    {
        CoralRenderProperties[] crp = FindObjectsOfType<CoralRenderProperties>();
        foreach (var crp1 in crp)
        {
            crp1.Randomize();
        }
    }

    private void UpdateLODMPB()
    {
        if(lodGroup)
        {
            // Only renderer 0 of each LOD level receives the block.
            for(int i = 0; i < lodGroup.lodCount; ++i)
            {
                lodGroup.GetLODs()[i].renderers[0].SetPropertyBlock(mpb);
            }
        }
    }
}
