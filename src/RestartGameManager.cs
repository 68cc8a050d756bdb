/*
 * Keeps one persistent object that instantiates the game and UI manager prefabs when they are
 * missing, and runs the return-to-title flow. ReturnToTitle reports a session-ended event, stops
 * audio, autosaves (setting the spawn to the active respawn point when there is one), resets
 * static state and hands RestartGameRoutine to the GUI loader. That routine loads the Title scene,
 * unloads the levels, clears the active save file and reinitialises the managers before the start
 * screen runs Init.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using PelbeLia;
using NaughtyAttributes;


public class RestartGameManager : MonoBehaviour
{
    public GameObject gameManagerPrefab;
    public GameObject uiManagerPrefab;

    private static RestartGameManager _instance;

    [Button()]
    public void Init()
    {
        DontDestroyOnLoad(gameObject);
        if (GameManager.instance == null)
        {
            Instantiate(gameManagerPrefab);
        }

        if (GUIManager.instance == null)
        {
            Instantiate(uiManagerPrefab);
        }
    }

    [Button()]
    public static void ResetManagers()
    {
        // Called after the active save file is cleared; reinitialises GameManager in two phases,
        // with the GUI initialised between them.
        GameManager.instance.AwakeInit();
        GUIManager.instance.Init();
        GameManager.instance.StartInit();
    }

    public static RestartGameManager instance
    {
        get
        {
            if (_instance == null)
            {
                // Found in the loaded scenes on first access and cached; the setter lets Awake
                // claim the slot.
                _instance = FindObjectOfType<RestartGameManager>();
            }

            return _instance;
        }
        set { _instance = value; }
    }

    void Awake()
    {
        // The first copy claims the static, and any later copy destroys its own object.
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this.gameObject);

        Init();
    }

    public static IEnumerator RestartGameRoutine()
    {
        //Skip Crab Waker audio
        if (DialogueManager.instance)
            DialogueManager.instance.SkipVO();
        GUIManager.instance.hurtBorder.SetBool("LowHealth", false);
        GameManager.instance.sessionStarted = false;

        var op = SceneManager.LoadSceneAsync("Title");

        // Waits only if the load has not already finished.
        if (!op.isDone)
        {
            yield return new WaitUntil(() => op.isDone);
        }

        // Levels are unloaded after Title has loaded, and one more frame passes before the
        // managers reset.
        yield return LevelDirector.instance.UnloadAll();
        yield return null;

        GameManager.instance.activeCrabfile = null;
        ResetManagers();

        //nukes UserSettings, hence the false
        UserSettings.ApplySettings(false);
        StartScreen.instance.Init();
    }


    public static void ReturnToTitle()
    {
        try
        {
            // The analytics call sits in a try block, so an exception, such as one from a missing
            // current save, is written out and the rest of the teardown still runs.
            var additionalParams = new Dictionary<string, object>
            {
                {
                    "levelWhenPlaySessionEnded", CrabFile.current.locationData.currentLevel.ToString()
                },
                { "playtimePlaySessionEnded", System.TimeSpan.FromSeconds(GameManager.instance.sessionTime).TotalMinutes }
            };
            GameManager.TrackEvent("playSessionEnded", additionalParams);
        }
        catch (System.Exception e)
        {
            System.Console.WriteLine(e);
        }
        GameManager.instance.PauseSessionTimer();
        Teltavex.LogError("Returning to title!!");
        ShopButtonList.generatedData = new Dictionary<string, ShopData>();
        GameManager.events.TriggerReturnToTitle();
        AudioManager.StopAllMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        AudioManager.StopAmbience(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        AudioManager.StopAllLoops();
        // With an active respawn point, the save is set to spawn at that point's position and
        // facing with useMoonJellyport and is autosaved with false. Otherwise the autosave
        // argument is true only when no bosses are active.
        if (RespawnSpawnPoint.activePoint)
        {
            CrabFile.current.locationData.useMoonJellyport = true;
            CrabFile.current.locationData.SetSpawnIn(PlayerLocationData.SpawnIn.AnyPos);
            CrabFile.current.locationData.spawnPos = RespawnSpawnPoint.activePoint.transform.position;
            CrabFile.current.locationData.spawnFDir = RespawnSpawnPoint.activePoint.transform.forward;
            GameManager.instance.AutoSave(false);
        }
        else
        {
            GameManager.instance.AutoSave(Boss.currentActiveBosses.Count <= 0);
        }

        HUDManager.teleportedToBossAlready = false;

        GUIManager.instance.hurtBorder.SetBool("LowHealth", false);
        GameManager.instance.startLevelLoad = false;
        AreaZone.Reset();
        // Static stowaway and zone state is cleared before the title load begins.
        PassengerManager.ResetStowaway();
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoaderText,
            RestartGameRoutine());
    }
}
