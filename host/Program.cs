// The start: does the engine's part for the game. It builds what the boot scene and its prefabs would hold, runs
// the frame loop and prints the log; a line on standard input presses that input action for one frame.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.persistentDataPath = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
        Directory.CreateDirectory(Application.persistentDataPath);
        Debug.Log("persistentDataPath: " + Application.persistentDataPath);

        var typed = new ConcurrentQueue<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) typed.Enqueue(line.Trim());
            typed.Enqueue("quit");
        }) { IsBackground = true };

        EngineLoop.Reset();
        Boot();
        reader.Start();

        while (!EngineLoop.quitRequested)
        {
            while (typed.TryDequeue(out string action))
            {
                if (action == "quit") return 0;
                if (action.Length == 0) continue;
                Rewired.ReInput.players.GetPlayer(0).Tap(action);
                Debug.Log("> " + action);
            }
            EngineLoop.Frame();
            Thread.Sleep(16);
        }
        return 0;
    }

    // The boot scene: Pretitle and RestartGameManager, whose prefabs hold the GameManager and the GUIManager.
    static void Boot()
    {
        var gameManagerPrefab = new GameObject("GameManager");
        EngineLoop.MakePrefab(gameManagerPrefab);
        var gameManager = gameManagerPrefab.AddComponent<GameManager>();
        gameManagerPrefab.AddComponent<EventManager>();
        gameManagerPrefab.AddComponent<PassengerManager>();
        gameManager.mssCollection = Resources.Load<MSSCollection>("Data/MSSCollection");
        gameManager.assetCollection = Resources.Load<AssetListCollection>("Data/AssetListCollection");

        var uiManagerPrefab = new GameObject("GUIManager");
        EngineLoop.MakePrefab(uiManagerPrefab);
        var gui = uiManagerPrefab.AddComponent<GUIManager>();
        gui.eventSystem = Child<UnityEngine.EventSystems.EventSystem>(uiManagerPrefab, "EventSystem");
        gui.HUD = Child<HUDManager>(uiManagerPrefab, "HUD");
        gui.dialogue = Child<DialogueManager>(uiManagerPrefab, "Dialogue");
        SetField(gui.dialogue, "inkJSONAsset", Resources.Load<TextAsset>("Dialogue/MainStory"));
        gui.blackFadeLoader = Child<LoadingScreen>(uiManagerPrefab, "BlackFadeLoader");
        gui.blackFadeLoaderText = Child<LoadingScreen>(uiManagerPrefab, "BlackFadeLoaderText");
        gui.blackFadeLoaderIllustrated = Child<LoadingScreen>(uiManagerPrefab, "BlackFadeLoaderIllustrated");
        gui.windowContainer = new GameObject("Windows").transform;
        gui.windowContainer.SetParent(uiManagerPrefab.transform, false);

        var boot = new GameObject("Boot");
        boot.SetActive(false);
        var restart = boot.AddComponent<RestartGameManager>();
        restart.gameManagerPrefab = gameManagerPrefab;
        restart.uiManagerPrefab = uiManagerPrefab;
        boot.AddComponent<Pretitle>();
        boot.SetActive(true);
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // A serialized field that the prefab would have set.
    static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .SetValue(target, value);
    }
}
