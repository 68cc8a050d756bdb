/*
 * Handles pickup by currency type: umami crystals ignore amount and instead add one to the HUD
 * counter, grant the player 100 umami and play a sound and particles, while other currencies add
 * amount to the wallet.
 */
using UnityEngine;

public class CurrencyCollectable : Collectable
{
    public InventoryData.CURRENCY currencyType;
    public int amount;

    protected override void OnCollect()
    {
        if (currencyType == InventoryData.CURRENCY.UmamiCrystals)
        {
            GUIManager.instance.HUD.UpdateUmamiText(1);
            Player.singlePlayer.GainUmami(100f);

            AudioManager.PlayOneShot("PickupUmamiCrystal", transform.position);
            ParticleManager.instance.SpawnUmamiCrystalCollect(transform.position);
        }
        else
        {
            CrabFile.current.inventoryData.wallet.AddCurrency(currencyType, amount);
        }
    }

}
