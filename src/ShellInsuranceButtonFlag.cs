/*
 * Shop button that sells insurance for one shell, priced in clips at the shell's insurance cost.
 * TryPurchase charges the price unless the FreeCost god mode flag is set. It then discovers the
 * shell after a one-second delay, insures it, makes it the starting shell and reports to the shop.
 */
using UnityEngine;

public class ShellInsuranceButtonFlag : ShopButtonFlag
{
	public void Initialize(ShopButtonList shop, InventoryData.InventorySlot item)
	{
		this.shop = shop;
		// No shop item data is used. The shell collectable supplies the item and is also stored as
		// the base collectable.
		this.shopItemData = null;
		this.shellCollectableData = (item.LookupItem() as ShellCollectable);
		this.collectable = this.shellCollectableData;
		this.UpdateCost();
		this.UpdateDisplay();
	}

	protected override void UpdateCost()
	{
		this.costIcon.Initialize(CostIcon.CostType.clips, this.shellCollectableData.GetInsureanceCost(), null);
	}

	protected override void UpdateStock()
	{
		// Insurance has no stock count, so the amount text is hidden.
		if (this.amountText)
		{
			this.amountText.enabled = false;
		}
	}

	private bool canAfford
	{
		get
		{
			return CrabFile.current.inventoryData.wallet.clips >= this.shellCollectableData.GetInsureanceCost();
		}
	}

	public override void TryPurchase()
	{
		if (this.canAfford || DebugSettings.GetGodModeBool(GodModeBool.FreeCost))
		{
			// The sound depends only on whether the cost is above zero, not on whether FreeCost
			// waived it.
			if (this.shellCollectableData.GetInsureanceCost() > 0)
			{
				AudioManager.PlayOneShot("UI/UI_Purchase_Umami", null, false);
			}
			else
			{
				AudioManager.PlayOneShot("UI/UI_Purchase_Breadclaw", null, false);
			}
			if (!DebugSettings.GetGodModeBool(GodModeBool.FreeCost))
			{
				CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, -this.shellCollectableData.GetInsureanceCost(), true);
			}
			// DiscoverShell is called by name on the shell prefab after a one-second delay, not at
			// once.
			this.shellCollectableData.GetShellPrefab().Invoke("DiscoverShell", 1f);
			this.shellCollectableData.InsureShell(false);
			this.shellCollectableData.SetAsStartingShell();
			this.shop.OnPurchased(this);
		}
	}

	public override void PromptPurchase()
	{
		// Unlike TryPurchase, the prompt checks only real funds; the FreeCost flag is not
		// consulted here.
		if (this.canAfford)
		{
			this.shop.PromptPurchase(this);
		}
	}

	public override void Select()
	{
		if (this.shop.thumbnail == null)
		{
			return;
		}
		this.shop.thumbnail.Set(this.shellCollectableData);
	}

	[global::UnityEngine.Serialization.FormerlySerializedAs("inventoryShellData")]
	[NaughtyAttributes.ReadOnly]
	public ShellCollectable shellCollectableData;
}
