/*
 * Decides which scenes of a level are loaded. It turns a requested active section plus a set of
 * other section indices into art and game scene names, which it queues on the LevelDirector. On
 * Awake it registers with the director, takes world and level data (falling back to a replicated
 * starter asset), and pairs shell objects with collection entries by index. PrepareSectionsForLoad
 * compares the goal sections with currentSections, queues the scenes that differ, and subscribes
 * GetCurrentGameScene so the active game scene name is resolved once loading completes. The
 * SetSectionActive variants then run the director's unload-and-load and record the sections in the
 * current save's location data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// UnloadList and LoadList read these two flags; each one drops that kind of scene name (game
    /// or art) from the queued requests, while the other kind is still queued.
    /// </summary>
    [BoxGroup("Debug Tools")] [SerializeField] private bool DontLoadGameScenes;
    [BoxGroup("Debug Tools")] [SerializeField] private bool DontLoadArtScenes;
    
    /// <summary>
    /// Order matters: BakePositionsToLevelData writes point i to worldPos[i], and Awake logs an
    /// error when this list is empty.
    /// </summary>
    [FormerlySerializedAs("spawnPoints")] [BoxGroup("Level Setup")] public List<WorldPoint> worldPoints = new();
    /// <summary>
    /// Sections treated as loaded; PrepareSectionsForLoad replaces this list with goalSections, and
    /// the reload, unload and load methods walk it.
    /// </summary>
    [SerializeField, ReadOnly] private List<LevelData.SectionData> currentSections = new();
    /// <summary>
    /// The requested set as built by CreateGoalSection: the other sections in the given order,
    /// followed by the active one.
    /// </summary>
    [SerializeField, ReadOnly] private List<LevelData.SectionData> goalSections = new();
    [BoxGroup("Level Setup")] public LoadingZone[] LoadingZones;
    /// <summary>
    /// Shell i is paired with entry i of the level's collection array in AssignMssData and with
    /// mssPos[i] when baking.
    /// </summary>
    [BoxGroup("Level Setup")] public List<MoonSnailShell> moonSnailShells = new();
    [BoxGroup("Debug Tools")] public bool isLoaded = false;

    public PlayerCorpse activeCorpse;
    
    /// <summary>
    /// Static, so every LevelManager instance shares one value; it is filled lazily by the getter
    /// or by GetCurrentGameScene after scene loading completes.
    /// </summary>
    [SerializeField] private static string _currentGameScene;
    /// <summary>
    /// Awake sets this to -1 and PrepareSectionsForLoad sets it; GetCurrentGameScene indexes
    /// levelData.sections with it, so it must hold a valid index by the time that handler runs.
    /// </summary>
    [ReadOnly] public int activeSection = -1;
    /// <summary>
    /// Holds the same array passed to PrepareSectionsForLoad, not a copy.
    /// </summary>
    [ReadOnly] public int[] loadedSectionIndexs;
    [BoxGroup("Level Setup")] [SerializeField] public Level level;
    [HideInInspector] public LevelData levelData;
    
    [BoxGroup("Legacy Code")] [SerializeField] private LoadingZone startGate;
    /// <summary>
    /// Scratch lists refilled by EvaluateLoadedSections on every prepare; UnloadAll assigns a fresh
    /// list to sectionsToUnload.
    /// </summary>
    List<LevelData.SectionData> sectionsToLoad = new List<LevelData.SectionData>();
    List<LevelData.SectionData> sectionsToUnload = new List<LevelData.SectionData>();

    [SerializeField]
    public string currentGameScene
    {
        get
        {
            // Resolved on first read from the scenes loaded at that moment; afterwards the cached
            // name is returned until GetCurrentGameScene overwrites it.
            if (_currentGameScene == null)
            {
                GetCurrentGameScene();
            }
            return _currentGameScene;
        }
    }
    
    private WorldData worldData;
    /// <summary>
    /// Steps run in a fixed order: check progress, register with the director and take its data,
    /// fall back to a replicated starter WorldData, bind shells, then validate the scene setup.
    /// Without a director the method returns after logging, so the setup checks below are skipped.
    /// </summary>
    protected virtual void Awake()
    {
        GameManager.events.CheckProgress();
        if (LevelDirector.instance)
        {
            LevelDirector.instance.AddLevelManager(this);
            worldData = LevelDirector.instance.worldData;
            levelData = LevelDirector.instance.currentLevelData;
        }
        else
        {
            nick.mode();
        }
        //deep copy the world level data asset to prevent data loss on play mode end
        if (worldData == null)
        {
            var starterData = Resources.Load<WorldData>("Data/WorldData/StarterWorldData");
            worldData = WorldData.Replicate(starterData);
        }
        // This runs before the director check, so shells are bound even when no director exists;
        // it reads GameManager.instance directly.
        AssignMssData();

        activeSection = -1;
        if (LevelDirector.instance == null)
        {
            Teltavex.LogError("Level Manager attempted to access the Level Director but did not find one.", null);
            return;
        }

        if (startGate == null)
        {
            Teltavex.LogError(name + " has a null startGate", null);
        }

        if (worldPoints == null)
        {
            Teltavex.LogError(name + " has a null spawn points", null);
        }
        else if (worldPoints.Count <= 0)
        {
            Teltavex.LogError(name + " has a no spawn points. This is bad fix this.", null);
        }

        if (LoadingZones == null)
        {
            Teltavex.LogError(name + " has a null loadzones", null);
        }
    }

    /// <summary>
    /// Maps the level enum to the matching field of worldData. Level.TrashIsland has no arm here,
    /// so it reaches the throwing default, whereas AssignMssData handles it.
    /// </summary>
    public void GetLevelData()
    {
        var data = level switch
        {
            Level.TheShallows => worldData.shallows,
            Level.NewCarcinia => worldData.newCarcinia,
            Level.TheOpenOcean => worldData.openOcean,
            Level.TheExpiredGrove => worldData.expiredGrove,
            Level.Scuttleport => worldData.scuttleport,
            Level.PinBarge => worldData.pinBarge,
            Level.TheUnfathom => worldData.unfathom,
            Level.TheBleachedCity => worldData.bleachedCity,
            _ => throw new ArgumentOutOfRangeException()
        };
        levelData = data;
    }
    
    /// <summary>
    /// Runs when OnLevelLoadingComplete fires (subscribed in OnEnable); destroyed or unassigned
    /// entries fail Unity's bool conversion and are skipped.
    /// </summary>
    public void EnableLoadZones()
    {
        foreach (var zone in LoadingZones)
        {
            if (zone)
            {
                zone.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Editor button. It writes into the global world data entry for this level, replacing both
    /// arrays with ones sized to the current lists; for example, 3 world points and 2 shells give
    /// worldPos of length 3 and mssPos of length 2.
    /// </summary>
    [Button]
    private void BakePositionsToLevelData()
    {
        var data = WorldData.globalWorldData.GetDataFromLevel(level);
        
        //bake pos into array
        data.worldPos = new Vector3[worldPoints.Count];
        for (int i = 0; i < worldPoints.Count; i++)
        {
            data.worldPos[i] = worldPoints[i].transform.position;
        }

        data.mssPos = new Vector3[moonSnailShells.Count];
        for (int i = 0; i < moonSnailShells.Count; i++)
        {
            data.mssPos[i] = moonSnailShells[i].transform.position;
        }
    }

    /// <summary>
    /// Each case copies entry i of that level's collection array onto shell i, so the array needs
    /// at least as many entries as there are shells; for example, 4 shells read indices 0 to 3. Any
    /// level without a case throws.
    /// </summary>
    public void AssignMssData()
    {
        switch (level)
        {
            case Level.TheShallows:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.TheShallows[i];
                }
                break;
            case Level.TheExpiredGrove:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.TheExpiredGrove[i];
                }
                break;
            case Level.NewCarcinia:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.NewCarcinia[i];
                }
                break;
            case Level.TheOpenOcean:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.OpenOcean[i];
                }
                break;
            case Level.Scuttleport:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.Scuttleport[i];
                }
                break;
            case Level.PinBarge:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.PinBarge[i];
                }
                break;
            case Level.TheUnfathom:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.TheUnfathom[i];
                }
                break;
            case Level.TheBleachedCity:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.TheBleachedCity[i];
                }
                break;
            case Level.TrashIsland:
                for (int i = 0; i < moonSnailShells.Count; i++)
                {
                    moonSnailShells[i].mssCollectable = GameManager.instance.mssCollection.TrashIsland[i];
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    void OnEnable()
    {
        GameManager.events.OnLevelLoadingComplete += EnableLoadZones;
    }

    /// <summary>
    /// Unhooks both event handlers this component may have added, then deregisters from the
    /// director.
    /// </summary>
    void OnDestroy()
    {
        GameManager.events.OnLevelLoadingComplete -= EnableLoadZones;
        GameManager.events.OnSceneLoadingComplete -= GetCurrentGameScene;
        if (LevelDirector.instance)
        {
            LevelDirector.instance.RemoveLevelManager(this);
        }
        else
        {
            nick.mode();
        }
    }

    void Start()
    {
        // Making this object's scene active means objects created afterwards, such as a restored
        // corpse, are placed in the level's scene.
        SceneManager.SetActiveScene(gameObject.scene);
        // A corpse is restored only when the save records one, none is already present, and the
        // saved corpse belongs to this level.
        if (CrabFile.current.locationData.hasCorpse && activeCorpse == null && CrabFile.current.locationData.corpseData.currentLevel == level)
        {
            PlayerCorpse.Init(CrabFile.current.locationData.corpseData);
        }
    }

    /// <summary>
    /// Queues each current section's game scene, the alt one when isAlt, for both unload and load,
    /// so the director reloads it; art scenes are left as they are. With no current sections,
    /// nothing is queued and TryLoad is not called.
    /// </summary>
    public void ReloadGameScenes()
    {
        if (currentSections.Count == 0)
        {
            return;
        }

        foreach (var section in currentSections)
        {
            if (section.isAlt)
            {
                LevelDirector.instance.scenesToUnload.Add(section.altGameScene);
                LevelDirector.instance.scenesToLoad.Add(section.altGameScene);
            }
            else
            {
                LevelDirector.instance.scenesToUnload.Add(section.gameScene);
                LevelDirector.instance.scenesToLoad.Add(section.gameScene);
            }
        }

        LevelDirector.instance.TryLoad();
    }

    /// <summary>
    /// Queues the same names as ReloadGameScenes, raises the Reload event, then waits on the
    /// director's unload-and-load, passing false where the section methods pass true.
    /// </summary>
    public IEnumerator ReloadGameScenesRoutine()
    {
        if (currentSections.Count == 0)
        {
            yield return null;
        }

        foreach (var section in currentSections)
        {
            if (section.isAlt)
            {
                LevelDirector.instance.scenesToUnload.Add(section.altGameScene);
                LevelDirector.instance.scenesToLoad.Add(section.altGameScene);
            }
            else
            {
                LevelDirector.instance.scenesToUnload.Add(section.gameScene);
                LevelDirector.instance.scenesToLoad.Add(section.gameScene);
            }
        }
        
        GameManager.events.Reload();
        
        yield return LevelDirector.instance.UnloadAndLoadScenes(LevelDirector.instance.scenesToUnload, LevelDirector.instance.scenesToLoad, false);
    }
    
    /// <summary>
    /// Queues both the alt and the normal game scene name for every section, whichever variant
    /// isAlt selects, so the loaded variant is covered either way; art scenes are not queued.
    /// </summary>
    public void UnloadGameScenes()
    {
        foreach (var section in currentSections)
        {
            if (section.isAlt)
            {
                LevelDirector.instance?.scenesToUnload.Add(section.altGameScene);
                LevelDirector.instance?.scenesToUnload.Add(section.gameScene);
            }
            else
            {
                LevelDirector.instance?.scenesToUnload.Add(section.gameScene);
                LevelDirector.instance?.scenesToUnload.Add(section.altGameScene);
            }
        }
        LevelDirector.instance?.TryLoad();
        // Removing before adding keeps at most one subscription across repeated calls.
        GameManager.events.OnSceneLoadingComplete -= GetCurrentGameScene;
        GameManager.events.OnSceneLoadingComplete += GetCurrentGameScene;
    }

    /// <summary>
    /// Queues only the game scene of each section's current variant. Unlike the null-conditional
    /// adds, TryLoad assumes a director exists.
    /// </summary>
    public void LoadGameScenes()
    {
        foreach (var section in currentSections)
        {
            if (section.isAlt)
            {
                LevelDirector.instance?.scenesToLoad.Add(section.altGameScene);
            }
            else
            {
                LevelDirector.instance?.scenesToLoad.Add(section.gameScene);
            }
        }
        LevelDirector.instance.TryLoad();
        GameManager.events.OnSceneLoadingComplete -= GetCurrentGameScene;
        GameManager.events.OnSceneLoadingComplete += GetCurrentGameScene;
    }

    /// <summary>
    /// Starts the director's coroutine and records the sections in the save immediately, without
    /// waiting for loading to finish; SetSectionActiveRoutine records them only after the coroutine
    /// completes.
    /// </summary>
    public void SetSectionActive(int section, int[] otherSections)
    {
        PrepareSectionsForLoad(section, otherSections);
            
        StartCoroutine(LevelDirector.instance.UnloadAndLoadScenes(LevelDirector.instance.scenesToUnload,
            LevelDirector.instance.scenesToLoad, true));
        
        CrabFile.current.locationData.SetLoadedSections(section, otherSections);
    }

    public IEnumerator SetSectionActiveRoutine(int section, int[] otherSections)
    {
        PrepareSectionsForLoad(section, otherSections);

        yield return LevelDirector.instance.UnloadAndLoadScenes(LevelDirector.instance.scenesToUnload, LevelDirector.instance.scenesToLoad, true);
        
        //save current to location data
        CrabFile.current.locationData.SetLoadedSections(section, otherSections);
    }

    /// <summary>
    /// Example: with sections 0, 1, 2 current, calling with section 2 and others [3] gives the goal
    /// [S3, S2]. S0 and S1 are queued to unload, S3 to load, and S2 stays untouched.
    /// </summary>
    public void PrepareSectionsForLoad(int section, int[] otherSections)
    {
        goalSections = CreateGoalSection(section, otherSections);

        if (goalSections.Count == 0)
        {
            return;
        }
        
        // Must run before currentSections is replaced below, because the comparison needs the old
        // current set.
        EvaluateLoadedSections();
        
        activeSection = section;
        loadedSectionIndexs = otherSections;
        currentSections = goalSections;
        // Clearing the director's queues drops any requests queued earlier that have not been run,
        // so only this comparison's scenes are processed.
        LevelDirector.instance.scenesToUnload.Clear();
        LevelDirector.instance.scenesToLoad.Clear();

        //Unload 
        UnloadList(sectionsToUnload);

        //Load
        LoadList(sectionsToLoad);
        
        //have to set current scene after all scenes are loaded on load start
        GameManager.events.OnSceneLoadingComplete -= GetCurrentGameScene;
        GameManager.events.OnSceneLoadingComplete += GetCurrentGameScene;
    }

    /// <summary>
    /// Scans every loaded scene for the active section's game scene name (alt or normal per isAlt);
    /// if none matches, the previous cached name is kept.
    /// </summary>
    public void GetCurrentGameScene()
    {
        // When the debug setting is on, that fixed name is set first and is kept unless the scan
        // below finds the section's scene.
        if (DebugSettings.settings.IgnoreGameplaySceneLoading)
        {
            _currentGameScene = "Player_Main";
        }
        if (levelData.sections[activeSection].isAlt)
        {
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene.name == levelData.sections[activeSection].altGameScene)
                {
                    _currentGameScene = scene.name;
                }
            }
        }
        else
        {
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene.name == levelData.sections[activeSection].gameScene)
                {
                    _currentGameScene = scene.name;
                }
            }
        }
    }

    /// <summary>
    /// With N sections, makes section 0 active and 1 to N-1 the others; for example, 4 sections
    /// give [1, 2, 3]. The count comes from the director's currentLevelData, while lookups go
    /// through levelData.
    /// </summary>
    [Button]
    public void PrepareAll()
    {
        if (LevelDirector.instance == null || !LevelDirector.instance.gameObject.activeInHierarchy)
        {
            return;
        }
        int[] allSections = new int[LevelDirector.instance.currentLevelData.sections.Count - 1];
        for (int i = 0; i < LevelDirector.instance.currentLevelData.sections.Count - 1; i++)
        {
            allSections[i] = i + 1;
        }
        PrepareSectionsForLoad(0,allSections);
    }
    
    /// <summary>
    /// Builds an array of length N whose slot i holds i (slot 0 stays 0); for example, N = 3 gives
    /// [0, 1, 2]. The active section is then appended. This method only queues unloads and does not
    /// call TryLoad.
    /// </summary>
    [Button]
    public void UnloadAll()
    {
        int[] allSections = new int[LevelDirector.instance.currentLevelData.sections.Count];
        for (int i = 1; i < LevelDirector.instance.currentLevelData.sections.Count; i++)
        {
            allSections[i] += i;
        }
        sectionsToUnload = CreateGoalSection(activeSection, allSections);
        UnloadList(sectionsToUnload);
    }

    /// <summary>
    /// Other sections come first and the current one is appended last; if current also appears in
    /// otherSections, it is added twice.
    /// </summary>
    List<LevelData.SectionData> CreateGoalSection(int current, int[] otherSections)
    {
        List<LevelData.SectionData> goalList = GetSections(otherSections);
        goalList.Add(levelData.sections[current]);
        return goalList;
    }

    /// <summary>
    /// Preserves the order and duplicates of the given indices; each index must be valid for
    /// levelData.sections.
    /// </summary>
    public List<LevelData.SectionData> GetSections(int[] sections)
    {
        List<LevelData.SectionData> goalList = new List<LevelData.SectionData>();
        foreach (var section in sections)
        {
            goalList.Add(levelData.sections[section]);
        }

        return goalList;
    }
    
    /// <summary>
    /// Membership is tested with the SectionData type's own equality. Sections present in both
    /// lists are neither unloaded nor loaded.
    /// </summary>
    private void EvaluateLoadedSections()
    {
        sectionsToLoad.Clear();
        sectionsToUnload.Clear();
        foreach (var section in currentSections)
        {
            if ((!goalSections.Contains(section)))
            {
                sectionsToUnload.Add(section);
            }
        }

        foreach (var section in goalSections)
        {
            if (!currentSections.Contains(section))
            {
                sectionsToLoad.Add(section);
            }
        }
    }

    /// <summary>
    /// unloads the list of load requests
    /// </summary>
    /// <param name="unloads"></param>
    void UnloadList(List<LevelData.SectionData> unloads)
    {
        // isAlt picks which variant's scene names are queued; a section's art scene name is queued
        // before its game scene name unless a debug flag drops one.
        foreach (var section in unloads)
        {
            if (!DontLoadArtScenes)
            {
                LevelDirector.instance.scenesToUnload.Add(section.isAlt? section.altArtScene : section.artScene);
            }
            
            if (!DontLoadGameScenes)
            {
                LevelDirector.instance.scenesToUnload.Add(section.isAlt ? section.altGameScene : section.gameScene);
            }
        }
    }

    /// <summary>
    /// loads the list of load requests to the director
    /// </summary>
    /// <param name="loads"></param>
    void LoadList(List<LevelData.SectionData> loads)
    {
        // Adds to whatever the director already holds; PrepareSectionsForLoad clears the
        // director's queues before calling this.
        foreach (var section in loads)
        {
            if (!DontLoadArtScenes)
            {
                LevelDirector.instance.scenesToLoad.Add(section.isAlt ? section.altArtScene : section.artScene); 
            }
            if (!DontLoadGameScenes)
            {
                LevelDirector.instance.scenesToLoad.Add(section.isAlt ? section.altGameScene : section.gameScene);
            }
        }
    }

    /// <summary>
    /// Within this class, startGate is read only by Awake, which logs an error when it is null.
    /// </summary>
    public void SetStartGate(LoadingZone gate)
    {
        startGate = gate;
    }
}
