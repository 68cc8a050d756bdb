using UnityEngine;
using TMPro;

public class CurrencyCounter : MonoBehaviour
{
    public bool autoRefresh = true;
    public InventoryData.CURRENCY currencyType;
    public TextMeshProUGUI currencyCounterText;
    public bool showUmamiCrystalTotal;

    public void Refresh()
    {
        // With no current save file, or with autoRefresh off, the text is left unchanged.
        if(CrabFile.current && autoRefresh)
            Refresh(CrabFile.current);
    }

    public void Refresh(CrabFile file)
    {
        switch(currencyType)
        {
            case InventoryData.CURRENCY.UmamiCrystals:
                // "#,###0" groups thousands and still prints 0 for zero; for example, 12345
                // becomes "12,345".
                if(!showUmamiCrystalTotal)
                    currencyCounterText.text = string.Format("{0:#,###0}", file.inventoryData.wallet.UmamiCrystals);
                else
                    currencyCounterText.text = string.Format("{0:#,###0}", file.locationData.analytics.UmamiCrystalsTotal.total);
                break;
            case InventoryData.CURRENCY.Clips:
                currencyCounterText.text = string.Format("{0:#,###0}", file.inventoryData.wallet.clips);
                break;
            default:
                // Any currency other than these two hides the counter.
                gameObject.SetActive(false);
                break;
        }
    }

    private void OnEnable()
    {
        Refresh();
    }
}
