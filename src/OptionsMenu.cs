/*
 * Drives the tabbed options window. Opening it refreshes the assist-mode check mark and shows the
 * assist tab button when a save file or player exists. Closing it writes user settings to file. It
 * listens to the global options-changed event only while enabled, so the check mark stays current
 * while the window is live. Tab buttons call OpenTab, which closes the other tabs before opening
 * the chosen one, and SelectTab puts off selection by a frame. Other entries reset settings, sync
 * option widgets from the settings store, kill the player, save, recover the corpse and return to
 * the title screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Rewired;
using NaughtyAttributes;
using PelbeLia;

public class OptionsMenu : MenuWindowTabbed
{
    [BoxGroup("Options Menu")]
    public List<GameObject> tabButtons;
    public Image assistModeCheck;
    public YesNoMenuWindow graphicConfirmPrompt;
    public ButtonFlag assistMenu;
    public ButtonFlag killKrilButton;

    /// <summary>
    /// Backing store for instance, set in Awake, so the last OptionsMenu to wake becomes the shared
    /// one.
    /// </summary>
    protected static OptionsMenu _instance;
    [BoxGroup("Options Menu")]
    public TextMeshProUGUI resolutionText;
    [BoxGroup("Options Menu")]
    public LocalizedText displayModeText;
    OptionsMenuOption[] allOptions;
    public GameObject optionsParent;
    public SaveFileButtonFlag saveButtonThumbnail;

    public static OptionsMenu instance
    {
        get
        {
            return _instance;
        }
        protected set
        {
            _instance = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override MenuWindow OpenWindow()
    {
        OptionsChanged("");
        // Unity objects convert to bool, so the assist button shows when either a current save
        // file or a single player object is present.
        bool validFile = CrabFile.current || Player.singlePlayer;
        assistMenu.gameObject.SetActive(validFile);
        return base.OpenWindow();
    }

    protected override void FinishClosing()
    {
        // Settings are written to file on every close, before the base close runs.
        UserSettings.SaveSettingsToFile();
        base.FinishClosing();
    }



    private void OnEnable()
    {
        // The subscription is added in OnEnable and removed in OnDisable, so the static event only
        // reaches this menu while it is enabled.
        GameManager.events.OnOptionsChanged += OptionsChanged;
    }
    private void OnDisable()
    {
        GameManager.events.OnOptionsChanged -= OptionsChanged;
    }
    public void OptionsChanged(string index)
    {
        // The event argument is ignored. The check mark shows only when a save file exists and its
        // AnyTrue returns true.
        bool assistValid = CrabFile.current && CrabFile.current.AnyTrue();
        assistModeCheck.gameObject.SetActive(assistValid);
    }


    protected override void UpdatePreviousSelectedObject()
    {
        GameObject selected = GUIManager.instance.eventSystem.currentSelectedGameObject;
        // Only tab buttons are remembered as the previous selection, so focus returns to a tab
        // rather than to a control inside one.
        if (previousSelectedObject != selected && tabButtons.Contains(selected))
        {
            previousSelectedObject = selected;
        }
    }
    public void OpenTab(int index)
    {
        // Every other tab is closed first, so after this call only the chosen tab has been opened.
        for (int i = 0; i < tabs.Count; i++)
        {
            if (i != index)
            {
                tabs[i].Close();
            }
        }

        // Tab 4 shows the assist-mode tutorial once per save file, guarded by a bool stored in
        // that file. This step reads CrabFile.current directly, so a save file must be loaded
        // before this tab opens.
        if (index == 4 && !CrabFile.current.GetBool("SeenAssistMode"))
        {
            CrabFile.current.SetBool("SeenAssistMode", true);
            TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.AssistMode, 0.0f, true, true);
        }
  
        tabs[index].OpenWithButton();
    }

    public void SelectTab(int index)
    {
        StartCoroutine(InitTabSelectionNextFrame(index));
    }
    IEnumerator InitTabSelectionNextFrame(int index)
    {
        // The yield puts InitializeSelection off to the next frame, after this frame's open logic
        // has run.
        yield return null;
        tabs[index].InitializeSelection();
    }
    public void UpdateAllUIFromFile()
    {
        // Option widgets are found once, inactive ones included, and cached. Widgets added under
        // optionsParent later are not picked up.
        if (allOptions == null)
        {
            allOptions = optionsParent.GetComponentsInChildren<OptionsMenuOption>(true);
        }
        foreach (OptionsMenuOption optionsMenuOption in allOptions)
        {
            optionsMenuOption.UpdateUIFromFile();
        }
    }
    public void ResetSettingsToDefault()
    {
        // Defaults are applied to the settings store first, and then every widget re-reads it so
        // the UI matches.
        UserSettings.ResetToDefaults();
        UpdateAllUIFromFile();
    }
    public void KillPlayer()
    {
        GameManager.instance.SetCursor(false);
        GUIManager.instance.ForceClosePauseMenu();
        // When a shell is equipped it is killed before the player.
        if (Player.singlePlayer.HasEquippedShell)
        {
            Player.singlePlayer.equippedShell.Die();
        }
        Player.singlePlayer.Die();

    }
    public void ValidateKillButton()
    {
        bool valid = true;
        // The kill button is disabled in three save states: in The Shallows before the loan shark
        // sequence is finished, or in The Unfathom before either the deep intro scene or the
        // rescue flag is unlocked. Each failing check logs separately, so one call can log twice.
        if(CrabFile.current.locationData.currentLevel == Level.TheShallows && !CrabFile.current.progressData[ProgressData.ShallowsProgress.FinishedLoanSharkSequence].unlocked)
        {
            Teltavex.LogError("Game Save has been Avoided");
            valid = false;
        }

        if (CrabFile.current.locationData.currentLevel == Level.TheUnfathom && !CrabFile.current.progressData[ProgressData.TheUnfathomProgress.SawDeepIntroScene].unlocked)
        {
            Teltavex.LogError("Game Save has been Avoided");
            valid = false;
        }
        if (CrabFile.current.locationData.currentLevel == Level.TheUnfathom && !CrabFile.current.progressData[ProgressData.TheUnfathomProgress.NemmaSavedKril].unlocked)
        {
            Teltavex.LogError("Game Save has been Avoided");
            valid = false;
        }
        killKrilButton.button.interactable = valid;
    }
    public void RestartGame()
    {
        RestartGameManager.ReturnToTitle();
    }
    public void SaveGame()
    {
        GameManager.instance.AutoSave(true);
        GUIManager.instance.HUD.Autosave();
    }

    /// <summary>
    /// Editor buttons that log the current and default settings state.
    /// </summary>
    [Button]
    public void PrintSettings()
    {
        UserSettings.DebugOptionsState();
    }
    [Button]
    public void PrintDefaults()
    {
        UserSettings.DebugDefaultsOptionsState();
    }
    public void RecoverCorpse()
    {
        // Does nothing when there is no current corpse.
        if (PlayerCorpse.currentCorpse)
            PlayerCorpse.currentCorpse.Interact();
    }

}
