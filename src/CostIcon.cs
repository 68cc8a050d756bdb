/*
 * Shows the icon and amount for one price in clips, umami crystals or an item. Initialize stores
 * the cost, activates only the matching icon and refreshes the amount text; canBePurchased
 * compares the stored amount against the current save's wallet or inventory.
 */
using TMPro;
using UnityEngine;

public class CostIcon : MonoBehaviour
{
    public enum CostType
    {
        clips,
        umami,
        item,
    }

    protected CostType costType;
    public int amount;
    protected JunkCollectable item;

    public GameObject breadIcon;
    public GameObject umamiIcon;
    public GameObject itemIcon;

    public TextMeshProUGUI amountText;

    public void Initialize(CostType costType, int amount, JunkCollectable item = null)
	{
        this.costType = costType;
        this.amount = amount;
        this.item = item;

        breadIcon.gameObject.SetActive(costType == CostType.clips);
        umamiIcon.gameObject.SetActive(costType == CostType.umami);
        itemIcon.gameObject.SetActive(costType == CostType.item);

        UpdateAmountText();
    }

    private void UpdateAmountText()
	{
        // Amounts of one or less show the icon alone; larger ones use grouped digits, so 12345
        // displays as 12,345.
        if (amount <= 1)
        {
            amountText.enabled = false;
            return;
        }
        amountText.enabled = true;
        amountText.text = string.Format("{0:#,###0}", amount);
    }

    private bool canBePurchased
    {
        get
        {
            if (costType == CostType.clips) { return CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips) >= amount; }
            if (costType == CostType.umami) { return CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) >= amount; }
            // An item cost with no item set counts as affordable.
            if (costType == CostType.item) { return item == null || CrabFile.current.inventoryData.GetAmount(item) >= amount; }
            return true;
        }
    }
}
