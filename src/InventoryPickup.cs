/*
 * Item that, after the base obtain, adds to the inventory. With useName it calls AdjustAmount on
 * itemName; otherwise it calls itemData.Obtain.
 */
using UnityEngine;

public class InventoryPickup : Item
{
    public bool useName;
    public string itemName;
    public JunkCollectable itemData;
    public override void ObtainItem()
    {
        base.ObtainItem();
        if (useName)
            CrabFile.current.inventoryData.AdjustAmount(itemName);
        else
            itemData.Obtain();
    }
}
