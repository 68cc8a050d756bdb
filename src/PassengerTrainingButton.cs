/*
 * One node in a tree of training buttons; buying one reveals up to two follow-on buttons, nextA
 * and nextB. Purchase succeeds only when CanAfford is true, and in this code that means god mode
 * is on. Afterwards the icon switches to the unlocked sprite, the neighbours become visible and
 * the parent menu refreshes every button's cost.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PassengerTrainingButton : ButtonFlag
{
	public void SetUnlocked(bool status)
	{
		base.gameObject.SetActive(status);
		// Hiding a button also clears its purchased and unlocked flags. Showing it leaves them as
		// they were.
		if (!status)
		{
			this.isPurchased = false;
			this.isUnlocked = false;
		}
		this.costParent.gameObject.SetActive(status);
	}

	public void Purchase()
	{
		// A bought button ignores further purchases, so its neighbours are unlocked only once.
		if (this.isPurchased)
		{
			return;
		}
		if (this.CanAfford())
		{
			this.SetPurchase(true);
		}
		// The description and cost refresh run even when the purchase fails, so the selected entry
		// is still shown.
		this.Select();
		base.GetComponentInParent<Menu_PassengerTraining>().RefreshButtonCosts();
	}

	public void RefreshCost()
	{
		if (this.isPurchased)
		{
			this.costParent.gameObject.SetActive(false);
			return;
		}
		this.costParent.gameObject.SetActive(true);
	}

	public void Select()
	{
		this.uiWindow.Set(this.data);
		this.uiWindow.description.text = this.data.description;
		this.uiWindow.displayName.text = this.data.displayName;
	}

	[NaughtyAttributes.Button(null, NaughtyAttributes.EButtonEnableMode.Always)]
	public bool CanAfford()
	{
		return GameManager.instance.IsGodMode();
	}

	public void SetPurchase(bool status)
	{
		if (status)
		{
			// A hidden button is shown before it is marked as bought.
			if (!this.button.IsActive())
			{
				this.SetUnlocked(true);
			}
			this.icon.sprite = this.locked;
			this.icon.sprite = this.unlocked;
			this.UnlockNeighbors(this.nextA, this.nextB);
			this.isPurchased = status;
			return;
		}
		this.icon.sprite = this.locked;
	}

	public void EnableButton()
	{
		base.gameObject.SetActive(true);
	}

	public void UnlockNeighbors(PassengerTrainingButton a, PassengerTrainingButton b)
	{
		if (a)
		{
			a.SetUnlocked(true);
		}
		if (b)
		{
			b.SetUnlocked(true);
		}
	}

	public PassengerTrainingButton nextA;

	public PassengerTrainingButton nextB;

	public UIThumbnailWindow uiWindow;

	public PassengerTrainingMenuData data;

	public Image icon;

	public Sprite locked;

	public Sprite unlocked;

	public bool isPurchased;

	public bool isUnlocked;

	public Transform costParent;

	public TextMeshProUGUI cost;
}
