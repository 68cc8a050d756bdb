/*
 * A paged list of the player's junk or passengers to sell, chosen by isJunkShop, which also picks
 * the title key. SpawnCapsules builds one SellButtonFlag per sellable slot in the current save.
 * Initialize and Refresh show the counter for the currency and use isEmpty to switch the
 * empty-state object and the thumbnail. A sale starts with PromptSale, which fills and opens the
 * yes/no window and remembers the button; TrySale or TrySellAll then act on that remembered button
 * and close the window.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using TMPro;
using UnityEngine ;
using UnityEngine.UI;

public class SellButtonList : PagedButtonList
{
    [BoxGroup("Fields")]
    public GameObject clipCounter;
    [BoxGroup("Fields")]
    public GameObject crystalCounter;

    [BoxGroup("Fields")]
    public LocalizedText menuTitle;

    public string junkLoc;
    public string stowawayLoc;

    public void SetTitleLoc()
    {
        menuTitle.SetIndex(isJunkShop ? junkLoc : stowawayLoc);
    }

    [OnValueChanged("SetTitleLoc")]
    public bool isJunkShop = true;

    public bool isEmpty
    {
        get
        {
            // Reading isEmpty can turn the page: when the current page has no buttons but other
            // pages exist, it pages and reports not empty.
            if (listElements.Count > 0)
            {
                return false;
            }

            //try get next page
            if (currentPage < totalPages)
            {
                PageRight();
                return false;
            }

            //try get last page
            if (currentPage > 1)
            {
                PageLeft();
                return false;
            }
            return true;
        }
    }

    public InventoryData.CURRENCY currencyType;

    public SellButtonFlag currentSelectedItem;

    [BoxGroup("Fields")]
    public GameObject activateOnNothing;



    public override void Initialize()
    {
        SetTitleLoc();
        InitializeCurrencyDisplay();
        base.Initialize();
        InitInventoryDependantElements();
    }

    public void InitializeCurrencyDisplay()
    {
        clipCounter.SetActive(false);
        crystalCounter.SetActive(false);

        if (currencyType == InventoryData.CURRENCY.Clips)
        {
            clipCounter.SetActive(true);
        }
        else if (currencyType == InventoryData.CURRENCY.UmamiCrystals)
        {
            crystalCounter.SetActive(true);
        }

        if (activateOnNothing)
        {
            activateOnNothing.SetActive(isEmpty);
        }

        thumbnail.gameObject.SetActive(!isEmpty);
    }

    public void InitInventoryDependantElements()
    {
        if (activateOnNothing)
        {
            activateOnNothing.SetActive(isEmpty);
        }
        thumbnail.gameObject.SetActive(!isEmpty);
    }

    public override void Refresh()
    {
        InitializeCurrencyDisplay();
        base.Refresh();
    }

    [NaughtyAttributes.Button]
    void DebugReset()
    {
        Populate();
    }

    protected override void SpawnCapsules()
    {
        // The source list comes from the current save, so a save must be loaded.
        List<InventoryData.InventorySlot> itemsToSpawn = isJunkShop ? CrabFile.current.inventoryData.junk : CrabFile.current.inventoryData.passengers;

        foreach (InventoryData.InventorySlot slot in itemsToSpawn)
        {
            if (slot == null || slot.amount <= 0)
            {
                continue;
            }

            CollectableItemData item = slot.LookupItem();

            //exclude items that are clips and only clips
            if (item is JunkCollectable && item.clipSaleCost == 0)
            {
                continue;
            }

            // The cast yields null when the prefab isn't a SellButtonFlag, and that slot is
            // skipped; the scale is reset because the parent may rescale the new button.
            SellButtonFlag buttonCap = Instantiate(buttonPrefab, listTransform, true) as SellButtonFlag;
            if (buttonCap == null)
            {
                continue;
            }

            buttonCap.transform.localScale = Vector3.one;
            buttonCap.Initialize(this, item);
            listElements.Add(buttonCap.GetComponent<Selectable>());
        }

        if (listElements.Count > 0)
        {
            // The first spawned button is selected when the list opens.
            _startingSelectedObject = listElements[0];
        }

        base.SpawnCapsules();
    }

    public virtual void SpawnCapsule(ShopItem item)
    {
        ButtonFlag buttonCap = Instantiate(buttonPrefab);
        buttonCap.transform.SetParent(listTransform);
        buttonCap.transform.localScale = Vector3.one;

        listElements.Add(buttonCap.GetComponent<Selectable>());
    }

    public virtual void OnPurchased(SellButtonFlag button)
    {
        Refresh();
    }

    public void TrySaleOnSelected()
    {
        if (currentSelectedItem == null)
            return;

        // A slot with nothing left can't be sold.
        if (currentSelectedItem.sellItemData.GetInventorySlot().amount == 0)
            return;

        PromptSale(currentSelectedItem);
    }

    [BoxGroup("Fields")]
    public YesNoMenuWindow shopConfirmPrompt;

    SellButtonFlag promptedShopButton;

    public void PromptSale(SellButtonFlag sellButton)
    {
        string prompt = LocalizedText.GetText("YesNoPrompt_SellItem");
        // The "@" in the localized prompt becomes the item label and "$" the cost with digit
        // grouping, so 12345 shows as 12,345 where the group separator is a comma.
        prompt = prompt.Replace("@", sellButton.label.text);
        prompt = prompt.Replace("$", string.Format("{0:#,###0}", sellButton.cost));

        promptedShopButton = sellButton;
        
        shopConfirmPrompt.Open(prompt);
    }

    public void TrySale()
    {
        // Relies on PromptSale having stored the button first.
        promptedShopButton.TrySale(1);
        shopConfirmPrompt.Close();

    }


    public void TrySellAll()
    {
        promptedShopButton.TrySellAll();
        shopConfirmPrompt.Close();
    }
}
