/*
 * Fills a paged list with one button per shell in the asset collection that has an inventory slot,
 * and shows how many shells the player owns out of the whole collection.
 */
using PelbeLia;
using NaughtyAttributes;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShellSelectionList : PagedButtonList
{

    public TextMeshProUGUI counter;
    /// <summary>
    /// Shells without a slot are logged and skipped but still count in the total shown. The shell
    /// matching the save's starting shell becomes the insured button, and a shell counts as owned
    /// when its button reports an amount above zero.
    /// </summary>
    protected override void SpawnCapsules()
    {
        List<ShellCollectable> itemsToShow = new List<ShellCollectable>(AssetListCollection.instance.inventoryShells.ToArray());
        int listIndex = 0;
        int unlockedItems = 0;

        for (int i = 0; i < AssetListCollection.instance.inventoryShells.Count; i++)
        {
            ShellCollectable item = AssetListCollection.instance.inventoryShells[i];
            InventoryData.InventorySlot slot = CrabFile.current.inventoryData[item];
            if (slot == null)
            {
                Teltavex.LogError("Shell Collection Error: " + item.name + " attempted to load an Inventory Slot. It failed so it Skipped this Iteration", null);
                continue;
            }
            ShellSelectionButtonFlag display = Instantiate(buttonPrefab) as ShellSelectionButtonFlag;
            display.transform.SetParent(listTransform);
            // Scale is reset after reparenting, because SetParent keeps the world transform and
            // would otherwise carry the parent's scaling into the button.
            display.transform.localScale = Vector3.one;
            display.gameObject.name = "ShellButton " + listIndex.ToString();
            if (item == CrabFile.current.inventoryData.startingShell?.LookupItem())
            {
                ShellSelectionButtonFlag.currentlyInsured = display;
            }
            display.Initialize(this, slot);


            if (display.amount > 0)
            {
                unlockedItems++;
            }
            listElements.Add(display.button);
        }

        counter.text = unlockedItems.ToString() + "/" + AssetListCollection.instance.inventoryShells.Count.ToString();
    }

    /// <summary>
    /// Clears the buttons before closing the window.
    /// </summary>
    public void CloseList()
    {
        ClearList();
        window.Close();
    }

    [Button]
    public void DebugRefresh()
    {
        ClearList();
        SpawnCapsules();
    }
}
