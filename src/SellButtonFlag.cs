/*
 * A shop entry for selling one inventory item for clips. Initialize stores the list and item,
 * works out the price per unit and shows it. The sale methods pay the player, lower the held
 * amount and tell the list about the sale.
 */
using PelbeLia;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SellButtonFlag : ListedButtonFlag {

  [HideInInspector]
  public SellButtonList shop;
  [SerializeField]
  public CollectableItemData sellItemData;
  [ReadOnly]
  public int cost;

  public CostIcon costIcon;

  public void Initialize(SellButtonList shop, CollectableItemData sellItem) {
    this.shop = shop;
    sellItemData = sellItem;
    if(sellItem is JunkCollectable) {
      cost = sellItem.clipSaleCost;
    } else {
      // Junk uses its sale cost as is; other items with a zero sale cost fall back to half the
      // stowaway clip cost, so 31 becomes 15.
      cost = sellItem.clipSaleCost > 0 ? sellItem.clipSaleCost : (sellItem as StowawayCollectable).clipCost / 2;
    }
    this.collectable = sellItem;
    amountText.text = sellItem.GetInventorySlot().amount.ToString();

    UpdateCost();
    UpdateDisplay();
  }

  protected virtual void UpdateCost() {
    costIcon.Initialize(CostIcon.CostType.clips, cost);
  }

  protected override void UpdateStock() {
  }

  public virtual void TrySale(int amount = 1) {
    // Payment is cost times amount, and is only made when the player holds some of the item.
    if (sellItemData.GetInventorySlot().amount > 0) {
      CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, cost * amount);
    }

    CrabFile.current.inventoryData.AdjustAmount(sellItemData, -amount);
    if(this.cost > 0) {
      AudioManager.PlayOneShot("UI/UI_Sell");
    }

    if(sellItemData is StowawayCollectable) {
      // Stowaways are recorded with the lost-stowaways store once per sale, whatever the amount.
      CrabFile.current.storeData.SavePurchase(StoreSaveData.ShopID.LostStowaways, sellItemData.name, 1);
    }

    shop.OnPurchased(this);
  }

  public virtual void TrySellAll() {
    var inventory_slot = sellItemData.GetInventorySlot();
    TrySale(inventory_slot.amount);
  }

  public virtual void PromptSale() {
    if(sellItemData.GetInventorySlot().amount == 0) return;
    shop.PromptSale(this);
    AudioManager.PlayOneShot("UI/UI_Shop_Select");
  }

  public virtual void Select() {
    if (shop.thumbnail == null) return;
    shop.thumbnail.Set(sellItemData);
    shop.currentSelectedItem = this;
  }



}
