/*
 * Wraps a UI Selectable so that selecting it, pointing at it and pushing it fire inspector events
 * and optional sounds. It also keeps a static registry from each Selectable to its flag. Awake
 * registers the flag and hooks a Button's click to OnClick, which plays the push sound and then
 * raises onClick; OnDestroy undoes both. Select sounds are filtered by the frame the flag was
 * enabled on and by a shared frame stamp of the last push sound, so confirm and select sounds do
 * not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonFlag : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
    /// <summary>
    /// Lookup from a Selectable to the flag on the same object, filled in Awake and cleared in
    /// OnDestroy; GetButtonFlagFromSelectable returns null for a Selectable that was never
    /// registered.
    /// </summary>
    public static Dictionary<Selectable, ButtonFlag> SELECTABLETOBUTTONFLAG = new Dictionary<Selectable, ButtonFlag>();
    public Selectable button;
    public UnityEvent onSelect;                                                                         // Called when the button is selected.
    public UnityEvent onClick;                                                                          // Called when the button is pushed.
    public UnityEvent onEnter;                                                                          // Called when the cursor enters the button.
    [BoxGroup("Navigation")] public bool ignoreParentNavigation;
  
    [BoxGroup("Sounds")] public bool playSelectSound;
    [BoxGroup("Sounds")][ShowIf("playSelectSound")] public string selectSound = "";
    [BoxGroup("Sounds")] public bool playPushSound;
    [BoxGroup("Sounds")][ShowIf("playPushSound")] public string pushSound = "";

    [BoxGroup("Label")] public TextMeshProUGUI label;
    [BoxGroup("Label")] public string labelID;

    public bool blockControllerSelect = false;

    /// <summary>
    /// Frame on which the component was last enabled; OnSelect stays silent until more than one
    /// frame has passed since then.
    /// </summary>
    private int frameEnabled;

    /// <summary>
    /// Frame stamp of the latest push sound, shared by every flag, so a select sound right after
    /// any confirm sound is skipped.
    /// </summary>
    public static int lastPlayedConfirmSound;

    protected virtual void Awake()
	{
        button = GetComponent<Selectable>();
        // Without a Selectable the component disables itself, so Update stops running.
        if(button == null)
		{
            enabled = false;
            return;
		}
        if (button is Button)
		{
            (button as Button).onClick.AddListener(OnClick);
        }
        if (SELECTABLETOBUTTONFLAG == null)
        {
            SELECTABLETOBUTTONFLAG = new Dictionary<Selectable, ButtonFlag>();
            return;
        }
        // Only the first flag seen for a Selectable is registered; a later one leaves the existing
        // entry alone.
        if (!SELECTABLETOBUTTONFLAG.ContainsKey(button))
		{
            SELECTABLETOBUTTONFLAG.Add(button, this);

        }
    }

	private void OnDestroy()
	{
        if (button != null)
        {
            // Clears every runtime listener on the Button's click event, including any added by
            // other components, not just OnClick.
            if (button is Button)
            {
                (button as Button).onClick.RemoveAllListeners();
            }
            if (SELECTABLETOBUTTONFLAG.ContainsKey(button))
            {
                SELECTABLETOBUTTONFLAG.Remove(button);

            }
        }
    }

    public static ButtonFlag GetButtonFlagFromSelectable(Selectable s) 
    {
        if(SELECTABLETOBUTTONFLAG.TryGetValue(s, out ButtonFlag flag))
		{
            return flag;
		}
        return null;
    }

    protected virtual void OnEnable()
	{
        frameEnabled = Time.frameCount;
    }

    public virtual void Update()
	{
        // Only flags marked blockControllerSelect refuse controller focus: when the joystick
        // selection lands here while the left mouse button is not held, the selection is rolled
        // back.
        if (!blockControllerSelect) { return; }
		if(GUIManager.instance.joystickSelectedElement == gameObject)
        {
            if (!Input.GetMouseButton(0))
            {
                GUIManager.instance.RollBackSelectedElement();
            }
        }
	}

    // Auto sets the LocalizedText on the button child
    // and gives the GameObject the desired names
    [Button]
    public void AutoSetup()
    {
        LocalizedText localizedText = button.GetComponentInChildren<LocalizedText>();

        // Without a LocalizedText child, the method logs an error and leaves the object names
        // unchanged.
        if (!localizedText)
        {
            Teltavex.LogError("Alex: Button has no LocalizedText script", null);
            return;
        }

        localizedText.SetIndex(labelID);

        button.gameObject.name = "BUTTON_" + localizedText.GetText();
        gameObject.name = "BUTTONFLAG_" + localizedText.GetText();
    }
    public virtual void Initialize() { }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter.Invoke();
        if (playSelectSound)
        {
            // An empty selectSound is replaced by the default, and the default then stays in the
            // field.
            if (string.IsNullOrEmpty(selectSound))
            {
                selectSound = "UI/UI_Scroll_List";
            }
            AudioManager.PlayOneShot(selectSound);
        }
        GUIManager.instance.TryHideControllerSelection();
    }
	/// <summary>
	/// Overload without event data that forwards to the virtual handler with null.
	/// </summary>
	public void OnSelect()
	{
        OnSelect(null);
	}

	public virtual void OnSelect(BaseEventData eventData)
    {
        onSelect.Invoke();
        // Skipped when the left mouse button went down this frame, so a mouse click does not also
        // play the select sound.
        if (playSelectSound && !Input.GetMouseButtonDown(0))
        {
            if (string.IsNullOrEmpty(selectSound))
            {
                selectSound = "UI/UI_Scroll_List";
            }
            // Plays only when a different element held the joystick selection, more than one frame
            // has passed since enabling, and the last push sound is more than five frames old. For
            // example, a push at frame 200 mutes selects through frame 205 and allows one at 206.
            if (GUIManager.instance.joystickSelectedElement != null && GUIManager.instance.joystickSelectedElement != gameObject
                && Time.frameCount - frameEnabled > 1 && lastPlayedConfirmSound < Time.frameCount - 5) {
            AudioManager.PlayOneShot(selectSound);
            }
        }
    }

    public virtual void OnClick()
	{
        OnClick(false);
	}
    /// <summary>
    /// Plays the push sound first unless ignoreSounds is set, then raises onClick.
    /// </summary>
    public virtual void OnClick(bool ignoreSounds)
    {
        if(!ignoreSounds)
		{
            PlayPushSound();
        }
        if (onClick != null)
        {
            onClick.Invoke();
        }
    }
    public void PlayPushSound()
	{
        if (playPushSound)
        {
            if (string.IsNullOrEmpty(pushSound))
            {
                pushSound = "UI/UI_Confirm_Soft";
            }
            AudioManager.PlayOneShot(pushSound);
            // Stamp read by OnSelect to mute select sounds for the next five frames.
            lastPlayedConfirmSound = Time.frameCount;
        }
    }

    /// <summary>
    /// Jitters obj horizontally around its starting x once per fixed update, multiplying the
    /// amplitude by decayRate at each step, then snaps back. For example, power 10 with decayRate
    /// 0.9 gives offsets within ±9, ±8.1, ±7.29 and so on until the duration runs out.
    /// </summary>
    public IEnumerator ShakeXRoutine(float duration, int power, float decayRate, RectTransform obj)
	{
        float startX = obj.position.x;
        float time = duration;
        float pow = power;
        // The check uses >=, so at least one jitter step runs even with a duration of zero.
        while(time >= 0)
		{
            time -= Time.deltaTime;
            pow *= decayRate;
            obj.position = new Vector3(startX + Random.Range(-pow, pow), obj.position.y, obj.position.z);

            yield return new WaitForFixedUpdate();
        }

        obj.position = new Vector3(startX, obj.position.y, obj.position.z);
        yield return null;
    }
}
