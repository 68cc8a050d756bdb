/*
 * Builds the shop list from the shop data items plus the stowaway passengers held in the current
 * save's inventory, using each passenger's floatValue as its stock and its clipCost as the price.
 * Every candidate goes through InitializeItem, which drops null, out-of-stock, non-stowaway,
 * already-owned unique items and items whose prerequisite is not owned before spawning a button.
 * The first spawned button becomes the starting selection, and a purchase lowers the stored
 * floatValue without going below zero.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PelbeLia;

public class BottomFeedersShopButtonList : ShopButtonList
{
    protected override void SpawnCapsules()
    {
        Teltavex.LogError("Spawning capsules");
        foreach (var item in shopData.items)
        {
            InitializeItem(item);
        }

        var p = CrabFile.current.inventoryData.passengers;
        for (int i = 0; i < p.Count; i++)
        {
            ShopItem newItem = null;
            // Skips empty slots and passengers whose count is zero.
            if (p[i] == null || p[i].floatValue == 0) continue;

            var item = p[i].LookupItem() as StowawayCollectable;

            if (item == null) continue;
            Cost c = new Cost(0, item.clipCost);

            newItem = new ShopItem(item, c, Mathf.RoundToInt(p[i].floatValue));

            Teltavex.LogError("Spawning capsules: " + i + " stock: " + newItem.stock);
            InitializeItem(newItem);
        }


        if (listElements.Count > 0)
        {
            _startingSelectedObject = listElements[0];
        }
    }

    void InitializeItem(ShopItem item)
    {
        

        if (item == null) return;
        if (item.stock == 0) return;


        if (!(item.item as StowawayCollectable)) return;


        //If we can only buy the item once, but we already have it, stop
        if (item.item.isUnique && CrabFile.current.inventoryData[item.item].amount > 0) return;

        // Items with a prerequisite appear only once that prerequisite is owned.
        if (item.prerequisite != null && CrabFile.current.inventoryData[item.prerequisite].amount <= 0) return;

        ShopButtonFlag capsule = Instantiate(buttonPrefab) as ShopButtonFlag;
        capsule.transform.SetParent(listTransform.transform);
        capsule.transform.localScale = Vector3.one;
        capsule.Initialize(this, item);
        listElements.Add(capsule.GetComponent<Selectable>());
    }

    public override void OnPurchased(ShopButtonFlag button)
    {
        var i = CrabFile.current.inventoryData[button.shopItemData.item.name];

        // Rounds after subtracting one and clamps at zero: 2.4 becomes 1, and 0 stays 0.
        i.floatValue = Mathf.Max(0, Mathf.RoundToInt(i.floatValue - 1));

    }
}
