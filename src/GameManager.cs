/*
 * Acts as the single, scene-persistent hub that runs the game loop. It drives the per-frame and
 * physics-step updates of the game's subsystems, and holds most gameplay work back while a
 * cutscene plays or the GUI is loading. It also owns save-slot I/O through SaveData, time scale
 * with pause and slow motion, the death-to-respawn sequence, controller rumble, dev hotkeys, and
 * distance-based disabling of objects. AwakeInit keeps the first instance and destroys later
 * copies, subscribes to events, applies settings and sets up Steam. Start then builds the active
 * CrabFile and starts analytics. A long-lived coroutine, started from OnEnable, rebuilds static
 * native arrays of cullable enemies, shells and NPCs when they are marked dirty, and schedules a
 * transform job each pass to flag which ones lie beyond their cull distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PelbeLia;
using TeltavexUtilities;
using ProfilerMarkers = TeltavexUtilities.ProfilerMarkers;
using DG.Tweening;
using FMOD.Studio;
using NaughtyAttributes;
using Rewired;
using RootMotion;
using Steamworks;
using UnityEngine;
using UnityEngine.Jobs;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using ReadOnlyAttribute = NaughtyAttributes.ReadOnlyAttribute;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Services.Analytics;
using Unity.Services.Core;
using Unity.Services.Core.Environments;

public class GameManager : MonoBehaviour
{
    #region Csharp

    /// <summary>
    /// The save data the running game reads and writes. InitSaveFile replaces it with a
    /// CrabFile.Replicate copy, made either from the starter asset or from whatever was assigned
    /// here. ForceSave stamps version, slot, date and playtime onto it before SaveToSlot writes it
    /// out.
    /// </summary>
    [BoxGroup("Save File")]
    [InfoBox("Control of this has been moved to the LevelSwapper Window")]
    public CrabFile activeCrabfile;

    /// <summary>
    /// Filled by LoadCrabfileForCheck with the file read back from the current slot, so its
    /// timesSaved can be compared with activeCrabfile's.
    /// </summary>
    [ReadOnly] public CrabFile lastCrabfile;

    /// <summary>
    /// Index into savePaths (0 to 2). SetSaveSlot caps anything above 2 at 2.
    /// </summary>
    [BoxGroup("Save File")] public int saveSlot;


    /// <summary>
    /// Instantiated by CreatePlayer and Respawn_Debug. EnableIf on the matching ...Null property
    /// makes the inspector field editable only while it is still unassigned; the other required
    /// references below use the same pattern.
    /// </summary>
    [SerializeField] [Required] [EnableIf(nameof(playerPrefabNull))] [Foldout("Refs")]
    private GameObject playerPrefab;

    /// <summary>
    /// Set from the player's position by SetDebugRespawn in debug mode. Respawn_Debug spawns here,
    /// and it stays at the zero vector until SetDebugRespawn has run.
    /// </summary>
    [Foldout("Refs")] private Vector3 debug_RespawnPosition;


    [Required] [EnableIf(nameof(mssCollectionNull))] [Foldout("Refs")]
    public MSSCollection mssCollection;


    [Required] [EnableIf(nameof(dropsNull))] [Foldout("Refs")]
    public DropManager dropManager;

    [Foldout("Refs")] [Required] public MenuWindow saveFailedWarningWindow;

    [Required] [EnableIf(nameof(assetCollectionNull))] [Foldout("Refs")]
    public AssetListCollection assetCollection;

    /// <summary>
    /// Created lazily from assetCollection.noClipPrefab by InitNoClip when first needed.
    /// </summary>
    [Foldout("NoClipCam")] public GameObject noClipCamObj;
    [Foldout("NoClipCam")] public NoClipCam activeNoClipCam;

    [Foldout("Save Data")] public bool saveToDisk;

    private bool playerPrefabNull => playerPrefab == null;
    private bool mssCollectionNull => mssCollection == null;
    private bool dropsNull => dropManager == null;

    /// <summary>
    /// One minus a slowdown factor looked up in assetCollection.NoneSomeLotsSpeed, indexed by the
    /// "assist_slowDownGameSpeed" assist value. For example, a table entry of 0.25 yields 0.75.
    /// Without a current CrabFile the factor stays 0 and the result is 1. EndSlowMo, SlowMoRoutine
    /// and OptionsChanged restore time to this value.
    /// </summary>
    public float defaultTimeScale
    {
        get
        {
            float typedSpeedModifier = 0;
            {
                if (CrabFile.current)
                {
                    typedSpeedModifier =
                        assetCollection.NoneSomeLotsSpeed[CrabFile.current.GetAssistInt("assist_slowDownGameSpeed")];
                }
            }
            return 1 - typedSpeedModifier;
        }
    }

    /// <summary>
    /// Root that save-slot folders are appended to. In demo mode it points at a "/demo" subfolder,
    /// so demo saves are kept apart from main saves; slot 0 becomes persistentDataPath + "/Save1/".
    /// </summary>
    public static string persistentDataPath
    {
        get
        {
            if (DebugSettings.settings.debugBuildSettings.demoModeActive) return demoDataPath;
            return mainDataPath;
        }
    }

    public static string mainDataPath => Application.persistentDataPath;
    public static string demoDataPath => Application.persistentDataPath + "/demo";

    private bool assetCollectionNull => assetCollection == null;

    private static GameManager _instance;

    /// <summary>
    /// Returns the cached instance if the field holds any reference. ReferenceEquals skips Unity's
    /// overloaded null check, so a destroyed but uncleared object would still be returned, which is
    /// why OnDestroy sets it back to null. Otherwise it searches the scene, except while
    /// Pretitle.preTitleActive, when it returns null.
    /// </summary>
    public static GameManager instance
    {
        get
        {
            if (!ReferenceEquals(_instance, null))
            {
                return _instance;
            }

            if (!Pretitle.preTitleActive) _instance = FindObjectOfType<GameManager>();

            return _instance;
        }
        set => _instance = value;
    }


    private EventManager _events;

    /// <summary>
    /// Without a GameManager, falls back to an existing EventManager.instance, or creates a dummy
    /// one tagged with DestroyIfNotPlaying, so callers always get an EventManager. With a
    /// GameManager, the EventManager component on the same object is fetched once and cached.
    /// </summary>
    public static EventManager events
    {
        get
        {
            if (!instance)
            {
                if (EventManager.instance) return EventManager.instance;

                EventManager.instance = new GameObject("Dummy EventManager").AddComponent<EventManager>();
                EventManager.instance.gameObject.AddComponent<DestroyIfNotPlaying>();

                return EventManager.instance;
            }

            if (ReferenceEquals(instance._events, null)) instance._events = instance.GetComponent<EventManager>();

            return instance._events;
        }
    }

    private PassengerManager _pm;

    /// <summary>
    /// Looks up the PassengerManager on this object on first use and caches it.
    /// </summary>
    public PassengerManager passengerManager
    {
        get
        {
            if (ReferenceEquals(_pm, null)) _pm = GetComponent<PassengerManager>();
            return _pm;
        }
    }

    /// <summary>
    /// Paired with UnsubscribeFromEvents in OnDestroy. Only the surviving instance reaches this,
    /// because AwakeInit returns on duplicates first.
    /// </summary>
    private void SubscribeToEvents()
    {
        events.OnProgressCheck += OnProgressCheck;
        events.OnOptionsChanged += AudioManager.UpdateVolume;
        events.OnOptionsChanged += OptionsChanged;
    }

    private void UnsubscribeFromEvents()
    {
        events.OnProgressCheck -= OnProgressCheck;
        events.OnOptionsChanged -= AudioManager.UpdateVolume;
        events.OnOptionsChanged -= OptionsChanged;
    }

    /// <summary>
    /// False while a dialogue cutscene plays or the GUI reports loading. Update and FixedUpdate
    /// skip entity, hitbox, item-raycast and character-physics work in that case, and the rumble
    /// and culling code check similar conditions.
    /// </summary>
    public static bool ShouldProcessGameplayUpdates
    {
        get
        {
            if (!ReferenceEquals(DialogueManager.instance, null) && DialogueManager.instance.playingCutscene)
                return false;
            if (!ReferenceEquals(GUIManager.instance, null) && GUIManager.instance.IsLoading())
                return false;

            return true;
        }
    }


    [ContextMenu("Test Achievement")]
    private void TestAchievement()
    {
        AchievementThrower.SetValue("BossDefeated_Nephro", 1);
    }


    [Button]
    private void PrintAchieventStatus()
    {
    }


    /// <summary>
    /// index is the key of the changed option. Each known key triggers only its own apply step. The
    /// last two checks have no return, but since the keys differ at most one of them matches.
    /// </summary>
    public void OptionsChanged(string index)
    {
        if (index == "assist_slowDownGameSpeed")
        {
            SetTimeScale(defaultTimeScale);
            return;
        }

        if (index == "displayMode")
        {
            UserSettings.SetDisplayMode();
            return;
        }

        if (index == "resolution")
        {
            UserSettings.SetResolution();
            return;
        }

        if (index == "vSync")
        {
            UserSettings.SetVSync();
            return;
        }

        if (index == "maxFPS") UserSettings.SetFramerateCap();
        if (index == "languageIndex") LocalizedText.SetLanguage(UserSettings.GetInt(index), true);
    }

    private void Awake()
    {
        AwakeInit();
    }

    /// <summary>
    /// Reuses an existing object and component where present, and always leaves the no-clip camera
    /// switched off. ToggleNoClipMode and the B hotkey call this lazily before toggling.
    /// </summary>
    public void InitNoClip()
    {
        if (noClipCamObj == null)
            noClipCamObj = Instantiate(assetCollection.noClipPrefab);

        if (activeNoClipCam == null)
            activeNoClipCam = noClipCamObj.GetComponentInChildren<NoClipCam>();

        activeNoClipCam.SetNoClipActive(false);
    }

    /// <summary>
    /// The instance getter may already have found this object, so the check against this is what
    /// keeps the first instance alive. A later copy destroys its GameObject and returns before
    /// subscribing to events or calling DontDestroyOnLoad.
    /// </summary>
    public void AwakeInit()
    {
        if (instance == null)
            instance = this;

        if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        SubscribeToEvents();

        if (Application.isEditor) InitEditorLookups();

        // Creates the demo data folder if it is missing, so demo-mode slot folders have a parent.
        if (!Directory.Exists(demoDataPath)) Directory.CreateDirectory(demoDataPath);

        DialogueData.TryInitDialogueData();

        UserSettings.InitSettings();

        AlignDebug();

        // Debug showcase mode maxes umami techniques and unlocks every MSS on the current file.
        // This needs CrabFile.current to exist already.
        if (DebugSettings.settings.BROLLMODE)
        {
            CrabFile.current.inventoryData.MaxUmamiTechniques();
            CrabFile.current.inventoryData.UnlockAllMSS();
        }


        // A debugFramerate of -1 means no override; any other value applies only in debug mode.
        if (DebugSettings.settings.debugBuildSettings.debugMode && DebugSettings.settings.debugFramerate != -1)
            Application.targetFrameRate = DebugSettings.settings.debugFramerate;
        else
            Application.targetFrameRate = 0;

        DontDestroyOnLoad(gameObject);

        // fixedDeltaTime is scaled together with timeScale so physics keeps stepping once per
        // FIXED_DELTA_TIME of real time. At a time scale of 0.5, fixedDeltaTime is about 0.00833
        // game seconds, which is still 1/60 of a real second.
        Time.timeScale = defaultTimeScale;
        Time.fixedDeltaTime = FIXED_DELTA_TIME * defaultTimeScale;

        AreaZone.currentZone = null;
        // Starts with the cursor linked, hidden and locked; ToggleCursor and SetCursor change this
        // later.
        mouseUnlinked = false;
        Cursor.visible = mouseUnlinked;
        Cursor.lockState = mouseUnlinked ? CursorLockMode.None : CursorLockMode.Locked;

        // FADE_TOGGLE is set to 1 once per instance, and OnDestroy puts it back to 0 only if this
        // instance set it.
        if (!faded)
        {
            Shader.SetGlobalFloat("FADE_TOGGLE", 1);
            faded = true;
        }

        InventoryMasterList.LoadMaster();

        // A Steam failure is caught and written to the console, so Awake still completes without
        // Steam.
        try
        {
            InitSteamworks();
            CheckSteamDeck();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    [ContextMenu("Clear Achievements")]
    void ClearAchievements()
    {
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Adds SteamManager only when Steamworks is enabled, demo mode is off and none has been added
    /// yet.
    /// </summary>
    private void InitSteamworks()
    {
        if (DebugSettings.settings.debugBuildSettings.steamworksActive &&
            !DebugSettings.settings.debugBuildSettings.demoModeActive &&
            !steamManager)
            steamManager = gameObject.AddComponent<SteamManager>();
    }

    /// <summary>
    /// isSteamDeck stays false unless Steamworks is enabled and SteamManager reports it
    /// initialized.
    /// </summary>
    private void CheckSteamDeck()
    {
        if (DebugSettings.settings.debugBuildSettings.steamworksActive && SteamManager.Initialized)
            isSteamDeck = SteamUtils.IsSteamRunningOnSteamDeck();
    }

    /// <summary>
    /// async void. A failed services init is logged and data collection is not started.
    /// </summary>
    private async void InitAnalytics()
    {
        var analyticsEnabled = DebugSettings.settings.debugBuildSettings.enableAnalytics;
        // With analytics disabled, Unity Services are never initialized and no data is collected.
        if (!analyticsEnabled) return;
        try
        {
            // environment defaults to "production".
            await UnityServices.InitializeAsync(
                new InitializationOptions().SetEnvironmentName(environment));
        }
        catch (Exception exception)
        {
            Teltavex.LogError("In a Try Catch: " + exception);
            return;
        }

        // Reached only when initialization did not throw.
        AnalyticsService.Instance.StartDataCollection();
    }


    /// <summary>
    /// Sends two sample custom events to Unity Analytics, one without parameters and one with a
    /// parameter dictionary.
    /// </summary>
    [Button]
    public void TestAnalytics()
    {
        //Sample Event with name and no parameters
        AnalyticsService.Instance.CustomData("krilDied");

        //Sample Event with name and parameters        
        var eventParameters = new Dictionary<string, object>
        {
            { "fabulousString", "hello there" },
            { "sparklingInt", 1337 },
            { "spectacularFloat", 0.451f },
            { "peculiarBool", true }
        };

        AnalyticsService.Instance.CustomData("InvalidName", eventParameters);
    }


    public static void TrackEvent(string eventName, IDictionary<string, object> parameters)
    {
        bool analyticsEnabled = DebugSettings.settings.debugBuildSettings.enableAnalytics;
    }

    /// <summary>
    /// The FADE_TOGGLE reset runs for every instance. The rest runs only for the active singleton,
    /// which drops its event handlers and clears the static instance.
    /// </summary>
    private void OnDestroy()
    {
        if (faded)
            Shader.SetGlobalFloat("FADE_TOGGLE", 0);

        if (instance != this) return;

        if (instance == this)
        {
            UnsubscribeFromEvents();
            instance = null;
        }

        // The native containers are static and persistently allocated, so they are freed here.
        // Setting each to null prevents a second Dispose later. Marking the list dirty makes the
        // next culling pass rebuild them.
        CullableTransformAccess?.Dispose();
        CullableTransformAccess = null;
        CullableEntityThresholds?.Dispose();
        CullableEntityThresholds = null;
        CullableEntityPassesCullingDistanceThresholdOutput?.Dispose();
        CullableEntityPassesCullingDistanceThresholdOutput = null;
        CullableEntityCalculatedDistanceOutput?.Dispose();
        CullableEntityCalculatedDistanceOutput = null;
        ListOfCullablesDirty = true;
    }

    /// <summary>
    /// Fills the master inventory list, makes sure the slot folders exist, then swaps
    /// activeCrabfile for a copy. That copy is the starter "New Game" resource when nothing is
    /// assigned, or a replica of the assigned file renamed "Debug File: ..." otherwise. The
    /// inventory-updated hook and DialogueManager.ReadStoryState run last, so
    /// DialogueManager.instance must exist by then.
    /// </summary>
    [ContextMenu("Init Save File")]
    public void InitSaveFile()
    {
        InventoryMasterList.PopulateList();

        InitSaveSlots();

        {
            if (activeCrabfile == null)
            {
                var fileSoWeIgnoreUnsaved = Resources.Load<CrabFile>("Data/Starter Data/New Game(NO Touch!)");
                activeCrabfile = CrabFile.Replicate(fileSoWeIgnoreUnsaved);

            }
            else
            {
                var replicate = CrabFile.Replicate(activeCrabfile);
                activeCrabfile = replicate;
                var name = activeCrabfile.name;
                activeCrabfile.name = $"Debug File: {name}";

            }

            activeCrabfile.inventoryData.OnInventoryUpdated();

            DialogueManager.instance.ReadStoryState();
        }
    }

    /// <summary>
    /// Only the upper end is clamped: 5 becomes 2.
    /// </summary>
    public void SetSaveSlot(int choice)
    {
        if (choice > 2)
        {
            choice = 2;
        }

        saveSlot = choice;
    }

    /// <summary>
    /// Creates one folder per savePaths entry under persistentDataPath, such as persistentDataPath
    /// + "/Save2/" for slot 1.
    /// </summary>
    public void InitSaveSlots()
    {
        for (int i = 0; i < savePaths.Length; i++)
        {
            var slotPath = persistentDataPath + savePaths[i];

            if (!Directory.Exists(slotPath)) Directory.CreateDirectory(slotPath);
        }
    }

    [ContextMenu("Debug Save To File")]
    void DebugSaveToFile()
    {
        SaveData.instance.DebugSaveToFile();
    }

    /// <summary>
    /// num indexes savePaths, so valid values are 0 to 2.
    /// </summary>
    public void SaveToSlot(int num)
    {
        SaveData.instance.SaveActiveToFile(savePaths[num]);
    }


    /// <summary>
    /// Static variant that writes any given file instead of the active one.
    /// </summary>
    public static void SaveFileToSlot(CrabFile file, int slot)
    {
        SaveData.instance.SaveScrobToFile(savePaths[slot], file, slot);
    }

    /// <summary>
    /// Reads only the first file the slot folder lists, so a slot is expected to hold a single
    /// file. An empty folder returns null silently; a missing folder logs an error and returns
    /// null. The result is renamed "Save " plus the slot number, for example "Save 1".
    /// </summary>
    public CrabFile LoadCrabFileFromSlot(int num)
    {
        var slotPath = persistentDataPath + savePaths[num];

        if (Directory.Exists(slotPath))
        {
            string[] fileNames = Directory.GetFiles(slotPath);

            if (fileNames.Length < 1) return null;

            var crabfile = SaveData.instance.LoadFromFile(fileNames[0]);

            crabfile.name = "Save " + num;

            return crabfile;
        }

        Debug.LogError($"There is no savefile to load in slot {num}");
        return null;
    }


    [ContextMenu("Delete All Save Files")]
    public void DeleteAllSaveFiles()
    {
        // Covers slots 0, 1 and 2.
        for (int i = 0; i <= 2; i++) DeleteSaveFileInSlot(i);
    }

    /// <summary>
    /// Deletes only the first file listed in the slot folder and leaves the folder itself in place.
    /// </summary>
    public void DeleteSaveFileInSlot(int num)
    {
        var slotPath = persistentDataPath + savePaths[num];

        if (Directory.Exists(slotPath))
        {
            string[] fileNames = Directory.GetFiles(slotPath);

            if (fileNames.Length < 1) return;

            File.Delete(fileNames[0]);
        }
    }

    #region Save

    [Button("Auto Save")]
    public void Debug_AutoSave()
    {
        AutoSave(true);
    }

    /// <summary>
    /// Refuses saving in certain story states, logging each refusal. In the full game these are:
    /// The Shallows before BasicFork is unlocked, The Unfathom before either SawDeepIntroScene or
    /// NemmaSavedKril, and anywhere once the trash island point of no return is active. In demo
    /// mode any save in The Shallows is refused. Every check reads CrabFile.current.
    /// </summary>
    public bool canAutoSave
    {
        get
        {
            if (!DebugSettings.settings.debugBuildSettings.demoModeActive)
            {
                if (CrabFile.current.locationData.currentLevel == Level.TheShallows &&
                    !CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked)
                {
                    Teltavex.LogError("Game Save has been Avoided");
                    return false;
                }

                if (CrabFile.current.locationData.currentLevel == Level.TheUnfathom &&
                    !CrabFile.current.progressData[ProgressData.TheUnfathomProgress.SawDeepIntroScene].unlocked)
                {
                    Teltavex.LogError("Game Save has been Avoided");
                    return false;
                }

                if (CrabFile.current.locationData.currentLevel == Level.TheUnfathom &&
                    !CrabFile.current.progressData[ProgressData.TheUnfathomProgress.NemmaSavedKril].unlocked)
                {
                    Teltavex.LogError("Game Save has been Avoided");
                    return false;
                }

                if (CrabFile.current.progressData[ProgressData.TrashIslandProgress.PointOfNoReturnActive].unlocked)
                {
                    Teltavex.LogError("Game Save has been Avoided");
                    return false;
                }
            }
            else
            {
                if (CrabFile.current.locationData.currentLevel == Level.TheShallows)
                {
                    Teltavex.LogError("Game Save has been Avoided by Demo");
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// AutoSave applies the canAutoSave rules; ForceSave writes regardless.
    /// </summary>
    public void AutoSave(bool collectPlace)
    {
        if (canAutoSave)
            ForceSave(collectPlace);
    }

    /// <summary>
    /// VERSION is stored as the debug build settings asset name, then ": v", then
    /// Application.version. Any exception while collecting location, stamping or writing is caught
    /// and shown in the save warning window with the exception text.
    /// </summary>
    public void ForceSave(bool collectPlace)
    {
        try
        {
            activeCrabfile.VERSION =
                $"{DebugSettings.settings.debugBuildSettings.name}: v{Application.version}";
            // PlayerDiedRoutine calls AutoSave(false), so this step is skipped on death saves.
            if (collectPlace) PlayerLocationData.CollectPlaceInWorld();

            activeCrabfile.locationData.analytics.lastSlotSavedIn = saveSlot;
            activeCrabfile.locationData.SetDateTime();
            activeCrabfile.locationData.analytics.SavePlaytime();
            SaveToSlot(saveSlot);
            GUIManager.instance.HUD.Autosave();
        }
        catch (Exception e)
        {
            DisplaySaveWarning(e.ToString());
        }
    }

    /// <summary>
    /// Waits two frames before reading the save back.
    /// </summary>
    private IEnumerator CheckSaveRoutine()
    {
        yield return null;
        yield return null;
        yield return LoadCrabfileForCheck();
    }

    /// <summary>
    /// Reads the current slot back from disk and compares timesSaved with the in-memory file. A
    /// missing file or a mismatch logs an error and, if a warning window is assigned, shows it. The
    /// frame waits spread the disk read across frames.
    /// </summary>
    public IEnumerator LoadCrabfileForCheck()
    {
        lastCrabfile = null;
        yield return null;
        lastCrabfile = LoadCrabFileFromSlot(saveSlot);
        yield return null;

        if (lastCrabfile == null)
        {
            Debug.LogError($"SAVEFILE ERROR {saveSlot}: DIDNT LOAD LAST SAVE");
            if (saveFailedWarningWindow)
            {
                yield return SaveFileWarningRoutine();
            }

            yield break;
        }

        if (lastCrabfile.locationData.analytics.timesSaved != activeCrabfile.locationData.analytics.timesSaved)
        {
            Debug.LogError(
                $"SAVEFILE ERROR {saveSlot}: SAVE NUMBIES DONT MATCH: Active:{activeCrabfile.locationData.analytics.timesSaved} / LastSave:{lastCrabfile.locationData.analytics.timesSaved}");

            if (saveFailedWarningWindow)
            {
                yield return SaveFileWarningRoutine();
            }
        }
        else
        {
            Debug.Log("Pog, saves are fine");
        }
    }

    /// <summary>
    /// Runs the warning as a coroutine so it can wait for the player to regain input.
    /// </summary>
    public void DisplaySaveWarning(string message = null)
    {
        StartCoroutine(SaveFileWarningRoutine(message));
    }

    /// <summary>
    /// Waits while a player exists but has input disabled, then one more frame. It quits if there
    /// is no player. The spawned window is cast to TutorialPopup, and autoSet is turned off on the
    /// title and body before any text is set. With a message, the localized "ContactPelbeLia" text
    /// is appended after a blank line; without one the body is left as spawned.
    /// </summary>
    IEnumerator SaveFileWarningRoutine(string message = null)
    {
        yield return null;
        while (Player.singlePlayer && !Player.singlePlayer.inputEnabled)
        {
            yield return null;
        }

        yield return null;
        if (!Player.singlePlayer) yield break;
        TutorialPopup popup = GUIManager.instance.SpawnWindow(saveFailedWarningWindow) as TutorialPopup;
        popup.Open();
        popup.title.autoSet = false;
        popup.body.autoSet = false;

        if (message != null)
        {
            message = message + "\n\n" + LocalizedText.GetText("ContactPelbeLia");
            popup.body.SetText(message);
        }
    }

    #endregion

    /// <summary>
    /// Init runs on the newly assigned file, not on the previous one.
    /// </summary>
    public void SetActiveCrabfile(CrabFile file)
    {
        activeCrabfile = file;
        activeCrabfile.Init();
    }

    /// <summary>
    /// The scene at build index 0 only builds the save file. Other scenes run the full StartInit,
    /// which also calls InitSaveFile. Analytics starts in both cases.
    /// </summary>
    private async void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            StartInit();
        }
        else
        {
            InitSaveFile();
        }

        InitAnalytics();
    }

    /// <summary>
    /// Order matters: dialogue UI and the player safe zone come first, the MSS collection is loaded
    /// from Resources if unassigned, and audio is initialized before the save file is built.
    /// Settings are applied last. With startLevelLoad off in the editor, the current player
    /// position becomes an AnyPos spawn so a later respawn has somewhere to go.
    /// </summary>
    public void StartInit()
    {
        GUIManager.instance.dialogue.Initialize();
        if (Player.singlePlayer) LevelDirector.instance.SetPlayerSafeZone();

        if (mssCollection == null) mssCollection = Resources.Load<MSSCollection>("Data/MSSCollection");

        AudioManager.Init();
        AudioManager.UpdateVolume();
        InitSaveFile();

        if (startLevelLoad)
            LevelDirector.instance.StartLevelDirector();
        else if (Application.isEditor && Player.singlePlayer)
        {
            //Place player at the last save point so they don't fall into the void
            CrabFile.current.locationData.spawnPos = Player.singlePlayer.transform.position;
            // ZeroY flattens the view direction to the horizontal plane.
            CrabFile.current.locationData.spawnFDir =
                Player.singlePlayer.view.transform.forward.ZeroY();
            CrabFile.current.locationData.SetSpawnIn(PlayerLocationData.SpawnIn.AnyPos);
        }

        UserSettings.ApplySettings(false, false);
    }

    [Button]
    public void CheckBosses()
    {
        AchievementThrower.CheckBossAchievements();
    }

    /// <summary>
    /// Forwards to MonoBehaviour.StartCoroutine unchanged.
    /// </summary>
    public new Coroutine StartCoroutine(IEnumerator routine)
    {
        return base.StartCoroutine(routine);
    }

    /// <summary>
    /// Does nothing outside play mode; otherwise applies the debug flag from the build settings.
    /// </summary>
    public void AlignDebug()
    {
        if (!Application.isPlaying) return;

        SetDebug(DebugSettings.settings.debugBuildSettings.debugMode);
    }

    /// <summary>
    /// Acts only when active and BROLLMODE are both true; passing false reverts nothing.
    /// </summary>
    public void SetDebug(bool active)
    {
        if (active)
            if (DebugSettings.settings.BROLLMODE)
            {
                CrabFile.current.inventoryData.MaxUmamiTechniques();
                CrabFile.current.inventoryData.UnlockAllMSS();
            }
    }

    /// <summary>
    /// Ignored outside debug mode. Needs Player.singlePlayer to exist.
    /// </summary>
    public void SetDebugRespawn()
    {
        if (!DebugSettings.settings.debugBuildSettings.debugMode) return;

        debug_RespawnPosition = Player.singlePlayer.transform.position;
    }

    /// <summary>
    /// Right Shift with Slash flips demo mode, which also switches persistentDataPath. It then
    /// returns to the title if a player exists, or loads build scene 1.
    /// </summary>
    void ToggleDemoMode()
    {
        if (Input.GetKey(KeyCode.RightShift) && DevKeyDown(KeyCode.Slash))
        {
            DebugSettings.settings.debugBuildSettings.demoModeActive =
                !DebugSettings.settings.debugBuildSettings.demoModeActive;
            if (Player.singlePlayer)
            {
                RestartGameManager.ReturnToTitle();
            }
            else
            {
                SceneManager.LoadScene(1);
            }
        }
    }

    /// <summary>
    /// Right Shift with G flips debug mode. Update checks G for godmode afterwards, so the same key
    /// press also toggles godmode.
    /// </summary>
    private void ToggleDebugMode()
    {
        if (Input.GetKey(KeyCode.RightShift) && DevKeyDown(KeyCode.G))
        {
            DebugSettings.settings.debugBuildSettings.debugMode =
                !DebugSettings.settings.debugBuildSettings.debugMode;
            AlignDebug();
        }
    }

    /// <summary>
    /// Requires debug mode, unlike the B hotkey in Update, which checks only devHotkeysEnabled
    /// through DevKeyDown.
    /// </summary>
    [Button]
    public void ToggleNoClipMode()
    {
        if (!DebugSettings.settings.debugBuildSettings.debugMode) return;

        if (activeNoClipCam == null) InitNoClip();

        activeNoClipCam.ToggleNoClipCam();
    }


    /// <summary>
    /// Order per frame: dev toggles, session timer, legs, pause state, time scale, rumble, hotkeys,
    /// gameplay or cutscene entity updates, solvers, audio, mouse state, distance disabling.
    /// </summary>
    private void Update()
    {
        ToggleDebugMode();
        ToggleDemoMode();

        if (countSessionTime)
            UpdateSessionTimer();


        using (ProfilerMarkers.LegControllerProfiler.UpdateAllLegs.Auto())
            ProceduralLeg.UpdateAllLegs();

        // Pause is resolved before UpdateTimeScale so a window that forces pause freezes time in
        // the same frame.
        UpdatePaused();
        UpdateTimeScale();
        UpdateRumble();

        if (DevKeyDown(KeyCode.G)) ToggleGodmode();
        if (DevKeyDown(KeyCode.Period) && IsGodMode()) DebugSettings.settings.godModeSettings.CycleGodMode();

        if (DevKeyDown(KeyCode.B))
        {
            if (activeNoClipCam == null) InitNoClip();

            activeNoClipCam.ToggleNoClipCam();
        }

        if (DevKeyDown(KeyCode.BackQuote)) devConsoleVisible = !devConsoleVisible;
        // Written every frame, so the console visibility always follows devConsoleVisible.
        Debug.developerConsoleVisible = devConsoleVisible;

        if (DevKeyDown(KeyCode.P)) Debug.Break();

        if (DevKeyDown(KeyCode.K))
        {
            GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.Sprint);
            GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.ShellAbility);
        }

        if (DevKeyDown(KeyCode.M)) ToggleCursor();

        if (DevKeyDown(KeyCode.Alpha2) || DevKeyDown(KeyCode.Mouse3)) CaptureScreenshot();

        if (ShouldProcessGameplayUpdates)
        {
            using (ProfilerMarkers.EntityProfilers.UpdateAllEntities.Auto())
                Entity.UpdateAllEntities();

            using (ProfilerMarkers.StaticHitboxProfiler.UpdateAllStaticHitboxes.Auto())
                StaticHitbox.UpdateAllStaticHitboxes();

            using (ProfilerMarkers.GameManagerProfiler.UpdateItemRaycasts.Auto())
                UpdateItemRaycasts();
        }
        else
        {
            // During a cutscene entities get the cutscene update instead. While only loading,
            // neither entity update runs.
            if (!ReferenceEquals(DialogueManager.instance, null) && DialogueManager.instance.playingCutscene)
                using (ProfilerMarkers.EntityProfilers.UpdateAllEntities.Auto())
                    Entity.UpdateAllCutscene();
        }

        using (ProfilerMarkers.SolverManagerProfiler.UpdateAllSolvers.Auto())
            SolverManager.UpdateAllSolvers();

        AudioManager.Update();
        UpdateMouseState();

        using (ProfilerMarkers.GameManagerProfiler.UpdateDoD.Auto())
            UpdateDoD();

        UpdateFPS();
    }

    /// <summary>
    /// Starts the endless culling loop each time this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(UpdateCullableEntities());
    }


    /// <summary>
    /// Ground detection, leg controllers and solvers step every physics tick. Character physics,
    /// the ground-detect finalize and the repel tests run only when gameplay updates are allowed.
    /// </summary>
    private void FixedUpdate()
    {
        using (ProfilerMarkers.GroundDetectorProfiler.GroundDetectAllChars.Auto())
            GroundDetector.GroundDetectAllChars();

        using (ProfilerMarkers.LegControllerProfiler.FixedUpdateAllControllers.Auto())
            ProceduralLegController.FixedUpdateAllControllers();

        if (ShouldProcessGameplayUpdates)
        {
            using (ProfilerMarkers.EntityProfilers.PhysicsUpdateAllChars.Auto())
                Character.PhysicsUpdateAllChars();

            using (ProfilerMarkers.GroundDetectorProfiler.FinalizeGroundDetectAllChars.Auto())
                GroundDetector.FinalizeGroundDetectAllChars();

            if (!GUIManager.instance.IsLoading())
            {
                IdleState.TestAllRepels();
                ChaseState.TestAllRepels();
            }
        }

        using (ProfilerMarkers.SolverManagerProfiler.FixedUpdateAllSolvers.Auto())
            SolverManager.FixedUpdateAllSolvers();
    }


    /// <summary>
    /// The file goes under a relative "Screenshots/" folder. Its name is the scene name followed by
    /// the UTC time, with ':' replaced by '-' and '/' by '_' so the timestamp can sit in a file
    /// name.
    /// </summary>
    public void CaptureScreenshot()
    {
        ScreenCapture.CaptureScreenshot("Screenshots/" + SceneManager.GetActiveScene().name +
                                        DateTime.UtcNow.ToString().Replace(":", "-").Replace("/", "_") + ".png");
    }


    /// <summary>
    /// Adds one whole second once at least one second of scaled Time.time has passed since the last
    /// tick, then restarts from now, so the fraction over is dropped. Ticks at 0 and 1.02 put the
    /// next one at 2.02 or later. With timeScale at 0 during pause, Time.time stops and nothing is
    /// counted.
    /// </summary>
    public void UpdateSessionTimer()
    {
        if (Time.time - sessionTimer >= 1)
        {
            sessionTime++;
            timerTime = TimeSpan.FromSeconds(sessionTime);
            sessionTimer = Time.time;
            GUIManager.instance.HUD.SetTimerTime(timerTime);
        }
    }

    /// <summary>
    /// Runs once; sessionStarted blocks later calls. The counter is seeded from the file's total
    /// playtime, so the HUD shows cumulative time rather than time this session.
    /// </summary>
    public void StartNewPlaySession(bool loadOldSessionData = false)
    {
        if (sessionStarted) return;

        sessionStarted = true;
        sessionTime = CrabFile.current.locationData.analytics.totalPlayTimeLong;
        countSessionTime = true;

        if (loadOldSessionData) SetPlayerToOldPlaySession();
    }

    /// <summary>
    /// After restoring, the saved health and umami are set to -1, so a later call finds health not
    /// above 0 and restores nothing.
    /// </summary>
    public void SetPlayerToOldPlaySession()
    {
        isReturningToPlaySession = false;
        //A game saved inside the mech can come back with a health of "0", so only restore a positive health
        if (Player.singlePlayer && CrabFile.current.locationData.playerHealth > 0)
        {
            Player.singlePlayer.SetHealth(CrabFile.current.locationData.playerHealth);
            Player.singlePlayer.canKintsugi = CrabFile.current.locationData.kintsugi;
            CrabFile.current.locationData.playerHealth = -1;

            Player.singlePlayer.umami = CrabFile.current.locationData.umami;
            CrabFile.current.locationData.umami = -1;

            GUIManager.instance.HUD.healthBar.SetAmount(Player.singlePlayer.health);
            GUIManager.instance.HUD.umamiBar.SetAmount(Player.singlePlayer.umami);
            AssignShellFromSave();
            AssignHammerFromSave();
        }
    }

    /// <summary>
    /// Runs the CrabFile's shell spawn coroutine on this long-lived object.
    /// </summary>
    public void AssignShellFromSave()
    {
        StartCoroutine(CrabFile.current.locationData.SpawnShellFromSave());
    }

    public void AssignHammerFromSave()
    {
        StartCoroutine(CrabFile.current.locationData.SpawnHammerFromSave());
    }

    public void PauseSessionTimer()
    {
        countSessionTime = false;
    }

    /// <summary>
    /// At most this many item raycasts are done per frame; the rest wait in the queue.
    /// </summary>
    int itemRaycastsPerFrame = 2;

    /// <summary>
    /// Works from the front of the shared queue. Null entries are removed without counting against
    /// the cap. With a queue of [null, A, B, C] and a cap of 2, the null is dropped, A and B are
    /// raycast, and C waits for the next frame.
    /// </summary>
    internal void UpdateItemRaycasts()
    {
        int raycastCount = 0;
        while (Item.waitingForRaycastList.Count > 0 && raycastCount < itemRaycastsPerFrame)
        {
            Item item = Item.waitingForRaycastList[0];
            if (item != null)
            {
                Item.TryRaycastItem(item);
                raycastCount++;
            }

            Item.waitingForRaycastList.RemoveAt(0);
        }
    }

    public bool IsPaused()
    {
        return paused;
    }

    /// <summary>
    /// While paused, timeScale is 0 and fixedDeltaTime is left as it was. Otherwise
    /// modifiedTimeScale is applied and physics is rescaled as in AwakeInit. The unscaled time is
    /// pushed to shaders every frame, so shader effects keep moving during pause.
    /// </summary>
    public void UpdateTimeScale()
    {
        if (paused)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = modifiedTimeScale;
            Time.fixedDeltaTime = FIXED_DELTA_TIME * Time.timeScale;
        }

        Shader.SetGlobalFloat(unscaledTimeString, Time.unscaledTime);
    }

    public void ToggleGodmode()
    {
        godMode = !godMode;
        SetGodmode();
    }

    /// <summary>
    /// Refreshes the godmode UI and re-applies gravity, max health and status effects on the
    /// player, so Player.singlePlayer must exist.
    /// </summary>
    public void SetGodmode()
    {
        GUIManager.instance.godmodeUI.SetUI();
        GUIManager.instance.godmodeUI.SetBody(DebugSettings_GodMode.godmode.godMode.name);
        DebugSettings_GodMode.godmode.SetGodMode();
        Player.singlePlayer.SetGravity();
        Player.singlePlayer.EditMaxHealth();
        Player.singlePlayer.UpdateStatusEffects();
    }

    public void ToggleKinematic()
    {
        Player.singlePlayer.rb.isKinematic = !Player.singlePlayer.rb.isKinematic;
    }

    public void ToggleCursor()
    {
        mouseUnlinked = !mouseUnlinked;
        UpdateMouseState();
    }

    public void SetCursor(bool active)
    {
        mouseUnlinked = active;
        UpdateMouseState();
    }

    /// <summary>
    /// The mouse is shown when it is unlinked or a window wants it, but never while a controller or
    /// keyboard is in use. Hidden means locked; shown means free.
    /// </summary>
    public void UpdateMouseState()
    {
        bool showMouse = (mouseUnlinked || GUIManager.instance.windowShowingMouse) &&
                         !GUIManager.instance.controllerOrKeyboardInUse;
        Cursor.visible = showMouse;
        Cursor.lockState = showMouse ? CursorLockMode.None : CursorLockMode.Locked;
    }

    public bool IsGodMode()
    {
        return godMode;
    }

    [ContextMenu("Load Robin Gym")]
    void LoadRobinGymScene()
    {
        SceneManager.LoadScene("RobinGym", LoadSceneMode.Single);
    }

    [Button]
    public void RunUnlockEvent()
    {
        events.CheckUnlocks();
    }

    [Button]
    public void RunProgressEvent()
    {
        events.CheckProgress();
    }

    /// <summary>
    /// Sets the two plot achievements when their progress flags are unlocked. Any exception is
    /// written to the console and rethrown to the event caller.
    /// </summary>
    private void OnProgressCheck(ProgressData data)
    {
        try
        {
            if (data[ProgressData.NewCarciniaProgress.SeenGarbageDayScene].unlocked)
                AchievementThrower.SetValue("Plot_TreasurehuntStart", 1);

            if (data[ProgressData.TheUnfathomProgress.ConfirmedTreasureEmpty].unlocked)
                AchievementThrower.SetValue("Plot_TreasureFound", 1);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Scales of zero or below are ignored. A running slow motion is stopped and time reset before
    /// the new one starts, so calls never stack.
    /// </summary>
    public void SlowMo(float scale, float time)
    {
        if (scale <= 0) return;

        if (slowMoRoutine != null)
        {
            StopCoroutine(slowMoRoutine);
            EndSlowMo();
        }

        slowMoRoutine = StartCoroutine(SlowMoRoutine(scale, time));
    }

    /// <summary>
    /// The value persists in modifiedTimeScale, so while paused it takes effect as soon as the
    /// pause ends.
    /// </summary>
    public void SetTimeScale(float value)
    {
        modifiedTimeScale = value;
        UpdateTimeScale();
    }

    /// <summary>
    /// Has no end time; time stays at this scale until EndSlowMo or another SetTimeScale.
    /// </summary>
    public void SetSlowMo(float scale)
    {
        slowMoActive = true;
        SetTimeScale(scale);
    }

    public void EndSlowMo()
    {
        slowMoActive = false;
        SetTimeScale(defaultTimeScale);
    }

    /// <summary>
    /// The wait is in real time, so slow motion does not lengthen itself. SlowMo(0.2, 1) runs one
    /// real second at 0.2, then one more frame, then returns to defaultTimeScale.
    /// </summary>
    IEnumerator SlowMoRoutine(float scale, float time)
    {
        slowMoActive = true;
        SetTimeScale(scale);
        yield return new WaitForSecondsRealtime(time);
        yield return null;
        SetTimeScale(defaultTimeScale);
        slowMoActive = false;
    }

    public void PlayerDied()
    {
        StartCoroutine(PlayerDiedRoutine());
    }

    /// <summary>
    /// Records where the player died, removes any previous corpse, clears the current zone and
    /// fires PlayerDied. It then waits for a running execution view (at most 10 seconds), plays the
    /// death sound and UI, waits 4 seconds, ends any camera cutscene, lets an active respawn point
    /// answer, saves, and starts the loading screen that runs RespawnPlayer.
    /// </summary>
    IEnumerator PlayerDiedRoutine()
    {
        AreaMap.playedKilledPosition = Player.singlePlayer.transform.position;
        if (PlayerCorpse.currentCorpse) PlayerCorpse.currentCorpse.Vanish();

        AreaZone.currentZone = null;
        events.PlayerDied();

        // Counted down with scaled delta time.
        float timeout = 10;
        yield return null;
        while (currentExecutingEntityView != null && timeout > 0)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }

        // -1 means no override, giving 2 seconds. RespawnPlayer sets it back to -1, so an override
        // applies to one death only.
        yield return new WaitForSeconds(deathDelayOverride == -1 ? 2 : deathDelayOverride);
        AudioManager.PlayOneShot("WateryGrave", null, false);
        GUIManager.instance.Die();
        yield return new WaitForSeconds(4);

        if (CameraController.instance.inCutscene)
            CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic, false, false);

        if (RespawnSpawnPoint.activePoint != null)
        {
            RespawnSpawnPoint.activePoint.Respawn();
            yield return new WaitUntil(() => !RespawnSpawnPoint.activePoint.waitingForAnswer);
        }

        AutoSave(false);

        PlayerLocationData respawnLocation;
        if (CrabFile.current.locationData.useMoonJellyport && RespawnSpawnPoint.activePoint != null)
        {
            respawnLocation = ScriptableObject.CreateInstance<PlayerLocationData>();
            respawnLocation.SetSpawnIn(PlayerLocationData.SpawnIn.AnyPos);
            respawnLocation.spawnPos = RespawnSpawnPoint.activePoint.transform.position;
            respawnLocation.spawnFDir = RespawnSpawnPoint.activePoint.transform.forward;
        }
        else
        {
            respawnLocation = CrabFile.current.locationData.Replicate();
            if (CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.AnyPos)
                respawnLocation.RevertSpawnIn();
        }

        // RespawnPlayer runs under the illustrated black fade; music is unpaused through
        // UnpauseMusicAfterRespawn afterwards.
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoaderIllustrated, RespawnPlayer(), false,
            UnpauseMusicAfterRespawn, 0);

        // The corpse-run tutorial is scheduled only until it has been seen.
        if (!CrabFile.IsTutorialSeen("CorpseRun", false)) StartCoroutine(RespawnTutorialRoutine());

        AreaMap.RefreshDataMapAsActive();
    }

    /// <summary>
    /// Waits a real second, then until the player has input and is out of the moon shell, so the
    /// popup does not open during the respawn animation.
    /// </summary>
    IEnumerator RespawnTutorialRoutine()
    {
        yield return new WaitForSecondsRealtime(1);
        while (!Player.singlePlayer.inputEnabled || Player.singlePlayer.inMoonShell)
        {
            yield return null;
        }

        TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.CorpseRun, 1, true, false, false);
    }

    /// <summary>
    /// respawningPlayer marks the whole span. Scenes without level managers take the debug path,
    /// which spawns at debug_RespawnPosition; otherwise the game scenes are reloaded. The spawn
    /// data is cleared and loading is ended only after the respawn event and a 0.1 second wait.
    /// </summary>
    IEnumerator RespawnPlayer()
    {
        respawningPlayer = true;
        deathDelayOverride = -1;
        GUIManager.instance.Reset();
        CameraController.instance.state = CameraController.CameraState.TrackingPlayer;
        Player.singlePlayer.SetCorpseValues();

        if (Ragdoll.activeDoll)
        {
            Destroy(Ragdoll.activeDoll.gameObject);
            Ragdoll.activeDoll = null;
        }

        if (LevelDirector.instance.levelManagers.Count <= 0)
            Respawn_Debug();
        else
            yield return Respawn_Proper();

        if (CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.WorldPoint)
            Player.singlePlayer.RefreshStarterShell();

        Player.singlePlayer.RechargeKintsugi();
        events.PlayerRespawned();
        Player.singlePlayer.respawningFromCliff = false;
        yield return new WaitForSeconds(0.1f);
        CleanUpRespawnData();
        respawningPlayer = false;
        LevelDirector.instance.SetIsLoading(false, "Respawn Player");
    }

    void UnpauseMusicAfterRespawn()
    {
        StartCoroutine(UnpauseMusicAfterASecond());
    }

    IEnumerator UnpauseMusicAfterASecond()
    {
        yield return new WaitForSeconds(1.5f);
        AudioManager.SetMusicPaused(false);
    }

    /// <summary>
    /// The level scenes are reloaded first. The old player is destroyed and the singleton cleared
    /// so PlacePlayerInWorld takes its CreatePlayer branch. The HUD shell is set after a short
    /// real-time wait, once the new player exists.
    /// </summary>
    public IEnumerator Respawn_Proper()
    {
        yield return LevelDirector.instance.levelManagers[0].ReloadGameScenesRoutine();
        Destroy(Player.singlePlayer.gameObject);
        Player.singlePlayer = null;
        ChoosePlayerRespawnLocation();
        PlacePlayerInWorld();
        yield return new WaitForSecondsRealtime(0.1f);
        GUIManager.instance.HUD.SetShell(Player.singlePlayer.equippedShell);
        PlayerCorpse.Init();
    }

    /// <summary>
    /// Unlock and progress checks run again so the fresh player picks up the file's state.
    /// </summary>
    public void Respawn_Debug()
    {
        Destroy(Player.singlePlayer.gameObject);
        Player.singlePlayer = null;
        PlayerCorpse.Init();
        Instantiate(playerPrefab, debug_RespawnPosition, Quaternion.identity);
        events.CheckUnlocks();
        events.CheckProgress();
    }

    /// <summary>
    /// With no active respawn point, an AnyPos spawn is reverted, which leaves a shell or
    /// world-point spawn.
    /// </summary>
    public void ChoosePlayerRespawnLocation()
    {
        if (RespawnSpawnPoint.activePoint) return;

        if (CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.AnyPos)
            CrabFile.current.locationData.RevertSpawnIn();
    }

    /// <summary>
    /// Clears the active respawn point and reverts an AnyPos spawn, so the next death starts from a
    /// persistent spawn type.
    /// </summary>
    public void CleanUpRespawnData()
    {
        if (RespawnSpawnPoint.activePoint) RespawnSpawnPoint.activePoint.SetPointNull();

        if (CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.AnyPos)
            CrabFile.current.locationData.RevertSpawnIn();
    }

    public void PlacePlayerInWorld()
    {
        // A saved moon jellyport with no live point recreates one at the saved position and
        // facing, so the branch below sees an active point.
        if (CrabFile.current.locationData.useMoonJellyport && RespawnSpawnPoint.activePoint == null)
        {
            Instantiate(assetCollection.moonjellyPoint, CrabFile.current.locationData.spawnPos,
                    Quaternion.LookRotation(CrabFile.current.locationData.spawnFDir, Vector3.up))
                .GetComponent<RespawnSpawnPoint>().SetPointActive(true);
        }

        // Starts at the zero vector with no shell until a branch fills it in.
        SpawnData spawnData = default;
        if (RespawnSpawnPoint.activePoint)
        {
            spawnData = new SpawnData(RespawnSpawnPoint.activePoint.transform.position, null,
                RespawnSpawnPoint.activePoint.transform.forward);

            // The player appears 13 units above a moon jelly platform that stays put until the
            // loading screen's end event starts it. The platform is destroyed when it arrives.
            if (RespawnSpawnPoint.activePoint.useMoonJelly)
            {
                GameObject platform = Instantiate(assetCollection.moonjellyPlatformPrefab, spawnData.spawnPoint,
                    RespawnSpawnPoint.activePoint.transform.rotation);
                platform.transform.localScale = Vector3.one;
                spawnData.spawnPoint.y += 13;

                MoverSpline mover = platform.GetComponentInChildren<MoverSpline>();
                mover.destroyOnArrive = true;
                mover.splineMaxSpeed = 10;
                mover.canUpdatePosition = false;

                Sequence fadeSequence = DOTween.Sequence();
                MeshRenderer platformRenderer = platform.GetComponentInChildren<MeshRenderer>();
                if (platformRenderer)
                {
                    // A material copy keeps the fade on this platform only. PrependInterval after
                    // Append makes the sequence wait 6 seconds, then fade opacity to 0 over 3
                    // seconds, ending at 9 seconds.
                    Material fadeMaterial = Instantiate(platformRenderer.material);
                    platformRenderer.material = fadeMaterial;
                    var fadeTween = fadeMaterial.DOFloat(0, "_Opacity", 3);
                    fadeTween.SetEase(Ease.OutQuint);
                    fadeSequence.Append(fadeTween);
                    fadeSequence.PrependInterval(6);
                }

                LoadingScreen.endEvent.AddListener(mover.StartUpdatePosition);
            }

            // An active point always leads to an AnyPos spawn.
            CrabFile.current.locationData.spawnIn = PlayerLocationData.SpawnIn.AnyPos;
        }

        // An AnyPos spawn with no ground within 10 units below spawnData.spawnPoint is reverted.
        // That point is the active point's position when one exists, and the zero vector
        // otherwise.
        if (CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.AnyPos &&
            !Physics.Raycast(spawnData.spawnPoint, Vector3.down, 10))
            CrabFile.current.locationData.RevertSpawnIn();

        // MSS spawns at the last moon snail shell, and WorldPoint at the level's world point.
        // AnyPos keeps the moon jelly data built above and clears useMoonJellyport; otherwise it
        // uses the saved position and facing. Any other value throws.
        switch (CrabFile.current.locationData.spawnIn)
        {
            case PlayerLocationData.SpawnIn.MSS:
                spawnData = SpawnAtShell();
                break;
            case PlayerLocationData.SpawnIn.WorldPoint:
                spawnData = SpawnAtWorldIndex();
                break;
            case PlayerLocationData.SpawnIn.AnyPos:
                if (RespawnSpawnPoint.activePoint && RespawnSpawnPoint.activePoint.useMoonJelly)
                    CrabFile.current.locationData.useMoonJellyport = false;
                else
                    spawnData = new SpawnData(CrabFile.current.locationData.spawnPos, null,
                        CrabFile.current.locationData.spawnFDir);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // A fresh player is created at the point. An existing one is first moved 4 units above it,
        // then set on the exact point below.
        if (Player.singlePlayer == null)
            CreatePlayer(spawnData.spawnPoint, spawnData.spawnForward);
        else
            LevelDirector.SetPlayerPosition(spawnData.spawnPoint + Vector3.up * 4, spawnData.spawnForward);

        // A shell spawn lets the shell release the player.
        if (spawnData.mss) spawnData.mss.SpawnPlayer(false);

        if (RespawnSpawnPoint.activePoint && RespawnSpawnPoint.activePoint.useMoonJelly)
            Player.singlePlayer.RefreshStarterShell();

        LevelDirector.SetPlayerPosition(spawnData.spawnPoint, spawnData.spawnForward);
        activeCrabfile.locationData.SetDateTime();
        events.CheckProgress();
        Player.singlePlayer.SnapLook(spawnData.spawnForward);
        CameraController.instance.SnapCamera(Player.singlePlayer.view.transform.forward);
    }

    /// <summary>
    /// The new instance is moved into the scene named by LevelDirector.instance.playerMain. The
    /// next line needs Player.singlePlayer to refer to it already.
    /// </summary>
    public void CreatePlayer(Vector3 pos, Vector3 fDir)
    {
        SceneManager.MoveGameObjectToScene(Instantiate(playerPrefab, pos, quaternion.identity),
            SceneManager.GetSceneByName(LevelDirector.instance.playerMain));
        Player.singlePlayer.SnapLook(fDir);
        // Kept so EnsureSnapLook can reapply the same facing later.
        cachedFdir = fDir;
    }

    public void EnsureSnapLook()
    {
        Player.singlePlayer.SnapLook(cachedFdir);
    }

    SpawnData SpawnAtShell()
    {
        MoonSnailShell shell = LevelDirector.GetLastMoonSnailShell();
        // The forward slot here receives the spawn transform's Euler angles.
        return new SpawnData(shell.playerSpawnTransform.position, shell, shell.playerSpawnTransform.eulerAngles);
    }

    /// <summary>
    /// A saved index past the end falls back to 0: with 3 world points, index 5 spawns at point 0.
    /// The chosen point's loading gate is told its zone was entered, and no shell is returned.
    /// </summary>
    SpawnData SpawnAtWorldIndex()
    {
        Vector3 spawnPosition = Vector3.zero;
        Vector3 spawnForward = Vector3.zero;
        MoonSnailShell shell = null;

        var worldPoints = LevelDirector.instance.levelManagers[0].worldPoints;
        int worldIndex = CrabFile.current.locationData.worldIndex;
        if (worldPoints.Count <= worldIndex)
        {
            Teltavex.LogError("DIE: Out of range, so force to the first one");
            worldIndex = 0;
        }

        spawnPosition = worldPoints[worldIndex].transform.position;
        spawnForward = worldPoints[worldIndex].transform.forward;

        worldPoints[worldIndex].loadingGate.ZoneEntered();
        return new SpawnData(spawnPosition, shell, spawnForward);
    }

    /// <summary>
    /// Shows a notification for the first stowaway slot that is neither null nor the empty marker,
    /// with its localized item name substituted for "#", then stops.
    /// </summary>
    void NotifyStrandedPassenger()
    {
        if (!PlayerCorpse.currentCorpse || PlayerCorpse.currentCorpse.stowaways == null ||
            PlayerCorpse.currentCorpse.stowaways.Length == 0)
            return;

        var stowaways = PlayerCorpse.currentCorpse.stowaways;
        for (int i = 0; i < stowaways.Length; i++)
        {
            if (stowaways[i] != null && stowaways[i] != InventoryData.EmptyStowawayName)
            {
                string itemName = CrabFile.current.inventoryData[stowaways[i]].LookupItem().GetLocalizedName();
                GUIManager.instance.HUD.itemNotification.Play(
                    LocalizedText.GetText("StrandedStowaway", true).Replace("#", itemName), false, null, "", 0);
                return;
            }
        }
    }

    /// <summary>
    /// One sixtieth of a second, the real-time physics step that UpdateTimeScale and AwakeInit
    /// scale fixedDeltaTime from.
    /// </summary>
    public const float FIXED_DELTA_TIME = 0.0166666666666667f;
    /// <summary>
    /// Time scale applied whenever the game is not paused; set through SetTimeScale, SetSlowMo and
    /// EndSlowMo.
    /// </summary>
    [Foldout("Debug Info")] public float modifiedTimeScale = 1;
    [Foldout("Debug Info")] public List<TimedGizmo> timedGizmos = new List<TimedGizmo>();

    private const string unscaledTimeString = "UnscaledTime";

    private string environment = "production";

    private bool devConsoleVisible = true;
    bool faded;

    /// <summary>
    /// -1 selects the default 2 second delay in PlayerDiedRoutine.
    /// </summary>
    [Foldout("Debug Info")] public float deathDelayOverride = -1;

    private SteamManager steamManager;

    public static bool isSteamDeck;


    [Foldout("Debug Info")]
    public bool startLevelLoad;

    [Foldout("Debug Info")] public bool mouseUnlinked;

    [BoxGroup("Debug Settings")] public bool godMode;


    [ReadOnly] [Foldout("Save Data")] public bool sessionStarted;

    [Foldout("Save Data Debug Info")] [ReadOnly]
    public float sessionTimer;

    [Foldout("Save Data Debug Info")] [ReadOnly]
    public long sessionTime;

    /// <summary>
    /// Whole-second session time last pushed to the HUD.
    /// </summary>
    [Foldout("Save Data Debug Info")] [ReadOnly]
    public static TimeSpan timerTime;

    [Foldout("Save Data Debug Info")] [ReadOnly]
    public bool countSessionTime;

    [Foldout("Save Data Debug Info")] [ReadOnly]
    public bool isReturningToPlaySession;

    /// <summary>
    /// Changed only by PauseGame, following GUIManager.windowForcingPause.
    /// </summary>
    bool paused = false;


    private Coroutine slowMoRoutine;
    [Foldout("Debug Info")] public bool slowMoActive;
    [Foldout("Debug Info")] public EntityView currentExecutingEntityView;
    [Foldout("Debug Info")] public bool respawningPlayer;

    private Vector3 cachedFdir;

    /// <summary>
    /// Appended to persistentDataPath; the three entries set the slot count of 3 that SetSaveSlot
    /// and DeleteAllSaveFiles assume.
    /// </summary>
    public static string[] savePaths = new string[] { "/Save1/", "/Save2/", "/Save3/" };

    private bool musicPausedViaPause;

    #region GameManager

    public GameObject credits;

    #endregion


    #region FPS

    GUIContent FPSCounter;

    #endregion

    /// <summary>
    /// The culling coroutine sets the distance flag on every listed item each pass;
    /// ShouldBeInCullableList decides membership whenever the list is rebuilt.
    /// </summary>
    public interface ICullable
    {
        void SetCullByDistanceThresholdPassed(bool distanceThresholdPassed);
        Transform GetTransform();
        bool ShouldBeInCullableList { get; }
    }

    /// <summary>
    /// Index i here, in AllCullableTransforms, in the threshold array and in both job outputs all
    /// refer to the same object.
    /// </summary>
    public static List<ICullable> AllCullableEntities { get; private set; } = new List<ICullable>();
    public static List<Transform> AllCullableTransforms { get; private set; } = new List<Transform>();

    /// <summary>
    /// Nullable wrappers let "not allocated" be told apart from an allocated but empty container.
    /// </summary>
    public static TransformAccessArray? CullableTransformAccess { get; private set; }
    public static NativeArray<float>? CullableEntityThresholds { get; set; }
    public static NativeArray<float>? CullableEntityCalculatedDistanceOutput { get; set; }
    public static NativeArray<bool>? CullableEntityPassesCullingDistanceThresholdOutput { get; set; }

    /// <summary>
    /// When true, the next culling pass rebuilds every list and native array. The job also reads it
    /// and writes nothing while it is set.
    /// </summary>
    public static bool ListOfCullablesDirty { get; set; } = true;

    /// <summary>
    /// Lets the cutscene un-cull run once per player absence instead of every frame.
    /// </summary>
    static bool ProcessedCutsceneCullables { get; set; } = false;

    int countOfCullables { get; set; } = -1;

    /// <summary>
    /// Runs every frame for this object's lifetime. Passes with no active player or with loading in
    /// progress do nothing, apart from a one-time un-cull of everything when a camera or dialogue
    /// cutscene starts.
    /// </summary>
    IEnumerator UpdateCullableEntities()
    {
        using var profiler = ProfilerMarkers.GameManagerProfiler.UpdateCullableEnemies.Auto();
        while (true)
        {
            #region Failure Cases

            if (ReferenceEquals(Player.singlePlayer, null) || !Player.singlePlayer.gameObject.activeInHierarchy)
            {
                if (!ProcessedCutsceneCullables)
                    if (!ReferenceEquals(CameraController.instance, null) && CameraController.instance.inCutscene ||
                        !ReferenceEquals(DialogueManager.instance, null) && DialogueManager.instance.playingCutscene)
                    {
                        // Clears every entity's distance flag, so nothing stays hidden on camera
                        // during the cutscene. Marking the list dirty forces a rebuild when the
                        // player returns.
                        foreach (var currentCullable in AllCullableEntities)
                            currentCullable.SetCullByDistanceThresholdPassed(false);

                        ProcessedCutsceneCullables = true;
                        ListOfCullablesDirty = true;
                    }

                yield return null;
                continue;
            }

            // Reset once the player is back, so the next cutscene triggers the un-cull again.
            if (ProcessedCutsceneCullables) ProcessedCutsceneCullables = false;
            if (GUIManager.instance.IsLoading())
            {
                yield return null;
                continue;
            }

            #endregion


            Vector3 krilPosition = Player.singlePlayer.cachedSelfTransform.position;

            GlobalSettings gs = GlobalSettings.settings;
            // The rebuild gathers enemies, shells and NPCs that ask to be listed. Enemies get a
            // per-enemy distance from their platform ratio and multiplier, shells the shell
            // distance, and NPCs the enemy distance. Anything not listed is explicitly un-culled
            // so it cannot stay hidden.
            if (ListOfCullablesDirty)
            {
                AllCullableEntities.Clear();
                AllCullableTransforms.Clear();
                List<float> cullableEntityThresholdsList = new List<float>();

                foreach (var enemy in Enemy.allEnemies)
                {
                    if (enemy.ShouldBeInCullableList)
                    {
                        AllCullableTransforms.Add(enemy.cachedSelfTransform);
                        AllCullableEntities.Add(enemy);
                        cullableEntityThresholdsList.Add(
                            gs.GetEnemyCullDistance(enemy.platformSpecificCullRatio, enemy.cullDistanceMultiplier));
                    }
                    else
                    {
                        enemy.SetCulled(false);
                    }
                }

                foreach (var shell in Shell.allShells)
                {
                    if (shell.ShouldBeInCullableList)
                    {
                        AllCullableTransforms.Add(shell.cachedSelfTransform);
                        AllCullableEntities.Add(shell);
                        cullableEntityThresholdsList.Add(gs.shellCullDistance_activeValue);
                    }
                    else
                    {
                        shell.SetCulled(false);
                    }
                }

                foreach (var npc in NPC.allNPCs)
                {
                    if (npc.ShouldBeInCullableList)
                    {
                        AllCullableTransforms.Add(npc.cachedSelfTransform);
                        AllCullableEntities.Add(npc);
                        cullableEntityThresholdsList.Add(gs.enemyCullDistance_activeValue);
                    }
                    else
                    {
                        npc.SetCulled(false);
                    }
                }


                countOfCullables = AllCullableEntities.Count;

                // The old persistent arrays are freed before new ones are allocated at the new
                // count.
                CullableEntityThresholds?.Dispose();
                CullableTransformAccess?.Dispose();
                CullableEntityCalculatedDistanceOutput?.Dispose();
                CullableEntityPassesCullingDistanceThresholdOutput?.Dispose();

                CullableEntityThresholds = new NativeArray<float>(cullableEntityThresholdsList.ToArray(), Allocator.Persistent);
                CullableTransformAccess = new TransformAccessArray(AllCullableTransforms.ToArray());
                CullableEntityCalculatedDistanceOutput = new NativeArray<float>(countOfCullables, Allocator.Persistent, NativeArrayOptions.ClearMemory);
                CullableEntityPassesCullingDistanceThresholdOutput = new NativeArray<bool>(countOfCullables, Allocator.Persistent, NativeArrayOptions.ClearMemory);
                ListOfCullablesDirty = false;
            }

            UpdateCullableEntitiesJob updateCullableEntitiesJob = new UpdateCullableEntitiesJob()
            {
                KrilPosition = krilPosition,
                CalculatedDistance = CullableEntityCalculatedDistanceOutput.Value,
                CullingDistanceThreshold = CullableEntityThresholds.Value,
                PassesCullingDistanceThreshold = CullableEntityPassesCullingDistanceThresholdOutput.Value
            };
            // The job runs over the transform array. ScheduleBatchedJobs pushes it to worker
            // threads right away, and the coroutine polls at end of frame instead of blocking the
            // main thread.
            JobHandle cullableEntitiesJobHandle = updateCullableEntitiesJob.Schedule(CullableTransformAccess.Value);
            JobHandle.ScheduleBatchedJobs();

            while (!cullableEntitiesJobHandle.IsCompleted)
                yield return new WaitForEndOfFrame();
            // Complete is still called after IsCompleted so the job safety system allows the
            // outputs to be read.
            cullableEntitiesJobHandle.Complete();
            
            // If the list was marked dirty while the job ran, its indices may no longer line up,
            // so the results are dropped.
            if (!ListOfCullablesDirty)
            {
                for (int index = 0; index < countOfCullables; index++)
                {
                    AllCullableEntities[index].SetCullByDistanceThresholdPassed(updateCullableEntitiesJob.PassesCullingDistanceThreshold[index]);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// For each transform, computes the horizontal distance to the player and flags it when that
    /// distance exceeds the per-index threshold.
    /// </summary>
    public struct UpdateCullableEntitiesJob : IJobParallelForTransform
    {
        [Unity.Collections.ReadOnly] public Vector3 KrilPosition;
        [Unity.Collections.ReadOnly] public NativeArray<float> CullingDistanceThreshold;
        public NativeArray<float> CalculatedDistance;
        public NativeArray<bool> PassesCullingDistanceThreshold;

        public void Execute(int index, TransformAccess transform)
        {
            // Reads the static dirty flag; when it is set, the outputs for this index stay as they
            // were.
            if (ListOfCullablesDirty) return;

            // An entity at (30, 5, 40) with the player at the origin gives 50 once height is
            // ignored; against a threshold of 45 it is flagged true.
            float calculatedDistance = (transform.position - KrilPosition).ZeroY().magnitude;
            CalculatedDistance[index] = calculatedDistance;
            PassesCullingDistanceThreshold[index] = calculatedDistance > CullingDistanceThreshold[index];
        }
    }

    [ContextMenu("TestMusicChange")]
    void TestMusicChange()
    {
        // Starts secondary music, letting the previous track fade out.
        AudioManager.StartSecondaryMusic("Music_Grove_CombatDemo1", STOP_MODE.ALLOWFADEOUT);
    }

    [ContextMenu("Test CoroutineHell")]
    public void TestCoroutineHell()
    {
        StartCoroutine(TestRoutine());
    }
    
    IEnumerator TestRoutine()
    {
        float value = 0;
        while (true)
        {
            for (int i = 0; i < 100; i++)
            {
                yield return new WaitForSeconds(69 / value);
            }

            yield return null;
        }
    }


    [ContextMenu("Test popup")]
    void TestPopup()
    {
        TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.Block);
    }

    /// <summary>
    /// One queued vibration. timeRemaining counts down in unscaled seconds in UpdateRumble.
    /// </summary>
    public class RumbleInstance
    {
        public float timeRemaining;
        public float intensity;

        public RumbleInstance(float intensity, float time)
        {
            timeRemaining = time;
            this.intensity = intensity;
        }
    }

    /// <summary>
    /// Position, facing and optional shell that PlacePlayerInWorld uses to create or place the
    /// player.
    /// </summary>
    private struct SpawnData
    {
        public Vector3 spawnPoint;
        public Vector3 spawnForward;
        public MoonSnailShell mss;

        public SpawnData(Vector3 point, MoonSnailShell shell, Vector3 FDir)
        {
            spawnPoint = point;
            mss = shell;
            spawnForward = FDir;
        }
    }

    /// <summary>
    /// Runs in the editor only, from AwakeInit.
    /// </summary>
    void InitEditorLookups()
    {
        assetCollection.InitAll();
    }

    #region Pausing

    /// <summary>
    /// Follows GUIManager.windowForcingPause in both directions. Without a GUIManager the pause
    /// state is left unchanged.
    /// </summary>
    void UpdatePaused()
    {
        if (GUIManager.instance)
        {
            if (!paused && GUIManager.instance.windowForcingPause)
            {
                PauseGame(true);
            }

            else if (paused && !GUIManager.instance.windowForcingPause)
            {
                PauseGame(false);
            }
        }
    }

    /// <summary>
    /// Only on a change, the Rewired "Player" maps of player 0 are disabled while paused and
    /// re-enabled on resume.
    /// </summary>
    void PauseGame(bool active)
    {
        if (paused != active)
        {
            ReInput.players.Players[0].controllers.maps.SetMapsEnabled(!active, "Player");

            paused = active;
        }
    }

    #endregion

    public void RollCredits()
    {
        StartCoroutine(CreditsRoutine());
    }

    /// <summary>
    /// Waits a quarter of a scaled second, then locks movement if a player exists and spawns the
    /// credits.
    /// </summary>
    IEnumerator CreditsRoutine()
    {
		yield return new WaitForSeconds(0.25f);
        if (Player.singlePlayer) Player.singlePlayer.LockMovement(true);
        Instantiate(credits);
    }

    public void RollTitleCredits()

    {
        // Same as the end-game credits but without the delay.
        if (Player.singlePlayer) Player.singlePlayer.LockMovement(true);
        Instantiate(credits);
    }

    //controller
    bool canRumble => !IsPaused() && !GUIManager.instance.IsLoading() && !GUIManager.instance.recentlyLoaded &&
                      !(DialogueManager.instance.preventingRumble);

    /// <summary>
    /// Does nothing while rumble is blocked. Intensity is clamped to 0 to 1, and the list stays
    /// sorted strongest first, with a new entry placed after equal ones. Adding 0.5 to [0.8, 0.3]
    /// gives [0.8, 0.5, 0.3].
    /// </summary>
    public void AddRumble(float intensity, float time)
    {
        if (!canRumble) return;
        intensity = Mathf.Clamp(intensity, 0, 1);
        RumbleInstance r = new RumbleInstance(intensity, time);
        for (int i = 0; i <= rumbleList.Count; i++)
        {
            if (i == rumbleList.Count)
            {
                rumbleList.Add(r);
                break;
            }

            if (rumbleList[i].intensity < intensity)
            {
                rumbleList.Insert(i, r);
                break;
            }
        }
    }

    /// <summary>
    /// Drops all queued rumbles and stops vibration at once.
    /// </summary>
    public void ResetRumble()
    {
        rumbleList.Clear();
        SetRumble(0);
    }

    //Rumble
    private List<RumbleInstance> rumbleList = new List<RumbleInstance>();

    /// <summary>
    /// Entries expire in unscaled time even while rumble is blocked. Only the strongest remaining
    /// entry, at the front, drives the motors.
    /// </summary>
    public void UpdateRumble()
    {
        for (int i = rumbleList.Count - 1; i >= 0; i--)
        {
            rumbleList[i].timeRemaining -= Time.unscaledDeltaTime;
            if (rumbleList[i].timeRemaining <= 0)
                rumbleList.RemoveAt(i);
        }

        if (!canRumble)
        {
            SetRumble(0);
            return;
        }
        else if (rumbleList.Count > 0)
            SetRumble(rumbleList[0].intensity);
        else
            SetRumble(0);
    }

    /// <summary>
    /// Both motors get the intensity scaled by the rumblePower setting out of 10. Intensity 0.5
    /// with rumblePower 6 sends 0.3. Zero stops vibration, and nothing happens without a player.
    /// </summary>
    void SetRumble(float intensity)
    {
        if (ReferenceEquals(Player.singlePlayer, null)) return;

        if (intensity == 0)
        {
            Player.singlePlayer.input.controller.StopVibration();
        }
        else
        {
            Player.singlePlayer.input.controller.SetVibration(0,
                intensity * (UserSettings.GetInt("rumblePower") / 10f));
            Player.singlePlayer.input.controller.SetVibration(1,
                intensity * (UserSettings.GetInt("rumblePower") / 10f));
        }
    }

    public static bool isTitleScreen => SceneManager.GetActiveScene().name == "Title";

    /// <summary>
    /// Every dev hotkey goes through here, so turning off devHotkeysEnabled disables them all.
    /// </summary>
    public static bool DevKeyDown(KeyCode keyCode)
    {
        if (!DebugSettings.settings.devHotkeysEnabled) return false;

        return Input.GetKeyDown(keyCode);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip the next gizmo. Expired gizmos are removed and
    /// live ones drawn.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Application.isEditor)
        {
            for (int i = timedGizmos.Count - 1; i >= 0; i--)
                if (timedGizmos[i].endTime <= Time.time)
                {
                    timedGizmos.RemoveAt(i);
                }
                else
                {
                    DrawTimedGizmo(timedGizmos[i]);
                }
        }
    }

    void UpdateFPS()
    {
    }

    private void OnGUI()
    {
        if (FPSCounter == null) FPSCounter = new GUIContent();
    }


    #region Gizmo

    public void DrawTimedGizmo(TimedGizmo.Shape shape, Vector3 position, float radius, Color color, float time)
    {
    }

    /// <summary>
    /// For cubes the radius is the full edge length: radius 1 gives a cube 1 unit wide but a sphere
    /// 2 units wide.
    /// </summary>
    void DrawTimedGizmo(TimedGizmo g)
    {
        Gizmos.color = g.color;
        switch (g.shape)
        {
            case TimedGizmo.Shape.Sphere:
                Gizmos.DrawSphere(g.position, g.radius);
                break;
            case TimedGizmo.Shape.Cube:
                Gizmos.DrawCube(g.position, new Vector3(g.radius, g.radius, g.radius));
                break;
        }
    }

    #endregion


    /// <summary>
    /// Number of DisableOnDistance entries UpdateDoD checks per frame.
    /// </summary>
    [Foldout("Debug Info")]
    public int batchCount = 250;

    /// <summary>
    /// Calls the method named "AudioTrigger_" plus the command by reflection through Invoke;
    /// "InterruptDialogue" reaches AudioTrigger_InterruptDialogue. The trigger is logged at error
    /// level.
    /// </summary>
    public void InvokeAudioTrigger(string command)
    {
        Teltavex.LogError("INVOKE AUDIO TRIGGER: " + command);
        Invoke("AudioTrigger_" + command, 0);
    }

    public void AudioTrigger_InterruptDialogue()
    {
        Teltavex.LogError("INTERRUPT DIALOGUE");
        DialogueManager.instance.InterruptVO();
    }

    int dODIndex;

    /// <summary>
    /// Spreads distance checks over frames, one batch per frame. Only entries not requiring line of
    /// sight are handled here: each is active while closer to the player's rigidbody than its
    /// distanceForOn.
    /// </summary>
    public void UpdateDoD()
    {
        if (DisableOnDistance.disableList.Count <= 0)
        {
            dODIndex = 0;
            return;
        }

        // Wraps once the batch start is past the end. With 600 entries and batches of 250, frames
        // cover 0 to 249, 250 to 499 and 500 to 599; at index 3, 751 exceeds 600, so it restarts
        // at 0.
        if (dODIndex * batchCount + 1 > DisableOnDistance.disableList.Count)
        {
            dODIndex = 0;
        }

        for (int i = dODIndex * batchCount; i < (dODIndex * batchCount) + batchCount; i++)
        {
            // The last batch can run past the end of the list; those indices are skipped.
            if (DisableOnDistance.disableList.Count <= i)
                continue;
            DisableOnDistance.DoD dod = DisableOnDistance.disableList[i];

            if (dod.requireLoS == false)
            {
                float distanceFromPlayer = Vector3.Distance(Player.singlePlayer.rb.position, dod.obj.transform.position);
                dod.obj.SetActive(distanceFromPlayer < dod.distanceForOn);
            }
        }

        dODIndex += 1;
    }

    #endregion
}
