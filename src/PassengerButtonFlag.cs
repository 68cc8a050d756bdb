/*
 * One button in the passenger menu for a stowaway held in inventory, equipping it into the menu's
 * current slot. Initialize fills the visuals from the inventory slot, or blanks them when that
 * slot is null. Select checks carrying weight, then equips, swaps or unequips through
 * PassengerManager and refreshes the menu's button list, or else plays the failure feedback.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PassengerButtonFlag : ButtonFlag
{
	[BoxGroup("Sounds")]
	public string equipSucceedSound;

	[BoxGroup("Sounds")]
	public string equipFailSound;

	private PassengerMenu menu;

	[HideInInspector]
	public InventoryData.InventorySlot inventoryStowaway;

	private StowawayCollectable stowawayCollectable;

	public TextMeshProUGUI amountText;

	public Image thumbnail;

	public Image weight;

	public Color defaultColor;

	public Color notSelectableColor;

	public Image equipped;

	/// <summary>
	/// An equipped stowaway can always be toggled off. Otherwise the new weight plus the current
	/// load, minus this slot's occupant if any, must fit the carry limit indexed by the
	/// StowawayTraining amount, e.g. load 5, occupant 2 and new 3 gives 6.
	/// </summary>
	public bool canBeSelected
	{
		get
		{
			if (IsEquipped())
			{
				return true;
			}
			if ((bool)PassengerManager.instance.activeStowaways[menu.slot])
			{
				return stowawayCollectable.weight + PassengerManager.instance.currentWeight - PassengerManager.instance.activeStowaways[menu.slot].weight <= Player.singlePlayer.stats.stowawayCarryLimit[CrabFile.current.inventoryData["StowawayTraining"].amount];
			}
			return stowawayCollectable.weight + PassengerManager.instance.currentWeight <= Player.singlePlayer.stats.stowawayCarryLimit[CrabFile.current.inventoryData["StowawayTraining"].amount];
		}
	}

	public void Initialize(InventoryData.InventorySlot inventoryStowaway, PassengerMenu menu)
	{
		this.menu = menu;
		this.inventoryStowaway = inventoryStowaway;
		if (inventoryStowaway == null)
		{
			amountText.enabled = false;
			thumbnail.enabled = false;
			weight.enabled = false;
			return;
		}
		stowawayCollectable = (StowawayCollectable)inventoryStowaway.LookupItem();
		base.gameObject.name = stowawayCollectable.displayName;
		LocalizedText.GetText(stowawayCollectable.GetNameIndex());
		amountText.text = inventoryStowaway.amount + "";
		thumbnail.enabled = inventoryStowaway.LookupItem().GetIcon() != null;
		thumbnail.sprite = inventoryStowaway.LookupItem().GetIcon();
		if (stowawayCollectable.LevelGateCheck())
		{
			thumbnail.color = Color.white;
		}
		else
		{
			thumbnail.color = Color.black;
		}
		// Scale grows by 0.1 per size step from 0.9, e.g. size value 2 gives 1.1; PlusPlusPlus is
		// pinned to 1.
		float num = 0.9f + (float)stowawayCollectable.size * 0.1f;
		if (stowawayCollectable.size == StowawaySize.PlusPlusPlus)
		{
			num = 1f;
		}
		thumbnail.transform.localScale = Vector3.one * num;
		weight.enabled = true;
		// The weight bar is 25 units wide per weight point, e.g. weight 3 gives 75 by 25.
		weight.rectTransform.sizeDelta = new Vector2(25 * stowawayCollectable.weight, 25f);
		SetEquipped(animate: false);
	}

	public void SetEquipped(bool animate = true)
	{
		if (inventoryStowaway != null)
		{
			bool flag = IsEquipped();
			// The pop-in plays only when the mark goes from hidden to shown; independent update
			// keeps the tween running while Time.timeScale is zero.
			if (!equipped.enabled && flag)
			{
				if (animate)
				{
					equipped.transform.localScale = Vector3.zero;
					Tweener obj = equipped.transform.DOScale(Vector3.one, 0.25f);
					obj.SetUpdate(isIndependentUpdate: true);
					obj.SetEase(Ease.OutBack);
				}
				else
				{
					equipped.transform.localScale = Vector3.one;
				}
			}
			equipped.enabled = flag;
			amountText.text = inventoryStowaway.amount.ToString();
		}
	}

	private bool IsEquipped()
	{
		return PassengerManager.instance.activeStowaways[menu.slot] == stowawayCollectable;
	}

	public void Select()
	{
		if (canBeSelected)
		{
			SelectSucceed();
		}
		else
		{
			SelectFailed();
		}
	}

	public void SelectSucceed()
	{
		if (inventoryStowaway == null)
		{
			return;
		}
		// Selecting the already equipped stowaway sends it back to inventory, with the fail sound
		// as feedback.
		if (IsEquipped())
		{
			PassengerManager.instance.SetPassengerToInventory(menu.slot);
			menu.buttonList.UpdateStowawayButtons();
			AudioManager.PlayOneShot(equipFailSound);
			return;
		}
		if (CrabFile.current.inventoryData[stowawayCollectable.name].amount <= 0)
		{
			SelectFailed(becauseHasNone: true);
			return;
		}
		// An occupant is returned to inventory before the new passenger is equipped into the same
		// slot.
		if ((bool)PassengerManager.instance.activeStowaways[menu.slot])
		{
			PassengerManager.instance.SetPassengerToInventory(menu.slot);
		}
		AudioManager.PlayOneShot(equipSucceedSound);
		PassengerManager.instance.EquipPassenger(stowawayCollectable, menu.slot);
		SetThumbnail();
		menu.buttonList.UpdateStowawayButtons();
		button.animator.SetTrigger("EquipSucceed");
	}

	public void SelectFailed(bool becauseHasNone = false)
	{
		button.animator.SetTrigger("EquipFail");
		AudioManager.PlayOneShot(equipFailSound);
		// Only a weight failure flashes the counter with this stowaway's weight.
		if (!becauseHasNone)
		{
			menu.counter.FlashRed(stowawayCollectable.weight);
		}
		Debug.Log("No you cannot equip that passenger. they too beeg.");
	}

	public void SetThumbnail()
	{
		menu.thumbnail.Set(inventoryStowaway.LookupItem());
	}
}
