/*
 * Manages one UI window's open and close cycle under the global GUIManager. Opening marks the
 * window active, can reparent it into the shared window container, puts it on top, plays a sound,
 * runs the animator or fade and scale open routine on GUIManager, fires events and chooses a
 * selection. Each frame Update counts frames spent on top, and after more than one it reads the
 * cancel button to close. Closing runs the close routine, after which FinishClosing either hides
 * and reparents a persistent window or destroys a non-persistent one, and GUIManager reorders the
 * windows.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using NaughtyAttributes;
using DG.Tweening;

public class MenuWindow : MonoBehaviour 
{
	[BoxGroup("Menu Window")]
	public string displayName;
	[BoxGroup("Menu Window")]
	public Canvas canvas;
    [BoxGroup("Window attributes")]
	public bool isPersistentWindow;
    [BoxGroup("Window attributes")]
    public bool preventManualClosing;
    [BoxGroup("Menu Window")]
    [ReadOnly][SerializeField]
    public bool windowActive;
    [BoxGroup("Window attributes")]
    public bool pauseWhileOpen;
    [BoxGroup("Window attributes")]
    public bool blockInputWhileOpen;
    [BoxGroup("Window attributes")]
    public bool blockPreviousWindowClosing;
    [BoxGroup("Window attributes")]
    public bool hideUIWhileOpen;
    [BoxGroup("Window attributes")]
    public bool showMouseWhileOpen;
    [BoxGroup("Window attributes")]
    public bool hideOtherWindowsWhileOpen;
    [BoxGroup("Window attributes")]
    public bool hideOtherWindowsWhileOpenFORCED;
    [BoxGroup("Window attributes")]
    public bool preventHidingFromOtherWindows;
    [BoxGroup("Window attributes")]

    public bool useWindowContainer;

    /// <summary>
    /// Drives ShowIf on the fade fields so they appear only once a CanvasGroup is assigned.
    /// </summary>
    bool showCanvasGroup { get { return canvasGroup != null; } }
    [BoxGroup("Window attributes")]
    [ShowIf("hideOtherWindowsWhileOpen")]
    public bool zeroOutWindowedPos = true;

    [BoxGroup("Window attributes")]
    public bool showMicroplastics;
    [BoxGroup("Window attributes")]
    public bool showUmamiCrystals;

    [BoxGroup("Window attributes")]
    public bool forceSelectOnClose;

	[BoxGroup("Juice")]
	public string openAnimation;
	[BoxGroup("Juice")]
	public string closeAnimation;
    [BoxGroup("Juice")]
	public CanvasGroup canvasGroup;
    [BoxGroup("Juice")]
	[ShowIf("showCanvasGroup")]
	public bool canvasFadeIn;
    [BoxGroup("Juice")]
	[ShowIf("showCanvasGroup")]
	public bool canvasFadeOut;
    [BoxGroup("Juice")]
	[ShowIf("showCanvasGroup")]
	public float canvasFadeInTime = 0.5f;
    [BoxGroup("Juice")]
	[ShowIf("showCanvasGroup")]
	public float canvasFadeOutTime = 0.5f;
    [BoxGroup("Juice")]
	[ShowIf("showCanvasGroup")]
	public float canvasScaleInSize = 0.8f;
    [BoxGroup("Juice")]
	[ShowIf("showCanvasGroup")]
	public float canvasScaleOutSize = 1.1f;

    protected Animator animator;


	protected bool hidAtStart;

	Transform originalParent;

    [BoxGroup("Events")]
    public UnityEvent OnWindowOpened;
    [BoxGroup("Events")]
    public UnityEvent OnWindowCancelled;

    [UnityEngine.SerializeField, HideInInspector]
    public GameObject previousSelectedObject;

    [BoxGroup("Sounds")]
    public string openSound;
    [BoxGroup("Sounds")]
    public string closeSound;
    [BoxGroup("Sounds")]
    public bool playCloseSound = true;

    public MenuWindow previousWindow;

    [SerializeField]
    [HideIf("hasStartingElement")]
    Selectable _startingSelectedObject;

    [HideIf("hasStartingSelectable")]
    public MenuElement startingSelectedElement;
    public bool tryClickStartingSelectedObject;

    [BoxGroup("Extra nonsense")]
    public bool doNotSelectOnOpen;

    /// <summary>
    /// True when a different window is on top and has blockPreviousWindowClosing set; closePressed
    /// then ignores cancel.
    /// </summary>
    public bool closingBlockedByOtherWindow
    {
        get { return GUIManager.instance.windowOnTop && GUIManager.instance.windowOnTop != this && GUIManager.instance.windowOnTop.blockPreviousWindowClosing; }
    }

    protected virtual void Awake()
    {
        Init();
    }

    [Button]
    public void SetInactive()
    {
        windowActive = false;
    }

    [Button]
	protected virtual void Init()
	{
		if(!canvas)
		{
			canvas = GetComponent<Canvas>();
		}

		if(!animator)
		{
			animator = GetComponent<Animator>();
		}
		// Persistent windows are hidden only once; hidAtStart stops a later Init from hiding them
		// again.
		if(isPersistentWindow && !hidAtStart)
		{
			hidAtStart = true;
			SetEnabled(false);
		}
	}

    public bool hasStartingSelectable
    {
        get
        {
            return _startingSelectedObject != null;
        }
    }
    public bool hasStartingElement
    {
        get
        {
            return startingSelectedElement != null;
        }
    }
    public void SelectPreviousObject()
    {
        if(previousSelectedObject != null)
        {
            GUIManager.instance.SetSelectedObject(previousSelectedObject);
        }
    }

    [BoxGroup("Extra nonsense")]
	public bool rememberPreviousSelection = true;
    /// <summary>
    /// Selection priority is the remembered object if it is still active and has a Selectable, then
    /// the starting element's choice, then the serialized selectable, then the first Selectable
    /// child, and otherwise null.
    /// </summary>
    public Selectable GetStartingSelectedObject()
    {
        if(rememberPreviousSelection && previousSelectedObject != null && previousSelectedObject.activeInHierarchy)
        {
            var test = previousSelectedObject.GetComponent<Selectable>();
            if (test)
            {
                return test;
            }
        }

        if (startingSelectedElement != null)
        {
            return startingSelectedElement.Select();
        }
        if (_startingSelectedObject)
        {
            return _startingSelectedObject;
        }

        var t = GetComponentInChildren<Selectable>();
        if (t) { return t; }

        return null;
    }

    public void SetStartingSelectedObject(Selectable choice)
    {
        _startingSelectedObject = choice;
    }

    public bool isOnTop => GUIManager.instance.windowOnTop == this;

    public void SetEnabled(bool enabled)
	{
		// hidAtStart is set even when enabling, so every later OpenWindow call also reactivates
		// the object.
		hidAtStart = true;
        if (gameObject)
        {
            gameObject.SetActive(enabled);
        }
	}

    /// <summary>
    /// Input starts on the second consecutive frame on top: Update increments the counter before
    /// this check, so it reads 1 on the first frame and 2 on the next, which means a press from the
    /// frame the window came up is not handled here.
    /// </summary>
    public bool inputEnabled
    {
        get
        {
            return framesSpentOnTop > 1 && windowActive;
        }
    }

    protected virtual MenuWindow OpenWindow()
	{
		if (isPersistentWindow)
		{
			SetEnabled(true);
		}

        // hidAtStart is set by Init for persistent windows and by any SetEnabled call, so a hidden
        // window is reactivated before use.
        if (hidAtStart)
        {
            SetEnabled(true);
        }

        windowActive = true;

		// The original parent is captured only the first time, so repeated opens do not overwrite
		// it with the container; FinishClosing restores it for persistent windows.
		if (hideOtherWindowsWhileOpen || useWindowContainer)
		{
			if (!originalParent)
			{
				originalParent = transform.parent;
			}
			transform.SetParent(GUIManager.instance.windowContainer, true);
			if (zeroOutWindowedPos) { transform.localPosition = Vector3.zero; }
            transform.localScale = new Vector3(1, 1, 1);


        }

		// windowActive was just set to true, so PutOnTop only reorders here and does not reopen
		// the window.
		PutOnTop();
		PlayOpenSound();

		// The open routine runs on GUIManager, so it is not stopped if this object is deactivated.
		GUIManager.instance.StartCoroutine(OpenRoutine());

		GameManager.events.TriggerWindowOpened(this);
		OnWindowOpened?.Invoke();

        if (!doNotSelectOnOpen)
        {
            InitializeSelection();
        }

		closing = false;
		return this;
	}

    [Button]
    public void OpenWithButton()
    {
        if (showMouseWhileOpen) { Util.Runin2Frames(GameManager.instance.UpdateMouseState); }
        OpenWindow();
    }

    public MenuWindow Open()
    {
        if(showMouseWhileOpen) { Util.Runin2Frames(GameManager.instance.UpdateMouseState); }
        return OpenWindow();
    }

	void PlayOpenSound()
	{
		if (!string.IsNullOrEmpty(openSound))
		{
			AudioManager.PlayOneShot(openSound, null, true);
		}
	}

	void PlayCloseSound()
	{
        if (playCloseSound)
        {
            if (!string.IsNullOrEmpty(closeSound))
            {
                AudioManager.PlayOneShot(closeSound, null, true);
            }
            else
            {
                AudioManager.PlayOneShot("UI/UI_Menu_Close", null, true);
            }
        }
	}

	/// <summary>
	/// Called on an inactive window, this opens it fully through OpenWithButton, which calls
	/// PutOnTop again with windowActive now true.
	/// </summary>
	public void PutOnTop()
	{
		GUIManager.instance.PutWindowOnTop(this);
		if(!windowActive)
		{
            OpenWithButton();
		}
	}

	public void InitializeSelection()
	{
        var startingSelected = GetStartingSelectedObject();

		// Passing null clears the current selection when no selectable is found.
		GUIManager.instance.SetSelectedObject(startingSelected ? startingSelected.gameObject : null);
		if(startingSelected)
		{
			var b = startingSelected.GetComponent<ButtonFlag>();
			if(b)
			{
				// A ButtonFlag on the chosen object is either clicked at once or only told it was
				// selected, depending on tryClickStartingSelectedObject.
				if(tryClickStartingSelectedObject)
				{
					b.OnClick(true);
				}
				else
				{
					b.OnSelect();
				}
			}
		}
	}

	protected virtual void Update()
	{
		if (Application.isPlaying)
		{
            UpdateTopStatus();
			if (inputEnabled)
            {
                UpdateInput();
                UpdatePreviousSelectedObject();
            }
        }
	}

    protected virtual void UpdatePreviousSelectedObject()
    {
        previousSelectedObject = GUIManager.instance.eventSystem.currentSelectedGameObject;
    }

    [SerializeField]
    [ReadOnly]
    protected int framesSpentOnTop;

    /// <summary>
    /// The counter resets to 0 whenever the window is inactive or covered, so inputEnabled waits
    /// again after the window returns to the top.
    /// </summary>
    protected void UpdateTopStatus()
    {
        if (isOnTop && windowActive)
        {
            framesSpentOnTop++;    
        } else
        {
            framesSpentOnTop = 0;
        }
    }

    protected virtual void UpdateInput()
	{
        UpdateClose();
	}

    protected bool closing;

    /// <summary>
    /// closing prevents a second close while the close routine is running; OpenWindow clears it.
    /// </summary>
    protected virtual void UpdateClose()
    {
        if (!closing && closePressed)
        {
            // Only a persistent previous window is reopened, and it is reopened before this one
            // closes.
            TryOpenPrevious();
            Close(true);
        }
    }

    protected virtual bool closePressed
    {
        get
        {
            if (preventManualClosing)
            {
                return false;
            }
            if (closingBlockedByOtherWindow) { return false; }
            return GUIManager.uiInputPlayer.GetButtonDown("UICancel");
        }
    }

    public IEnumerator OpenRoutine()
	{
		yield return CustomOpenRoutine();
	}

    public float menuCloseTime;

	protected virtual IEnumerator CustomOpenRoutine()
	{
		if (animator && !string.IsNullOrEmpty(openAnimation))
		{
			animator.Play(openAnimation);
		}

		if (canvasGroup && canvasFadeIn)
		{
            // A scale of 1 skips the scale tween; otherwise the group grows from canvasScaleInSize
            // to 1 over the fade time. SetUpdate(true) makes the tweens run on unscaled time, so
            // they still play while the game is paused.
            if(canvasScaleInSize != 1)
            {
                canvasGroup.transform.localScale = Vector3.one * canvasScaleInSize;
                canvasGroup.transform.DOScale(1, canvasFadeInTime).SetEase(Ease.InOutCubic).SetUpdate(true);
            }
            canvasGroup.alpha = 0;
			var t = canvasGroup.DOFade(1, canvasFadeInTime).SetEase(Ease.InOutCubic).SetUpdate(true);
            // Interaction stays off until the fade finishes.
            canvasGroup.interactable = false;
            yield return t.WaitForCompletion();
            canvasGroup.interactable = true;
        }

        yield return null;
	}

    public void Close()
    {
        Close(false);
    }

    public void CloseAndCancel()
    {
        Close(true);
    }

    /// <summary>
    /// The close sound plays only for an active window, but OnWindowCancelled, the closed event and
    /// the close routine run on every call, even if the window is already closed.
    /// </summary>
    public void Close(bool viaCancelInput)
    {
        closing = true;
        if (windowActive)
        {
            PlayCloseSound();
        }
        OnWindowCancelled?.Invoke();

        GameManager.events.TriggerWindowClosed(this);
        GUIManager.instance.StartCoroutine(CloseRoutine());

    }

    /// <summary>
    /// Skips the sound, events and animation, finishes at once and reorders the windows.
    /// </summary>
    public void ForceClose()
    {
        FinishClosing();
        previousSelectedObject = null;

        GUIManager.instance.RefreshWindowOrdering(forceSelectOnClose);
    }

    public void TryOpenPrevious()
    {
        if (previousWindow && previousWindow.isPersistentWindow)
        {
            previousWindow.Open();
        }
    }

    protected IEnumerator CloseRoutine()
	{
        yield return CustomCloseRoutine();
		// The base custom routine already calls FinishClosing, which clears windowActive, so this
		// call runs only when an override left the window active; the this check covers an object
		// that was already destroyed.
		if (this && windowActive)
		{
			FinishClosing();
		}

        previousSelectedObject = null;

        GUIManager.instance.RefreshWindowOrdering(forceSelectOnClose);
	}

	/// <summary>
	/// The close animation is started but not waited for; only the canvas fade is awaited before
	/// FinishClosing.
	/// </summary>
	protected virtual IEnumerator CustomCloseRoutine()
	{
		if (animator && !string.IsNullOrEmpty(closeAnimation))
		{
			animator.Play(closeAnimation);
		}

		if (canvasGroup && canvasFadeOut)
		{
			canvasGroup.interactable = false;
            if (canvasScaleOutSize != 1)
            {
                canvasGroup.transform.localScale = Vector3.one;
                canvasGroup.transform.DOScale(canvasScaleOutSize, canvasFadeInTime).SetEase(Ease.InOutCubic).SetUpdate(true);
            }
            canvasGroup.alpha = 1;
            var t = canvasGroup.DOFade(0, canvasFadeOutTime).SetEase(Ease.InOutCubic).SetUpdate(true);
            yield return t.WaitForCompletion();
        }

		FinishClosing();

        yield return null;
	}

    /// <summary>
    /// Overridable so a subclass can destroy a different root than this GameObject.
    /// </summary>
    protected virtual GameObject baseObject
    {
        get
        {
            return gameObject;
        }
    }

	/// <summary>
	/// Persistent windows go back to their original parent and are deactivated for reuse; other
	/// windows are destroyed immediately, so nothing on them may run after this call.
	/// </summary>
	protected virtual void FinishClosing()
	{
        windowActive = false;
        previousSelectedObject = null;

        if (isPersistentWindow)
		{
            if (originalParent)
            {
                transform.SetParent(originalParent, true);
            }
            SetEnabled(false);
        } else
        {
            PelbeLia.Teltavex.LogError("Destroying immediate", null);
            DestroyImmediate(baseObject);
        }

        if (showMouseWhileOpen) { Util.Runin2Frames(GameManager.instance.UpdateMouseState); }
    }

    public void RunDialogue(string index)
    {
        GameManager.instance.StartCoroutine(RunDialogueRoutine(index));
    }

    /// <summary>
    /// Hides the window while a dialogue scene plays, polling DialogueManager each frame, then
    /// shows it again, raises the opened event and restores the selection one frame later. It runs
    /// on GameManager because a coroutine on this object would stop when SetEnabled(false)
    /// deactivates it.
    /// </summary>
    IEnumerator RunDialogueRoutine(string index)
    {
        SetEnabled(false);
        DialogueManager.instance.StartChatter(index);
        yield return null;

        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }

        SetEnabled(true);
        GameManager.events.TriggerWindowOpened(this);

        yield return null;
        InitializeSelection();
    }
}
