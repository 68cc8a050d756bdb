/*
 * Button for one equipped technique slot. SetIcon shows the technique's material and localised
 * name, or the empty sprite when there is no technique or it has the EmptyTechniqueName
 * placeholder name. While it is selected with a controller or keyboard it shows a swap prompt,
 * whose key depends on whether the slot holds data. The prompt is hidden on enable and on
 * deselect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TechSlotButtonFlag : ButtonFlag, ISelectHandler, IEventSystemHandler, IDeselectHandler
{
	protected override void OnEnable()
	{
		// Hidden before the base enable so a prompt from an earlier selection does not stay
		// visible.
		this.swapPrompt.gameObject.SetActive(false);
		base.OnEnable();
	}

	public void SetIcon(AdaptationCollectable data)
	{
		// data is stored before the empty check, so SetThumbnail also works for an empty slot.
		this.data = data;
		this.slotIcon.enabled = true;
		if (data == null || data.name == InventoryData.EmptyTechniqueName)
		{
			this.slotIcon.enabled = false;
			this.emptySprite.enabled = true;
			return;
		}
		this.slotIcon.enabled = true;
		this.emptySprite.enabled = false;
		if (this.label)
		{
			this.label.text = LocalizedText.GetText(data.GetNameIndex(), true);
		}
		this.slotIcon.material = data.GetIconMaterial();
		if (this.label)
		{
			this.label.text = LocalizedText.GetText(data.GetNameIndex(), true);
		}
	}

	public void SetThumbnail()
	{
		this.thumbnail.Set(this.data);
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (GUIManager.instance.controllerOrKeyboardInUse)
		{
			this.swapPrompt.gameObject.SetActive(true);
			// Unity object truthiness: a null or destroyed data gives the select-only prompt. The
			// empty placeholder still counts as data and gets the select-or-remove prompt.
			this.swapPrompt.SetIndex(this.data ? "PROMPT_SELECT_OR_REMOVE" : "PROMPT_SELECT");
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		this.swapPrompt.gameObject.SetActive(false);
	}

	public Image slotIcon;

	public Image lockedSprite;

	public Image emptySprite;

	public LocalizedText swapPrompt;

	[NaughtyAttributes.ReadOnly]
	public AdaptationCollectable data;

	public UIThumbnailWindow thumbnail;
}
