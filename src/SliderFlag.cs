/*
 * Plays UI sounds when a slider's value changes or when it gains selection. Both sounds stay
 * silent until at least two frames after the slider was enabled.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Events;

using UnityEngine.EventSystems;



public class SliderFlag : MonoBehaviour, ISelectHandler, IEventSystemHandler
{
	public string selectSound;
	public string changeSound;
	private Slider slider;
	private int frameEnabled;

	private void OnEnable()
	{
		this.frameEnabled = Time.frameCount;
	}

	public void OnValueChanged(float f)
	{
		// For example, if the slider is enabled at frame 100, changes at frames 100 and 101 are
		// silent and a change at frame 102 plays.
		if (Time.frameCount - this.frameEnabled > 1)
		{
			AudioManager.PlayOneShot(this.changeSound);
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (string.IsNullOrEmpty(this.selectSound))
		{
			this.selectSound = "UI/UI_Scroll_Slider";
		}
		// The select sound plays only when joystick focus was already on another element, not on
		// the first focus.
		if (GUIManager.instance.joystickSelectedElement != null && GUIManager.instance.joystickSelectedElement != this && Time.frameCount - this.frameEnabled > 1)
		{
			AudioManager.PlayOneShot(this.selectSound);
		}
	}
}
