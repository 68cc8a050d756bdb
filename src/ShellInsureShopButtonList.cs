/*
 * A shop list that offers insurance for shells. For each shell in the asset collection, it spawns
 * a ShellInsuranceButtonFlag only when the shell is insurable and the player holds exactly one; it
 * logs shells that are null or can't be insured.
 */
using PelbeLia;
using UnityEngine;
using UnityEngine.UI;

public class ShellInsureShopButtonList : ShopButtonList
{
    protected override void InitializeShopData()
    {
        //this needs to exist or else it will default to the base
    }

    protected override void SpawnCapsules()
    {
        foreach(ShellCollectable shellItem in GameManager.instance.assetCollection.inventoryShells)
        {
            if (shellItem == null)
            {
                Teltavex.LogError("Could not find the data for a shell");
                continue;
            }

            if (shellItem.cantInsure)
            {
                Teltavex.LogError("Skipped Insure Option for" + shellItem.name);
                continue;
            }

            InventoryData.InventorySlot iSlot = shellItem.GetInventorySlot();
            // Only a held amount of exactly 1 gets a button; 0 or 2 or more are skipped without a
            // log.
            if (iSlot.amount == 1)
                SpawnCapsule(iSlot);
        }

        if (listElements.Count > 0)
        {
            // The first spawned button is selected when the list opens.
            _startingSelectedObject = listElements[0];
        }
    }

    public void SpawnCapsule(InventoryData.InventorySlot item)
    {
        // The prefab must be a ShellInsuranceButtonFlag for the cast below to initialize it.
        ButtonFlag buttonCap = Instantiate(buttonPrefab);
        buttonCap.transform.SetParent(listTransform);
        buttonCap.transform.localScale = Vector3.one;

        (buttonCap as ShellInsuranceButtonFlag).Initialize(this, item);
        listElements.Add(buttonCap.GetComponent<Selectable>());
    }

    public void CloseList()
    {
        ClearList();
        window.Close();
    }
}
