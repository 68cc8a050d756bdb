/*
 * Shows collected umami crystals over the total available, game-wide or for one zone. It refreshes
 * on enable when autoRefresh is set and a current file exists.
 */
using UnityEngine;
using TMPro;

public class UmamiCrystalTotalCounter : MonoBehaviour
{
    public bool autoRefresh = true;
    public TextMeshProUGUI currencyCounterText;

    public void Refresh()
    {
        if (CrabFile.current && autoRefresh)
        {
            Refresh(CrabFile.current);
        }
    }

    public void Refresh(CrabFile file, Level zoneLevel = Level.NoLevel)
    {
        // NoLevel and MAX both mean no single zone, so game-wide totals are shown.
        if (zoneLevel == Level.NoLevel || zoneLevel == Level.MAX)
        {
            // The format #,###0 groups digits and keeps at least one digit: 1234 shows as 1,234 in
            // a comma-grouping culture, and 0 as 0.
            currencyCounterText.text = string.Format("{0:#,###0}", file.locationData.analytics.UmamiCrystalsTotal.total) + "/" + string.Format("{0:#,###0}", AssetListCollection.instance.totalUmamiCrystals.total);
        }
        else
        {
            int maxAmount = AssetListCollection.instance.totalUmamiCrystals.GetAmount(zoneLevel);
            currencyCounterText.text = string.Format("{0:#,###0}", file.locationData.analytics.UmamiCrystalsTotal.GetAmount(zoneLevel)) + "/" + string.Format("{0:#,###0}", maxAmount);
        }
    }

    void OnEnable()
    {
        Refresh();
    }
}
