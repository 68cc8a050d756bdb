using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class CostumeHelper : MonoBehaviour
{
    public Costume defaultCostume;
    [BoxGroup("Costume")]
    public SkinnedMeshRenderer bodyRenderer;
    [BoxGroup("Poncho")]
    public GameObject ponchoHolder;
    [BoxGroup("Poncho")]
    private GameObject alternatePoncho;
    [BoxGroup("Poncho")]
    public GameObject defaultPoncho;
    [BoxGroup("Poncho")]
    public Transform alternatePonchoTF;
    [BoxGroup("Poncho")]
    public CapsuleCollider[] ponchoColliders;
    public Light krilLight;
	public float defaultIntensity = 0.7f;
    public float forsburnIntensity = 2f;

    private void OnEnable()
    {
        
    }
    
    public Costume GetCurrentCostume()
    {
        var c = GetCurrentCostumeCollectable();
        if (c != null)
            return c.costumeData;
        else
            return defaultCostume;
    }

    /// <summary>
    /// Looks up the equipped costume name in the inventory. Returns null when the item is not a
    /// CostumeCollectable; GetCurrentCostume then falls back to defaultCostume.
    /// </summary>
    public static CostumeCollectable GetCurrentCostumeCollectable()
    {
        var name = CrabFile.current.inventoryData.equippedCostume;
        var itemCollectable = CrabFile.current.inventoryData[name].LookupItem();
        return itemCollectable as CostumeCollectable;
    }

    public void UpdateCostume()
    {
        Costume c = GetCurrentCostume();
        bodyRenderer.sharedMesh = c.skinnedMesh;
        bodyRenderer.sharedMaterials = c.materials;

        if(krilLight) {
            // Costumes whose name contains "Forsburn" get the brighter light.
            if(c.name.Contains("Forsburn")) {
                krilLight.intensity = forsburnIntensity;
            } else {
                krilLight.intensity = defaultIntensity;
            }
        }
        // Bleached costume
        if (Player.singlePlayer && Player.singlePlayer.currentBleach != null)
        {
            // Runs after the base materials are assigned, because assigning c.materials replaces
            // the whole array.
            UpdateCostumeBleached(c);
        }

        // The previous poncho instance is destroyed before a new one may be created, so at most
        // one exists.
        if (alternatePoncho)
        {
            Destroy(alternatePoncho);
        }

        if (c.useDefaultPoncho)
        {
            // The poncho only shows once the BasicFork unlock is held.
            defaultPoncho.SetActive(CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked);
            defaultPoncho.GetComponentInChildren<Renderer>(true).sharedMaterial = c.ponchoMaterial;
            alternatePonchoTF.gameObject.SetActive(false);
        }
        else
        {
            defaultPoncho.SetActive(false);
            alternatePonchoTF.gameObject.SetActive(true);
            alternatePoncho = Instantiate(c.poncho, alternatePonchoTF);
            alternatePoncho.GetComponentInChildren<Renderer>().sharedMaterial = c.ponchoMaterial;
            Cloth cloth = alternatePoncho.GetComponentInChildren<Cloth>();
            if (cloth)
            {
                // Makes the new cloth collide with this character's capsules.
                cloth.capsuleColliders = ponchoColliders;
            }

            // Resets the local transform so the poncho sits exactly on alternatePonchoTF.
            alternatePoncho.transform.localPosition = Vector3.zero;
            alternatePoncho.transform.localEulerAngles = Vector3.zero;
            alternatePoncho.transform.localScale = Vector3.one;
            alternatePoncho.gameObject.SetActive(CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked && c.showPoncho);
        }
    }

    public void UpdateCostumeBleached()
    {
        Costume c = GetCurrentCostume();
        UpdateCostumeBleached(c);
    }

    public void UpdateCostumeBleached(Costume c)
    {
        // sharedMaterials returns a copy, so the array is edited and assigned back.
        // bleachedMaterialIndex must be below the material count.
        var m = bodyRenderer.sharedMaterials;
        m[c.bleachedMaterialIndex] = c.bleachedMaterial;
        bodyRenderer.sharedMaterials = m;
    }
    
    public List<string> GetCollectedCostume()
    {
        List<string> names = new List<string>();
        for (int i = 0; i < CrabFile.current.inventoryData.costumes.Count; i++)
        {
            InventoryData.InventorySlot costumeSlot = CrabFile.current.inventoryData.costumes[i];
            // Only costumes with an amount above zero count as collected.
            if(costumeSlot.amount > 0)
            {
                names.Add(costumeSlot.name);
            }
        }
        return names;
    }
    [Button]
    public void CycleCostume()
    {
        List<string> names = GetCollectedCostume();
        // An equipped costume not in the list gives IndexOf -1, hence index 0. The last entry
        // wraps to the first. Needs at least one collected costume.
        int current = names.IndexOf(CrabFile.current.inventoryData.equippedCostume) + 1;
        if (current >= names.Count)
            current = 0;
        CrabFile.current.inventoryData.equippedCostume = names[current];
        UpdateCostume();
    }
    
    [Button]
    public void UpdateCostumeButton()
    {
        UpdateCostume();
    }
}
