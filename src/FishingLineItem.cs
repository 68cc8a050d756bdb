/*
 * Unlock item of rarity 2 whose unlock plays its pickup animation, shows the String tutorial popup
 * and adds its amount to the inventory.
 */
using UnityEngine;

public class FishingLineItem : UnlockItem
{
    public override void Unlocked()
    {
        PlayPickupAnimation();
        TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.String, 2f, false, false, false);
        CrabFile.current.inventoryData.AdjustAmount(item, amount);
    }

    protected override int GetRarity()
    {
        return 2;
    }
}
