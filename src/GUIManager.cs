using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Root of the UI. Keeps the stack of open MenuWindows (last opened on top), runs the fade loaders,
/// tracks the selected element and the input device in use, and shows the screen-wide effects.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public static GUIManager instance;

    /// <summary>
    /// Rewired player 0, the same player the gameplay input reads.
    /// </summary>
    public static Rewired.Player uiInputPlayer => ReInput.players.GetPlayer(0);

    [BoxGroup("Managers")]
    public HUDManager HUD;
    [BoxGroup("Managers")]
    public DialogueManager dialogue;
    [BoxGroup("Managers")]
    public FishingUI fishingUI;
    [BoxGroup("Managers")]
    public PauseMenuManager pauseMenu;
    [BoxGroup("Managers")]
    public MSSMenuManager MSSMenuManager;
    [BoxGroup("Managers")]
    public ContextPrompt contextPrompt;
    [BoxGroup("Managers")]
    public GodmodeReadout godmodeUI;
    [BoxGroup("Managers")]
    public EventSystem eventSystem;

    [BoxGroup("Windows")]
    public Transform windowContainer;
    [BoxGroup("Windows")]
    public TutorialPopup tutorialPopup;
    [BoxGroup("Windows")]
    public TutorialPopup tutorialPopupMini;
    [BoxGroup("Windows")]
    public TutorialPopup tutorialPopupAssist;
    [BoxGroup("Windows")]
    public TutorialPopup tutorialPopupMovie;

    [BoxGroup("Loaders")]
    public LoadingScreen blackFadeLoader;
    [BoxGroup("Loaders")]
    public LoadingScreen blackFadeLoaderText;
    [BoxGroup("Loaders")]
    public LoadingScreen blackFadeLoaderIllustrated;

    [BoxGroup("Screen")]
    public Animator hurtBorder;
    [BoxGroup("Screen")]
    public PostProcessVolume waterPP;
    [BoxGroup("Screen")]
    public Camera PlayerPuppetCamera;
    [BoxGroup("Screen")]
    public GameObject playerPuppetRenderer;
    [BoxGroup("Screen")]
    [SerializeField]
    GameObject blackout;
    [BoxGroup("Screen")]
    [SerializeField]
    Animator bannerAnimator;
    [BoxGroup("Screen")]
    [SerializeField]
    TextMeshProUGUI subtitle;
    [BoxGroup("Screen")]
    [SerializeField]
    Image glideMeter;
    [BoxGroup("Screen")]
    [SerializeField]
    Animator glideMeterAnimator;
    [BoxGroup("Screen")]
    [SerializeField]
    GameObject cutsceneVideo;

    [BoxGroup("Curves")]
    public AnimationCurve scaleUpCurve;
    [BoxGroup("Curves")]
    public AnimationCurve umamiScaleUpCurve;
    [BoxGroup("Curves")]
    public AnimationCurve umamiScaleDownCurve;
    [BoxGroup("Curves")]
    public AnimationCurve pulseCurve;

    /// <summary>
    /// Unscaled time at which a loader last finished; LoadingScreen stamps it.
    /// </summary>
    [NonSerialized]
    public float lastLoaded = float.NegativeInfinity;

    const float recentLoadTime = 1f;
    const float recentWindowTime = 0.2f;

    readonly List<MenuWindow> openWindows = new List<MenuWindow>();
    readonly List<LoadingScreen> activeLoaders = new List<LoadingScreen>();
    MenuWindow lastTopWindow;
    float lastWindowClosed = float.NegativeInfinity;
    bool blackedOut;
    bool hudEnabled = true;
    bool noClipMode;
    bool _cutsceneMode;
    GameObject previousSelectedElement;
    Controller lastActiveController;

    public bool allUIHidden { get; private set; }

    public bool controllerInUse { get; private set; }

    /// <summary>
    /// False only once the mouse was the last device used.
    /// </summary>
    public bool controllerOrKeyboardInUse { get; private set; } = true;

    /// <summary>
    /// The element the keyboard or controller selection is on, as last given to SetSelectedObject
    /// or seen on the EventSystem.
    /// </summary>
    public GameObject joystickSelectedElement { get; private set; }

    public bool cutsceneMode
    {
        get { return _cutsceneMode; }
        set
        {
            _cutsceneMode = value;
            UpdateHUDVisibility();
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Init();
    }

    void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    /// <summary>
    /// Also run when returning to the title, so every window closes and the screen effects clear.
    /// </summary>
    [Button]
    public void Init()
    {
        DontDestroyOnLoad(gameObject);
        CloseAllWindows();
        allUIHidden = false;
        hudEnabled = true;
        noClipMode = false;
        _cutsceneMode = false;
        Blackout(false);
        DisplaySubtitle("");
        CancelVideo();
        Reset();
    }

    /// <summary>
    /// Clears what a death leaves on screen, before the player respawns.
    /// </summary>
    public void Reset()
    {
        if (hurtBorder)
        {
            hurtBorder.SetBool("LowHealth", false);
        }
        SetGlideMeter(0, false);
        if (HUD)
        {
            HUD.ResetHUD();
        }
        UpdateHUDVisibility();
    }

    void Update()
    {
        UpdateInputDevice();
        UpdateSelection();
        UpdateHUDVisibility();
    }

    /// <summary>
    /// Late, so a window that closes on this frame's Pause press has already seen it and the same
    /// press cannot also reopen the pause menu.
    /// </summary>
    void LateUpdate()
    {
        Rewired.Player player = uiInputPlayer;
        if (player != null && player.GetButtonDown("Pause") && pauseMenu && !pauseMenu.windowActive && !GameManager.isTitleScreen
            && !windowOpenOrClosedRecently && !IsLoading()
            && !(DialogueManager.instance && DialogueManager.instance.playingScene))
        {
            pauseMenu.Open();
        }
    }

    #region Input

    /// <summary>
    /// The platform prompts and the mouse cursor only change when the device really changes.
    /// </summary>
    void UpdateInputDevice()
    {
        Rewired.Player player = uiInputPlayer;
        if (player == null)
        {
            return;
        }

        Controller controller = player.controllers.GetLastActiveController();
        if (controller == null || controller == lastActiveController)
        {
            return;
        }

        lastActiveController = controller;
        controllerInUse = controller is Joystick;
        controllerOrKeyboardInUse = controller is Joystick || controller is Keyboard;
        PromptManager.CheckControllerChanged(controller);
        if (GameManager.instance)
        {
            GameManager.instance.UpdateMouseState();
        }
    }

    void UpdateSelection()
    {
        GameObject current = eventSystem ? eventSystem.currentSelectedGameObject : null;
        if (current != joystickSelectedElement)
        {
            if (joystickSelectedElement)
            {
                previousSelectedElement = joystickSelectedElement;
            }
            joystickSelectedElement = current;
        }
    }

    /// <summary>
    /// joystickSelectedElement changes before the EventSystem sends OnSelect, so an element
    /// selected from code sees itself as already selected and plays no scroll sound.
    /// </summary>
    public void SetSelectedObject(GameObject selected)
    {
        if (joystickSelectedElement != selected && joystickSelectedElement)
        {
            previousSelectedElement = joystickSelectedElement;
        }
        joystickSelectedElement = selected;
        if (eventSystem && !eventSystem.alreadySelecting)
        {
            eventSystem.SetSelectedGameObject(selected);
        }
    }

    public void RollBackSelectedElement()
    {
        SetSelectedObject(previousSelectedElement);
    }

    /// <summary>
    /// While the mouse is in use the keyboard/controller highlight is cleared, so the pointer and
    /// the selection never show two different elements.
    /// </summary>
    public void TryHideControllerSelection()
    {
        if (!controllerOrKeyboardInUse && eventSystem && eventSystem.currentSelectedGameObject && !eventSystem.alreadySelecting)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }

    public Selectable GetCurrentSelectable()
    {
        if (!eventSystem || !eventSystem.currentSelectedGameObject)
        {
            return null;
        }
        return eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
    }

    #endregion

    #region Windows

    /// <summary>
    /// Closed and destroyed windows leave the stack here. Each removal stamps the close time that
    /// windowOpenOrClosedRecently reads.
    /// </summary>
    void CleanWindowStack()
    {
        int count = openWindows.Count;
        openWindows.RemoveAll(w => w == null || !w.windowActive);
        if (openWindows.Count < count)
        {
            lastWindowClosed = Time.unscaledTime;
        }
    }

    public MenuWindow windowOnTop
    {
        get
        {
            CleanWindowStack();
            return openWindows.Count > 0 ? openWindows[openWindows.Count - 1] : null;
        }
    }

    public bool windowOpen
    {
        get
        {
            CleanWindowStack();
            return openWindows.Count > 0;
        }
    }

    /// <summary>
    /// Stays true for a moment after the last window closes, so the press that closed it does not
    /// also reach gameplay.
    /// </summary>
    public bool windowOpenOrClosedRecently
    {
        get { return windowOpen || Time.unscaledTime - lastWindowClosed < recentWindowTime; }
    }

    public bool windowForcingPause
    {
        get { return AnyOpenWindow(w => w.pauseWhileOpen); }
    }

    public bool windowBlockingInput
    {
        get { return AnyOpenWindow(w => w.blockInputWhileOpen); }
    }

    public bool windowShowingMouse
    {
        get { return AnyOpenWindow(w => w.showMouseWhileOpen); }
    }

    bool AnyOpenWindow(Predicate<MenuWindow> match)
    {
        CleanWindowStack();
        return openWindows.Exists(match);
    }

    /// <summary>
    /// Called by MenuWindow.OpenWindow, after windowActive is set. The canvas is switched back on
    /// in case an earlier window hid this one.
    /// </summary>
    public void PutWindowOnTop(MenuWindow window)
    {
        if (!window)
        {
            return;
        }

        openWindows.Remove(window);
        openWindows.Add(window);
        if (window.canvas)
        {
            window.canvas.enabled = true;
        }
        CleanWindowStack();
        ApplyWindowVisibility();
        lastTopWindow = windowOnTop;
    }

    /// <summary>
    /// Called once a window has closed. The window now on top gets its remembered selection back
    /// when it changed, or always with forceSelect.
    /// </summary>
    public void RefreshWindowOrdering(bool forceSelect)
    {
        MenuWindow previousTop = lastTopWindow;
        CleanWindowStack();
        ApplyWindowVisibility();

        MenuWindow top = windowOnTop;
        if (top && (forceSelect || top != previousTop))
        {
            Selectable starting = top.GetStartingSelectedObject();
            SetSelectedObject(starting ? starting.gameObject : null);
        }
        lastTopWindow = top;
    }

    /// <summary>
    /// A window with hideOtherWindowsWhileOpen hides the windows beneath it, except those with
    /// preventHidingFromOtherWindows unless the hiding is FORCED.
    /// </summary>
    void ApplyWindowVisibility()
    {
        for (int i = 0; i < openWindows.Count; i++)
        {
            MenuWindow window = openWindows[i];
            bool hidden = false;
            for (int j = i + 1; j < openWindows.Count && !hidden; j++)
            {
                MenuWindow above = openWindows[j];
                hidden = above.hideOtherWindowsWhileOpen &&
                         (!window.preventHidingFromOtherWindows || above.hideOtherWindowsWhileOpenFORCED);
            }
            if (window.canvas)
            {
                window.canvas.enabled = !hidden;
            }
        }
        UpdateHUDVisibility();
    }

    /// <summary>
    /// Spawns a copy of the window prefab under the window container and opens it.
    /// </summary>
    public MenuWindow SpawnWindow(MenuWindow prefab)
    {
        MenuWindow window = Instantiate(prefab, windowContainer ? windowContainer : transform);
        window.Open();
        return window;
    }

    public void CloseTopWindow()
    {
        MenuWindow top = windowOnTop;
        if (top)
        {
            top.Close();
        }
    }

    public void CloseAllWindows()
    {
        CleanWindowStack();
        List<MenuWindow> windows = new List<MenuWindow>(openWindows);
        for (int i = windows.Count - 1; i >= 0; i--)
        {
            if (windows[i])
            {
                windows[i].ForceClose();
            }
        }
    }

    /// <summary>
    /// Closes every window opened after the given one, top first, except those listed (a tabbed
    /// menu closes its own tabs).
    /// </summary>
    public void CloseAllAbove(MenuWindow window, List<MenuWindow> except)
    {
        CleanWindowStack();
        int index = openWindows.IndexOf(window);
        if (index < 0)
        {
            return;
        }

        List<MenuWindow> above = openWindows.GetRange(index + 1, openWindows.Count - index - 1);
        for (int i = above.Count - 1; i >= 0; i--)
        {
            if (above[i] && (except == null || !except.Contains(above[i])))
            {
                above[i].Close();
            }
        }
    }

    /// <summary>
    /// Closes the pause menu at once, with whatever was opened from it.
    /// </summary>
    public void ForceClosePauseMenu()
    {
        if (pauseMenu && pauseMenu.windowActive)
        {
            CloseAllAbove(pauseMenu, pauseMenu.tabs);
            pauseMenu.ForceClose();
        }
    }

    #endregion

    #region Loading

    /// <summary>
    /// Each load runs on its own copy of the loader prefab, kept under this object so it lives
    /// through scene changes; the copy destroys itself when done.
    /// </summary>
    public void Load(LoadingScreen loader, IEnumerator process, bool save = false, Action runAfter = null, float delay = 0)
    {
        LoadingScreen screen = Instantiate(loader, transform);
        activeLoaders.Add(screen);
        screen.Load(save, runAfter, new IEnumerator[] { process }, delay);
    }

    /// <summary>
    /// The callback runs as the load's process, once the screen is covered.
    /// </summary>
    public void Load(LoadingScreen loader, Action callback, bool save = false)
    {
        Load(loader, RunCallback(callback), save);
    }

    public void Load(Action callback)
    {
        Load(blackFadeLoader, callback);
    }

    IEnumerator RunCallback(Action callback)
    {
        callback?.Invoke();
        yield break;
    }

    void CleanLoaders()
    {
        activeLoaders.RemoveAll(l => l == null);
    }

    public bool loading
    {
        get
        {
            CleanLoaders();
            return activeLoaders.Exists(l => l.IsLoading());
        }
    }

    /// <summary>
    /// A blackout counts as loading unless includeBlackout is false.
    /// </summary>
    public bool IsLoading(bool includeBlackout = true)
    {
        return loading || (includeBlackout && blackedOut);
    }

    public bool recentlyLoaded
    {
        get { return Time.unscaledTime - lastLoaded < recentLoadTime; }
    }

    public bool loadingNowOrRecently
    {
        get { return IsLoading() || recentlyLoaded; }
    }

    public bool audioBlockedByLoadingScreen
    {
        get
        {
            CleanLoaders();
            return activeLoaders.Exists(l => l.blockingAudio);
        }
    }

    public void Blackout(bool active)
    {
        blackedOut = active;
        if (blackout)
        {
            blackout.SetActive(active);
        }
    }

    #endregion

    #region HUD and screen

    void UpdateHUDVisibility()
    {
        if (!HUD || !HUD.canvas)
        {
            return;
        }

        bool windowHidingUI = false;
        foreach (MenuWindow window in openWindows)
        {
            if (window && window.windowActive && window.hideUIWhileOpen)
            {
                windowHidingUI = true;
            }
        }
        HUD.canvas.enabled = hudEnabled && !allUIHidden && !noClipMode && !_cutsceneMode && !windowHidingUI;
    }

    public void EnableHUD(bool active)
    {
        hudEnabled = active;
        if (active && HUD) HUD.gameObject.SetActive(true);
        UpdateHUDVisibility();
    }

    public void ToggleAllUI()
    {
        allUIHidden = !allUIHidden;
        if (subtitle)
        {
            subtitle.enabled = !allUIHidden;
        }
        UpdateHUDVisibility();
    }

    public void SetNoClipMode(bool active)
    {
        noClipMode = active;
        UpdateHUDVisibility();
    }

    public void DisplaySubtitle(string text)
    {
        if (subtitle)
        {
            subtitle.text = text;
            subtitle.gameObject.SetActive(!string.IsNullOrEmpty(text));
        }
    }

    /// <summary>
    /// 0 clears the meter; above 0 it shows that share, draining while descending.
    /// </summary>
    public void SetGlideMeter(float amount, bool descending)
    {
        if (glideMeter)
        {
            glideMeter.fillAmount = Mathf.Clamp01(amount);
            glideMeter.gameObject.SetActive(amount > 0);
        }
        if (glideMeterAnimator)
        {
            glideMeterAnimator.SetBool("Descending", descending);
        }
    }

    public void CancelVideo()
    {
        if (cutsceneVideo)
        {
            cutsceneVideo.SetActive(false);
        }
    }

    public void Hurt()
    {
        if (hurtBorder)
        {
            hurtBorder.SetTrigger("Hurt");
        }
    }

    public void Die()
    {
        PlayBanner("Died");
    }

    public void BossDefeated()
    {
        PlayBanner("BossDefeated");
    }

    public void PlayMoonShellDiscovered()
    {
        PlayBanner("MoonShellDiscovered");
    }

    public void PlayStuffRecovered()
    {
        PlayBanner("StuffRecovered");
    }

    void PlayBanner(string banner)
    {
        if (bannerAnimator)
        {
            bannerAnimator.Play(banner);
        }
    }

    /// <summary>
    /// Scales the target to curve value times scale over the curve's length, in unscaled time so
    /// it also plays while paused.
    /// </summary>
    public IEnumerator ApplyScaleCurve(Transform target, AnimationCurve curve, float scale)
    {
        if (curve == null || curve.length == 0)
        {
            yield break;
        }

        float duration = curve.keys[curve.length - 1].time;
        float t = 0;
        while (t < duration)
        {
            if (!target)
            {
                yield break;
            }
            target.localScale = Vector3.one * (curve.Evaluate(t) * scale);
            t += Time.unscaledDeltaTime;
            yield return null;
        }

        if (target)
        {
            target.localScale = Vector3.one * (curve.Evaluate(duration) * scale);
        }
    }

    #endregion
}
