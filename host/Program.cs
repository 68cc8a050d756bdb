// The start: does the engine's part for the game. It builds what the boot scene and its prefabs would hold, runs
// the frame loop and prints the log; a line on standard input presses that input action for one frame.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
        Start();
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

    // The boot scene and its first frames, then the pretitle's end: in the engine its animation event loads the title.
    public static void Start()
    {
        Boot();
        EngineLoop.Frames(5, 0.02f);
        Pretitle.instance.GoToTitle();
        EngineLoop.Frame();
    }

    // The boot scene: Pretitle and RestartGameManager, whose prefabs hold the GameManager and the GUIManager.
    public static void Boot()
    {
        var gameManagerPrefab = new GameObject("GameManager");
        EngineLoop.MakePrefab(gameManagerPrefab);
        var gameManager = gameManagerPrefab.AddComponent<GameManager>();
        gameManagerPrefab.AddComponent<EventManager>();
        gameManagerPrefab.AddComponent<PassengerManager>().activeStowaways.AddRange(new StowawayCollectable[3]);
        gameManagerPrefab.AddComponent<GameManagerLateUpdater>();
        gameManagerPrefab.AddComponent<LevelDirector>().playerMain = "Player_Main";
        gameManager.mssCollection = Resources.Load<MSSCollection>("Data/MSSCollection");
        gameManager.assetCollection = Resources.Load<AssetListCollection>("Data/AssetListCollection");
        gameManager.credits = Credits();

        var uiManagerPrefab = new GameObject("GUIManager");
        EngineLoop.MakePrefab(uiManagerPrefab);
        var gui = uiManagerPrefab.AddComponent<GUIManager>();
        gui.eventSystem = Child<UnityEngine.EventSystems.EventSystem>(uiManagerPrefab, "EventSystem");
        gui.HUD = Child<HUDManager>(uiManagerPrefab, "HUD");
        gui.dialogue = Child<DialogueManager>(uiManagerPrefab, "Dialogue");
        SetField(gui.dialogue, "inkJSONAsset", Resources.Load<TextAsset>("Dialogue/MainStory"));
        gui.blackFadeLoader = Loader(uiManagerPrefab, "BlackFadeLoader");
        gui.blackFadeLoaderText = Loader(uiManagerPrefab, "BlackFadeLoaderText");
        gui.blackFadeLoaderIllustrated = Loader(uiManagerPrefab, "BlackFadeLoaderIllustrated");
        gui.windowContainer = Child(uiManagerPrefab, "Windows").transform;
        foreach (Transform part in uiManagerPrefab.transform) Fill(part.gameObject);
        Fill(uiManagerPrefab);
        Fill(gameManagerPrefab);

        var boot = new GameObject("Boot");
        boot.SetActive(false);
        var restart = boot.AddComponent<RestartGameManager>();
        restart.gameManagerPrefab = gameManagerPrefab;
        restart.uiManagerPrefab = uiManagerPrefab;
        boot.SetActive(true);
        new GameObject("Pretitle").AddComponent<Pretitle>();
    }

    // The credits prefab: ThanksForPlaying over the CreditsManager's list, spawned from the credits table as the
    // editor's Spawn button leaves it; each kind of entry is a prefab holding a text.
    static GameObject Credits()
    {
        var credits = new GameObject("Credits");
        EngineLoop.MakePrefab(credits);
        credits.AddComponent<ThanksForPlaying>();
        var manager = credits.AddComponent<CreditsManager>();
        manager.creditsListTransform = Child<VerticalLayoutGroup>(credits, "CreditsList").transform;
        manager.creditHeader = Entry("CreditHeader");
        manager.creditSubheader = Entry("CreditSubheader");
        manager.creditExtra = Entry("CreditExtra");
        manager.creditBasic = Entry("CreditBasic");
        manager.creditTitled = Entry("CreditTitled");
        Child<TextMeshProUGUI>(manager.creditTitled, "Role").transform.SetAsFirstSibling();
        Fill(credits);
        manager.Spawn();
        return credits;
    }

    static GameObject Entry(string name)
    {
        var entry = new GameObject(name);
        EngineLoop.MakePrefab(entry);
        Child<TextMeshProUGUI>(entry, "Text").gameObject.AddComponent<LocalizedText>();
        return entry;
    }

    // What saved data gives a script or a data asset: its serialized strings, arrays, lists and plain serializable
    // objects are never null.
    public static void Saved(object target)
    {
        for (var type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type t = field.FieldType;
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.IsNotSerialized || field.IsInitOnly
                    || typeof(UnityEngine.Object).IsAssignableFrom(t) || field.GetValue(target) != null) continue;
                if (t == typeof(string)) field.SetValue(target, "");
                else if (t.IsArray) field.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
                    && (t.IsDefined(typeof(SerializableAttribute), false) || t.IsGenericType)) field.SetValue(target, Activator.CreateInstance(t));
            }
        }
    }

    // A prefab's object: its scripts' saved data, and each of their engine parts (a canvas, a text, an animator, a child
    // object) a child that holds it.
    public static void Fill(GameObject go)
    {
        foreach (var script in go.GetComponents<MonoBehaviour>())
        {
            Saved(script);
            for (var type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type t = field.FieldType;
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.IsNotSerialized
                        || field.GetValue(script) != null) continue;
                    if (t == typeof(GameObject)) field.SetValue(script, Child(go, field.Name));
                    else if (t == typeof(Transform)) field.SetValue(script, Child(go, field.Name).transform);
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(GameObject).Assembly)
                        field.SetValue(script, Child(go, field.Name).AddComponent(t));
                }
            }
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static LoadingScreen Loader(GameObject parent, string name)
    {
        var loader = Child<LoadingScreen>(parent, name);
        loader.gameObject.AddComponent<Animator>();
        Child<Canvas>(loader.gameObject, "Canvas");
        return loader;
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
