/*
 * Drives additive scene loading. Scene names are queued in two lists, and UnloadAndLoadScenes
 * drains them by unloading first and then loading any scene not already open. LoadGameFromLocation
 * is the main path: it parks the player far above the world, brings in the player and
 * level-manager scenes through LoadMains, and asks the first LevelManager to queue sections for
 * the saved spawn type. It then runs a pass and places the player through SetPlayerOrigin. Other
 * entry points queue names and call TryLoad, while HandleScenes, subscribed to
 * OnSceneLoadingStart, starts a pass.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;

public class LevelDirector : MonoBehaviour
{
    /// <summary>
    /// Index 0 is read everywhere as the manager of the current level; AddLevelManager appends
    /// entries and RemoveLevelManager removes them.
    /// </summary>
    [Foldout("Debug Info")]
    [ReadOnly]
    public List<LevelManager> levelManagers = new List<LevelManager>();

    /// <summary>
    /// Snapshot filled by GetAllLoadedScenes; it is stale after any load or unload until that
    /// method runs again.
    /// </summary>
    [Foldout("Debug Info")]
    [HideInInspector]
    public List<Scene> loadedScenes = new List<Scene>();

    [Foldout("Debug Info")]
    [ReadOnly] 
    public WorldData worldData;

    /// <summary>
    /// UnloadAndLoadScenes deduplicates this queue, removes empty names and swaps the field for a
    /// fresh list while it works.
    /// </summary>
    [Foldout("Debug Info")]
    public List<string> scenesToLoad = new List<string>();

    /// <summary>
    /// This queue is drained before scenesToLoad, so a name in both lists is unloaded and then
    /// loaded again, which ReloadGameLevels relies on.
    /// </summary>
    [Foldout("Debug Info")]
    public List<string> scenesToUnload = new List<string>();

    /// <summary>
    /// After AddLevelManager this is the same list object as the newest manager's moonSnailShells.
    /// </summary>
    [ReadOnly]
    [Foldout("Debug Info")]
    public List<MoonSnailShell> loadedMoonSnailShell = new List<MoonSnailShell>();

    public Level loadedLevel
    {
        // Returns NoLevel when no manager is registered or the first one has been destroyed, which
        // Unity's overloaded null check catches.
        get {
            if (levelManagers.Count <= 0)
                return Level.NoLevel;

            if (!levelManagers[0])
                return Level.NoLevel;

            return levelManagers[0].level;
        }
    }

    public int loadedActiveSection { get { return levelManagers[0].activeSection; } }
    public int[] loadedExtraSections
    {
        get
        {
            if (levelManagers[0].loadedSectionIndexs.Length != 0)
                return levelManagers[0].loadedSectionIndexs;

            return new int[0];
        }
    }

    /// <summary>
    /// The active section's isAlt flag chooses between its gameScene and altGameScene names, and
    /// the scene is then looked up by that name.
    /// </summary>
    public static Scene ActiveGameScene()
    {
        int active = instance.loadedActiveSection;
        if (!instance.levelManagers[0].levelData.sections[active].isAlt)
            return SceneManager.GetSceneByName(instance.levelManagers[0].levelData.sections[active].gameScene);
        else
            return SceneManager.GetSceneByName(instance.levelManagers[0].levelData.sections[active].altGameScene);
    }

    [Foldout("Debug Info")]
    private static LevelDirector _instance;

    [Foldout("Debug Info")]
    private static Coroutine loadingCoroutine;

    [Foldout("Debug Info")]
    public bool LoadWholeLevel;
    [Foldout("Debug Info")]
    public bool CameraLoadWholeLevel;
    /// <summary>
    /// Guard for UnloadAndLoadScenes: it is 0 while idle and 1 while a pass runs.
    /// </summary>
    [Foldout("Debug Info")]
    public int runningCor;

    /// <summary>
    /// Falls back to FindObjectOfType when nothing is cached; if that also finds nothing, it logs
    /// an error and returns null.
    /// </summary>
    public static LevelDirector instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<LevelDirector>();

            if (_instance == null)
            {
                PelbeLia.Teltavex.LogError("WHAT THERE IS NO LEVEL DIRECTOR BUT WE WERE ASKED ONE");
                return null;
            }
            else 
                return _instance; 
        }
    }

    public bool IgnoreGameplayScenes;

    [SceneAttribute]
    public string playerMain;

    public bool isLoading;

    [FormerlySerializedAs("currentLevel")]
    [Foldout("Debug Info")]
    [ReadOnly]
    public LevelData currentLevelData;

    /// <summary>
    /// Resets both whole-level debug flags and keeps whatever WorldData.Replicate returns for the
    /// starter asset. An instance already cached by the getter is kept.
    /// </summary>
    void Awake()
    {
        LoadWholeLevel = false;
        CameraLoadWholeLevel = false;

        WorldData backUpWorldData = Resources.Load<WorldData>("Data/WorldData/StarterWorldData");
        worldData = WorldData.Replicate(backUpWorldData);

        if (_instance == null)
            _instance = this;
    }

    void OnEnable()
    {
        // HandleScenes is the listener that runs the queued unload/load pass when
        // OnSceneLoadingStart fires.
        GameManager.events.OnSceneLoadingStart += HandleScenes;
        GameManager.events.OnSceneLoadingComplete += PrintOnLoad;
        GameManager.events.OnLevelLoadingComplete += () => { };
    }

    void OnDisable()
    {
        GameManager.events.OnSceneLoadingStart -= HandleScenes;
        GameManager.events.OnSceneLoadingComplete -= PrintOnLoad;
    }

    /// <summary>
    /// Inspector buttons that raise the completion events by hand.
    /// </summary>
    [Button]
    void Debug_OnLevelComplete()
    {
        EventManager.instance.LevelLoadingIsComplete();
    }

    [Button]
    void Debug_OnSceneComplete()
    {
        EventManager.instance.SceneLoadingIsComplete();
    }

    void PrintOnLoad()
    {
    }

    /// <summary>
    /// Does nothing unless GameManager allows level loading. Otherwise it refreshes the scene
    /// snapshot and hands the load coroutine for the saved location to GUIManager.Load, with the
    /// illustrated black fade and startTimer set.
    /// </summary>
    public void StartLevelDirector()
    {
        if (!GameManager.instance.startLevelLoad) {
            return;
        }

        GetAllLoadedScenes();

        GUIManager.instance.Load(GUIManager.instance.blackFadeLoaderIllustrated, LoadGameFromLocation(
                                                                            CrabFile.current.locationData,
                                                                            false,
                                                                            true));
    }

    public IEnumerator LoadGameFromLocation(
        PlayerLocationData location,
        bool fadeLoad = false,
        bool startTimer = false)
    {
        // isLoading stays true until a pass run with isLastLoad, or SetPlayerOrigin, clears it.
        SetIsLoading(true, "LoadGameFromLocation");

        LocalizedText.TryInitTables();

        // The player is parked in the safe zone both before and after LoadMains, because LoadMains
        // may destroy the player and load a new one with Player_Main.
        if (Player.singlePlayer) {
            SetPlayerSafeZone();
        }


        // Any spawn outside NewCarcinia marks the LeftCitySincePlacingMap progress entry as
        // unlocked.
        if (location.currentLevel != Level.NewCarcinia) {
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.LeftCitySincePlacingMap].unlocked = true;
        }

        yield return LoadMains(location.currentLevel);

        if (Player.singlePlayer) {
            SetPlayerSafeZone();
        }

        switch (location.spawnIn)
        {
            // A shell spawn flags the player as inside the shell (SetPlayerOrigin clears the flag
            // later), activates the shell and queues the sections of its load zone.
            case PlayerLocationData.SpawnIn.MSS: 

                MSSCollectable mss = TeleportPanel.GetMss(location.currentLevel, location.mssIndex);
                if (Player.singlePlayer)
                {
                    Player.singlePlayer.inMoonShell = true;
                }

                MoonSnailShell desiredShell = mss.GetThisMoonSnailShell();

                desiredShell.Activate(true);

                levelManagers[0].PrepareSectionsForLoad(
                    desiredShell.loadZone.sectionIndex,
                    desiredShell.loadZone.loadSections);

                yield return UnloadAndLoadScenes(scenesToUnload, scenesToLoad, true);

                break;
            // Sections come from the gate of the saved world point, read from CrabFile.current
            // rather than the location argument. Moon Jellyport use is switched off for this
            // spawn.
            case PlayerLocationData.SpawnIn.WorldPoint:
                location.useMoonJellyport = false;

                LoadingZone zone = instance.levelManagers[0].worldPoints[CrabFile.current.locationData.worldIndex].loadingGate;
                levelManagers[0].PrepareSectionsForLoad(
                    zone.sectionIndex,
                    zone.loadSections);

                yield return UnloadAndLoadScenes(scenesToUnload, scenesToLoad, true);

                break;
            // Either debug flag prepares every section. The camera flag is one-shot and is cleared
            // here and in DebugSettings, while LoadWholeLevel stays set.
            case PlayerLocationData.SpawnIn.AnyPos:
                if (instance.LoadWholeLevel || instance.CameraLoadWholeLevel)
                {
                    instance.CameraLoadWholeLevel = false;
                    DebugSettings.settings.cameraLoadWholeLevel = false;
                    levelManagers[0].PrepareAll();
                }
                else {
                    levelManagers[0].PrepareSectionsForLoad(
                        location.activeSection,
                        location.extraSections);
                }

                // Because isLastLoad is true, this pass clears isLoading when it ends.
                yield return UnloadAndLoadScenes(scenesToUnload, scenesToLoad, true);

                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(location.spawnIn), location.spawnIn,
                                                      "Incorrect value for SpawnIn inside LoadGameFromLocation");
        }

        // After a short wait, unused assets are released before the level-complete event fires.
        yield return new WaitForSeconds(.1f);
        yield return Resources.UnloadUnusedAssets();

        GameManager.events.LevelLoadingIsComplete();

        yield return new WaitForSeconds(.1f);

        // While a dialogue scene plays, the player is only made non-kinematic and keeps its
        // current place. Otherwise SetPlayerOrigin places it and restores control.
        if (!DialogueManager.instance.playingScene) {
            SetPlayerOrigin();
        }
        else {
            Player.singlePlayer.ForceKinematic(false);
        }

        GameManager.events.CheckProgress();
        GameManager.events.CheckUnlocks();
    }

    /// <summary>
    /// Records the level in the save and then selects its LevelData from worldData. NoLevel leaves
    /// currentLevelData as it was, and an unlisted value throws before TriggerLevelChanged fires.
    /// </summary>
    public void SetLevel(Level choice)
    {
        CrabFile.current.locationData.currentLevel = choice;

        switch (choice)
        {
            case Level.TheShallows:
                currentLevelData = worldData.shallows;
                break;
            case Level.TheExpiredGrove:
                currentLevelData = worldData.expiredGrove;
                break;
            case Level.NewCarcinia:
                currentLevelData = worldData.newCarcinia;
                break;
            case Level.Scuttleport:
                currentLevelData = worldData.scuttleport;
                break;
            case Level.PinBarge:
                currentLevelData = worldData.pinBarge;
                break;
            case Level.TheUnfathom:
                currentLevelData = worldData.unfathom;
                break;
            case Level.TheOpenOcean:
                currentLevelData = worldData.openOcean;
                break;
            case Level.TheBleachedCity:
                currentLevelData = worldData.bleachedCity;
                break;
            case Level.TrashIsland:
                currentLevelData = worldData.trashIsland;
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(choice), choice, null);
            case Level.NoLevel:
                break;
        }

        GameManager.events.TriggerLevelChanged(choice);
    }

    /// <summary>
    /// Fades out music and ambience and stops loops first. With no manager it waits one frame.
    /// Otherwise it queues the level-manager scene, lets the manager unload its sections and runs a
    /// pass with isLastLoad false, so isLoading is left as it was.
    /// </summary>
    public IEnumerator RemoveLevelMain()
    {
        AudioManager.StopAllMusic(STOP_MODE.ALLOWFADEOUT);
        AudioManager.StopAmbience(STOP_MODE.ALLOWFADEOUT);
        AudioManager.StopAllLoops();

        if (levelManagers.Count <= 0)
            yield return null;
        else
        {
            scenesToUnload.Add(currentLevelData.levelManagerSceneName);
            levelManagers[0].UnloadAll();
            yield return UnloadAndLoadScenes(scenesToUnload, scenesToLoad, false);
        }
    }

    /// <summary>
    /// Only queues names and sets currentLevelData; nothing loads until a pass runs. playerMain is
    /// queued only when it is not already loaded.
    /// </summary>
    public void LoadLevelManager(LevelData dest)
    {
        if (!SceneManager.GetSceneByName(playerMain).isLoaded) {
            scenesToLoad.Add(playerMain);
        }
        scenesToLoad.Add(dest.levelManagerSceneName);
        
        currentLevelData = dest;
    }

    public void AddLevelManager(LevelManager incoming)
    {
        levelManagers.Add(incoming);
        loadedMoonSnailShell = incoming.moonSnailShells;
    }

    public void RemoveLevelManager(LevelManager incoming)
    {
        levelManagers.Remove(incoming);
    }

    /// <summary>
    /// Every loaded scene whose name starts with "2" is queued for both unload and load, and since
    /// a pass unloads first, each one is reloaded.
    /// </summary>
    public void ReloadGameLevels()
    {
        foreach (var scene in instance.loadedScenes)
        {
            if (scene.name.StartsWith("2"))
            {
                scenesToUnload.Add(scene.name);
                scenesToLoad.Add(scene.name);
            }
        }
        // Removing before adding leaves exactly one subscription, however many times this runs.
        GameManager.events.OnSceneLoadingComplete -= levelManagers[0].GetCurrentGameScene;
        GameManager.events.OnSceneLoadingComplete += levelManagers[0].GetCurrentGameScene;
        TryLoad();
    }

    /// <summary>
    /// Unloads every loaded scene except Title, one at a time, waiting for each operation to
    /// finish.
    /// </summary>
    public IEnumerator UnloadAll()
    {
        GetAllLoadedScenes();

        foreach (Scene scene in loadedScenes)
        {
            if (scene.name != "Title")
            {
                var op = SceneManager.UnloadSceneAsync(scene);
                if (!op.isDone)
                {
                    yield return new WaitUntil(() => op.isDone);
                }
            }
        }
    }

    /// <summary>
    /// Every unload except Player_Main is started at once without waiting. WaitForUnloads then
    /// waits for all of them before calling LoadList(choice).
    /// </summary>
    public void ReloadList(List<string> choice)
    {
        List<AsyncOperation> unloadingOps = new List<AsyncOperation>();

        GetAllLoadedScenes();
        
        foreach (Scene scene in loadedScenes)
        {
            if (scene.name != "Player_Main")
            {
                var op = SceneManager.UnloadSceneAsync(scene.name);
                unloadingOps.Add(op);
            }
        }

        // One wait coroutine is started once all unloads are issued, so LoadList runs once.
        if (unloadingOps.Count > 0)
            StartCoroutine(WaitForUnloads(unloadingOps, choice));
    }

    /// <summary>
    /// Additively loads each chosen name that is not in the loadedScenes snapshot, and only when
    /// that snapshot is non-empty. All loads start together, WaitForOps only polls them, and the
    /// snapshot is refreshed as soon as they are started.
    /// </summary>
    public void LoadList(List<string> chosenList)
    {
        List<AsyncOperation> loadingOps = new List<AsyncOperation>();
        foreach (string levelName in chosenList)
        {
            if (loadedScenes.Count > 0)
            {
                if (loadedScenes.Find(x => x.name == levelName).name != levelName)
                {
                    var op = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
                    loadingOps.Add(op);
                }
            }
        }

        StartCoroutine(WaitForOps(loadingOps));
        GetAllLoadedScenes();
    }

    /// <summary>
    /// Queues the scene and raises scene-load start only when its name is absent from the snapshot.
    /// </summary>
    public void LoadSingle(string chosenScene)
    {
        if (loadedScenes.Find(x => x.name == chosenScene).name != chosenScene)
        {
            scenesToLoad.Add(chosenScene);

            TryLoad();
        }
    }

    public void AddToLoad(string chosenScene)
    {
    }

    public void LoadOnly(List<string> choice)
    {
        this.ReloadList(choice);
    }

    public void LoadAdditionally(string choice)
    {
        LoadSingle(choice);
    }

    [Button]
    public void GetAllLoadedScenes()
    {
        loadedScenes.Clear();

        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            loadedScenes.Add(SceneManager.GetSceneAt(i));
        }
    }

    /// <summary>
    /// Finishes a load: it clears isLoading, places the player through GameManager, leaves
    /// moon-shell mode, snaps the camera to the player's view direction, starts the play session
    /// and applies user settings.
    /// </summary>
    public void SetPlayerOrigin()
    {
        SetIsLoading(false, "SetPlayerOrigin");

        GUIManager.instance.HUD.RefreshHUD();
        GameManager.instance.PlacePlayerInWorld();

        PassengerManager.instance.Init();

        Player.singlePlayer.inMoonShell = false;

        Player.singlePlayer.LockMovement(false, true);
        CameraController.instance.SnapCamera(Player.singlePlayer.view.transform.forward);
        CameraController.instance.UpdatePositionTrackPlayer(true);
        Player.singlePlayer.LockMovement(false);

        // Unsubscribing lets this method act as a one-shot event handler, and removing a handler
        // that was never added does nothing.
        GameManager.events.OnSceneLoadingComplete -= SetPlayerOrigin;
        GameManager.events.OnLevelLoadingComplete -= SetPlayerOrigin;

        GameManager.instance.AlignDebug();
        GameManager.instance.StartNewPlaySession(GameManager.instance.isReturningToPlaySession);

        UserSettings.ApplySettings(false, false);

        PassengerManager.instance.Init();
        PassengerManager.instance.CheckFriends();

        GUIManager.instance.HUD.RefreshHUD();

        // Area music starts here only for AnyPos spawns, using the zone music name stored in the
        // save.
        if(CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.AnyPos) {
            AudioManager.StartAreaMusic(CrabFile.current.GetString("currentAreaZoneMusic"), FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    /// <summary>
    /// Skipped when GameManager disallows level loading. Otherwise the player is stopped, made
    /// kinematic and moved to (0, 20000, 0), high above the level, where it stays kinematic until
    /// ForceKinematic(false) is called, as SetPlayerPosition does.
    /// </summary>
    public void SetPlayerSafeZone()
    {
        if (!GameManager.instance.startLevelLoad) {
            return;
        }

        isSafeZone = true;
        Player.singlePlayer.velocity = Vector3.zero;

        Player.singlePlayer.ForceKinematic(true);

        Vector3 goalPos = Vector3.zero + Vector3.up * 20000f;
        Player.singlePlayer.rb.position = goalPos;
    }

    public bool isSafeZone;
    /// <summary>
    /// Kinematic is forced on during the move and off at the end, leaving the player with zero
    /// velocity. A zero goalRot means no rotation, so the look is snapped only for a non-zero
    /// value.
    /// </summary>
    public static void SetPlayerPosition(Vector3 goalPos, Vector3 goalRot = default)
    {
        instance.isSafeZone = false;

        Player.singlePlayer.ForceKinematic(true);

        Player.singlePlayer.transform.position = goalPos;

        if (goalRot != default) {
            Player.singlePlayer.SnapLook(goalRot);
        }

        Player.singlePlayer.velocity = Vector3.zero;

        Player.singlePlayer.ForceKinematic(false);
    }

    public void SetIsLoading(bool set, string source)
    {
        isLoading = set;
    }

    /// <summary>
    /// Places the player on the world point, runs its loading gate's ZoneEntered and records that
    /// position as the player's safe spot.
    /// </summary>
    public void SetPlayerPosition(WorldPoint worldPoint)
    {
        instance.isSafeZone = false;

        Player.singlePlayer.ForceKinematic(true);

        Player.singlePlayer.transform.position = worldPoint.transform.position;

        worldPoint.loadingGate.ZoneEntered();

        Player.singlePlayer.velocity = Vector3.zero;
        Player.singlePlayer.ForceKinematic(false);
        Player.singlePlayer.ForceSafeSpot(worldPoint.transform.position);
    }

    private Vector3 playerStart;
    private bool isLevelLoading;

    /// <summary>
    /// Passes the field lists themselves, so the pass drains the current queues.
    /// </summary>
    public void HandleScenes()
    {
        StartCoroutine(UnloadAndLoadScenes(scenesToUnload, scenesToLoad));
    }

    /// <summary>
    /// Raises the scene-load start event instead of loading anything directly.
    /// </summary>
    public void TryLoad()
    {
        GameManager.events.SceneLoadStart();
    }

    /// <summary>
    /// Unloads the current manager's sections, queues its manager scene and switches the level
    /// data. It starts no pass, so the queued unload waits for the next one.
    /// </summary>
    public void ChangeLevel(Level newLevel)
    {
        if (levelManagers.Count > 0)
            levelManagers[0].UnloadAll();

        if (currentLevelData)
            scenesToUnload.Add(currentLevelData.levelManagerSceneName);

        SetLevel(newLevel);
    }

    /// <summary>
    /// Locks movement and parks the player, removes the current level and sets the spawn to the
    /// destination world point. It then runs the full load with startTimer false and unlocks
    /// movement.
    /// </summary>
    public static IEnumerator SwapLevelRoutine(Level destination, int worldIndex = 0)
    {
        Player.singlePlayer.LockMovement(true, true);
        instance.SetPlayerSafeZone();

        yield return instance.RemoveLevelMain();

        CrabFile.current.locationData.SetSpawnWorldPoint(destination, worldIndex);

        yield return instance.LoadGameFromLocation(
            CrabFile.current.locationData,
            false,
            false);

        Player.singlePlayer.LockMovement(false);
    }

    /// <summary>
    /// Returns null when the first manager is destroyed or has no shells; otherwise returns the
    /// shell at the saved mssIndex.
    /// </summary>
    public static MoonSnailShell GetLastMoonSnailShell()
    {
        MoonSnailShell loadShell = null;

        if (instance.levelManagers[0] == null) {
            return loadShell;
        }

        if (instance.levelManagers[0].moonSnailShells.Count > 0) {
            loadShell = instance.levelManagers[0].moonSnailShells[CrabFile.current.locationData.mssIndex];
        }

        return loadShell;
    }

    public static WorldPoint GetLastWorldPoint()
    {
        return instance.levelManagers[0].worldPoints[CrabFile.current.locationData.worldIndex];
    }

    /// <summary>
    /// Waits on each operation in list order, polling every 0.01 s; an operation that finished
    /// early costs nothing, because its loop exits at once.
    /// </summary>
    IEnumerator WaitForOps(List<AsyncOperation> ops)
    {
        foreach(var op in ops)
        {
            while (!op.isDone)
            {
                yield return new WaitForSeconds(.01f);
            }
        }

        yield return new WaitForSeconds(.01f);
        yield return null;
    }

    /// <summary>
    /// Uses the same polling as WaitForOps, so LoadList runs only after every unload is done.
    /// </summary>
    IEnumerator WaitForUnloads(List<AsyncOperation> ops, List<string> choice)
    {
        foreach (var op in ops)
        {
            while (!op.isDone)
            {
                yield return new WaitForSeconds(.01f);
            }
        }

        yield return new WaitForSeconds(.01f);
        LoadList(choice);
        yield return null;
    }

    /// <summary>
    /// Makes sure the player main scene and the goal level's manager scene are loaded, then drops
    /// the title scene.
    /// </summary>
    IEnumerator LoadMains(Level goalLevel)
    {
        // Without the player main scene, any existing player is destroyed and the singleton
        // cleared. Player_Main is then loaded additively, after which the scene that was active
        // before is unloaded.
        if (!SceneManager.GetSceneByName(playerMain).isLoaded) {
            if (Player.singlePlayer) {
                var g = Player.singlePlayer.gameObject;
                Player.singlePlayer = null;
                Destroy(g);
            }

            var pMain = SceneManager.LoadSceneAsync("Player_Main", LoadSceneMode.Additive);
            Scene currentScene = SceneManager.GetActiveScene();

            yield return new WaitUntil(() => pMain.isDone);

            var gymOp = SceneManager.UnloadSceneAsync(currentScene);
            yield return new WaitUntil(() => gymOp.isDone);
            SetPlayerSafeZone();
        }

        // Example: with The Shallows loaded and Scuttleport as the goal, The Shallows is removed,
        // then Scuttleport's data is set and its manager scene loaded. When the goal equals the
        // loaded level, nothing loads.
        if (loadedLevel != Level.NoLevel && loadedLevel != goalLevel) {
            yield return RemoveLevelMain();
        }

        if (loadedLevel == Level.NoLevel || loadedLevel != goalLevel) {
            SetLevel(goalLevel);
            AsyncOperation levelMain = SceneManager.LoadSceneAsync(currentLevelData.levelManagerSceneName, LoadSceneMode.Additive);

            yield return new WaitUntil(() => levelMain.isDone);
        }

        // The scene at build index 0 is unloaded once the level is in place.
        if (SceneManager.GetSceneByBuildIndex(0).isLoaded) {
            AsyncOperation title = SceneManager.UnloadSceneAsync(SceneManager.GetSceneByBuildIndex(0));
            yield return new WaitUntil(() => title.isDone);
        }
    }

    /// <summary>
    /// Runs one unload-then-load pass. A call made while another pass runs ends at once and leaves
    /// its names queued.
    /// </summary>
    public IEnumerator UnloadAndLoadScenes(List<string> unloadList, List<string> loadList, bool isLastLoad = false)
    {
        if (runningCor == 0) {
            runningCor++;
        }
        else {
            yield break;
        }

        // Set when any scene is unloaded or loaded; only then does the pass raise
        // SceneLoadingIsComplete.
        bool didLoading = false;

        // Distinct keeps the first occurrence of each name, in order.
        List<string> distinctLoad = scenesToLoad.Distinct().ToList();
        scenesToLoad.Clear();
        scenesToLoad.AddRange(distinctLoad);
        List<string> distinctUnload = scenesToUnload.Distinct().ToList();
        scenesToUnload.Clear();
        scenesToUnload.AddRange(distinctUnload);

        // Strip Empty Scenes
        List<int> dTargets = new List<int>();
        for (int i = 0; i < scenesToLoad.Count; i++) {
            if (scenesToLoad[i] == "") {
                dTargets.Add(i);
            }
        }

        foreach (int index in dTargets) {
            scenesToLoad.RemoveAt(index);
        }

        List<int> uTargets = new List<int>();
        for (int i = 0; i < scenesToUnload.Count; i++) {
            if (scenesToUnload[i] == "") {
                uTargets.Add(i);
            }
        }

        foreach (int index in uTargets) {
            scenesToUnload.RemoveAt(index);
        }

        // Names queued while this runs go to fresh lists and wait for a later call.
        scenesToLoad = new List<string>();
        scenesToUnload = new List<string>();

        GetAllLoadedScenes();

        // Every caller passes the two fields, so unloadList and loadList still refer to the
        // deduplicated lists after the fields are replaced.
        int unloadCount = unloadList.Count;
        for (int i = 0; i < unloadCount; i++)
        {
            Scene scene = loadedScenes.Find(x => x.name == unloadList[i]);

            // Only names found in the snapshot are unloaded, and each unload finishes before the
            // next one starts.
            if (scene.name == unloadList[i])
            {
                var unloadOp = SceneManager.UnloadSceneAsync(unloadList[i]);
                didLoading = true;

                yield return new WaitUntil(() => unloadOp.isDone);
            }
        }
        unloadList.Clear();

        // The snapshot is refreshed after unloading, so the load step skips only scenes that are
        // still open.
        yield return new WaitForSeconds(.005f);
        GetAllLoadedScenes();

        int loadCount = loadList.Count;
        int j;
        int k;
        for (int i = 0; i < loadCount; i++)
        {
            AsyncOperation loadOp;
            bool isLoaded = false;

            for (j = 0, k = loadedScenes.Count; j < k; j++)
            {
                // A scene counts as loaded when it is open, or when the debug gameplay-scene flag
                // is set and its name starts with "2".
                if (loadedScenes[j].name == loadList[i] 
                    || (DebugSettings.settings.IgnoreGameplaySceneLoading && loadList[i].StartsWith("2")))
                {
                    isLoaded = true;
                }
            }

            if (!isLoaded)
            {
                loadOp = SceneManager.LoadSceneAsync(loadList[i], LoadSceneMode.Additive);
                didLoading = true;

                // LoadSceneAsync returns null for a scene it cannot load, and such a name is
                // passed over without waiting.
                if(loadOp != null) {
                    yield return new WaitUntil(() => loadOp.isDone);
                }
            }
        }

        loadList.Clear();
        yield return new WaitForSeconds(.05f);

        GetAllLoadedScenes();

        yield return new WaitForSeconds(.05f);

        // The guard is released before the completion event fires, so handlers of that event can
        // start another pass.
        runningCor--;

        if(didLoading) {
            GameManager.events.SceneLoadingIsComplete();
        }

        // Only the final pass of a load clears isLoading.
        if (isLastLoad) {
            SetIsLoading(false, "Completed Scene Load");
        }
    }


    public void MoveObjectToGameScene(GameObject obj)
    {
        // Moves the object into the scene named by the first manager's currentGameScene.
        SceneManager.MoveGameObjectToScene(obj, SceneManager.GetSceneByName(instance.levelManagers[0].currentGameScene));
    }

    [Button]
    public void TestCameraSnap() {
        if(testDir == null) {
            testDir = new GameObject().transform;
        }
        CameraController.instance.SnapCamera(Player.singlePlayer.view.transform.forward);
    }

    [Button]
    public void SetOverrideOff()
    {
        DebugSettings.settings.SetLoadingSettingsOff(false, false, false, Level.NoLevel, false, false, 0, 0, default, false, default);
    }

    public Transform testDir;
}
