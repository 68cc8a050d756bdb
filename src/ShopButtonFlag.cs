/*
 * A shop entry for buying one item. Initialize binds the list entry and shows its price and stock.
 * PromptPurchase asks the list to confirm only when the item is in stock and the player can afford
 * it. TryPurchase takes the cost, updates the stock and store records, adds one to the inventory
 * and tells the list.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ShopButtonFlag : ListedButtonFlag {
  [HideInInspector]
  public ShopButtonList shop;
  [SerializeField]
  public ShopItem shopItemData;

  public CostIcon costIcon;

  public void Initialize(ShopButtonList shop, ShopItem shopItem) {
    this.shop = shop;
    this.shopItemData = shopItem;
    this.collectable = shopItem.item;
    UpdateCost();
    UpdateDisplay();
  }

  protected virtual void UpdateCost() {
    // An umami price wins when both are set; with neither above zero the icon keeps its old value.
    if (shopItemData.GetCost().umamiCost > 0) {
      costIcon.Initialize(CostIcon.CostType.umami, shopItemData.GetCost().umamiCost);
    } else if (shopItemData.GetCost().clipCost > 0) {
      costIcon.Initialize(CostIcon.CostType.clips, shopItemData.GetCost().clipCost);
    }
  }

  protected override void UpdateStock() {
    // Stock 0 means sold out. The count shows only for positive, finite stock, so -1 hides it.
    button.interactable = shopItemData.stock != 0;
    if (amountText) {
      amountText.gameObject.SetActive(shopItemData.stock > 0 && !float.IsPositiveInfinity(shopItemData.stock));
      amountText.text = "x" + shopItemData.stock;
    }
  }

  public virtual void TryPurchase() {
    // The free-cost god mode skips both the stock check and the payment.
    if (DebugSettings.GetGodModeBool(GodModeBool.FreeCost) || 
          ((shopItemData.stock != 0 && shopItemData.GetCost().TakeCost()))){

      if (!shopItemData.isLostStowaway) {
        // Stock -1 is never lowered; any other value drops by one but not below zero.
        if (shopItemData.stock != -1) {
          shopItemData.stock = Mathf.Max(shopItemData.stock - 1, 0);
        }
        CrabFile.current.storeData.SavePurchase(shop.shopData.shopID, shopItemData.item.name, 1);
      } else {
        // Lost stowaways leave stock alone and are recorded with -1 in the lost-stowaways store.
        CrabFile.current.storeData.SavePurchase(StoreSaveData.ShopID.LostStowaways, shopItemData.item.name, -1);
      }

      CrabFile.current.inventoryData.AdjustAmount(shopItemData.item, 1);
      
      AudioManager.PlayOneShot(shopItemData.GetCost().umamiCost > 0 ? "UI/UI_Purchase_Umami" : "UI/UI_Purchase_Breadclaw");

      // Bought shells are equipped and insured at once.
      if(shopItemData.item is ShellCollectable shell) {
        shell.SetStartAndEquip();
        shell.InsureShell(true);
      }

      shop.OnPurchased(this);

    }
  }

  public virtual void PromptPurchase() {
    if (shopItemData.stock != 0 && shopItemData.GetCost().playerCanAfford) {
      shop.PromptPurchase(this);
      AudioManager.PlayOneShot("UI/UI_Shop_Select");
    } else {
      AudioManager.PlayOneShot("UI/UI_Cancel");
    }
  }

  public virtual void Select() {
    if (shop.thumbnail == null) return;

    shop.thumbnail.Set(shopItemData);
  }
}
