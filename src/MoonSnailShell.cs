/*
 * Runs a moon snail shell that the player can touch to activate and then enter as a rest and menu
 * point. The shell counts as active when the current save's inventory holds its collectable, or
 * after an activation error sets a debug flag, and UpdateActive syncs the animator, blocking
 * collider and ambient loop to that state. Activation adds the collectable once, records the shell
 * as last activated and as spawner, then plays an optional chatter and camera sequence. Entering
 * rests the player, autosaves, reloads the game scenes behind a black fade and opens the shell
 * menu. SpawnPlayer and TeleportHere place the player at the shell and run ExitRoutine, which
 * plays the emerge animation, respawns the player's shell from the save, returns control and
 * autosaves.
 */
using PelbeLia;
using Cinemachine;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class MoonSnailShell : InteractableEntity {
    /// <summary>
    /// Registry of enabled shells: each shell adds itself in OnEnable and is removed in OnDisable.
    /// </summary>
    public static List<MoonSnailShell> currentShells = new List<MoonSnailShell>();

    const string emitColorString = "_EmitColor";
    const string dissolveString = "_Dissolve";

    // References
    [BoxGroup("Level Design")] public LoadingZone loadZone = default;
    [BoxGroup("Tech")]
    public bool glowing;
    [BoxGroup("Tech")]
    public Animator anim = default;
    [BoxGroup("Tech")]
    public Transform playerSpawnTransform = default;
    [BoxGroup("Tech")]
    public Transform cutsceneCameraTransform = default;
    [BoxGroup("Tech")]
    public EntityView view = default;
    [BoxGroup("Tech")]
    public ParticleSystem particles = default;
    [BoxGroup("Tech")]
    public Light glowLight = default;
    [BoxGroup("Tech")]
    float lightIntensity = default;

    public ProgressReaderBase reader;

    [BoxGroup("Demo")] public bool disableForDemo = default;

    [BoxGroup("Level Design"), ReadOnly, FormerlySerializedAs("mssData")]
    public MSSCollectable mssCollectable = default;
    [ColorUsage(false, true)]
    public Color currentColor;
    public float currentDissolve = 0f;
    /// <summary>
    /// Shown only while the shell is inactive, as set by UpdateActive.
    /// </summary>
    public GameObject inactiveCollider = default;

    [BoxGroup("Narrative")] public string chatter = default;
    /// <summary>
    /// Invoked by ActivateRoutine two seconds after the discovered message, and only when no
    /// loading screen is up.
    /// </summary>
    public UnityEvent triggerAfterActivation = default;
    /// <summary>
    /// Stops UpdateActive from starting the ambient loop that inactive shells otherwise play.
    /// </summary>
    public bool doNotPlayMagicLoop = false;

    /// <summary>
    /// Set when activation bookkeeping throws, so `active` reports true and the shell still works
    /// for this session.
    /// </summary>
    private bool debugActive = default;

    [HideInInspector]
    public override string GetInteractVerb() {
        // An inactive shell offers the "TouchCurrent" verb; interacting then runs Activate instead
        // of EnterShell.
        if (active) { return interactVerb; }
        return "TouchCurrent";
    }

    /// <summary>
    /// Recomputed on every read. With no current save, no inventory or any exception it returns
    /// false. Inventory changes count at once, but visuals follow only when UpdateActive runs.
    /// </summary>
    protected virtual bool active {
        get {
            try {
                if (debugActive) { return true; }
                if (!CrabFile.current || !CrabFile.current.inventoryData || !CrabFile.current.inventoryData.HasItem(mssCollectable)) { return false; }
                return true;
            }
            catch { return false; }
        }
    }
    public Transform loadInCameraTransform;

    private AreaZone _az;
    /// <summary>
    /// Cached on first read. It stays null when no AreaZone is attached, which ExitRoutine checks
    /// before use.
    /// </summary>
    protected AreaZone areaZone {
        get {
            if (_az == null) { _az = GetComponent<AreaZone>(); }
            return _az;
        }
    }

    protected override void Awake() {
        base.Awake();
        // A demo build hides shells flagged for the demo before any other setup runs.
        if (DebugSettings.settings.debugBuildSettings.demoModeActive && disableForDemo) { gameObject.SetActive(false); }

        reader = gameObject.GetComponent<ProgressReaderBase>();
    }
    protected override void OnEnable() {
        base.OnEnable();
        // Visuals are synced before the shell registers itself in currentShells.
        UpdateActive();
        currentShells.Add(this);
    }
    [Button()]
    protected void UpdateActive() {
        anim.SetBool("On", active);
        inactiveCollider.SetActive(!active);

        if (!active && !playingLoop && !doNotPlayMagicLoop) {
            playingLoop = true;
            AudioManager.StartLoop("MSS/MSS_Loop", transform);
        }
        else if (active && playingLoop) {
            playingLoop = false;
            AudioManager.StopLoop("MSS/MSS_Loop", transform);
        }
    }
    protected override void OnDisable() {
        if (currentShells.Contains(this)) { currentShells.Remove(this); }

        base.OnDisable();
    }
    protected override void Start() {
        // Reapplies the active state 0.25 s after Start, so inventory changes made after OnEnable
        // are picked up.
        Invoke(nameof(UpdateActive), 0.25f);
    }
    public override void Interact() {
        if (!active) { Activate(false); }
        else { EnterShell(); }
    }
    private void Update() {
        // ExecuteInEditMode also runs Update in the editor, so the player failsafe is limited to
        // play mode.
        if (Application.isPlaying) { UpdateKinematicFailSafe(); }
    }
    private bool playingLoop = false;
    bool runningKinematicFailSafe = false;

    /// <summary>
    /// True while the glow routine moves the player. ExitRoutine waits for it to clear before
    /// unlocking the camera.
    /// </summary>
    [SerializeField, ReadOnly] bool activating;
    /// <summary>
    /// Shared by all shells. EnterShell sets it after starting the home music, and ExitRoutine or a
    /// failed SpawnPlayer clears it when stopping the secondary music.
    /// </summary>
    private static bool playingMSSMusic = false;
    public GameObject activeMssFmodEmitter = default;

    /// <summary>
    /// Forces a save first unless a level is loading. The HasItem check adds the collectable and
    /// records the last activated shell only once, while the spawner is set on every call. If
    /// anything throws, it logs the error and sets debugActive. With skipAnimation it only
    /// refreshes visuals, otherwise it runs the full ActivateRoutine.
    /// </summary>
    public void Activate(bool skipAnimation = false) {
        if (!LevelDirector.instance.isLoading) { GameManager.instance.ForceSave(false); }
        try {
            if (!CrabFile.current.inventoryData.HasItem(mssCollectable)) {
                CrabFile.current.inventoryData.AdjustAmount(mssCollectable, 1);
                CrabFile.current.locationData.SetLastActivatedMSS(mssCollectable.dest, mssCollectable.index);
            }
            SetAsSpawnerMSS();
        }
        catch (System.Exception e) {
            Teltavex.LogError("Moon Snail Exception!!\n" + e);
            debugActive = true;
        }
        
        if (skipAnimation) { UpdateActive(); return; }
        StartCoroutine(ActivateRoutine());
    }
    /// <summary>
    /// Does the same bookkeeping as Activate but with no forced save, and yields ActivateRoutine
    /// with skipAnimation set so the caller can wait for it to finish.
    /// </summary>
    public IEnumerator ActivateIEnum() {
        try {
            if (!CrabFile.current.inventoryData.HasItem(mssCollectable)) {
                CrabFile.current.inventoryData.AdjustAmount(mssCollectable, 1);
                CrabFile.current.locationData.SetLastActivatedMSS(mssCollectable.dest, mssCollectable.index);
            }
            SetAsSpawnerMSS();
        }
        catch (System.Exception e) {
            Teltavex.LogError("Moon Snail Exception!!\n" + e);
            debugActive = true;
        }

        yield return ActivateRoutine(true);
    }

    [Button()]
    public void ForceMSSActive() {
        // Looks up the progress reader again if needed. With none attached it does nothing;
        // otherwise it force-unlocks it and re-evaluates it against the current progress data.
        if (reader == null) { reader = gameObject.GetComponent<ProgressReaderBase>(); }
        if (!reader) { return; }
        reader.forceUnlock = true;
        reader.CheckProgressData(CrabFile.current.progressData);
    }

    /// <summary>
    /// When not loading, any chatter plays first and the routine waits for that scene to end. The
    /// animation and camera sequence is skipped if a cutscene is playing or skipAnimation is set.
    /// When not loading, the timeline is: a 3 s camera cutscene, the discovered message, then 2 s;
    /// with triggerAfterActivation assigned, another 2 s and the event, so the camera is released
    /// after 7 s.
    /// </summary>
    protected virtual IEnumerator ActivateRoutine(bool skipAnimation = false) {
        if (!string.IsNullOrEmpty(chatter)) { // only play chatter line if not spawning in-game
            if(!GUIManager.instance.IsLoading()) {
                DialogueManager.instance.StartChatter(chatter);
                while (DialogueManager.instance.playingScene) { yield return null; }
            }
        }
        UpdateActive();
        if (!DialogueManager.instance.playingCutscene && !skipAnimation) {
            anim.Play("Activate");
            view.PlaySound("MSS/MSS_Spawn");

            bool loading =  GUIManager.instance.IsLoading();
            if(!loading) {
                CameraController.instance.StartCutscene(cutsceneCameraTransform);
                yield return new WaitForSeconds(3f);
            }
            // Show message
            if(!DialogueManager.instance.playingCutscene && !loading)
                GUIManager.instance.PlayMoonShellDiscovered();
            if(!loading) 
            {
                yield return new WaitForSeconds(2f);
                if (triggerAfterActivation != null) {
                    yield return new WaitForSeconds(2f);
                    triggerAfterActivation.Invoke();
                }
                CameraController.instance.StopCutscene();
            }
        }
        // Set again at the end so it still points at this shell after the chatter and cutscene
        // waits.
        SetAsSpawnerMSS();
    }

    /// <summary>
    /// Waits for the load zone section to activate and then 0.25 s. It then places and jump-cuts
    /// the camera, and spawns the player after 1 s more.
    /// </summary>
    public IEnumerator TeleportHere() {
        yield return loadZone.SetZoneSectionActiveRoutine();
        yield return new WaitForSeconds(0.25f);
        CameraController.instance.SetCameraPos(playerSpawnTransform.position);
        SnapCamera();
        yield return new WaitForSeconds(1f);
        SpawnPlayer();
        yield return null;
    }

    [ContextMenu("Spawn")]
    public void SpawnPlayer(bool w = false) {
        // An inactive shell is activated without animation, so spawning here always leaves the
        // shell owned.
        if(!active) {
            Activate(true);
        }

        // A player is only created when none exists, at the shell's own position and facing.
        if (Player.singlePlayer == null) { GameManager.instance.CreatePlayer(transform.position, transform.forward); }
        UpdateActive();
        try   {
            SetAsSpawnerMSS();
        }
        catch {
            // If setting the spawner fails, any home music left from entering a shell is stopped.
            if (playingMSSMusic) {
                playingMSSMusic = false;
                AudioManager.StopSecondaryMusic();
            }
            Teltavex.LogError("Moon Snail Exception!!");
        }

        EnsureLoadzoneActive();
        // Rest runs before ExitRoutine, so the player emerges fully restored.
        Rest();
        _ = Player.singlePlayer.HasEquippedShell;
        StartCoroutine(ExitRoutine());
    }

    public void EnsureLoadzoneActive() {
        if (loadZone) { loadZone.SetZoneSectionActiveRoutine(); }
    }
    /// <summary>
    /// Armed by ExitRoutine. On the first Update after inMoonShell goes false, it turns off forced
    /// kinematic mode and unlocks controls, then disarms itself.
    /// </summary>
    void UpdateKinematicFailSafe() {
        if (runningKinematicFailSafe) {
            if(!Player.singlePlayer.inMoonShell) {
                Player.singlePlayer.ForceKinematic(false);
                Player.singlePlayer.controlsLocked = false;
                runningKinematicFailSafe = false;
            }
        }
    }
    /// <summary>
    /// Moves the player out of the shell. It waits out any loading screen, fires the exited event,
    /// stops home music, places the player at the spawn transform, respawns the saved shell, plays
    /// the emerge animation, returns camera and control, and autosaves after 0.5 s. The spawn and
    /// shell steps are skipped while a dialogue scene plays.
    /// </summary>
    IEnumerator ExitRoutine() {
        CameraController.instance.UpdatePositionTrackPlayer();

        Player.singlePlayer.inMoonShell = true;
        // Once inMoonShell is cleared at the end, Update restores physics and controls through
        // this flag.
        runningKinematicFailSafe = true;
        
        // close the moon shell menu
        if(GUIManager.instance.MSSMenuManager.windowActive)
            GUIManager.instance.MSSMenuManager.Close();
        
        CameraController.instance.StartCutscene(cutsceneCameraTransform, 0, true);

        // Play animation
        Player.singlePlayer.anim.Play("EnterMoonShell");
        bool wasLoading = false;
        // wasLoading later chooses between the load-in camera routine and stopping the cutscene
        // directly.
        if (GUIManager.instance.IsLoading()) {
            wasLoading = true;
            while (GUIManager.instance.IsLoading()) { yield return null; }
        }
        GameManager.events.TriggerExitedMoonShell(this);

        // Before loading location data, stop secondary music.
        if (playingMSSMusic) {
            playingMSSMusic = false;
            AudioManager.StopSecondaryMusic();
        }
        // Re-enables the emitter that EnterShellVisually turned off.
        activeMssFmodEmitter.SetActive(true);

        // Instantly move player and snap camera to new location
        if (!DialogueManager.instance.playingScene) {
            Vector3 p = playerSpawnTransform.position;
            CameraController.instance.LockPlayer(p, playerSpawnTransform.forward);
            if (!wasLoading) {
                // instantly start tracking player no matter what if not loading
                // if loading, we'll do this later
                CameraController.instance.UpdatePositionTrackPlayer();
            }

            yield return null;
        }
        Player.singlePlayer.enabled = true;

        // Disabling and then enabling the holder re-runs Unity's OnDisable and OnEnable callbacks
        // on that object.
        Player.singlePlayer.view.costumehelper.ponchoHolder.SetActive(false);
        Player.singlePlayer.view.costumehelper.ponchoHolder.SetActive(true);

        // Spawn the player's shell
        if (!DialogueManager.instance.playingScene) {
            if (areaZone) { areaZone.EnterZone(wasLoading); }
            // The saved shell must finish spawning before the starter shell is refreshed.
            yield return CrabFile.current.locationData.SpawnShellFromSave();
            Player.singlePlayer.RefreshStarterShell();
            Player.singlePlayer.anim.Play("EmergeMoonShell");

            AudioManager.PlayOneShot("MSS/MSS_Exit");
            // Wait a beat for things to render in
            float t = 0;
            // Started on GameManager, so the routine runs alongside this one and belongs to that
            // object rather than to this shell.
            if (wasLoading) { 
                /// It is done here to ensure that the MSS is already loaded, so we can both analyze its colliders
                /// for the camera animation before jumping to its position.
                GameManager.instance.StartCoroutine(ShowLoadInCameraRoutine());
            } else { 
                CameraController.instance.StopCutscene();
                yield return null;
            }
            // For about 0.8 s the player's look is snapped to the spawn forward with Y zeroed,
            // every frame.
            while (t < 0.8f) {
                t += Time.deltaTime;
                yield return null;
                Player.singlePlayer.SnapLook(Util.ZeroY(playerSpawnTransform.forward));
            }
            // Waits until the glow routine has finished moving the player.
            while (activating) { yield return null; }

            CameraController.instance.UnlockPlayer();
            CameraController.instance.SnapAimToActiveCamera(Player.singlePlayer);            
            PassengerManager.instance.CheckFriends();

            // Snaps player to ground in case they were originally in the air.
            Player.singlePlayer.ForceKinematic(true);
            // Kinematic mode lasts exactly one frame.
            yield return null;
            Player.singlePlayer.ForceKinematic(false);
            yield return new WaitForSeconds(0.5f);
            GameManager.instance.AutoSave(false);
        }
        Player.singlePlayer.inMoonShell = false;
    }

    /// <summary>
    /// Analytics failures are only printed and do not block the rest. The heal count is read before
    /// ResetHeals clears it. Saved player and shell health are set to -1 even without a player; the
    /// in-game resets need one.
    /// </summary>
    public void Rest() {
        try {
            Dictionary<string, object> eventData = new Dictionary<string, object>() {
                { "timesHealedSinceLastRest", CrabFile.current.locationData.analytics.timesHealedSinceLastRest },
                { "levelNameAtRest", CrabFile.current.locationData.currentLevel}
            };
            GameManager.TrackEvent("mssRest", eventData);

        }
        catch (System.Exception e) {
            System.Console.WriteLine(e);
        }
        CrabFile.current.locationData.playerHealth = -1;
        CrabFile.current.locationData.shellHealth = -1;
        if (Player.singlePlayer) {
            CrabFile.current.locationData.analytics.ResetHeals();
            Player.singlePlayer.ResetAfflictions();
            Player.singlePlayer.ResetHealth();
            Player.singlePlayer.EnsureMinHooks();
            Player.singlePlayer.FillUmami();
            Player.singlePlayer.ResetDrink();
            Player.singlePlayer.RechargeKintsugi();
            Player.singlePlayer.playerStatBlock.Init();
        }
    }

    /// <summary>
    /// Same player resets as Rest, without analytics, shell health or clearing the heal count. With
    /// no player it does nothing.
    /// </summary>
    public static void StaticRest() {
        if (Player.singlePlayer) {
            CrabFile.current.locationData.playerHealth = -1;
            Player.singlePlayer.ResetAfflictions();
            Player.singlePlayer.ResetHealth();
            Player.singlePlayer.EnsureMinHooks();
            Player.singlePlayer.FillUmami();
            Player.singlePlayer.ResetDrink();
            Player.singlePlayer.RechargeKintsugi();
            Player.singlePlayer.playerStatBlock.Init();
        }
    }

    /// <summary>
    /// t grows by 4 × deltaTime, so the player reaches the spawn point in about 0.25 s while
    /// turning toward the reversed spawn forward. The first glow plays particles and the animation;
    /// a shell already glowing waits 2 s instead.
    /// </summary>
    IEnumerator StartGlowRoutineStartGlowRoutine() {
        activating = true;
        float t = 0;
        Vector3 initPlayerPosition = Player.singlePlayer.transform.position;
        Vector3 initPlayerForward = Player.singlePlayer.view.transform.forward;
        while (t < 1) {
            t += Time.deltaTime * 4;
            Player.singlePlayer.transform.position = Vector3.Lerp(initPlayerPosition, playerSpawnTransform.position, t);
            Player.singlePlayer.SnapLook(Vector3.Lerp(initPlayerForward, Util.ZeroY(Quaternion.Euler(0, 180, 0) * playerSpawnTransform.forward), t));
            yield return null;
        }
        // Turn on MSS
        if (!glowing) {
            glowing = true;
            particles.Play();
            if(anim) {
                anim.Play("Activate");
            }
        } else {
            yield return new WaitForSeconds(2);
        }
        // Reset player and enter
        Player.singlePlayer.inMoonShell = true;
        activating = false;
    }
    public void SnapCamera() {
        CameraController.instance.JumpCutTo(cutsceneCameraTransform, true);
    }
    /// <summary>
    /// Sets inMoonShell first, then the spawner. Rest and the autosave run before the fade loader
    /// starts the scene reload, so the save includes the restored state. If anything throws, it
    /// still plays the entry visuals and music, opens the menu through EnterShellRoutine without
    /// reloading, and shows a save warning. playingMSSMusic is set only when every step succeeded.
    /// </summary>
    protected void EnterShell() {
        Player.singlePlayer.inMoonShell = true;
        try {
            SetAsSpawnerMSS();
            Rest();
            EnterShellVisually();
            GameManager.events.TriggerEnteredMoonShell(this);
            GameManager.instance.AutoSave(false);
            GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, ReloadGameSceneAndEnter());
            GUIManager.instance.MSSMenuManager.SetTitle(mssCollectable ? mssCollectable.GetNameIndex() : "No MSS Data", GetLocIndexForLevel(mssCollectable.dest));
            AudioManager.StartSecondaryMusic("Music/Music_Home");

            // Insurance achievement counts once at least one insured shell exists.
            if(CrabFile.current.inventoryData.GetNumberOfInsuredShells() > 0)
                AchievementThrower.SetValue("Insurance_Started", 1);
            
            AchievementThrower.SetValue("CollectLimit_Adaptations", CrabFile.current.inventoryData.GetNumberOfUnlockedAdaptations());
            AchievementThrower.SetValue("CollectLimit_Microplastic", CrabFile.current.locationData.analytics.clipsTotal);

            SkillTreeData.CheckSkillTreeAchievements();
            AchievementThrower.CheckAllAchievements();

            playingMSSMusic = true;
        }
        catch (System.Exception e) {
            Teltavex.LogError("Moon Snail Exception!!" + e);
            EnterShellVisually();
            AudioManager.StartSecondaryMusic("Music/Music_Home");
            StartCoroutine(EnterShellRoutine());
            GameManager.instance.DisplaySaveWarning(e.ToString());
        }
    }
    protected void EnterShellVisually() {
        Player.singlePlayer.anim.Play("EnterMoonShell");
        AudioManager.PlayOneShot("MSS/MSS_Enter", gameObject);
        activeMssFmodEmitter.SetActive(false);
        // The facing is the spawn forward turned 180° about Y with Y zeroed: forward (0,0,1)
        // becomes (0,0,-1).
        CameraController.instance.LockPlayer(playerSpawnTransform.position, Util.ZeroY(Quaternion.Euler(0, 180, 0) * playerSpawnTransform.forward));
        CameraController.instance.StartCutscene(cutsceneCameraTransform, 0.6f, true);
    }
    /// <summary>
    /// Reloads through the first level manager, then re-checks progress and unlocks before opening
    /// the menu.
    /// </summary>
    IEnumerator ReloadGameSceneAndEnter() {
        yield return loadZone.SetZoneSectionActiveRoutine();
        yield return LevelDirector.instance.levelManagers[0].ReloadGameScenesRoutine();
        GameManager.events.CheckProgress();
        GameManager.events.CheckUnlocks();
        yield return EnterShellRoutine();
    }
    /// <summary>
    /// Maps a level to its localization key; any level not listed gets the generic moon snail
    /// header key.
    /// </summary>
    public static string GetLocIndexForLevel(Level level) {
        switch (level) {
            case Level.TheShallows: return "AREA_THESHALLOWS";
            case Level.NewCarcinia: return "AREA_NEWCARCINIA";
            case Level.TheExpiredGrove: return "AREA_THEEXPIREDGROVE";
            case Level.Scuttleport: return "AREA_SCUTTLEPORT";
            case Level.TheOpenOcean: return "Area_SandsBetween";
            case Level.PinBarge: return "AREA_Pinbarge";
            case Level.TheBleachedCity: return "AREA_BLEACHEDCITY";
            case Level.TheUnfathom: return "AREA_THEUNFATHOM";
            case Level.TrashIsland: return "AREA_TRASHISLAND";
        }
        return "UI_MOONSNAIL_HEADER";
    }
    /// <summary>
    /// Without the BasicFork unlock, the failsafe grants it and opens the menu after its chatter;
    /// otherwise the menu opens at once. OnShellEnterEnd fires one frame later, which can be before
    /// the failsafe's menu opens.
    /// </summary>
    protected virtual IEnumerator EnterShellRoutine() {
        if (!CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked) {
            StartCoroutine(ForkFailsafeRoutine());
        } else {
            GUIManager.instance.MSSMenuManager.Open();
        }
        yield return null; OnShellEnterEnd();
    }

    /// <summary>
    /// Hook for subclasses after entry; the base version does nothing.
    /// </summary>
    public virtual void OnShellEnterEnd() { }

    /// <summary>
    /// Matches only when both the level and the index equal this shell's collectable.
    /// </summary>
    public bool IsLastActivatedMSS() {
        if (mssCollectable == null) { return false; }
        return CrabFile.current.locationData.lastActivatedMSSLevel == mssCollectable.dest && CrabFile.current.locationData.lastActivatedMSSIndex == mssCollectable.index;
    }
    public void SetAsSpawnerMSS() {
        // Just in case
        if (RespawnSpawnPoint.activePoint) { RespawnSpawnPoint.activePoint.SetPointNull(); }
        // Any active respawn point is cleared first, so the spawner is recorded with no respawn
        // point still set.
        CrabFile.current.locationData.SetSpawnerMSS(mssCollectable.dest, mssCollectable.index);
    }

    IEnumerator ForkFailsafeRoutine() {
        CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked = true;
        GameManager.events.CheckUnlocks();
        DialogueManager.instance.StartChatter("Fork_Failsafe");
        while (DialogueManager.instance.playingDialogue) { yield return null; }
        GUIManager.instance.MSSMenuManager.Open();
    }
    /// <summary>
    /// With no load-in transform, it cuts straight back to tracking the player. Otherwise it holds
    /// the load-in camera for two frames and then until the player presses an action, walks or
    /// looks. It then copies the transform's yaw into aimAngleX, for example 90°, and blends back
    /// over 0.3 s.
    /// </summary>
    IEnumerator ShowLoadInCameraRoutine() {
        if (!loadInCameraTransform) {
            Teltavex.LogWarning(LoggerType.Camera, "No loadInCameraTransform - snapping straight to shell.", this);
            CameraController.instance.StopCutscene(0, Ease.InOutCubic, false);
            CameraController.instance.SnapCamera(cutsceneCameraTransform.forward);
            CameraController.instance.UpdatePositionTrackPlayer();
            yield break;
        }

        CameraController.instance.StartCutscene(loadInCameraTransform, 0f, true, Ease.OutCubic, false);

        yield return null; // This yield after starting the cutscene, helps to avoid the jerk at the start
        yield return null;
        while(true) {
            if (Player.singlePlayer.input.AnyActionPressed()) { break; }
            else if (Player.singlePlayer.currentWalkVector.magnitude > 0 || Player.singlePlayer.updatedLookThisFrame) { break; }
            yield return null;
        }
        Player.singlePlayer.aimAngleX = loadInCameraTransform.eulerAngles.y;
        CameraController.instance.StopCutscene(0.3f);
    }

    public void SetActivatedEffects(bool active) {
        if (active) {
            particles.Play();
            if(anim) {
                anim.Play("Activate");
            }
        } else {
            // Deactivating only zeroes the light; particles and animation are left as they are.
            glowLight.intensity = 0f;
        }
        glowing = active;
    }
}
