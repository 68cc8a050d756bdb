/*
 * Base asset for anything the player can pick up, holding inspector-set name and summary keys, an
 * icon, inventory limits, rarity and sale cost. Obtain adds one unit to the current save's
 * inventory, either for this item or, when isBundle is set, for each entry of bundledObjects. The
 * virtual getters let subclasses change where the name, summary and icon come from, while the
 * localized-text methods stay shared. BlockLOCEdit drives the inspector locking of the
 * localization fields.
 */
using NaughtyAttributes;
using UnityEngine;

public class CollectableItemData : ScriptableObject
{
    [BoxGroup("Collectable")] [Localized] [DisableIf(nameof(BlockLOCEdit))]
    public string displayName;
    
    [BoxGroup("Collectable")] [Localized] [DisableIf(nameof(BlockLOCEdit))]
    public string summaryIndex;
    
    [BoxGroup("Collectable")] [TextArea(2, 25)] [HideInInspector] [DisableIf(nameof(BlockLOCEdit))]
    public string summary;
    
    [BoxGroup("Collectable")] [SerializeField] [DisableIf(nameof(BlockLOCEdit))] [ShowAssetPreview]
    protected Sprite icon;
    
    /// <summary>
    /// Hidden in the inspector for bundles, since a bundle grants its contents rather than itself.
    /// </summary>
    [BoxGroup("Collectable")] [HideIf(nameof(isBundle))]
    public int max;
    
    [BoxGroup("Collectable")]
    public bool isBundle;
    
    [BoxGroup("Collectable")] [ShowIf(nameof(isBundle))]
    public CollectableItemData[] bundledObjects;
    
    [BoxGroup("Collectable")]
    public bool isUnique;
    
    [BoxGroup("Collectable")]
    public ShowStopperType showStopperType;
    
    [BoxGroup("Collectable")]
    public int clipSaleCost;
    
    [BoxGroup("Collectable")]
    public Rarity rarity;

    /// <summary>
    /// False here; subclasses may override it.
    /// </summary>
    public virtual bool isStowaway => false;
    
    public virtual bool BlockLOCEdit()
    {
        return false;
    }

    /// -- GIVE DATA TO THE PLAYER -- ///
    public virtual void Obtain()
    {
        if (isBundle)
        {
            // Each bundled item gets one unit and null entries are skipped; the bundle itself is
            // never added.
            for (int i = 0;  i < bundledObjects.Length; i++)
            {
                if(bundledObjects[i] != null)
                    CrabFile.current.inventoryData.AdjustAmount(bundledObjects[i], 1);
            }
        }
        else
            CrabFile.current.inventoryData.AdjustAmount(this, 1);
    }
 
    /// -- EXTERNAL DATA GETTERS -- ///
    public virtual string GetSummaryIndex()
    {
        return summaryIndex;
    }
    
    public virtual string GetNameIndex()
    {
        return displayName;
    }
    
    public virtual string GetLocalizedName()
    {
        // If the name key is empty, this returns the displayName field itself.
        if(!string.IsNullOrEmpty(GetNameIndex()))
            return LocalizedText.GetText(GetNameIndex());

        return displayName;
    }
    
    public virtual string GetLocalizedDesc()
    {
        string desc = "";
        
        if (!string.IsNullOrEmpty(GetSummaryIndex()))
        {
                desc = LocalizedText.GetText(GetSummaryIndex());
        }
        else
            desc = summary;
        
        // Every "$" is replaced by clipSaleCost; for example, "Sells for $" with a cost of 40
        // becomes "Sells for 40".
        desc = desc.Replace("$", clipSaleCost.ToString());
        
        return desc;
    }

    public virtual Sprite GetIcon()
    {
        return icon;
    }

    public InventoryData.InventorySlot GetInventorySlot()
    {
        // Reads this asset's slot from the current save file's inventory through its indexer.
        return CrabFile.current.inventoryData[this];
    }
    
    public enum ShowStopperType
    {
        FirstTimeOnly,
        Always,
        Never
    }
    
    public enum Rarity
    {
        Common, 
        Uncommon,
        Rare,
        None
    }
}
