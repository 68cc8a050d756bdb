/*
 * In play mode, reports an affordable purchase when any listed skill is still locked and its cost
 * does not exceed the player's umami crystals.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewShopData", menuName = "Game Data/Shop/ShopData (Skill Tree)")]
public class ShopDataSkillTree : ShopDataBase
{
    public List<SkillTreeData> skills;

    public override bool HasAffordableItem()
    {
        if (!Application.isPlaying)
        {
            return false;
        }
        // Stops at the first match, and unlocked skills are skipped whatever their cost.
        for (int i = 0; i < skills.Count; i++)
        {
            if (!CrabFile.current.unlocks[skills[i].skill].unlocked)
            {
                if (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) >= skills[i].cost)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
