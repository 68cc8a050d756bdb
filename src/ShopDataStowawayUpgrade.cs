/*
 * In play mode, checks whether the player's clips cover the stowaway training base cost plus 1500;
 * for example, a base cost of 500 needs at least 2000 clips.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewShopData", menuName = "Game Data/Shop/ShopData (Stowaway Upgrade)")]
public class ShopDataStowawayUpgrade : ShopDataBase

{
    public override bool HasAffordableItem()
    {
        if (!Application.isPlaying)
        {
            return false;
        }
        PlayerStats stats = Player.singlePlayer.stats;

        int dummyCost = stats.stowawayTrainingBaseCost + 1500;
        return (dummyCost <= CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips));
    }
}
