/*
 * Defines a shop's stock as ShopItem entries and reconciles it with the sales recorded in the
 * save. UpdateStockFromSave subtracts each recorded sale from the matching item's stock, and
 * Replicate makes a copy with rebuilt items. ShopItem picks its price from a stock-indexed cost
 * array or a single Cost. Cost checks and deducts currencies and items in the current CrabFile's
 * inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using NaughtyAttributes;

#region Variables
[CreateAssetMenu(fileName = "NewShopData", menuName = "Game Data/Shop/ShopData")]
public class ShopData : ShopDataBase
{
    /// <summary>
    /// Its integer value indexes storeData.shopLists, so the enum order must match that list's
    /// order.
    /// </summary>
    public StoreSaveData.ShopID shopID;

    public List<ShopItem> items = new List<ShopItem>();

    /// <summary>
    /// items is replaced with ShopItem.Copy results, so stock changes on the copy do not reach this
    /// asset's items. Each copy gets a new Cost but keeps the same costArray reference.
    /// </summary>
    public ShopData Replicate()
    {
        ShopData copy = Instantiate(this);
        copy.items = new List<ShopItem>();
        for (int i = 0; i < items.Count; i++)
        {
            copy.items.Add(items[i].Copy());
        }
        return copy;
    }

    /// <summary>
    /// Uses the localized text for the item's name index and falls back to the raw index when the
    /// text comes back empty.
    /// </summary>
    [Button]
    public void AssignNames()
    {
        foreach (ShopItem i in items)
        {
            string s = LocalizedText.GetText(i.item.GetNameIndex(), true);
            i.name = string.IsNullOrEmpty(s) ? i.item.GetNameIndex() : s;
        }
    }

    /// <summary>
    /// Sales are matched by asset name; unknown IDs are skipped and a stock of -1 is never reduced.
    /// Example: stock 3 with a sale count of 5 gives max(-2, 0) = 0. Stock is reduced in place, so
    /// a second call on the same object subtracts the same sales again.
    /// </summary>
    [Button]
    public ShopData UpdateStockFromSave()
    {
        int saveCount = CrabFile.current.storeData.shopLists[(int)shopID].sales.Count;
        for (int i = 0; i < saveCount; i++)
        {
            int indexInShop = GetItemIndex(CrabFile.current.storeData.shopLists[(int)shopID].sales[i].itemID);
            if (indexInShop > -1)
            {
                int purchaseCount = CrabFile.current.storeData.shopLists[(int)shopID].sales[i].count;
                int stockCurrent = items[indexInShop].stock;
                int stockNew = stockCurrent - purchaseCount;
                if (stockCurrent != -1)
                {
                    items[indexInShop].stock = Mathf.Max(stockNew, 0);
                }
            }
        }

        return this;
    }

    /// <summary>
    /// Compares against item.name, the asset name, not the label in ShopItem.name. Returns the
    /// first match, or -1.
    /// </summary>
    public int GetItemIndex(string index)
    {
        int indexInShop = -1;
        int iL = items.Count;
        for (int i = 0; i < iL; i++)
        {
            if (items[i].item.name == index)
            {
                indexInShop = i;
                break;
            }
        }
        return indexInShop;
    }

    /// <summary>
    /// Applies the saved sales to this object before checking, so stock changes as a side effect.
    /// </summary>
    public override bool UpdateAndCheckAffordability()
    {
        UpdateStockFromSave();
        return HasAffordableItem();
    }

    /// <summary>
    /// Outside play mode it returns false without reading CrabFile.current. Otherwise it needs an
    /// item with positive stock whose current cost passes playerCanAfford.
    /// </summary>
    public override bool HasAffordableItem()
    {
        if (!Application.isPlaying)
        {
            return false;
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].stock > 0 && items[i].GetCost().playerCanAfford)
            {
                return true;
            }
        }
        return false;
    }
}
#endregion


/*-----------------------------------------*/
////////////////////////////// ShopItem
#region ShopItem
[System.Serializable]
public class ShopItem
{
    #region Author made adjustments
    /// <summary>
    /// When non-empty, the price depends on the remaining stock: GetCost reads costArray[stock -
    /// 1], so the array needs as many entries as the highest stock.
    /// </summary>
    public Cost[] costArray = new Cost[0];
    /// <summary>
    /// Display label set by AssignName or ShopData.AssignNames.
    /// </summary>
    [HideInInspector]
    public string name;
    public string descriptionOverride;
    public int stock = 1;


    [OnValueChanged("AssignName")]
    public CollectableItemData item;
    public Cost cost;
    private int extraStock = 0;

    #endregion


    /// <summary>
    /// item must be non-null because its name index is read here. A null costArray is stored as
    /// given and replaced by an empty array the first time GetCost runs.
    /// </summary>
    public ShopItem(CollectableItemData item, Cost cost, int stock = 1, CollectableItemData prerequisite = null, string descriptionOverride = null, Cost[] costArray = null)
    {
        this.name = item.GetNameIndex();
        this.item = item;
        this.cost = cost;
        this.stock = stock;
        this.prerequisite = prerequisite;
        this.descriptionOverride = descriptionOverride;
        this.costArray = costArray;
    }

    public CollectableItemData prerequisite;

    /// <summary>
    /// Same as the constructor, but flags the item as a lost stowaway.
    /// </summary>
    public static ShopItem MakeStowawayShopItem(CollectableItemData stowawayCollectable, Cost c, int s)
    {
        return new ShopItem(stowawayCollectable, c, s)
        {
            isLostStowaway = true,
        };
    }

    /// <summary>
    /// Example with costArray [A, B, C]: stock 3 gives C, stock 1 gives A, and stock 0 or less
    /// falls back to A. With an empty array, every stock returns cost.
    /// </summary>
    public Cost GetCost()
    {
        if (costArray == null)
        {
            costArray = new Cost[0];
        }

        if (stock <= 0)
        {
            if (costArray.Length != 0)
            {
                return costArray[0];
            }

            return cost;

        }

        if (costArray.Length != 0)
        {
            return costArray[stock - 1];
        }

        return cost;
    }


    private bool hasBeenIncreased;
    public bool isLostStowaway;
    public int cachedAdd;

    /// <summary>
    /// Replaces the bonus instead of adding to it: the previous cachedAdd is removed before the new
    /// amount is applied. Example: stock 1 plus 2 gives 3; a second call with 5 removes 2 and adds
    /// 5, giving 6.
    /// </summary>
    public void AddStockForStowaways(int additional)
    {
        if (!hasBeenIncreased)
        {
            cachedAdd = additional;
        }
        else
        {
            stock -= cachedAdd;
            cachedAdd = additional;
        }
        stock += cachedAdd;
        hasBeenIncreased = true;
    }

    public void AssignName()
    {
        name = item.GetNameIndex();
    }

    /// <summary>
    /// Duplicates the Cost through Cost.Copy but passes item, prerequisite and costArray as the
    /// same references. isLostStowaway and the stowaway bonus bookkeeping start fresh.
    /// </summary>
    public ShopItem Copy()
    {
        return new ShopItem(item, cost.Copy(), stock, prerequisite, descriptionOverride, costArray);
    }
}

[System.Serializable]
public class Cost
{
    public int umamiCost;
    public int clipCost;
    /// <summary>
    /// Each non-null entry requires one unit of that item in the inventory.
    /// </summary>
    public JunkCollectable[] itemCost;

    /// <summary>
    /// A null itemCost becomes an empty array, so the loops in playerCanAfford and TakeCost can
    /// index it directly.
    /// </summary>
    public Cost(int umamiCost, int clipCost, JunkCollectable[] itemCost = null)
    {
        this.umamiCost = umamiCost;
        this.clipCost = clipCost;
        this.itemCost = itemCost ?? new JunkCollectable[0];
    }
    /// <summary>
    /// Returns a new Cost that shares this itemCost array.
    /// </summary>
    public Cost Copy()
    {
        return new Cost(umamiCost, clipCost, itemCost);
    }
    /// <summary>
    /// God-mode FreeCost returns true straight away. Otherwise umami crystals and clips must each
    /// reach their cost, and every non-null listed item must have an amount of at least 1.
    /// </summary>
    public bool playerCanAfford
    {
        get
        {
            #region DEBUG
            if (DebugSettings.GetGodModeBool(GodModeBool.FreeCost))
            {
                return true;
            }
            #endregion

            if (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) < umamiCost)
            {
                return false;
            }

            if (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips) < clipCost)
            {
                return false;
            }

            for (int i = 0; i < itemCost.Length; i++)
            {
                if (itemCost[i] != null && CrabFile.current.inventoryData.GetAmount(itemCost[i]) < 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Affordability is rechecked before anything is deducted, so nothing is taken when any part
    /// falls short. Deductions pass negative amounts to AddCurrency and AdjustAmount.
    /// </summary>
    public bool TakeCost()
    {
        #region DEBUG
        if (DebugSettings.GetGodModeBool(GodModeBool.FreeCost))
        {
            return true;
        }
        #endregion

        if (!playerCanAfford)
        {
            return false;
        }
        CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, -umamiCost, true);
        CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, -clipCost, true);
        for (int i = 0; i < itemCost.Length; i++)
        {
            // Takes one of each listed item.
            CrabFile.current.inventoryData.AdjustAmount(itemCost[i], -1);
        }
        return true;
    }
}
#endregion
