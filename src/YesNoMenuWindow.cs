/*
 * Yes/no prompt window. Open sets the text, opens the window and restarts the countdown. The
 * three-argument Open also swaps in one-shot yes and no listeners, removing the pair from the
 * previous such call. With hasTimer on, Update counts whole seconds of unscaled time and answers
 * No once duration is reached.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using NaughtyAttributes;

public class YesNoMenuWindow : MenuWindow
{
    [SerializeField]
    private TextMeshProUGUI prompt;
    public UnityEvent yesEvent = new UnityEvent();
    public UnityEvent NoEvent = new UnityEvent();

    public LocalizedText localText;

    [BoxGroup("Fields")]
    public ButtonFlag yesButton;
    [BoxGroup("Fields")]
    public ButtonFlag noButton;

    [BoxGroup("Timer")]
    public bool hasTimer;
    [BoxGroup("Timer")]
    [EnableIf("hasTimer")]
    public int duration;
    /// <summary>
    /// Static, so elapsedTime and displayTime are shared by every prompt instance.
    /// </summary>
    [BoxGroup("Timer")]
    [EnableIf("hasTimer")]
    public static int elapsedTime;
    float timer;
    public static int displayTime;
    UnityAction lastYesListener;
    UnityAction lastNoListener;

    

    /// <summary>
    /// This overload leaves any listeners from an earlier three-argument Open attached.
    /// </summary>
    public void Open(string text)
    {
        prompt.text = text;
        OpenWithButton();
        elapsedTime = 0;
        timer = Time.unscaledTime;
    }
    public void Open(string text, UnityAction yesEventListener, UnityAction noEventListener)
    {
        prompt.text = text;
        OpenWithButton();
        elapsedTime = 0;
        timer = Time.unscaledTime;
        // Listeners from the previous open are removed before the new ones are added.
        ClearLastListeners();
        if (yesEventListener != null) { yesEvent.AddListener(yesEventListener); }
        if (noEventListener != null) { NoEvent.AddListener(noEventListener); }
        lastYesListener = yesEventListener;
        lastNoListener = noEventListener;

    }

    /// <summary>
    /// Only the listeners added by the last three-argument Open are removed; listeners set in the
    /// inspector stay.
    /// </summary>
    private void ClearLastListeners()
    {
        if (lastYesListener != null) { yesEvent.RemoveListener(lastYesListener); }
        if (lastNoListener != null) { NoEvent.RemoveListener(lastNoListener); }
        lastYesListener = null;
        lastNoListener = null;
    }

    protected override void Update()
    {
        UpdateTime();
        base.Update();
    }
    /// <summary>
    /// At most one tick per frame, once at least one second has passed since the last tick.
    /// displayTime counts down, so a duration of 10 reaches 0 on the tenth tick, when No fires. No
    /// resets elapsedTime, so the countdown starts over if the window stays open.
    /// </summary>
    public void UpdateTime()
    {
        //increment elapsedTime by 1 every second
        if(hasTimer)
        {
            if (Time.unscaledTime - timer >= 1)
            {
                elapsedTime++;
                displayTime = duration - elapsedTime;
                localText.RefreshText();
                if (elapsedTime >= duration)
                {
                    No();
                }
                timer = Time.unscaledTime;
            }
        }
        
    }

    /// <summary>
    /// Resets the shared countdown before invoking the listeners.
    /// </summary>
    public void Yes()
    {
        elapsedTime = 0;
        print("Yes Pressed");
        yesEvent.Invoke();
    }

    public void No()
    {
        elapsedTime = 0;
        print("No Pressed");
        NoEvent.Invoke();
    }

    public void SetYesActive(bool choice)
    {
        yesButton.button.interactable = choice;
    }
    public void SetNoActive(bool choice)
    {
        noButton.button.interactable = choice;
    }
}
