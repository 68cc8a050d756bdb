/*
 * Static front end over FMOD Studio that turns short event names into "event:/" paths, plays
 * one-shots when nothing is blocking effects, and keeps one live instance each for ambience,
 * reverb zone, area music, secondary music and combat music. Each of those single instances is
 * tracked by its name, so asking for the event already playing does not restart it. Looping events
 * tied to transforms live in currentLoops, and Update must run every frame to age their frame
 * countdowns, move them with their source and stop orphaned ones. On the first Update the VCA and
 * bus handles are looked up and user volumes are applied. Registered enemies drive the global
 * "inCombat" parameter, and a delayed coroutine clears it once none are active.
 */
using PelbeLia;
using FMODUnity;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class AudioManager {

    public static AudioManager instance;
    /// <summary>
    /// Every loop started by StartLoop. Entries leave this list only through StopLoop, StopAllLoops
    /// or the expiry and orphan checks in UpdateLoops.
    /// </summary>
    public static List<AudioLoop> currentLoops = new List<AudioLoop>();

    public static FMOD.Studio.EventInstance ambienceInstance;
    /// <summary>
    /// These name fields are compared with the requested path so that a repeated start request for
    /// the same event is skipped.
    /// </summary>
    protected static string currentAmbienceName;

    public static FMOD.Studio.EventInstance reverbZoneInstance;
    protected static string currentReverbZoneName;

    public static FMOD.Studio.EventInstance musicInstance;
    protected static string currentMusicName;

    public static FMOD.Studio.EventInstance combatMusicInstance;
    protected static string currentCombatMusicName;

    public static FMOD.Studio.EventInstance secondaryMusicInstance;
    public static string secondaryMusicName;

    private static FMOD.Studio.VCA masterVCA;
    private static FMOD.Studio.VCA musicVCA;
    private static FMOD.Studio.VCA ambienceVCA;
    private static FMOD.Studio.VCA sfxVCA;
    private static FMOD.Studio.VCA voVCA;
    private static FMOD.Studio.VCA uiVCA;

    private static FMOD.Studio.Bus sfxBus;
    private static FMOD.Studio.Bus voBus;

    public const string PATH = "event:/";
    public const string FMOD_VARIANT_PARAM = "EntityVariant";

    private static FMOD.Studio.EventInstance _SNAPSHOT_MONO;

    /// <summary>
    /// Stays false until the first Update calls InitBusses. Before that the VCA and bus fields are
    /// default handles.
    /// </summary>
    private static bool bussesInitialized;

    /// <summary>
    /// Set by HaltEffects. While true, canPlayOneShots is false, so any one-shot that is not forced
    /// is dropped.
    /// </summary>
    private static bool effectsBlocked;
    private static bool musicPaused;
    private static bool secondaryMusicPaused;
    private static StringBuilder _sb = null;

    /// <summary>
    /// A single builder shared by every GetEventPath call. It is cleared on each use, and ToString
    /// returns a separate string, so callers never see its later contents.
    /// </summary>
    private static StringBuilder pathBuilder {
        get {
            if (_sb == null) {
                _sb = new StringBuilder("",60);
            }
            return _sb;
        }
    }
    protected static List<Enemy> combatAudioObjects = new List<Enemy>();
    protected static IEnumerator currentCombatRoutine;

    /// <summary>
    /// Subscribes so that each scene load stops every loop not flagged force.
    /// </summary>
    private void OnEnable() {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    private void OnDisable() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    /// <summary>
    /// Loops are aged and repositioned before the lazy bus lookup. On the very first frame, volumes
    /// are therefore applied only after loops have been updated.
    /// </summary>
    public static void Update() {
        UpdateLoops();
        if (!bussesInitialized) InitBusses();
        if (GameManager.DevKeyDown(KeyCode.RightBracket)) ToggleMusicAndAmbience();
    }
    public static bool masterMuted { get; private set; }
    public static bool musicMuted { get; private set; }
    public static bool ambienceMuted { get; private set; }
    public static bool sfxMuted { get; private set; }
    public static bool voMuted { get; private set; }

    /// <summary>
    /// Settings are stored as integers and scaled by a tenth, so a stored 7 becomes a VCA volume of
    /// 0.7.
    /// </summary>
    private static float masterVol => UserSettings.GetInt("masterVolume") / 10f;
    private static float musicVol => UserSettings.GetInt("musicVolume") / 10f;
    private static float ambienceVol => UserSettings.GetInt("ambienceVolume") / 10f;
    private static float sfxVol => UserSettings.GetInt("sfxVolume") / 10f;
    private static float voVol => UserSettings.GetInt("voiceActingVolume") / 10f;
    
    /// <summary>
    /// Only sets the mute flags. The VCAs reflect them at the next UpdateVolume call, which
    /// InitBusses makes on the first Update.
    /// </summary>
    public static void Init() {
        if (DebugSettings.settings.startMusicMuted) {
            musicMuted = true;
            ambienceMuted = true;
        }
    }
    /// <summary>
    /// Created lazily, because a default handle reports invalid. Later reads reuse the same
    /// snapshot instance.
    /// </summary>
    public static FMOD.Studio.EventInstance SNAPSHOT_MONO {
        get {
            if (!_SNAPSHOT_MONO.isValid()) {
                _SNAPSHOT_MONO = FMODUnity.RuntimeManager.CreateInstance("snapshot:/Mono");
            }
            return _SNAPSHOT_MONO;
        }
    }
    /// <summary>
    /// The setting argument is not read, and every VCA is refreshed on each call. The UI VCA
    /// follows the SFX volume and SFX mute. The mono snapshot runs whenever stereo is disabled and
    /// is stopped immediately when stereo is enabled.
    /// </summary>
    public static void UpdateVolume(string setting = "") {
        //master
        masterVCA.setVolume(masterMuted ? 0 : masterVol);
        //sound
        musicVCA.setVolume(musicMuted ? 0 : musicVol);
        ambienceVCA.setVolume(ambienceMuted ? 0 : ambienceVol);
        sfxVCA.setVolume(sfxMuted ? 0 : sfxVol);
        uiVCA.setVolume(sfxMuted ? 0 : sfxVol);
        voVCA.setVolume(voMuted ? 0 : voVol);
        
        if (UserSettings.stereoEnabled) {
            SNAPSHOT_MONO.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        } else {
            SNAPSHOT_MONO.start();
        }
    }
    
    /// <summary>
    /// Looks up the VCA and bus handles once, then applies the current volumes so that the stored
    /// settings take effect on the first frame.
    /// </summary>
    private static void InitBusses() {        
        masterVCA = FMODUnity.RuntimeManager.GetVCA("vca:/God");
        musicVCA = FMODUnity.RuntimeManager.GetVCA("vca:/Music");
        ambienceVCA = FMODUnity.RuntimeManager.GetVCA("vca:/Ambience");
        sfxVCA = FMODUnity.RuntimeManager.GetVCA("vca:/SFX");
        sfxBus = FMODUnity.RuntimeManager.GetBus("bus:/God/SFX");
        
        uiVCA = FMODUnity.RuntimeManager.GetVCA("vca:/UI");
        
        voVCA = FMODUnity.RuntimeManager.GetVCA("vca:/VO");
        voBus = FMODUnity.RuntimeManager.GetBus("bus:/God/VO");
        bussesInitialized = true;
        UpdateVolume(""); //update initial volume levels
    }
    
    public static void SetMusicVolume (float amt) {
        
    }
    
    public static void SetAmbienceVolume (float amt) {
        
    }
    
    public static void SetSFXVolume (float amt) {
        
    }
    
    public static void SetMasterVolume (float amt) {
        
    }
    
    /// <summary>
    /// Flips only the flag. The music VCA does not change until UpdateVolume runs again.
    /// </summary>
    public static void ToggleMusicMuted() {
        musicMuted = !musicMuted;
    }
    
    public static void ToggleAmbienceMuted() {
        ambienceMuted = !ambienceMuted;
    }
    
    public static void ToggleMusicAndAmbience() {
        // Both flags take the negation of musicMuted alone. For example, with music muted and
        // ambience unmuted, both end up unmuted.
        musicMuted = ambienceMuted = !musicMuted;
    }
    /// <summary>
    /// For example, "PickUp_Coin" becomes "event:/PickUp_Coin".
    /// </summary>
    public static string GetEventPath(string name) {
        pathBuilder.Clear();
        pathBuilder.Append(PATH);
        pathBuilder.Append(name);
        return pathBuilder.ToString();
    }
    public static FMOD.Studio.EventInstance CreateInstance(string name) {
        return FMODUnity.RuntimeManager.CreateInstance(GetEventPath(name));
    }
    /// <summary>
    /// Halting stops non-forced loops and blocks one-shots. Clearing the halt only lifts the block;
    /// the stopped loops are not restarted.
    /// </summary>
    public static void HaltEffects(bool halted) {
        if (halted) StopAllLoops();
        effectsBlocked = halted;
    }
    /// <summary>
    /// The whole path must match an entry in EVENT_TRIGGERS. For "Trigger/InterruptDialogue", the
    /// last segment "InterruptDialogue" goes to GameManager and true tells callers not to play it
    /// as a sound. Any exception yields false.
    /// </summary>
    public static bool TestEventTrigger(string path) {
        try {
            if (EVENT_TRIGGERS.Contains(path)) {
                Teltavex.LogError("AUDIO TRIGGER DETECTED");
                var spl = path.Split('/');
                var last = spl[spl.Length - 1];
                GameManager.instance.InvokeAudioTrigger(last);
                return true;
            } else {
                return false;
            }
        } catch { }
        return false;
    }
    public static bool canPlayOneShots
    {
        get {
            // Effects are blocked while the loading screen holds audio, while HaltEffects(true) is
            // in force, or while dialogue is preventing SFX.
            if (GUIManager.instance.audioBlockedByLoadingScreen || effectsBlocked || DialogueManager.instance.preventingSFX) {
                return false;
            }
            return true;
        }
    }
    
    /// <summary>
    /// Returns the started instance so the caller can adjust or stop it. A default handle comes
    /// back for an empty path, a trigger path, blocked effects or a creation error. The 3D position
    /// is applied before start so the sound begins in place.
    /// </summary>
    public static FMOD.Studio.EventInstance PlayOneShotSource(string path, GameObject objectSource = null, bool forced = false) {
        if (string.IsNullOrEmpty(path)) return default;
        if (TestEventTrigger(path)) return default;
        if (!canPlayOneShots && !forced) return default;
        FMOD.Studio.EventInstance instance;
        try {
            instance = FMODUnity.RuntimeManager.CreateInstance(GetEventPath(path));
            if (objectSource) instance.set3DAttributes(RuntimeUtils.To3DAttributes(objectSource.transform.position));
            instance.start();
        } catch(Exception e) {
            Teltavex.LogWarning(e);
            return default;
        }
        return instance;
    }
    /// <summary>
    /// Delegates to the GameObject overload with no source, then positions the already started
    /// instance. Any exception gives a default handle.
    /// </summary>
    public static FMOD.Studio.EventInstance PlayOneShotSource(string path, Vector3 pos, bool forced = false) {
        if (TestEventTrigger(path)) return default;
        if (!canPlayOneShots && !forced) return default;
        FMOD.Studio.EventInstance instance;
        try {
            instance = PlayOneShotSource(path, null, forced);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(pos));
        } catch {
            return default;
        }
        return instance;
    }
    /// <summary>
    /// Fire-and-forget playback through RuntimeManager. Without a source the sound plays at the
    /// world origin; with one it is attached and follows the object. Errors are swallowed.
    /// </summary>
    public static void PlayOneShot(string path, GameObject objectSource = null, bool forced = false) {
        if (TestEventTrigger(path)) return;
        if (string.IsNullOrEmpty(path)) return;
        if (!canPlayOneShots && !forced) return;
        try {
            if (objectSource == null) {
                RuntimeManager.PlayOneShot(GetEventPath(path), new Vector3());
            } else {
                RuntimeManager.PlayOneShotAttached(GetEventPath(path), objectSource);
            }
        } catch(Exception) { }
    }
    
    /// <summary>
    /// Plays fixed at the given position, passing through the same trigger, empty-path and blocking
    /// checks as the other overload.
    /// </summary>
    public static void PlayOneShot(string path, Vector3 pos, bool forced = false) {
        if (TestEventTrigger(path)) return;
        if (string.IsNullOrEmpty(path)) return;
        if (!canPlayOneShots && !forced) return;
        try {
            RuntimeManager.PlayOneShot(GetEventPath(path), pos);
        } catch (Exception) { }
    }
    
    /// <summary>
    /// Nothing happens when the path matches the current zone. Otherwise the old zone stops with
    /// mode 0, FMOD's allow-fadeout value. The name is recorded before creation, so a failed start
    /// still counts as current and an identical retry is skipped. An empty path only stops the old
    /// zone.
    /// </summary>
    public static void StartReverbZone(string path) {
        
        if (currentReverbZoneName != path) {
            if (reverbZoneInstance.isValid()) {
                reverbZoneInstance.stop(0);
            }
            currentReverbZoneName = path;
            if (!string.IsNullOrEmpty(path)) {
                try {
                    reverbZoneInstance = FMODUnity.RuntimeManager.CreateInstance(GetEventPath(path));
                    reverbZoneInstance.start();
                }
                catch (Exception e) {
                    Teltavex.LogError("Failed to start reverb zone: "+path+"."+"\n" + e);
                }
            }
        }
    }
	
	/// <summary>
	/// The name is cleared only when a valid instance existed.
	/// </summary>
	public static void StopReverbZone(FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        if (reverbZoneInstance.isValid()) {
            reverbZoneInstance.stop(mode);
            currentReverbZoneName = "";
        }
    }
	
	public static void StartAmbience(string path) {
        
        // Follows the same switch rule as StartReverbZone: the name is stored before creation, and
        // an empty path just fades out the current ambience.
        if (currentAmbienceName != path) {
            if (ambienceInstance.isValid()) {
                ambienceInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            currentAmbienceName = path;
            if (!string.IsNullOrEmpty(path)) {
                try {
                    ambienceInstance = FMODUnity.RuntimeManager.CreateInstance(GetEventPath(path));
                    ambienceInstance.start();
                }
                catch (Exception e) {
                    Teltavex.LogError("Failed to start ambience: " + path + "." + "\n" + e);
                }
            }
        }
    }
    
    /// <summary>
    /// Also resets the light controller's ambience to None, when one exists, so visuals follow the
    /// audio.
    /// </summary>
    public static void StopAmbience(FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        if (ambienceInstance.isValid()) {
            ambienceInstance.stop(mode);
            Teltavex.LogError("AMBIENCE STOPPED");
            currentAmbienceName = "";
            if (LightController.instance) {
                LightController.instance.currAmbience = DepthFogPPSSettings.Ambience.None;
            }
        }
    }
    
    /// <summary>
    /// Unlike ambience, the name is stored only after a successful start, so a failed path can be
    /// retried. An empty path stops the music and clears the name. Listeners hear the started event
    /// only on success.
    /// </summary>
    public static void StartAreaMusic(string path, FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        
        if (currentMusicName != path) {
            if (musicInstance.isValid()) {
                musicInstance.stop(mode);
            }
            if (!string.IsNullOrEmpty(path)) {
                try {
                    musicInstance = FMODUnity.RuntimeManager.CreateInstance(GetEventPath(path));
                    musicInstance.start();
                    currentMusicName = path;
                    GameManager.events.TriggerAreaMusicStarted();
                } catch (Exception e) {
                    Teltavex.LogError("Failed to start music: " + path + "." + "\n" + e);
                }
            } else {
                currentMusicName = "";
            }
        }
    }

    /// <summary>
    /// Stops area, secondary and combat music in that order. StopSecondaryMusic unpauses area
    /// music, but by then it has already been stopped.
    /// </summary>
    public static void StopAllMusic(FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        StopAreaMusic(mode);
        StopSecondaryMusic(mode);
        StopCombatMusic(mode);
    }

    /// <summary>
    /// Clears the name and raises the stopped event even when no music was playing.
    /// </summary>
    public static void StopAreaMusic(FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        if (musicInstance.isValid()) {
            musicInstance.stop(mode);
        }
        currentMusicName = null;
        GameManager.events.TriggerAreaMusicStopped();
    }

    public static void StartSecondaryMusic(string path, FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        // An empty or unchanged path does nothing; it does not stop the current track. On a
        // change, area music is paused and combat music stopped before the new track starts.
        if (secondaryMusicName != path && !string.IsNullOrEmpty(path)) {
            if (secondaryMusicInstance.isValid()) {
                secondaryMusicInstance.stop(mode);
            }
            SetMusicPaused(true);
            if (combatMusicInstance.isValid()) combatMusicInstance.stop(mode);
            try {
                secondaryMusicInstance = FMODUnity.RuntimeManager.CreateInstance(GetEventPath(path));
                secondaryMusicInstance.start();
                secondaryMusicName = path;
            } catch (Exception e) {
                Teltavex.LogError("Failed to start music: " + path + "." + "\n" + e);
            }
        }
    }

    /// <summary>
    /// Resumes the area music paused by StartSecondaryMusic and clears the name, so the same track
    /// can be started again.
    /// </summary>
    public static void StopSecondaryMusic(FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        if (secondaryMusicInstance.isValid()) {
            secondaryMusicInstance.stop(mode);
        }
        secondaryMusicName = null;
        SetMusicPaused(false);
    }

    public static void StartCombatMusic(string path, FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        // Requesting the same path again does not restart it; a valid instance is simply unpaused.
        // The name is stored only after a successful start.
        if (currentCombatMusicName != path) {
            
            if (combatMusicInstance.isValid()) {
                combatMusicInstance.stop(mode);
            }
            
            if (!string.IsNullOrEmpty(path)) {
                try {
                    combatMusicInstance = FMODUnity.RuntimeManager.CreateInstance(GetEventPath(path));
                    combatMusicInstance.start();
                    currentCombatMusicName = path;
                } catch (Exception e) {
                    Teltavex.LogError("Failed to start music: " + path + "." + "\n" + e);
                }
            }
            
        } else if (combatMusicInstance.isValid()) {
            combatMusicInstance.setPaused(false);
        }
    }

    public static void StopCombatMusic(FMOD.Studio.STOP_MODE mode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        if (combatMusicInstance.isValid()) {
            combatMusicInstance.stop(mode);
        }
        // With the name cleared, the next StartCombatMusic call with any path creates a fresh
        // instance.
        currentCombatMusicName = null;
    }
    
    /// <summary>
    /// Filled by PauseAllLoops and emptied by UnpauseAllLoops. A loop paused twice without an
    /// unpause appears twice, and unpausing it twice has no extra effect.
    /// </summary>
    public static List<AudioLoop> pausedLoops = new List<AudioLoop>();
    
    /// <summary>
    /// Loops flagged maintainDuringPause keep playing. Only valid instances are paused and
    /// recorded.
    /// </summary>
    public static void PauseAllLoops() {
        
        for (int i = 0; i < currentLoops.Count; i++) {
            if (currentLoops[i] != null) {
                if (!currentLoops[i].maintainDuringPause) {
                    if (currentLoops[i].eventInstance.isValid()) {
                        currentLoops[i].eventInstance.setPaused(true);
                        pausedLoops.Add(currentLoops[i]);//save all the loops that were paused for resuming later
                    }
                }
            }                
        }
    }
    
    public static void UnpauseAllLoops() {
        for (int i = 0; i < pausedLoops.Count; i++) {
            if (pausedLoops[i] != null) {
                if (pausedLoops[i].eventInstance.isValid()) {
                    pausedLoops[i].eventInstance.setPaused(false);
                }
            }
        }
        pausedLoops.Clear();
    }
    
    /// <summary>
    /// Pausing the loops first keeps the pause snapshot, started just afterwards, from being paused
    /// itself. Unpausing reverses the order. The SFX and VO buses are paused as well, which covers
    /// one-shots routed through them.
    /// </summary>
    public static void OnGamePaused(bool paused) {
        if (paused) {
            PauseAllLoops();
            StartLoop("Snapshots/Paused",GameManager.instance.transform, false, -1, false);
        } else {
            UnpauseAllLoops();
            StopLoop("Snapshots/Paused", GameManager.instance.transform);
        }
        sfxBus.setPaused(paused);
        voBus.setPaused(paused);
    }
    
    /// <summary>
    /// The flag changes only when an instance exists.
    /// </summary>
    public static void SetMusicPaused(bool paused) {
        if (musicInstance.isValid()) {
            musicInstance.setPaused(paused);
            musicPaused = paused;
        }
    }

    public static void SetSecondaryMusicPaused(bool paused) {
        if (secondaryMusicInstance.isValid()) {
            secondaryMusicInstance.setPaused(paused);
            secondaryMusicPaused = paused;
        }
    }
    
    //loops are tied to gameobjects
    public static FMOD.Studio.EventInstance StartLoop(string p, Transform sourceTransform, bool force = false, int maintainFrames = -1, bool maintainDuringPause = false) {
        // The full path is built for creation, but the duplicate check uses the short name. With a
        // null transform, any loop of that name blocks the start. A duplicate or a failed creation
        // returns an invalid handle.
        string path = GetEventPath(p);
        if (LoopRunning(p, sourceTransform) == false) {
            try {
                FMOD.Studio.EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(path);
                var loop = new AudioLoop(eventInstance, p, sourceTransform, force, maintainFrames, maintainDuringPause);
                // Added before start, so the loop is tracked even if starting it throws.
                currentLoops.Add(loop);
                
                // Positioned before start so the first audible frame is at the source.
                if (loop.sourceTransform) {
                    loop.eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(loop.sourceTransform.position));
                }
                
                loop.eventInstance.start();
                
                return loop.eventInstance;
                
            } catch (Exception) { }
        }
        return new FMOD.Studio.EventInstance();
    }
    
    /// <summary>
    /// A null parent matches on name alone and returns the first such loop, whatever its transform.
    /// </summary>
    public static AudioLoop GetLoop(string path, Transform parent) {
        if (parent == null) {
            return currentLoops.FirstOrDefault(l => l.name.Equals(path));
        } else {
            return currentLoops.FirstOrDefault(l => l.name.Equals(path) && l.sourceTransform == parent);
        }
    }
    
    public static bool LoopRunning(string path, Transform parent) {
        return GetLoop(path,parent) != null;
    }
    
    /// <summary>
    /// Stops, releases and untracks the loop. With a null parent, this hits the first loop of that
    /// name.
    /// </summary>
    public static void StopLoop(string path, Transform parent, FMOD.Studio.STOP_MODE stopMode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        var loop = GetLoop(path, parent);
        if (loop != null) {
            loop.eventInstance.stop(stopMode);
            loop.eventInstance.release();
            currentLoops.Remove(loop);
        }
    }
    
    public static void StopLoop(AudioLoop loop, FMOD.Studio.STOP_MODE stopMode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT) {
        if (loop != null) {
            loop.eventInstance.stop(stopMode);
            loop.eventInstance.release();
            currentLoops.Remove(loop);
        }
    }
    
    /// <summary>
    /// Runs on GameManager and uses unscaled time, so the fade proceeds while the game is
    /// time-scaled to zero.
    /// </summary>
    public static void FadeOutMusic(float time) {
        GameManager.instance.StartCoroutine(FadeOutMusicRoutine(time));
    }
    
    /// <summary>
    /// The volume is the remaining fraction of the time; with time 2, after 0.5 seconds it is 0.75.
    /// At the end the volume is set back to 1, so the music is audible again unless it has been
    /// stopped or replaced.
    /// </summary>
    private static IEnumerator FadeOutMusicRoutine(float time) {
        float currentTime = time;
        while (currentTime > 0) {
            currentTime -= Time.unscaledDeltaTime;
            if (musicInstance.isValid()) {
                musicInstance.setVolume(Mathf.Max(0, currentTime / time));
            }
            yield return null;
        }
        if (musicInstance.isValid()) {
            musicInstance.setVolume(1);
        }
    }
    
    /// <summary>
    /// Resets the countdown to the full maintainFrames, keeping a counted loop alive for that many
    /// more updates. A null parent is ignored.
    /// </summary>
    public static void MaintainLoop(string path, Transform parent) {
        if (parent == null) return;
        var loop = GetLoop(path, parent);
        if (loop != null) {
            loop.currentMaintainFrames = loop.maintainFrames;
        }
    }

    private void OnSceneLoaded(Scene scene1, LoadSceneMode mode) {
        StopAllLoops();
    }
    
    /// <summary>
    /// Iterates backwards so RemoveAt does not skip entries. Loops flagged force survive.
    /// </summary>
    public static void StopAllLoops() {
        for (int i = currentLoops.Count - 1; i >= 0; i--) {
            if (currentLoops[i] != null && !currentLoops[i].force) {
                currentLoops[i].eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentLoops[i].eventInstance.release();
                currentLoops.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// Returns early while paused, so countdowns freeze. With maintainFrames 3, updates take the
    /// counter 3→2→1→0, and the fourth update stops the loop unless MaintainLoop has reset it. A
    /// value of -1 never expires. A loop created with a transform is stopped once that transform is
    /// destroyed or inactive.
    /// </summary>
    public static void UpdateLoops() {
        if (GameManager.instance.IsPaused()) {
            return;
        }
        for (int i = currentLoops.Count-1; i >= 0; i--) {
            var loop = currentLoops[i];
            if (loop != null) {
                if (loop.maintained && loop.currentMaintainFrames > -1) {
                    loop.currentMaintainFrames -= 1;
                } else if(!loop.maintained) {
                    StopLoop(loop);
                    continue;
                }
                if (loop.sourceTransform && loop.sourceTransform.gameObject.activeInHierarchy) {
                    loop.eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(loop.sourceTransform.position));
                } else if (loop.hasTransform) {
                    StopLoop(loop);
                }
            }
        }
    }
    
    /// <summary>
    /// Sets a global parameter by name. The lookup result is not checked.
    /// </summary>
    public static void SetParameter(string paramName, float val) {
        FMOD.Studio.PARAMETER_DESCRIPTION description;
        RuntimeManager.StudioSystem.getParameterDescriptionByName(paramName, out description);
        RuntimeManager.StudioSystem.setParameterByID(description.id, val);
    }
    
    /// <summary>
    /// Reads a global parameter's current value by name.
    /// </summary>
    public static float GetParameter(string paramName) {
        float val;
        RuntimeManager.StudioSystem.getParameterByName(paramName, out val);
        return val;
    }
    
    /// <summary>
    /// Stops combat music and sets the global "inCombat" to 0. The set is attempted even when the
    /// lookup fails, and that failure is then logged.
    /// </summary>
    public static void TurnOffCombat() {
        StopCombatMusic();
        FMOD.Studio.PARAMETER_DESCRIPTION inCombatDescription;
        var result = RuntimeManager.StudioSystem.getParameterDescriptionByName("inCombat", out inCombatDescription);
        RuntimeManager.StudioSystem.setParameterByID(inCombatDescription.id, 0); //0 is false
        if (result != FMOD.RESULT.OK) {
            Teltavex.LogError(string.Format("[FMOD] StudioGlobalParameterTrigger failed to set parameter {0} : result = {1}",
                inCombatDescription, result));
        }
    }
    
    /// <summary>
    /// Waits one second of scaled time. Combat is turned off only if every registered enemy is then
    /// null or inactive, so an enemy reactivated within that second keeps it on.
    /// </summary>
    protected static IEnumerator TurnOffCombatRoutine() {
        yield return new WaitForSeconds(1f);
        if (combatAudioObjects.TrueForAll(c => c == null || !c.gameObject.activeInHierarchy)) {
            TurnOffCombat();
        }
    }
    
    public static void UpdateCombatMusic() {

    }
    
    //sum the music weight of all registered combat enemies
    private static bool combatMusicWeightReached {
        // For example, weights 5, 4 and 3 sum to 12, which reaches the threshold. Null entries add
        // nothing.
        get {
            int sum = 0;
            foreach(var h in combatAudioObjects) {
                if (h != null) {
                    sum += h.combatMusicWeight;
                }
            }
            return sum >= 12;
        }
    }
    /// <summary>
    /// Each enemy is registered once. Only once the total weight reaches 12 is "inCombat" set to 1
    /// and any pending turn-off cancelled. Below that, registering changes no audio.
    /// </summary>
    public static void TryAddCombatObject(Enemy e) {
        if (combatAudioObjects.Contains(e) == false) {
            combatAudioObjects.Add(e);
            if (combatMusicWeightReached) {
                FMOD.Studio.PARAMETER_DESCRIPTION inCombatDescription;
                var result = RuntimeManager.StudioSystem.getParameterDescriptionByName("inCombat", out inCombatDescription);
                RuntimeManager.StudioSystem.setParameterByID(inCombatDescription.id, 1); //1 is true
                if (result != FMOD.RESULT.OK) {
                    Teltavex.LogError(string.Format("[FMOD] StudioGlobalParameterTrigger failed to set parameter {0} : result = {1}",
                        inCombatDescription, result));
                }
                //cancel turn off routine
                if (currentCombatRoutine != null) {
                    GameManager.instance.StopCoroutine(currentCombatRoutine);
                }
            }

        }
    }
    /// <summary>
    /// Unlike the toggles, this applies the new volume at once.
    /// </summary>
    public static void SetMasterMuted(bool value) {
        masterMuted = value;
        UpdateVolume("");
    }
    /// <summary>
    /// Writes the value straight into the global "musicMute" parameter. This is separate from the
    /// musicMuted flag and the music VCA.
    /// </summary>
    public static void SetMusicMuted(float value) {
        FMOD.Studio.PARAMETER_DESCRIPTION musicMuteDescription;
        RuntimeManager.StudioSystem.getParameterDescriptionByName("musicMute", out musicMuteDescription);
        RuntimeManager.StudioSystem.setParameterByID(musicMuteDescription.id, value);
    }
    
    /// <summary>
    /// Returns as soon as any remaining enemy is non-null and active. Otherwise the one-second
    /// turn-off routine is restarted, replacing a pending one, so only the last removal's timer
    /// runs.
    /// </summary>
    public static void TryRemoveCombatObject(Enemy e) {
        if (combatAudioObjects.Contains(e)) {
            combatAudioObjects.Remove(e);
        }
        foreach (var c in combatAudioObjects) {
            if (c != null && c.gameObject.activeInHierarchy) {
                return;
            }
        }
        if (currentCombatRoutine != null) {
            GameManager.instance.StopCoroutine(currentCombatRoutine);
        }
        currentCombatRoutine = TurnOffCombatRoutine();
        GameManager.instance.StartCoroutine(currentCombatRoutine);
    }
    
    #region audio constants
    
    #region soundeffects
    /// <summary>
    /// Paths listed here are matched whole by TestEventTrigger and forwarded instead of played.
    /// </summary>
    public static string[] EVENT_TRIGGERS = {
        "Trigger/InterruptDialogue",
    };
    
    public const string EXPLOSION = "explosion";
    public const string SwordSwing = "SwordSwing";
    public const string PickupItem = "PickUp_Item";
    public const string PickupStyxcoin = "PickUp_Styxcoin";
    public const string PickupCoin = "PickUp_Coin";
    public const string PickupHealth = "PickUp_Health";
    public const string DoorOpen = "DoorOpen";
    public const string DoorClose = "DoorClose";
    public const string BreakItem = "Break_Item";
    public const string LockOn = "Target_LockOn";
    public const string LockOff = "Target_Unlock";
    public const string JackieHurt = "Jackie_Hurt";
    public const string JackieHurtBad = "Jackie_Hurt_Old";
    public const string HealthCritical = "LowHealth_Alarm";
    public const string HitWood = "CollideWood";
    public const string HitMetal = "CollideMetal";
    public const string HitWall = "CollideWall";

    public const string ThrowChargeLoop = "ChargeLoop";

    /// <summary>
    /// Resolves to the same event name as DoorOpen.
    /// </summary>
    public const string CombatComplete = "DoorOpen";
    #endregion
    /// <summary>
    /// List order defines the index returned by GetGroundMaterialIndex. Entry 0 is the fallback.
    /// </summary>
    private static List<string> groundTypes = new List<string> {
        "DefaultGround",
        "Grass",
        "Sand",
        "Glass",
        "Stone",
        "Metal",
        "Cardboard",
        "Wood",
        "Gunk",
        "Jelly",
        "Tile",
        "Plastic",
        "Coral",
        "Road",
        "Styrofoam",
        "TrashPile",
    };
    
    private const int DEFAULT_GROUND_INDEX = 0;

    /// <summary>
    /// The match is exact and case-sensitive. "Sand" gives 2, while an unlisted name such as "Mud"
    /// gives 0.
    /// </summary>
    public static int GetGroundMaterialIndex(string material) {
        int index = groundTypes.IndexOf(material);
        if (index == -1) {
            return DEFAULT_GROUND_INDEX;
        } else {
            return index;
        }
    }
    #endregion
}

/// <summary>
/// One tracked looping event with its optional source transform. hasTransform records whether a
/// source was given, so a destroyed source can be told apart from no source.
/// </summary>
public class AudioLoop {
    public FMOD.Studio.EventInstance eventInstance;
    public Transform sourceTransform;
    public string name;
    public bool hasTransform;
    public bool markedForRemoval;
    public bool maintainDuringPause;
    public bool force;
    /// <summary>
    /// -1 means the loop never expires. Any other value is the countdown restored by MaintainLoop.
    /// </summary>
    public int maintainFrames = -1;
    public int currentMaintainFrames = -1;
    /// <summary>
    /// Passing -1 leaves both counters at -1, so the loop has no countdown.
    /// </summary>
    public AudioLoop(FMOD.Studio.EventInstance e, string name, Transform t = null, bool force = false, int maintainFrames = -1, bool maintainDuringPause = false) {
        eventInstance = e;
        sourceTransform = t;
        this.name = name;
        this.force = force;
        this.maintainDuringPause = maintainDuringPause;
        hasTransform = t != null;
        if (maintainFrames != -1) { 
            this.maintainFrames = maintainFrames;
            this.currentMaintainFrames = maintainFrames;
        }
    }
    public override string ToString() {
        var str = name;
        if (sourceTransform) {
            str += "\n" + sourceTransform.gameObject.name + " " + sourceTransform.position;
        }
        return str;
    }
    /// <summary>
    /// False only once the countdown has run down to 0, which UpdateLoops treats as expired.
    /// </summary>
    public bool maintained {
        get {
            return currentMaintainFrames == -1 || currentMaintainFrames > 0;
        }
    }
}
