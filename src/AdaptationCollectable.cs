/*
 * Makes a collectable whose name, description, icon and attack data all follow a level, which is
 * read from how many of this item the current save's inventory holds, capped at three.
 * GetCurrentLevel feeds GetAttackData, which picks an entry of attackData. That entry supplies the
 * name key, summary key and icon, so the inherited fields go unused and are locked in the
 * inspector. The description builders start from the summary text and add one coloured paragraph
 * for each level above one.
 */
using System;
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Game Data/Inventory/Umami Technique")]
public class AdaptationCollectable : CollectableItemData
{
    [BoxGroup("Adaptations")]
    public TutorialData tutorialData;
    
    [BoxGroup("Adaptations")]
    public UmamiAttack[] attackData;

    public static string[] AdaptationNames = new string[]
        {
            "Item_Tech_BobbitTrap",
            "Item_Tech_BubbleBullet",
            "Item_Tech_Eelectrocute",
            "Item_Tech_MantisPunch",
            "Item_Tech_RoyalWave",
            "Item_Tech_SnailSanctum",
            "Item_Tech_SpectralTentacle",
            "Item_Tech_UrchinToss"
        };
    
    /// <summary>
    /// True disables the inherited name, summary and icon fields in the inspector through their
    /// DisableIf attributes.
    /// </summary>
    public override bool BlockLOCEdit()
    {
        return true;
    }

    public override string GetNameIndex()
    {
        if(GetAttackData != null)
            return GetAttackData.displayName;
        
        return "";
    }

    public override string GetLocalizedName()
    {
        return LocalizedText.GetText(GetNameIndex()) + " " + LocalizedText.GetText("ADAPTATION_LEVEL").Replace("#", $"{GetCurrentLevel()}");
    }
    
    public string GetNextLocalizedName()
    {
        // Nothing caps the added level, so at level 3 the label reads 4.
        return LocalizedText.GetText(GetNameIndex()) + " " + LocalizedText.GetText("ADAPTATION_LEVEL").Replace("#", $"{GetCurrentLevel() + 1}");
    }

    public override string GetLocalizedDesc()
    {
        // If the attackData entry is null, GetSummaryIndex returns a single space, which passes
        // this check and is then looked up as a key.
        if (!string.IsNullOrEmpty(GetSummaryIndex()))
        {
            string text = LocalizedText.GetText(GetSummaryIndex());
            
            int currentLevel = GetCurrentLevel();
            
            // The paragraphs accumulate: level 2 adds the _UPGRADE2 paragraph, and level 3 adds
            // both _UPGRADE2 and _UPGRADE3.
            if (currentLevel > 1)
                text += "\n\n<color=#e8ff3d>" + LocalizedText.GetText("ADAPTATION_LEVEL").Replace('#', '2') + ": " + LocalizedText.GetText(GetSummaryIndex() + "_UPGRADE2") + "</color>";
            
            if (currentLevel > 2)
                text += "\n\n<color=#e8ff3d>" + LocalizedText.GetText("ADAPTATION_LEVEL").Replace('#', '3') + ": " + LocalizedText.GetText(GetSummaryIndex() + "_UPGRADE3") + "</color>";

            return text;
        }
        return summary;
    }
    
    public string GetLocalizedDescForSpecificLevel(int add)
    {
        if (!string.IsNullOrEmpty(GetSummaryIndex()))
        {
            string text = LocalizedText.GetText(GetSummaryIndex());
            
            // For example, current level 1 with add 1 gives 2, which shows only the level 2
            // paragraph; any sum above 2 shows both.
            int currentLevel = GetCurrentLevel() + add;
            
            if (currentLevel > 1)
                text += "\n\n<color=#e8ff3d>" + LocalizedText.GetText("ADAPTATION_LEVEL").Replace('#', '2') + ": " + LocalizedText.GetText(GetSummaryIndex() + "_UPGRADE2") + "</color>";
            
            if (currentLevel > 2)
                text += "\n\n<color=#e8ff3d>" + LocalizedText.GetText("ADAPTATION_LEVEL").Replace('#', '3') + ": " + LocalizedText.GetText(GetSummaryIndex() + "_UPGRADE3") + "</color>";

            return text;
        }
        return summary;
    }

    public override string GetSummaryIndex()
    {
        if (GetAttackData != null)
            return GetAttackData.description;

        return " ";
    }
    
    public override Sprite GetIcon()
    {
        if(GetAttackData != null)
            return GetAttackData.icon;
        
        return null;
    }
    
    public Material GetIconMaterial()
    {
        // Unlike GetIcon, this has no null check on the attack data.
        return GetAttackData.iconMaterial;
    }
    
    public int GetCurrentLevel()
    {
        InventoryData.InventorySlot slot = GetInventorySlot();
        
        // An amount above 3 reports as 3, and an amount of 0 reports 0.
        if (slot.amount > 3)
            slot.amount = 3;
        
        return slot.amount;
    }

    /// <summary>
    /// Levels 0 and 1 both read index 0, and level 3 reads index 2, so attackData needs three
    /// entries to cover every level.
    /// </summary>
    public UmamiAttack GetAttackData => attackData[Mathf.Max(0, GetCurrentLevel() - 1)];
    /// <summary>
    /// Level 1 reads index 1 and level 2 reads index 2; level 3 stays at index 2.
    /// </summary>
    public UmamiAttack GetNextAttackData => attackData[Mathf.Min(2, GetCurrentLevel())];
}
