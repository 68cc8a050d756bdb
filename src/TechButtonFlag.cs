/*
 * Button for one umami technique in a menu with two slots, numbered 0 and 1. Initialize shows the
 * technique's icon and one level pip per owned level, and marks the button equipped when either
 * player slot holds it. Select toggles: choosing the technique already in this menu's slot removes
 * it, choosing one not in the other slot assigns it, and choosing one held by the other slot is
 * refused. Every path then refreshes all buttons through the menu's list.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TechButtonFlag : ButtonFlag
{
	public void Initialize(AdaptationCollectable adaptation, TechMenu techMenu)
	{
		this.techMenu = techMenu;
		this.adaptation = adaptation;
		// techMenu is stored before the null check, so an empty button can still refresh the list
		// in Select.
		if (adaptation == null)
		{
			this.thumbnail.enabled = false;
			return;
		}
		this.thumbnail.enabled = (adaptation.GetIcon() != null);
		this.thumbnail.material = adaptation.GetIconMaterial();
		for (int i = 0; i < this.level.Length; i++)
		{
			// Pip i shows when i is below the owned amount; with 3 pips and amount 2, the first
			// two show.
			this.level[i].gameObject.SetActive(i < CrabFile.current.inventoryData[adaptation].amount);
		}
		this.SetEquipped();
		Player.singlePlayer.EquippedUmamiAttack(1 - this.techMenu.slot);
	}

	public void SetEquipped()
	{
		bool flag = (Player.singlePlayer.EquippedUmamiAttack(0) != null && Player.singlePlayer.EquippedUmamiAttack(0) == this.adaptation) || (Player.singlePlayer.EquippedUmamiAttack(1) != null && Player.singlePlayer.EquippedUmamiAttack(1) == this.adaptation);
		// The pop-in plays only when the marker goes from hidden to shown. SetUpdate(true) makes
		// the DOTween tween ignore time scale.
		if (!this.equipped.enabled && flag)
		{
			this.equipped.transform.localScale = Vector3.zero;
			this.equipped.transform.DOScale(Vector3.one, 0.25f).SetUpdate(true).SetEase(Ease.OutBack);
		}
		this.equipped.enabled = flag;
	}

	public void Select()
	{
		if (this.adaptation != null)
		{
			// 1 - slot is the other slot, so slot must be 0 or 1.
			if (Player.singlePlayer.EquippedUmamiAttack(this.techMenu.slot) != null && Player.singlePlayer.EquippedUmamiAttack(this.techMenu.slot) == this.adaptation)
			{
				Player.singlePlayer.TakeOffUmamiTech(this.techMenu.slot);
				AudioManager.PlayOneShot("UI/UI_Stowaway_Fail", null, false);
			}
			else if (Player.singlePlayer.EquippedUmamiAttack(1 - this.techMenu.slot) != this.adaptation)
			{
				this.button.animator.SetTrigger("EquipSucceed");
				Player.singlePlayer.AssignUmamiAttackToSlot(this.adaptation, this.techMenu.slot);
				AudioManager.PlayOneShot("UI/UI_Adaptation_Success", null, false);
			}
			else
			{
				AudioManager.PlayOneShot("UI/UI_Stowaway_Fail", null, false);
			}
		}
		// Runs even for an empty button, so every button's equipped state is redrawn.
		this.techMenu.buttonList.UpdateTechButtons();
	}

	public void SetThumbnail()
	{
		this.techMenu.thumbnail.Set(this.adaptation);
	}

	private TechMenu techMenu;

	public TextMeshProUGUI amountText;

	public Image thumbnail;

	public Image equipped;

	[global::UnityEngine.HideInInspector]
	public AdaptationCollectable adaptation;

	public Image[] level;
}
