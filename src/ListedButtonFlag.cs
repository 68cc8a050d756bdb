/*
 * Base for list buttons that show an inventory slot: subclasses set item and collectable, then
 * UpdateDisplay writes the stock count, localized name and icon.
 */
using PelbeLia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ListedButtonFlag : ButtonFlag
{
    public TextMeshProUGUI amountText;
    public Image icon;

    protected InventoryData.InventorySlot item;
    protected CollectableItemData collectable;

    protected void UpdateDisplay()
    {
        UpdateStock();
        UpdateName();
        UpdateIcon();
    }

    /// <summary>
    /// Virtual so that subclasses can show stock differently from the slot's raw amount.
    /// </summary>
    protected virtual void UpdateStock()
    {
        amountText.text = item.amount.ToString() ?? "";
    }

    protected void UpdateName()
    {
        // Without a label, the name is not written.
        if (!label)
        {
            return;
        }

        string name = "";
        name = collectable.GetLocalizedName();
        label.text = name;
    }

    protected void UpdateIcon()
    {
        // Without an icon Image the step is skipped; otherwise the Image hides when the item has
        // no icon.
        if (icon == null)
        {
            return;
        }
        icon.enabled = collectable.GetIcon() != null;
        icon.sprite = collectable.GetIcon();
    }
}
