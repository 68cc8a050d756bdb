/*
 * Builds a shop's button list from a ShopData asset and runs the purchase flow. On Initialize the
 * asset is swapped for a per-window copy cached in a static dictionary keyed by window name, so a
 * window with the same name reuses that copy and its stock later. SpawnCapsules gathers the shop's
 * items, plus resold collectables in the stowaway shop, and InitializeItem filters each one before
 * creating a button. A purchase goes through PromptPurchase, which remembers the button and opens
 * the yes/no prompt, then TryPurchase, which buys through that remembered button.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using NaughtyAttributes;

public class ShopButtonList : PagedButtonList
{
    /// <summary>
    /// Static, so entries outlive any list instance; one replicated ShopData per window name.
    /// </summary>
    static public Dictionary<string, ShopData> generatedData = new Dictionary<string, ShopData>();

    [Expandable]
    public ShopData shopData;

    public InventoryData.CURRENCY currencyType;
    public GameObject clipCounter;
    public GameObject crystalCounter;

    

    /// <summary>
    /// Returns the cached copy for this window's name, or null when none has been stored yet.
    /// </summary>
    private ShopData existingScrob
    {
        get
        {
            ShopData jscrub;
            if(generatedData.TryGetValue(window.name, out jscrub))
            {
                return jscrub;
            }
            return null;
        }
    }
    /// <summary>
    /// shopData is replaced by the per-window copy before base initialization, so whatever the base
    /// runs against shopData sees the copy rather than the asset.
    /// </summary>
    public override void Initialize()
    {
        InitializeShopData();
        InitializeCurrencyDisplay();
        base.Initialize();
    }
    /// <summary>
    /// The first time a window name is seen, the asset is replicated, the replica is cached under
    /// that name, and the result of applying saved stock to it becomes shopData. Later calls reuse
    /// the cached replica. The Add cannot hit a duplicate key because it only runs after the lookup
    /// failed.
    /// </summary>
    protected virtual void InitializeShopData()
    {
        ShopData jscrub = existingScrob;
        if(jscrub)
        {
            this.shopData = existingScrob;
            return;
        }
        else
        {
            jscrub = shopData.Replicate();
            generatedData.Add(window.name, jscrub);
            shopData = jscrub.UpdateStockFromSave();
        }
    }
    /// <summary>
    /// Both counters are hidden first, and no case of the switch turns either back on.
    /// </summary>
    public void InitializeCurrencyDisplay()
    {
        clipCounter.SetActive(false);
        crystalCounter.SetActive(false);

        switch(currencyType)
        {
            default:
                break;
            case InventoryData.CURRENCY.Clips:
                break;
        }
    }
    /// <summary>
    /// The currency display is reset before the base refresh.
    /// </summary>
    public override void Refresh()
    {
        InitializeCurrencyDisplay();
        base.Refresh();
    }
    protected override void SpawnCapsules()
    {
        // Items are copied into a local list, so stowaway resale entries are appended here and
        // never to shopData.items.
        List<ShopItem> items = new List<ShopItem>();
        for(int c = 0; c < shopData.items.Count; c++)
        {
            items.Add(shopData.items[c]);
        }
        // The stowaway shop also offers back items the player sold, taken from the save's
        // LostStowaways sale list.
        if(shopData.shopID == StoreSaveData.ShopID.StowawayShop)
        {
            var plundaData = CrabFile.current.storeData.shopLists[(int)StoreSaveData.ShopID.LostStowaways];
            for(int c = 0; c < plundaData.sales.Count; c++)
            {
                var sale = plundaData.sales[c];
                if(sale.itemID == "Stowaway_Sand Dollar")
                {
                    continue;
                }
                var collect = CrabFile.current.inventoryData[sale.itemID].LookupItem() as StowawayCollectable;
                if(collect)
                {
                    // The resale price is three quarters of the collectable's clip cost, rounded;
                    // a clipCost of 40 gives 30. Stock comes from the recorded sale count.
                    Cost cost = new Cost(0, Mathf.RoundToInt(collect.clipCost * 0.75f));
                    ShopItem item = ShopItem.MakeStowawayShopItem(collect, cost, sale.count);
                    items.Add(item);
                }
            }
            
        }
        {
            // Every candidate, from the shop or from resale, goes through InitializeItem, which
            // decides whether a button is created.
            int count = items.Count;
            for (int c = 0; c < count; c++)
            {
                InitializeItem(items[c]);
            }
        }
        // The first spawned button becomes the starting selection. If none was spawned, the
        // previous value is kept.
        if (listElements.Count > 0)
        {
            _startingSelectedObject = listElements[0];
        }
        base.SpawnCapsules();
    }
    public virtual void SpawnCapsule(ShopItem item)
    {
        // buttonPrefab must be a ShopButtonFlag or the cast below throws. localScale is reset
        // because reparenting keeps world scale.
        ButtonFlag newCapsule = Instantiate(buttonPrefab);
        newCapsule.transform.SetParent(listTransform);
        newCapsule.transform.localScale = Vector3.one;
        ((ShopButtonFlag)newCapsule).Initialize(this,item);
        listElements.Add(newCapsule.GetComponent<Selectable>());
    }
    public virtual void OnPurchased(ShopButtonFlag button)
    {
        Refresh();
    }

    public YesNoMenuWindow shopConfirmPrompt;

    /// <summary>
    /// The insurance check comes first, so insurance uses its own prompt whatever the currency. "@"
    /// becomes the button label and "$" the cost with thousands separators: 1234567 gives
    /// "1,234,567" and 0 gives "0". If no case matches, the prompt stays empty.
    /// </summary>
    public void PromptPurchase(ShopButtonFlag shopItem)
    {
        string prompt = "";

        if(shopItem is ShellInsuranceButtonFlag)
        {
            prompt = LocalizedText.GetText("YesNoPrompt_PurchaseInsurance");
        }
        else if (currencyType==InventoryData.CURRENCY.Clips)
        {
            prompt = LocalizedText.GetText("YesNoPrompt_PurchaseClips");
        }
        else if(currencyType == InventoryData.CURRENCY.UmamiCrystals)
        {
            prompt = LocalizedText.GetText("YesNoPrompt_PurchaseUmami");
        }
        
        prompt = prompt.Replace("@", (shopItem.label).text);
        prompt = prompt.Replace("$", string.Format("{0:#,###0}", shopItem.costIcon.amount));

        promptedShopButton = shopItem;
        shopConfirmPrompt.Open(prompt);
    
    }

    ShopButtonFlag promptedShopButton;
    

    /// <summary>
    /// Acts on the button remembered by the last PromptPurchase; before any prompt,
    /// promptedShopButton is null.
    /// </summary>
    public void TryPurchase()
    {
        promptedShopButton.TryPurchase();
        
        shopConfirmPrompt.Close();
    }

    /// <summary>
    /// No button is made for null entries, for stock of exactly zero, for unique items the player
    /// already owns, or for items whose prerequisite the player holds none of.
    /// </summary>
    private void InitializeItem(ShopItem item)
    {
        if (item == null) return;
        if (item.stock == 0) return;
        if (item.item.isUnique && CrabFile.current.inventoryData[item.item].amount > 0) return;

        if(item.prerequisite!=null && CrabFile.current.inventoryData[item.prerequisite].amount <= 0)
        {
            return;
        }

        ButtonFlag newCapsule = Instantiate(buttonPrefab) as ShopButtonFlag;
        newCapsule.transform.SetParent(listTransform.transform);
        newCapsule.transform.localScale = Vector3.one;
        ((ShopButtonFlag)newCapsule).Initialize(this, item);
        listElements.Add(newCapsule.GetComponent<Selectable>());
    }
}
