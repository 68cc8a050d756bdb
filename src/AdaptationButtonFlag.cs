/*
 * Drives one shop button that sells the next level of an adaptation for umami crystals. Initialize
 * stores the adaptation and shop, takes the target level and price from the next level's data, and
 * draws the button. PromptPurchase passes the button on to the shop only when the wallet can cover
 * the price, and TryPurchase then charges, grants the adaptation and reports back to the shop and
 * its menu.
 */
using NaughtyAttributes;
using TMPro;

public class AdaptationButtonFlag : ShopButtonFlag
{
	public AdaptationCollectable adaptationData;

	private AdaptationShopButtonList adaptationShop;

	public int purchaseCost;

	[ReadOnly]
	public int levelToPurchase;

	public void Initialize(AdaptationCollectable adaptationData, AdaptationShopButtonList l)
	{
		this.adaptationData = adaptationData;
		collectable = adaptationData;
		shop = l;
		adaptationShop = l;
		// Target level is one past the current one, e.g. current level 2 gives 3.
		levelToPurchase = adaptationData.GetCurrentLevel() + 1;
		purchaseCost = adaptationData.GetNextAttackData.adaptationPurchaseCost;
		RefreshButtonUI();
	}

	public void RefreshButtonUI()
	{
		SetNextAdaptationName();
		UpdateCost();
		UpdateAdaptIcon();
		UpdateLevelDisplay();
	}

	private void SetNextAdaptationName()
	{
		if (!label)
		{
			return;
		}
		string text = "";
		text = adaptationData.GetNextLocalizedName();
		label.text = text;
	}

	protected void UpdateCost()
	{
		costIcon.Initialize(CostIcon.CostType.umami, purchaseCost);
	}

	public virtual void Select()
	{
		if (!(shop.thumbnail == null))
		{
			shop.thumbnail.Set(adaptationData);
		}
	}

	public override void PromptPurchase()
	{
		if (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) >= purchaseCost)
		{
			shop.PromptPurchase(this);
		}
	}

	public void UpdateLevelDisplay()
	{
		amountText.enabled = false;
	}

	protected void UpdateAdaptIcon()
	{
		if (!(icon == null))
		{
			// Visibility follows GetIcon, but an adaptation collectable is drawn through its icon
			// material with the sprite cleared.
			icon.enabled = adaptationData.GetIcon() != null;
			if (collectable is AdaptationCollectable adaptationCollectable)
			{
				icon.sprite = null;
				icon.material = adaptationCollectable.GetIconMaterial();
			}
			else
			{
				icon.sprite = collectable.GetIcon();
			}
		}
	}

	public override void TryPurchase()
	{
		// Charges by adding the negated cost; there is no balance check here, so this expects
		// PromptPurchase to have passed first.
		CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, -purchaseCost);
		CrabFile.current.inventoryData.AdjustAmount(adaptationData);
		AudioManager.PlayOneShot("UI/UI_Purchase_Umami");
		shop.OnPurchased(this);
		adaptationShop.menu.ConfirmRefundPossible();
	}
}
