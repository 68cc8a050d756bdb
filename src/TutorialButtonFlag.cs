/*
 * A tutorial list entry set up through Init with its tutorial index, owning panel and localization
 * key. Keyboard or controller selection passes the index and this button's sibling position to the
 * panel. Pointer enter passes only the index.
 */
using UnityEngine;

using UnityEngine.UI;


using TMPro;

using UnityEngine.Events;

using UnityEngine.EventSystems;



public class TutorialButtonFlag : ButtonFlag, ISelectHandler, IEventSystemHandler, IPointerEnterHandler
{	
	
	private int index;

	private TutorialPanel panel;

    public LocalizedText localizedText;

    /// <summary>
    /// Each call adds new listeners, so calling Init twice on one button makes each event call the
    /// panel twice.
    /// </summary>
    public void Init(int index, TutorialPanel panel, string locIndex)
	{
		this.index = index;
		this.panel = panel;
		onSelect.AddListener(new UnityAction(this.SetTutorialSelect));
        onEnter.AddListener(new UnityAction(this.SetTutorialEnter));
		localizedText.SetIndex(locIndex);
	}


	private void SetTutorialSelect()
	{
		this.panel.SetTutorial(index, this.transform.GetSiblingIndex());
	}

    private void SetTutorialEnter()
    {
        this.panel.SetTutorial(index);
    }
}
