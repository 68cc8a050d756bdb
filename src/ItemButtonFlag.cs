/*
 * Inventory list entry that resolves its slot to item data, fills in name, stock and icon through
 * the inherited display methods, and previews the item in the list's thumbnail on Select.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelbeLia;

public class ItemButtonFlag : ListedButtonFlag
{
    [HideInInspector]
    InventoryList list;

    public void Initialize(InventoryList list, InventoryData.InventorySlot item)
    {
        this.list = list;
        this.item = item;
        // collectable must be set before UpdateDisplay, which reads it for the name and icon.
        collectable = item.LookupItem();
        UpdateDisplay();
    }

    public void Select()
    {
        if(!list.thumbnail)
        {
            return;
        }
        list.thumbnail.Set(collectable);
    }
}
