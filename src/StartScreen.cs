/*
 * Runs the title screen: a skippable pretitle animation on the first visit of a run, a main menu
 * whose buttons are shown or hidden by save slots and debug or demo settings, and the ways into
 * play. Play starts through PlayGameWithFile, which makes the chosen CrabFile active, initializes
 * save data and calls the static Load, which turns the HUD on, stops the title music and loads the
 * file's location behind a fade. A lazily found static instance and StartScreenIsActive let other
 * code ask whether the title screen is present.
 */
using DG.Tweening;
using FMODUnity;
using FMOD.Studio;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using PelbeLia;

public class StartScreen : MonoBehaviour
{
    private static StartScreen _instance;
    public string sceneToLoad;
    public SplashScreen splashScreen;
    [BoxGroup("Pretitle")]
    public float waitForPretitleTime = 12;
    public int menuSetting;
    public MenuWindow startWindow;
    public MenuWindow saveFileWindow;
    public MenuWindow optionsWindow;
    public MenuWindow presetWindow;

    [BoxGroup("Normal Game")]
    public CrabFile[] presetCrabFiles;
    [BoxGroup("Normal Game")]
    public string[] overridePresetName;

    [BoxGroup("Menu options")]
    public ButtonFlag continueButton;
    [BoxGroup("Menu options")]
    public ButtonFlag newGameButton;
    [BoxGroup("Menu options")]
    public ButtonFlag demoButton;
    [BoxGroup("Menu options")]
    public ButtonFlag demoButton2;
    [BoxGroup("Menu options")]
    public ButtonFlag demoButton3;
    [BoxGroup("Menu options")]
    public ButtonFlag demoButton4;
    [BoxGroup("Menu options")]
    public ButtonFlag saveFilesButton;
    [BoxGroup("Menu options")]
    public ButtonFlag presetFilesButton;
    [BoxGroup("Menu options")]
    public ButtonFlag testGymButton;
    [BoxGroup("Menu options")]
    public ButtonFlag credits;

    public SaveFileButtonFlag presetButton;

    public SaveMenu savemenu;
    public bool hide;
    public int saveFileCount;
    public ButtonList buttonList;
    public GameObject xboxGamertagObject;
    public TMPro.TextMeshProUGUI xboxGamertagText;

    [BoxGroup("Pretitle")]
    public Animator pretitleAnimator;
    /// <summary>
    /// Static, so the pretitle plays only on the first Awake of a run; later visits start the title
    /// music directly.
    /// </summary>
    public static bool hasPlayedPreTitle;

    public static StartScreen instance
    {
        get
        {
            // The getter falls back to FindObjectOfType when nothing is cached; `is null` tests
            // the plain reference rather than Unity's destroyed state, so OnDestroy clears the
            // field.
            if (_instance is null)
            {
                _instance = FindObjectOfType<StartScreen>();
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    public static bool StartScreenIsActive { get; private set; }

    private void Awake()
    {
        instance.enabled = true;

        StartScreenIsActive = true;

        if (!hasPlayedPreTitle)
            StartCoroutine(PretitleSequence());
        else
            AudioManager.StartAreaMusic("MUSIC_TitleCardDemo");

        xboxGamertagObject.SetActive(false);
    }

    IEnumerator PretitleSequence()
    {
        yield return null;
        yield return null;

        hasPlayedPreTitle = true;
        pretitleAnimator.Play("Pretitle");
        startWindow.Close();
        float t = 0;
        // Runs for waitForPretitleTime seconds; Pause on player 0 jumps the animation to its end
        // and pushes t past the limit so the loop ends after this frame.
        while (t < waitForPretitleTime)
        {
            t += Time.deltaTime;
            if (ReInput.players.GetPlayer(0).GetButtonDown("Pause"))
            {
                pretitleAnimator.Play("Pretitle", 0, 1);
                t = 1000000f;
            }
            yield return null;
        }
        startWindow.Open();
        AudioManager.StartAreaMusic("MUSIC_TitleCardDemo");
        // Navigation is rebuilt once the window is open again so it matches the buttons now shown.
        buttonList.InitializeNavigation();
    }


    public static bool IsStartScreen()
    {
        // Tests only the cached field, so it is false until the instance getter or setter has
        // stored a StartScreen.
        if (_instance != null)
        {
            return true;
        }
        return false;
    }

    private void Start()
    {
        if (!DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            Init();
        }
        else
        {
            DemoInit();
        }

        buttonList.enabled = true;

        // Resets the global shader value PlayerPosition to the origin.
        Shader.SetGlobalVector("PlayerPosition", Vector3.zero);
    }

    #region Options Menu

    public void Init()
    {
        // Slots load first because SetContinueButton reads savemenu.usedSlots.
        savemenu.InitAllSlots();
        SetContinueButton();

        SetupPresetLoadButtons(presetCrabFiles, overridePresetName);


        demoButton.gameObject.SetActive(false);
        demoButton2.gameObject.SetActive(false);
        demoButton3.gameObject.SetActive(false);
        demoButton4.gameObject.SetActive(false);
        // Preset and test gym entries appear only in debug mode.
        presetFilesButton.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.debugMode);
        testGymButton.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.debugMode);

        startWindow.Open();
    }

    public void DemoInit()
    {
        savemenu.InitAllSlots();
        SetContinueButton();

        // Each demo entry follows its own access flag, while credits, presets, saves, new game and
        // test gym are hidden.
        demoButton.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.accessDemoTutorial);
        demoButton2.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.accessDemoHeikea);
        demoButton3.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.accessDemoNephro);
        demoButton4.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.accessDemoGrove);
        credits.gameObject.SetActive(false);
        presetFilesButton.gameObject.SetActive(false);
        saveFilesButton.gameObject.SetActive(false);
        newGameButton.gameObject.SetActive(false);
        testGymButton.gameObject.SetActive(false);


        startWindow.Open();

    }

    public void LoadLastUsedSlot()
    {
        // Marks the last used slot as active, enables writing to disk and plays the file loaded
        // for that slot.
        GameManager.instance.saveToDisk = true;
        GameManager.instance.SetSaveSlot(savemenu.lastUsedFile);
        PlayGameWithFile(savemenu.loadedFiles[savemenu.lastUsedFile]);
    }
    [NaughtyAttributes.Button]
    public void TestLast()
    { }

    public void OptionsButton()
    {
        optionsWindow.Open();
    }

    public void SetContinueButton()
    {
        // With no used slots only New Game shows; otherwise Continue and the save list replace it,
        // and the selection is reset because the visible buttons changed.
        if (savemenu.usedSlots == 0)
        {
            continueButton.gameObject.SetActive(false);
            newGameButton.gameObject.SetActive(true);
            saveFilesButton.gameObject.SetActive(false);
        }
        else
        {
            continueButton.gameObject.SetActive(true);
            newGameButton.gameObject.SetActive(false);
            saveFilesButton.gameObject.SetActive(true);
        }
        startWindow.InitializeSelection();
    }

    public void QuitButton()
    {
        // Skipped in the editor, where Application.Quit does nothing.
        if (!Application.isEditor)
        {
            Application.Quit();
        }
    }

    public void SetupPresetLoadButtons(CrabFile[] files, string[] nameOverrides)
    {
        // Each preset gets a button under presetWindow; the first becomes the window's starting
        // selection and a non-empty name override replaces the automatic area text. An exception
        // for one preset, including nameOverrides being shorter than files, is logged and the loop
        // moves on.
        for (int i = 0; i < files.Length; i++)
        {
            try
            {
                SaveFileButtonFlag button = Instantiate(presetButton, presetWindow.transform);
                button.Initialize(2, files[i]);

                if (i == 0)
                {
                    presetWindow.SetStartingSelectedObject(button.button);
                }

                if (nameOverrides[i] != "")
                {
                    button.areaText.autoSet = false;
                    button.areaText.SetText(nameOverrides[i]);
                }

            }
            catch (Exception e)
            {
                Teltavex.LogError(e);
            }
        }
    }

    #endregion

    public void OverrideLoad(int level)
    {
        // level is an index into presetCrabFiles.
        PlayGameWithFile(presetCrabFiles[level]);
    }

    public void GoToTestGym()
    {
        SceneManager.LoadScene("TestGym");
    }

    public static void Load(bool isNewGame)
    {
        if (GUIManager.instance)
        {
            GUIManager.instance.EnableHUD(true);
        }
        // Order: HUD on, override off, title music stopped, level-load flag set, then the fade
        // loader runs LoadFromTitle, using the text loader for a new game and the illustrated one
        // otherwise.
        DebugSettings.settings.useOverride = false;
        AudioManager.StopAreaMusic();
        GameManager.instance.startLevelLoad = true;
        GUIManager.instance.Load(isNewGame ? GUIManager.instance.blackFadeLoaderText : GUIManager.instance.blackFadeLoaderIllustrated, LoadFromTitle());
        // AreaMap is refreshed from the same location data the load coroutine reads.
        AreaMap.RefreshDataMap(CrabFile.current.locationData);
    }

    public static IEnumerator LoadFromTitle()
    {
        yield return LevelDirector.instance.LoadGameFromLocation(CrabFile.current.locationData);
    }

    public void PlayGameWithFile(CrabFile file)
    {
        PlayGameWithFile(file, false);
    }

    public void PlayGameWithFile(CrabFile file, bool isNewGame)
    {
        GameManager.instance.SetActiveCrabfile(file);
        GameManager.instance.InitSaveFile();

        GameManager.instance.isReturningToPlaySession = true;
        Load(isNewGame);
    }

    public void VeryFirstNewGame()
    {
        //Normal Game
        GameManager.instance.saveToDisk = true;
        // The starter file is loaded from Resources, renamed, and started in slot 0 as a new game
        // with disk saving on.
        CrabFile load = Resources.Load<CrabFile>("Data/Starter Data/New Game(NO Touch!)");
        load.name = "VeryFirstNewGame";

        GameManager.instance.SetSaveSlot(0);

        PlayGameWithFile(load, true);
    }

    public void TitleCredits()
    {
        // Credits roll behind the black fade loader while the start window closes.
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, new Action(GameManager.instance.RollCredits));
        startWindow.Close();
    }


    public void OnDestroy()
    {
        // Only the cached instance clears the static state, so destroying another StartScreen
        // leaves it alone.
        if (_instance == this)
        {
            _instance = null;
            StartScreenIsActive = false;
        }

    }

    public void OnDisable()
    {
        // Disabling or enabling the cached instance toggles StartScreenIsActive to match.
        if (_instance == this)
            StartScreenIsActive = false;
    }

    public void OnEnable()
    {
        if (_instance == this)
            StartScreenIsActive = true;
    }

}
