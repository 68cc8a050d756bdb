/*
 * Shows one passenger slot in one of three states (locked, empty or holding a stowaway), and shows
 * a swap prompt while the slot is selected with controller or keyboard. SetIcon records the state
 * that SetThumbnail, OnClick and OnSelect later read.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class PassengerSlotButtonFlag : ButtonFlag, ISelectHandler, IEventSystemHandler, IDeselectHandler
{
	public Image slotIcon;

	public Image lockedSprite;

	public Image emptySprite;

	public Image weight;

	public TextMeshProUGUI sizeText;

	public ProceduralImage[] circles;

	public LocalizedText swapPrompt;

	[ReadOnly]
	public bool locked;

	private StowawayCollectable _collectable;

	public UIThumbnailWindow thumbnail;

	protected override void OnEnable()
	{
		// The prompt starts hidden each time the button is enabled; only selection shows it.
		swapPrompt.gameObject.SetActive(value: false);
		base.OnEnable();
	}

	public void SetIcon(StowawayCollectable collectable, bool locked = false, StowawaySize size = StowawaySize.PlusPlusPlus)
	{
		// Each call first resets to the filled layout, then the locked and empty cases override it
		// and return early.
		this.locked = locked;
		_collectable = collectable;
		bool flag = false;
		if ((bool)collectable)
		{
			flag = collectable.LevelGateCheck();
		}
		slotIcon.enabled = true;
		emptySprite.enabled = false;
		lockedSprite.enabled = false;
		if (locked)
		{
			slotIcon.enabled = false;
			emptySprite.enabled = false;
			lockedSprite.enabled = true;
			if ((bool)label)
			{
				label.text = "";
			}
			weight.enabled = false;
			return;
		}
		if (collectable == null)
		{
			slotIcon.enabled = false;
			emptySprite.enabled = true;
			if ((bool)label)
			{
				label.text = "";
			}
			weight.enabled = false;
			return;
		}
		// Same sizing as the passenger buttons: 0.9 plus 0.1 per size step, with PlusPlusPlus
		// pinned to 1, and a black icon while the level gate check fails.
		float num = 0.9f + (float)collectable.size * 0.1f;
		if (collectable.size == StowawaySize.PlusPlusPlus)
		{
			num = 1f;
		}
		slotIcon.transform.localScale = Vector3.one * num;
		if (flag)
		{
			slotIcon.color = Color.white;
		}
		else
		{
			slotIcon.color = Color.black;
		}
		slotIcon.sprite = collectable.GetIcon();
		weight.enabled = true;
		weight.rectTransform.sizeDelta = new Vector2(25 * collectable.weight, 25f);
		if ((bool)label)
		{
			label.text = LocalizedText.GetText(collectable.GetNameIndex());
		}
	}

	public void SetThumbnail()
	{
		if (locked)
		{
			thumbnail.SetLockedPassenger();
		}
		else
		{
			thumbnail.SetPassengerSlot(_collectable);
		}
	}

	public override void OnClick()
	{
		// Clicks on a locked slot are ignored.
		if (!locked)
		{
			base.OnClick();
		}
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (GUIManager.instance.controllerOrKeyboardInUse)
		{
			swapPrompt.gameObject.SetActive(value: true);
			// A filled slot offers select or remove, an empty one only select.
			swapPrompt.SetIndex(_collectable ? "PROMPT_SELECT_OR_REMOVE" : "PROMPT_SELECT");
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		swapPrompt.gameObject.SetActive(value: false);
	}
}
