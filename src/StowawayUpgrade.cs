/*
 * Sells the next stowaway training level for clips. The StowawayTraining count in the save is the
 * level, and it indexes the stowawayWeightCost table for the price. Purchase pays, raises the
 * level, refreshes the button and swaps the top window for a success or failure window.
 */
using UnityEngine;
using NaughtyAttributes;

public class StowawayUpgrade : MonoBehaviour
{
    public static int cost => Player.singlePlayer.stats.stowawayWeightCost[CrabFile.current.inventoryData["StowawayTraining"].amount];
    public bool canAffordNextUpgrade => cost <= CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips);

    public YesNoMenuWindow prompt = null;
    public GameObject stowawayButton = null;
    public MenuWindow successWindow = null;
    public MenuWindow failureWindow = null;

    public void Purchase()
    {
        if (!canAffordNextUpgrade)
        {
            GUIManager.instance.CloseTopWindow();
            failureWindow.Open();
            return;
        }
        CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, -cost);
        CrabFile.current.inventoryData.AdjustAmount("StowawayTraining", 1);
        AudioManager.PlayOneShot("UI/UI_Level_Up");
        RefreshTrainingButton();
        GUIManager.instance.CloseTopWindow();
        successWindow.Open();
    }


    private void OnEnable()
    {
        RefreshTrainingButton();
    }

    [Button]
    public void RefreshTrainingButton()
    {
        var slot = CrabFile.current.inventoryData["StowawayTraining"];

        // The button hides once the level reaches the last index of stowawayCarryLimit. With 4
        // entries, it shows for levels 0 to 2.
        stowawayButton.SetActive(slot.amount < Player.singlePlayer.stats.stowawayCarryLimit.Length - 1);
    }
}
