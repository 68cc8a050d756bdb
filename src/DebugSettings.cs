/*
 * Holds editor-side debug and build configuration as ScriptableObject assets that are reached
 * through lazily loaded static accessors. DebugSettings picks a build preset, copying its values
 * either from a BuildPresets collection in Resources or from a private Custom set. It also applies
 * job-worker overrides on Awake and OnValidate. On enable it links two companion assets,
 * DebugSettings_Loggers and DebugSettings_GodMode, so callers can reach them through
 * DebugSettings.settings; GetGodModeBool is the static shortcut into the active god mode.
 * DebugSettings_GodMode keeps an array of god-mode profiles plus an index into it, and
 * DebugSettings_Loggers holds one Teltavex per logger type and rebuilds their colour numbers on
 * enable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using NaughtyAttributes;
using Unity.Jobs.LowLevel.Unsafe;
using PelbeLia;

[CreateAssetMenu(menuName = "Game Data/Settings Files/Debug Settings")]
public class DebugSettings : ScriptableObject
{
    /// <summary>
    /// NaughtyAttributes calls SetNewPreset whenever this is changed in the inspector, so picking a
    /// preset immediately replaces debugBuildSettings.
    /// </summary>
    [OnValueChanged("SetNewPreset")]
    public DebugBuildPresets selectedPreset;
    /// <summary>
    /// SetNewPreset casts each value to int and uses it as an index into the BuildPresets
    /// collection, so entries must stay in the same order as that asset's presets list. Inserting
    /// or reordering a value shifts every later preset. Custom is never used as an index here; it
    /// switches to the private custom set instead.
    /// </summary>
    public enum DebugBuildPresets
    {
        Release,        //ACTUAL RELEASE OF GAME
        Custom,         //Custom build settings. Editable by programmer
        GameComDemo,    //OLD DEMO: GameCom Indie showcase.
        PaxDemo,        //OLD DEMO: Pax showcase
        FullDemo,       //FULL DEMO build, pax demo but no battery
        QA,             //Quality assurance build settings. Same as custom for dev, but with demo data preset
        beta,           //Closed beta or qa build
        MAX         //Exists only to be replaced. Please don't remove
    }

    /// <summary>
    /// One full set of build flags; presets are stored as instances of this and copied into
    /// debugBuildSettings.
    /// </summary>
    [Serializable]
    public class DebugBuildSettings
    {
        public string name;
        public bool debugMode = true;
        public bool demoModeActive;
        public bool accessDemoTutorial = true;
        public bool accessDemoNephro = true;
        public bool accessDemoHeikea = true;
        public bool accessDemoGrove;
        public bool enableDevHotkeys = true;
        [InfoBox("Once started playing with Steamworks connected you must close unity to update steam status. Thats valve for ya.")]
        public bool steamworksActive = true;
        public bool enableAnalytics = true;
        public bool disableTeltavexLoggers = true;
        public bool automaticallySerializeLocalizationData = true;
        public bool cacheSaveOnboss;

        public DebugBuildSettings(string newName = "")
        {
            name = newName;
        }

        /// <summary>
        /// Copies every field.
        /// </summary>
        public void Copy(DebugBuildSettings inc)
        {
            // Any field added to this class needs a line here too, otherwise choosing a preset
            // leaves that field at its initializer value.
            name = inc.name;
            debugMode = inc.debugMode;
            demoModeActive = inc.demoModeActive;
            accessDemoTutorial = inc.accessDemoTutorial;
            accessDemoNephro = inc.accessDemoNephro;
            accessDemoHeikea = inc.accessDemoHeikea;
            accessDemoGrove = inc.accessDemoGrove;
            enableDevHotkeys = inc.enableDevHotkeys;
            steamworksActive = inc.steamworksActive;
            enableAnalytics = inc.enableAnalytics;
            disableTeltavexLoggers = inc.disableTeltavexLoggers;
            automaticallySerializeLocalizationData = inc.automaticallySerializeLocalizationData;
            cacheSaveOnboss = inc.cacheSaveOnboss;
        }
    }

    /// <summary>
    /// Reloaded from Resources on every SetNewPreset call; being private without SerializeField,
    /// Unity does not save it with the asset.
    /// </summary>
    DebugBuildPresetCollection preset;
    /// <summary>
    /// Only editable while Custom is selected; for any other preset the values are copies that the
    /// next preset change overwrites.
    /// </summary>
    [EnableIf("isCustom")]
    public DebugBuildSettings debugBuildSettings = new DebugBuildSettings("");
    /// <summary>
    /// Private with no SerializeField, so Unity does not save it and it starts from initializer
    /// defaults each time the asset loads. Selecting Custom points debugBuildSettings at this same
    /// object, so inspector edits then change it directly.
    /// </summary>
    private DebugBuildSettings customSettings = new DebugBuildSettings("Custom");
    bool isCustom =>
     selectedPreset == DebugBuildPresets.Custom;

    public void SetNewPreset()
    {
        // Needs a DebugBuildPresetCollection named BuildPresets under a Resources folder. It is
        // loaded before the branch, even though only non-Custom presets read it.
        preset = Resources.Load<DebugBuildPresetCollection>("BuildPresets");
        if (selectedPreset != DebugBuildPresets.Custom)
        {
            // A fresh object is filled by Copy rather than assigning the preset entry, so later
            // edits here do not alter the shared preset asset. Example: PaxDemo casts to 3, so
            // presets[3] is copied.
            debugBuildSettings = new DebugBuildSettings();
            debugBuildSettings.Copy(preset.presets[(int)selectedPreset]);
        }
        else
        {
            debugBuildSettings = customSettings;
        }
        // Outside play mode the change only updates the asset; during play it also calls
        // RestartGameManager.ReturnToTitle.
        if (Application.isPlaying)
        {
            RestartGameManager.ReturnToTitle();
        }
    }
    //PROPERTIES
    #region properties
    public bool devHotkeysEnabled
    {
        get
        {
            // Reads whichever settings object is current, so the value follows preset changes
            // without any caching.
            return debugBuildSettings.enableDevHotkeys;
        }
    }
    #endregion
    [BoxGroup("General Debug")]
    public int debugFramerate = -1;
    private void Awake()
    {
        // Cleared on every Awake, so this flag does not survive from an earlier load of the asset.
        loadLevelOnStart = false;

        // -1 means unset and is replaced by the current JobsUtility.JobWorkerCount. For example,
        // with 7 workers numJobThreads becomes 7, and forcing keeps that count until it is edited.
        if (numJobThreads == -1)
            numJobThreads = JobsUtility.JobWorkerCount;

        // Runs after the -1 substitution so that a forced count starts from a real worker number.
        SetJobThreadCount();
    }
    private void OnValidate()
    {
        // Re-applies the job-worker override whenever an inspector value changes, including when
        // forceJobThreadNumber is switched off.
        SetJobThreadCount();

    }
    public bool showSessionTimer;
    [BoxGroup("General Debug")]
    public bool EnableFpsCounter;
    [BoxGroup("General Debug")]
    public bool EnableFpsSmiler;
    [BoxGroup("General Debug")]
    public bool EnableJukebox;

    [Foldout("Jukebox")]
    public string[] jukeboxMusicEvents;
    [Foldout("Jukebox")]
    public string[] jukeboxCombatMusicEvents;
    [Foldout("Jukebox")]
    public string[] jukeboxShopMusicEvents;
    [Foldout("Jukebox")]
    public string[] jukeboxCutsceneMusicEvents;
    [Foldout("Jukebox")]
    public string[] jukeboxAmbienceEvents;
    
    /// <summary>
    /// Records that this asset changed the worker count, so the default is restored once, and only
    /// when this asset had overridden it.
    /// </summary>
    bool _jobsWereOverriden = false;
    [BoxGroup("General Debug")]
    [ShowIf(nameof(forceJobThreadNumber))]
    public int numJobThreads = -1;
    [BoxGroup("General Debug")]
    public bool forceJobThreadNumber;
    [BoxGroup("General Debug")]
    public bool logToFile;
    [BoxGroup("General Debug"), EnumFlags] public LogType typesToLog = LogType.Exception;

    [BoxGroup("General Debug")]
    public bool overrideDefaultLanguage;
    [BoxGroup("General Debug"), ShowIf("overrideDefaultLanguage")]
    public LocalizedText.Language languageOverride;

    [BoxGroup("Saving")]
    public bool ignoreSave;
    /// <summary>
    /// When forcing, numJobThreads is written straight to JobsUtility.JobWorkerCount. When not
    /// forcing, ResetJobWorkerCount is called only if an earlier call forced a count, so this
    /// method leaves alone any count it did not set itself.
    /// </summary>
    void SetJobThreadCount()
    {
        if (forceJobThreadNumber)
        {
            _jobsWereOverriden = true;
            JobsUtility.JobWorkerCount = numJobThreads;
        }
        else
        {
            if (_jobsWereOverriden)
            {
                _jobsWereOverriden = false;
                JobsUtility.ResetJobWorkerCount();
            }
        }
    }

    [BoxGroup("Level Loading")]
    public bool loadWholeLevel;
    [BoxGroup("Level Loading")]
    public bool cameraLoadWholeLevel;

    [BoxGroup("Level Loading"), ReadOnly]
    public bool loadLevelOnStart;

    [BoxGroup("Level Loading"), ReadOnly]
    public PlayerLocationData.SpawnIn spawnIn;

    private PlayerLocationData locationData;

    private const string CameraGroup = "Camera";

    [BoxGroup(CameraGroup)]
    [Tooltip("Force Editor to pause every time the camera changes to a specific mode. For very fine-tuned debugging only!")] public TrackingMode pauseOnMode;
    [BoxGroup(CameraGroup)]
    public bool drawHeadingTransforms;

    [BoxGroup(CameraGroup)]
    public bool drawLookAtLasers;

    [BoxGroup(CameraGroup)]
    public bool enableCameraReadout;
    [BoxGroup(CameraGroup), ShowIf("enableCameraReadout")]
    public bool showCMDetails;
    [BoxGroup(CameraGroup), ShowIf("enableCameraReadout")]
    public bool showPlayerFlags;
    [BoxGroup(CameraGroup), ShowIf("enableCameraReadout")]
    public bool showZoomDebug;
    [BoxGroup(CameraGroup), ShowIf("enableCameraReadout")]
    public bool showCoroutineDebug;
    [BoxGroup(CameraGroup), ShowIf("enableCameraReadout")]
    public bool showBlendDebug;
    [BoxGroup(CameraGroup), ShowIf("enableCameraReadout")]
    public bool showFocusDebug;

    [FoldoutAttribute("NoClip Settings"), ReadOnly]
    public NoClipCam.KrilMode noClipKrilMode;
    [FoldoutAttribute("NoClip Settings"), ReadOnly]
    public bool noClipActive;
    [FoldoutAttribute("NoClip Settings"), ReadOnly]
    public bool noClipHudActive = true;

    /// <summary>
    /// Cached instance behind settings; OnDestroy clears it when this asset is the cached one.
    /// </summary>
    private static DebugSettings _s;
    [ShowNativeProperty]
    public static DebugSettings settings {
        get {
            // ?? tests the plain C# reference, not Unity's destroyed-object check, so a destroyed
            // asset would still be returned; that is why OnDestroy nulls the cache and the next
            // access reloads DebugSettings_LOCAL from Resources. The setter lets code install a
            // different instance.
            return _s ?? (_s = Resources.Load<DebugSettings>("DebugSettings_LOCAL"));
        }
        set { _s = value; }
    }

    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public bool useMoonJelly;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public Vector3 spawnPos;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public Vector3 spawnFDir;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public Level dest;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public int mssIndex;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public int worldIndex;

    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public List<string> startingScenes = new List<string>();

    /// <summary>
    /// Held in memory only: it is private and not serialized, so it is lost when the asset reloads.
    /// </summary>
    private CrabFile hiddenCacheFile;
    public void CacheCrabfile(CrabFile file)
    {
        hiddenCacheFile = file;
    }
    public CrabFile GetCacheFile()
    { return hiddenCacheFile; }

    [FoldoutAttribute("Loading, Set by tools"), ReadOnly, OnValueChanged("SetCrabFileDebug")]
    public bool useOverride;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly, OnValueChanged("SetCrabFileDebug")]
    public bool useLocalFile;
    [FoldoutAttribute("Loading, Set by tools"), ReadOnly, OnValueChanged("SetCrabFileDebug")]
    public bool LoadAtCam;

    [FoldoutAttribute("Loading, Set by tools"), ReadOnly]
    public CrabFile localActive;

    /// <summary>
    /// Toggling this or forcedPlatform calls TryRefreshAllText, so text already on screen is
    /// refreshed with the new setting.
    /// </summary>
    [BoxGroup("UI testing"), OnValueChanged("TryRefreshAllText")]
    public bool forcePlatformPrompts;

    [BoxGroup("UI testing"), ShowIf("forcePlatformPrompts"), OnValueChanged("TryRefreshAllText")]
    public Platform forcedPlatform;

    [ButtonAttribute]
    public void PrepareForMapScreenshot()
    {
        // Only acts in play mode. Destroy is given the Light and ParticleSystem components rather
        // than their GameObjects, so those objects stay in the scene without the components.
        if (Application.isPlaying)
        {
            foreach (Light child in FindObjectsOfType<Light>(true))
            {
                Destroy(child);
            }

            foreach (ParticleSystem part in FindObjectsOfType<ParticleSystem>(true))
            {
                Destroy(part);
            }

            // Places each active camera at (10000, 10000, 10000); inactive cameras are not found
            // by this call.
            foreach (Camera cam in FindObjectsOfType<Camera>())
            {
                cam.transform.position = Vector3.one * 10000;
            }

            // Removes the Shell component only where its GameObject is inactive in the hierarchy;
            // active shells are kept.
            foreach (var item in FindObjectsOfType<Shell>(true))
            {
                if (!item.gameObject.activeInHierarchy)
                    Destroy(item);
            }

            foreach (var item in FindObjectsOfType<Character>())
            {
                item.gameObject.SetActive(true);
            }

            // Resources.FindObjectsOfTypeAll also returns inactive objects, so every GameObject
            // named exactly AnchorPoints is destroyed, hidden ones included.
            foreach (var item in Resources.FindObjectsOfTypeAll<GameObject>().Where(obj => obj.name == ("AnchorPoints")))
            {
                Destroy(item);
            }
        }
    }

    [BoxGroup("etc")]
    public bool startMusicMuted;

    [BoxGroup("etc")]
    public bool debugKintsugiOn;

    [BoxGroup("Animation Import")]
    public bool importAnimationsAutomatically;

    [BoxGroup("Crabfile Import")]
    public bool importCrabfilesAutomatically;

    [BoxGroup("etc")]
    public bool BROLLMODE;

    [BoxGroup("visual debugging")]
    public bool debugAudioTeltavexEvents;
    [BoxGroup("visual debugging")]
    public bool combatLogEnabled;
    [BoxGroup("visual debugging")]
    public bool combatLogComplexPrint;

    private void SetCrabFileDebug() {
    }
    /// <summary>
    /// Writes the loading fields from the arguments: use goes to useOverride and useLocal to
    /// useLocalFile. Calling it with no arguments resets them: override and local file off, dest
    /// set to Level.NoLevel, moon jelly off, both indices 0 and both vectors zero.
    /// </summary>
    public void SetLoadingSettingsOff(bool use = false, bool usePersonal = false, bool useLocal = false, Level place = Level.NoLevel, bool useMss = false, bool useMoonJelly = false, int mssChoice = 0, int worldChoice = 0, Vector3 spawnP = default(Vector3), bool placeInW = false, Vector3 spawnR=default(Vector3))
    {
        useLocalFile = useLocal;
        useOverride = use;
        dest = place;
        this.useMoonJelly = useMoonJelly;
        spawnPos = spawnP;
        spawnFDir = spawnR;
        mssIndex = mssChoice;
        worldIndex = worldChoice;
    }

    public bool IgnoreGameplaySceneLoading;

    [ReadOnly]
    public DebugSettings_Loggers loggers;
    [ReadOnly]
    public DebugSettings_GodMode godModeSettings;

    void TryRefreshAllText()
    {
        LocalizedText.RefreshAllText(directTarget: true);
    }

    public void SetLocalActive(CrabFile crab)
    {
        localActive = crab;
    }
    private void OnEnable()
    {
        // Links the companion assets each time this asset is enabled.
        SetupSubScrobs();
    }
    [Button]
    public void SetupSubScrobs()
    {
        // Only empty references are filled, so a companion asset assigned in the inspector is
        // kept; otherwise each comes from its class's static accessor, which loads the _LOCAL
        // asset from Resources.
        if (loggers == null)
        {
            loggers = DebugSettings_Loggers.Loggers;
        }
        if (godModeSettings == null)
        {
            godModeSettings = DebugSettings_GodMode.godmode;
        }
    }

    public static bool GetGodModeBool(GodModeBool choice)
    {
        // Needs settings, its godModeSettings and that asset's godMode to be set. The result is
        // false whenever GameManager's god mode is off, as GetBool shows.
        return settings.godModeSettings.godMode.GetBool(choice);
    }

    public void OnDestroy()
    {
        // Clears the cache only when it points at this asset, so destroying some other
        // DebugSettings leaves the active one in place.
        if (_s == this)
            _s = null;
    }
}

/// <summary>
/// Stores god-mode profiles in godModes and the selected one in godMode; currentGodMode indexes the
/// array, and SetGodMode copies that element's reference across.
/// </summary>
public class DebugSettings_GodMode : ScriptableObject
{
    private static DebugSettings_GodMode _g;
    public static DebugSettings_GodMode godmode
    {
        get
        {
            // Uses Unity's == null, which is also true for a destroyed asset, so a destroyed
            // cached instance is reloaded from DebugSettings_GodMode_LOCAL.
            if (_g == null)
                _g = Resources.Load<DebugSettings_GodMode>("DebugSettings_GodMode_LOCAL");
            return _g;
        }
        set { _g = value; }
    }

    //scrobs option
    public int currentGodMode = 0;

    /// <summary>
    /// After SetGodMode this refers to godModes[currentGodMode] itself, not a copy, so edits to
    /// that array element also appear here.
    /// </summary>
    [ReadOnly]
    public GodMode godMode;

    [Serializable]
    public class GodMode
    {
        public string name = "Default GodMode";
        public float gravity = 30;
        public bool modifyDamageDealt;
        public float damage = 999999;
        public bool airJump = true;
        public bool spamJump = true;
        public bool freeUmami = true;
        public bool freeGlide = true;
        public bool freeCost = true;
        public bool grappleAny = true;
        public bool freeFishing = true;
        public bool cannotBeHit = true;
        public bool cannotBeDamaged = true;
        public bool modifySpeed = true;
        public float walkAccRate = 80;
        public float springAccRate = 300;
        /// <summary>
        /// Field initializers run first, so the fields this constructor does not set,
        /// cannotBeDamaged and modifySpeed, stay true. modifyDamageDealt is switched from its
        /// initializer value false to true.
        /// </summary>
        public GodMode()
        {
            name = "Default GodMode";
            gravity = 30;
            modifyDamageDealt = true;
            damage = 999999;
            airJump = true;
            spamJump = true;
            freeUmami = true;
            freeGlide = true;
            freeCost = true;
            grappleAny = true;
            freeFishing = true;
            cannotBeHit = true;
            walkAccRate = 80;
            springAccRate = 300;
        }
        /// <summary>
        /// Choices 0 and 1 set the same values as the parameterless constructor. Any other choice
        /// keeps the field initializers, where modifyDamageDealt is false.
        /// </summary>
        public GodMode(int choice)
        {
            if (choice == 0)
            {
                name = "Default GodMode";
                gravity = 30;
                modifyDamageDealt = true;
                damage = 999999;
                airJump = true;
                spamJump = true;
                freeUmami = true;
                freeGlide = true;
                freeCost = true;
                grappleAny = true;
                freeFishing = true;
                cannotBeHit = true;
                walkAccRate = 80;
                springAccRate = 300;
            }
            if (choice == 1)
            {
                name = "Default GodMode";
                gravity = 30;
                modifyDamageDealt = true;
                damage = 999999;
                airJump = true;
                spamJump = true;
                freeUmami = true;
                freeGlide = true;
                freeCost = true;
                grappleAny = true;
                freeFishing = true;
                cannotBeHit = true;
                walkAccRate = 80;
                springAccRate = 300;
            }


        }
        /// <summary>
        /// Every flag is ANDed with GameManager.instance.godMode, so a profile only takes effect
        /// while global god mode is on; for example, airJump true with god mode off returns false.
        /// Choices without a case also return false. gravity, damage and the acceleration rates are
        /// not read here.
        /// </summary>
        public bool GetBool(GodModeBool choice)
        {
            bool returnBool = false;
            switch (choice)
            {
                case GodModeBool.AirJump:
                    returnBool = GameManager.instance.godMode && airJump;
                    break;
                case GodModeBool.SpamJump:
                    returnBool = GameManager.instance.godMode && spamJump;
                    break;
                case GodModeBool.FreeUmami:
                    returnBool = GameManager.instance.godMode && freeUmami;
                    break;
                case GodModeBool.FreeGlide:
                    returnBool = GameManager.instance.godMode && freeGlide;
                    break;
                case GodModeBool.FreeCost:
                    returnBool = GameManager.instance.godMode && freeCost;
                    break;
                case GodModeBool.GrappleAnything:
                    returnBool = GameManager.instance.godMode && grappleAny;
                    break;
                case GodModeBool.FreeFishing:
                    returnBool = GameManager.instance.godMode && freeFishing;
                    break;
                case GodModeBool.DamageDealt:
                    returnBool = GameManager.instance.godMode && modifyDamageDealt;
                    break;
                case GodModeBool.CannotBeHit:
                    returnBool = GameManager.instance.godMode && cannotBeHit;
                    break;
                case GodModeBool.CannotBeDamaged:
                    returnBool = GameManager.instance.godMode && cannotBeDamaged;
                    break;
                case GodModeBool.ModifyMoveSpeed:
                    returnBool = GameManager.instance.godMode && modifySpeed;
                    break;
                default:
                    break;
            }
            return returnBool;
        }
    }
    /// <summary>
    /// Starts with one default profile, so currentGodMode 0 is a valid index.
    /// </summary>
    public GodMode[] godModes = new GodMode[] { new GodMode() };
    [Button]
    public void CycleGodMode()
    {
        // Wraps around: with 3 profiles, index 2 becomes 3 % 3 = 0. godModes must not be empty, or
        // the modulo divides by zero. GameManager is told only after godMode has been updated.
        currentGodMode++;
        currentGodMode %= godModes.Length;
        SetGodMode();
        GameManager.instance.SetGodmode();
    }
    public void SetGodMode()
    {
        // currentGodMode must lie within godModes; it is not range-checked here.
        godMode = godModes[currentGodMode];
    }
    [Button]
    public void AddDefaultGodMode()
    {
        // Grows the array by one and appends a default profile; existing entries and
        // currentGodMode are left unchanged.
        GodMode[] temp = new GodMode[godModes.Length + 1];

        for (int i = 0; i < godModes.Length; i++)
        {
            temp[i] = godModes[i];
        }
        temp[godModes.Length] = new GodMode();
        godModes = temp;
    }
}

/// <summary>
/// Holds one Teltavex logger per LoggerType, reached through the lazily loaded Loggers accessor,
/// and gives each logger its colour numbers whenever the asset is enabled.
/// </summary>
public class DebugSettings_Loggers : ScriptableObject {
    public static string LoggerSymbol = "ENABLE_TELTAVEX_LOGGING";

    private static DebugSettings_Loggers _s;
    [BoxGroup("Loggers")]
    public Teltavex defaultLogger = new(LoggerType.Default);
    [BoxGroup("Loggers")]
    public Teltavex playerLogger = new(LoggerType.Player);
    [BoxGroup("Loggers")]
    public Teltavex loadingLogger = new(LoggerType.LevelLoading);
    [BoxGroup("Loggers")]
    public Teltavex uiLogger = new(LoggerType.UI);
    [BoxGroup("Loggers")]
    public Teltavex combatLogger = new(LoggerType.Combat);
    [BoxGroup("Loggers")]
    public Teltavex nickLogger = new(LoggerType.Nick);
    [BoxGroup("Loggers")]
    public Teltavex crabfileLogger = new(LoggerType.Crabfile);
    [BoxGroup("Loggers")]
    public Teltavex audioLogger = new(LoggerType.Audio);
    [BoxGroup("Loggers")]
    public Teltavex localizationLogger = new(LoggerType.Localization);
    [BoxGroup("Loggers")]
    public Teltavex cutsceneLogger = new(LoggerType.Cutscenes);
    [BoxGroup("Loggers")]
    public Teltavex combatAnalysisLogger = new(LoggerType.CombatAnalysis);
    [BoxGroup("Loggers")]
    public Teltavex cameraLogger = new(LoggerType.Camera);

    /// <summary>
    /// The field: target puts the attributes on the auto-property's backing field, so Unity
    /// serializes and shows it while other code can only read it.
    /// </summary>
    [field: SerializeField, Tooltip("Add the current frame number after the timestamp in every log message.")]
    public bool prependFrameNumber { get; private set; }

    private void OnEnable() {
        // Colour numbers are rebuilt on every enable, so the loggers get them after each load
        // without the button being pressed.
        RefreshColorNumbers();
    }

    public void TestDefaultLogger() {
        defaultLogger.TestLogger();
    }

    [ShowNativeProperty]
    public static DebugSettings_Loggers Loggers {
        get {
            // Reloads DebugSettings_Loggers_LOCAL from Resources when the cache is unset or
            // destroyed; the setter replaces the cached instance.
            if (_s == null)
                _s = Resources.Load<DebugSettings_Loggers>("DebugSettings_Loggers_LOCAL");
            return _s;
        }
        set { _s = value; }
    }

    /// <summary>
    /// Any new Teltavex field needs a line here as well, or it never gets its colour numbers.
    /// </summary>
    [Button]
    public void RefreshColorNumbers() {
        playerLogger.CreateColorNumbers();
        defaultLogger.CreateColorNumbers();
        loadingLogger.CreateColorNumbers();
        uiLogger.CreateColorNumbers();
        combatLogger.CreateColorNumbers();
        nickLogger.CreateColorNumbers();
        crabfileLogger.CreateColorNumbers();
        audioLogger.CreateColorNumbers();
        localizationLogger.CreateColorNumbers();
        cutsceneLogger.CreateColorNumbers();
        combatAnalysisLogger.CreateColorNumbers();
        cameraLogger.CreateColorNumbers();
    }
}
