/*
 * In play mode, reports an affordable purchase when the current file holds at least as many
 * StainlessRelic items as unlocks.currentRequiredRelics requires.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewShopData", menuName = "Game Data/Shop/ShopData (Fork Upgrade)")]
public class ShopDataForkUpgrade : ShopDataBase

{
    public override bool HasAffordableItem()
    {
        if (!Application.isPlaying)
        {
            return false;
        }
        int relicsNeeded = CrabFile.current.unlocks.currentRequiredRelics;
        if (CrabFile.current.inventoryData["StainlessRelic"].amount >= relicsNeeded)
        {
            return true;
        }
        return false;
    }
}
