/*
 * Keeps a rock's material and surface tag in line with its RockType. UpdateMaterial maps the type
 * to a slot in GlobalSettings.settings.rockMaterials, tags the object and puts that material on
 * every child renderer. FixRock works the other way, reading the first child renderer's material
 * to pick the type. Start runs SetLODs, then statically batches all child objects under this one.
 */
using UnityEngine;
using FMOD.Studio;
using PelbeLia;

using NaughtyAttributes;

public class RockHelper : MonoBehaviour
{
    private const string grassTag = "Grass";
    private const string sandTag = "Sand";
    private const string stoneTag = "Stone";
    private const string slippery = "Slippery";

    public bool disableLODs;
    /// <summary>
    /// Holds the LOD state last applied and starts false, so SetLODs does nothing at Start unless
    /// disableLODs is already set.
    /// </summary>
    private bool _lodsDisabled;

    [ReadOnly]
    public Material material;
	public RockType rockType = RockType.Rock;
    public enum RockType
    {
        Grass,
        Moss,
        Rock,
        Sand,
        Vert,
        DEV
    }


    protected void Start()
    {
        SetLODs();

        StaticBatchingUtility.Combine(Util.GetAllChildGameObjects(transform).ToArray(), this.gameObject);
    }

    [Button("Disable LODs")]
    private void DisableLODs()
    {
        disableLODs = true;
        SetLODs();
    }
    [Button("Enable LODs")]
    private void EnableLODs()
    {
        disableLODs = false;
        SetLODs();
    }

    private void SetLODs()
    {
        if (_lodsDisabled == disableLODs) return;

        LODGroup lod = GetComponent<LODGroup>();
        if (lod != null)
        {
            lod.enabled = !disableLODs;
            LOD[] lods = lod.GetLODs();

            // The loop starts at 1, so LOD 0 stays active; for each lower level, its first
            // renderer's object is shown or hidden and retagged.
            for (int i = 1; i < lods.Length; i++)
            {
                if (lods[i].renderers[0])
                {
                    lods[i].renderers[0].gameObject.SetActive(!disableLODs);
                    SetTags(lods[i].renderers[0].gameObject);
                }
                else
                {
                    // Logged when a level's first renderer slot is empty or destroyed.
                    Teltavex.LogError("Bad rock!", gameObject);
                }
            }
        }


        _lodsDisabled = disableLODs;

    }


    [Button("Fix All RockTypes")]
    protected void FixRockAll()
    {
        var allRocks = FindObjectsOfType<RockHelper>();

        foreach(var rock in allRocks)
        {
            rock.FixRock();
        }
    }
    [Button("Fix RockType")]
    public void FixRock()
    {
        var rends = GetComponentsInChildren<Renderer>(true);
        if (rends == null || rends.Length == 0) return;

        Material test = rends[0].sharedMaterial;

        // There is no break, so if the material sits in several slots the last matching index
        // wins, and with no match rockType is left unchanged. Moss and Vert are never chosen here,
        // and any slot above 3 gives Rock.
        for (int i = 0; i < GlobalSettings.settings.rockMaterials.Length; i++)
        {
            if (test == GlobalSettings.settings.rockMaterials[i])
            {
                if (i == 0)
                {
                    rockType = RockType.DEV;
                }
                else if (i == 1)
                {
                    rockType = RockType.Grass;
                }
                else if (i == 2)
                {
                    rockType = RockType.Rock;
                }
                else if ( i == 3)
                {
                    rockType = RockType.Sand;
                }
                else
                {
                    rockType = RockType.Rock;
                }
            }
        }
    }

    [Button("Update All Rocks")]
    protected void UpdateMaterialAll()
    {
        var allRocks = FindObjectsOfType<RockHelper>();

        foreach (var rock in allRocks)
        {
            rock.UpdateMaterial();
        }
    }
    [Button("Update Rock")]
    public void UpdateMaterial()
    {
        UpdateMaterial(GlobalSettings.settings.rockMaterials);
    }
    [Button("Update Rock")]
    public void UpdateMaterial(Material[] materials)
    {
        // DEV uses slot 0, Grass and Moss slot 1, Rock and Vert slot 2, and Sand slot 3, so a Sand
        // rock needs an array of at least four entries.
        if (rockType == RockType.DEV) {
            material = materials[0];
        }
        else if (rockType == RockType.Grass || rockType == RockType.Moss)
        {
            material = materials[1];
        }
        else if (rockType == RockType.Rock || rockType == RockType.Vert){
            material = materials[2];
        }
        else if (rockType == RockType.Sand) {
            material = materials[3];
        }

        SetTags(this.gameObject);
        SetMaterials(material);
    }
    private void SetTags(GameObject go)
    {
        // Objects tagged Slippery keep their tag. Otherwise Grass and Moss become Grass, Sand
        // becomes Sand, and every other type, DEV included, becomes Stone.
        if (go.tag != slippery)
        {
            if (rockType == RockType.Grass || rockType == RockType.Moss)
            {
                go.tag = grassTag;
            }
            else if (rockType == RockType.Sand)
            {
                go.tag = sandTag;
            }
            else
            {
                go.tag = stoneTag;
            }
        }
    }


    private void SetMaterials(Material m)
    {
        // Includes inactive children and assigns sharedMaterial, so all renderers share one
        // material asset.
        var rends = this.GetComponentsInChildren<Renderer>(true);
        foreach (var rend in rends)
        {
            rend.sharedMaterial = m;
        }
    }
}
