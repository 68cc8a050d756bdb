/*
 * Top-level tabbed pause menu. Opening is refused on the title screen. Otherwise it refreshes the
 * kill and guides buttons, adds or removes the debug tab to match debug mode, and tells audio the
 * game is paused. Closing undoes the audio pause and refreshes the HUD. Each frame it eases the
 * panel colour toward the current tab's colour and moves the star marker to the tab's sibling
 * position. Every 60 unscaled seconds it also refreshes the save thumbnail's last-saved text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using System.Collections;
using FMODUnity;
using NaughtyAttributes;

public class PauseMenuManager : MenuWindowTabbed
{
    [BoxGroup("Pause Menu")]
    public Color[] menuColors;
    [BoxGroup("Pause Menu")]
    public Image panelImage;
    [BoxGroup("Pause Menu")]
    public Transform starDot;
    [BoxGroup("Pause Menu")]
    public DebugPanel debugPanel;
    [BoxGroup("Pause Menu")]
    public TestGymPanel testGymPanel;
    public SaveFileButtonFlag saveFileThumbnail;

    [BoxGroup("Pause Menu")]
    public OptionsMenu options;
    [BoxGroup("Pause Menu")]
    public TutorialPanel tutorialPanel;
    [BoxGroup("Pause Menu")]
    public Button guidesButton;

    /// <summary>
    /// Used by the editor buttons and SetDebug. The Contains checks keep each extra panel from
    /// being added to tabs twice.
    /// </summary>
    [Button]
    public void AddDebugPanel()
    {
        if (!tabs.Contains(debugPanel))
        {
            tabs.Add(debugPanel);
        }
    }
    [Button]
    public void RemoveDebugPanel()
    {
        if (tabs.Contains(debugPanel))
        {
            tabs.Remove(debugPanel);
        }
    }
    [Button]
    public void AddGymPanel()
    {
        if (!tabs.Contains(testGymPanel))
        {
            tabs.Add(testGymPanel);
        }
    }
    [Button]
    public void RemoveGymPanel()
    {
        if (tabs.Contains(testGymPanel))
        {
            tabs.Remove(testGymPanel);
        }
    }

    protected override void Init()
    {
        // Starts fully transparent before base initialization runs.
        canvasGroup.alpha = 0.0f;
        base.Init();
    }


    protected override void Update()
    {
        base.Update();
        // Tab indices past the colour array reuse the last colour, so tab 6 with 5 colours uses
        // index 4. A factor of unscaledDeltaTime*5 closes about 5% of the gap per frame at 100 fps
        // and keeps working while time is paused.
        Color targetColor = menuColors[Mathf.Clamp(currentTabIndex, 0, menuColors.Length - 1)];
        panelImage.color = Color.Lerp(panelImage.color, targetColor, Time.unscaledDeltaTime * 5.0f);
        starDot.SetSiblingIndex(currentTabIndex);

        // sessionTimer starts at 0, so the first refresh comes once 60 unscaled seconds have
        // passed since startup.
        if (Time.unscaledTime - sessionTimer >= 60.0f)
        {
            saveFileThumbnail.RefreshLastSaved();
            sessionTimer = Time.unscaledTime;

        }
    }
    protected override void UpdateClose()
    {
        if (!closing && closePressed)
        {
            // Reopens the previous window and closes every window above this one, tabs included,
            // before closing itself.
            TryOpenPrevious();
            GUIManager.instance.CloseAllAbove(this, tabs);
            Close(true);
        }
    }

    protected override MenuWindow OpenWindow()
    {
        if (GameManager.isTitleScreen)
        {
            return null;
        }
        options.ValidateKillButton();
        guidesButton.interactable = tutorialPanel.ValidTutorialExists();
        GameManager.instance.AlignDebug();
        SetDebug(DebugSettings.settings.debugBuildSettings.debugMode);
        AudioManager.OnGamePaused(true);
        return base.OpenWindow();
    }

    void SetDebug(bool active)
    {
        if (active)
        {
            AddDebugPanel();
        }
        else
        {
            RemoveDebugPanel();
        }
    }

    protected override void FinishClosing()
    {
        GUIManager.instance.HUD.RefreshHUD();
        AudioManager.OnGamePaused(false);
        base.FinishClosing();
    }

    /// <summary>
    /// Cancel from the UI player or player 0 closes the menu unless another window blocks it. Pause
    /// closes it regardless of that block.
    /// </summary>
    protected override bool closePressed => GUIManager.uiInputPlayer.GetButtonDown("UICancel") || ReInput.players.GetPlayer(0).GetButtonDown("UICancel") ? (closingBlockedByOtherWindow ? false : true) : GUIManager.uiInputPlayer.GetButtonDown("Pause") || ReInput.players.GetPlayer(0).GetButtonDown("Pause") ? true : false;

    float sessionTimer = 0.0f;

    protected override IEnumerator CustomCloseRoutine()
    {
        if (animator && !string.IsNullOrEmpty(closeAnimation))
        {
            animator.Play(closeAnimation);
        }
        // Waits half a real-time second, unaffected by timeScale, for the close animation before
        // finishing.
        yield return new WaitForSecondsRealtime(0.5f);

        FinishClosing();
    }
}
