/*
 * Button for one shell in the selection list; the slot's inventory amount drives its look. 0 shows
 * a question mark; any other amount shows the icon and panel; 2, on a shell that can be insured,
 * also shows the insured marker. The static currentlyInsured, shared by all instances, holds the
 * single insured choice. Click toggles it, recolours the old and new buttons, and sets or clears
 * the save's starting shell.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShellSelectionButtonFlag : ButtonFlag
{
	public bool thisShellCurrentlyInsured
	{
		get
		{
			// Compares this button with the shared static reference.
			return ShellSelectionButtonFlag.currentlyInsured == this;
		}
	}

	public void SetInsuredColor()
	{
		this.extraBG.color = (this.thisShellCurrentlyInsured ? this.selectedInsuredPanelColor : this.defaultPanelColor);
		this.insured.color = (this.thisShellCurrentlyInsured ? this.selectedInsuredColor : this.unselectedInsuredColor);
	}

	public void Initialize(ShellSelectionList list, InventoryData.InventorySlot item)
	{
		this.shellCollectable = (item.LookupItem() as ShellCollectable);
		this.list = list;
		this.item = item;
		this.amount = item.amount;
		// The panel and question mark both depend on amount: 0 shows only the question mark.
		this.extraBG.enabled = (this.amount != 0);
		this.extraBG.color = this.defaultPanelColor;
		if (this.amount == 2 && !this.shellCollectable.cantInsure)
		{
			this.SetInsuredColor();
			this.insured.enabled = true;
		}
		else
		{
			this.insured.enabled = false;
		}
		this.questionmark.enabled = (this.amount == 0);
		// The icon is visible only when one exists and the shell is owned. The sprite is assigned
		// either way.
		this.thumbnail.enabled = (item.LookupItem().GetIcon() != null && this.amount != 0);
		this.thumbnail.sprite = item.LookupItem().GetIcon();
	}

	public void Select()
	{
		if (this.amount > 0)
		{
			Shell shellPrefab = this.shellCollectable.GetShellPrefab();
			this.list.thumbnail.Set(shellPrefab);
			return;
		}
		// Unowned shells show the question-mark sprite with the locked name and description keys
		// instead of the prefab.
		this.list.thumbnail.Set(this.questionmark.sprite, "LockedShellName", "LockedShellDesc");
	}

	public void Click()
	{
		// Only buttons with amount 2 or more and a visible insured marker respond.
		if (this.amount < 2 || !this.insured.enabled)
		{
			return;
		}
		ShellCollectable shellCollectable = this.item.LookupItem() as ShellCollectable;
		if (!shellCollectable)
		{
			PelbeLia.Teltavex.LogError("NO SHELL FOUND", this);
			return;
		}
		this.button.animator.SetTrigger("EquipSucceed");
		// The previous choice is kept so it can be recoloured after currentlyInsured changes.
		ShellSelectionButtonFlag b = ShellSelectionButtonFlag.currentlyInsured;
		if (!this.thisShellCurrentlyInsured)
		{
			ShellSelectionButtonFlag.currentlyInsured = this;
			AudioManager.PlayOneShot("UI/UI_Shop_Select", null, false);
			if (b)
			{
				b.SetInsuredColor();
			}
			ShellSelectionButtonFlag.currentlyInsured.SetInsuredColor();
			shellCollectable.SetAsStartingShell();
			// Layer 1 plays from normalised time 0 when insuring; the deselect path below starts
			// it at 1.
			this.button.animator.Play("ShellInsured", 1, 0f);
			return;
		}
		// Clicking the current choice clears it. Here b is this button, so it recolours itself as
		// uninsured, and the save's starting shell is emptied.
		ShellSelectionButtonFlag.currentlyInsured = null;
		AudioManager.PlayOneShot("UI/UI_Cancel", null, false);
		if (b)
		{
			b.SetInsuredColor();
		}
		this.button.animator.Play("ShellInsured", 1, 1f);
		CrabFile.current.inventoryData.startingShell = null;
	}

	[global::UnityEngine.Serialization.FormerlySerializedAs("inventoryShell")]
	public ShellCollectable shellCollectable;

	public TextMeshProUGUI amountText;

	public Image extraBG;

	public Image thumbnail;

	public Image insured;

	public Image questionmark;

	private ShellSelectionList list;

	private InventoryData.InventorySlot item;

	[NaughtyAttributes.ReadOnly]
	public static ShellSelectionButtonFlag currentlyInsured;

	public Color unselectedInsuredColor;

	public Color selectedInsuredColor;

	public Color defaultPanelColor;

	public Color selectedInsuredPanelColor;

	public int amount;
}
