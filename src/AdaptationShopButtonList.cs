/*
 * Adds a shop button for each equipped umami attack whose adaptation is at level 1 or 2, then runs
 * the base list's own spawning. InitializeShopData is empty, so the shop's content comes only from
 * the player's current inventory.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using NaughtyAttributes;

public class AdaptationShopButtonList : ShopButtonList
{
    public TopodaMenu menu = null;
    protected override void InitializeShopData()
    {
    }

    protected override void SpawnCapsules()
    {
        foreach (var slot in CrabFile.current.inventoryData.umamiAttacks)
        {
            if(slot != null && !(slot.name == InventoryData.EmptyTechniqueName))
            {
                var data = slot.LookupItem();
                if(data != null)
                {
                    AdaptationCollectable adaptation = data as AdaptationCollectable;
                    if (adaptation != null)
                    {
                        int currentLevel = adaptation.GetCurrentLevel();
                        // Only levels 1 and 2 get a button. A level of 0, or of 3 and above, is
                        // skipped.
                        if(currentLevel < 3 && currentLevel != 0)
                        {
                            var capsule = (SpawnCapsule() as AdaptationButtonFlag);
                            if (capsule) capsule.Initialize(adaptation, this);
                        }
                    }
                }
            }
        }
        SpawnCapsulesBase();
    }
}
