/*
 * Tests of the GUIManager's window stack and loading screen, each against a GUIManager that the
 * constructor builds and starts with one frame. Window makes either a prefab for SpawnWindow or a
 * persistent live window that hides the others while it is open. The window tests open, cancel and
 * close windows and then check which one is on top and whose canvas is enabled. The load test also
 * starts a GameManager, then runs frames until the loader has run the given routine, stopped
 * loading and removed itself. Inspector sets fields by name through reflection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class GUIManagerTests : GameTest
{
    readonly GUIManager gui;

    /// <summary>
    /// Builds the parts the GUIManager reads by field: the event system on its own object, the
    /// dialogue canvas on a child, and a separate window container. One 0.02 s frame then lets its
    /// start-up run before any test calls it.
    /// </summary>
    public GUIManagerTests()
    {
        var go = new GameObject("GUIManager");
        gui = go.AddComponent<GUIManager>();
        gui.eventSystem = go.AddComponent<EventSystem>();
        var dialogue = new GameObject("Dialogue");
        dialogue.transform.SetParent(go.transform, false);
        gui.dialogue = dialogue.AddComponent<DialogueManager>();
        gui.dialogue.canvas = dialogue.AddComponent<Canvas>();
        gui.windowContainer = new GameObject("Windows").transform;
        EngineLoop.Frame(0.02f);
    }

    /// <summary>
    /// A non-persistent window is made a prefab so that SpawnWindow can instantiate it. A
    /// persistent one stays a scene object that the test opens itself. The object is inactive while
    /// its parts are added, so its Awake and OnEnable run only once isPersistentWindow is set.
    /// </summary>
    static MenuWindow Window(string name, bool persistent)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var window = go.AddComponent<MenuWindow>();
        window.isPersistentWindow = persistent;
        window.hideOtherWindowsWhileOpen = persistent;
        if (!persistent) EngineLoop.MakePrefab(go);
        go.SetActive(true);
        return window;
    }

    [Fact]
    public void SpawnedWindowOpensOnTopAndClosingRemovesIt()
    {
        // Three frames give the spawned window time to open before it is checked as active and on
        // top.
        var window = gui.SpawnWindow(Window("Options", false));
        EngineLoop.Frames(3, 0.02f);
        Assert.True(window.windowActive);
        Assert.Same(window, gui.windowOnTop);
        Assert.True(gui.windowOpen);

        window.Close();
        EngineLoop.Frames(3, 0.02f);

        // Unity's overloaded == is true here once the closed window's object has been destroyed,
        // though the C# reference still exists.
        Assert.True(window == null);
        Assert.False(gui.windowOpen);
        Assert.Null(gui.windowOnTop);
    }

    [Fact]
    public void CancelClosesOnlyTheTopWindowAndShowsTheOneBeneath()
    {
        var below = gui.SpawnWindow(Window("Map", false));
        // The persistent popup hides other windows while it is open, so the map window's canvas is
        // expected to be disabled beneath it.
        var popup = Window("Popup", true);
        popup.Open();
        EngineLoop.Frames(3, 0.02f);
        Assert.False(below.canvas.enabled);

        // A single cancel tap is expected to close only the popup, which is deactivated rather
        // than destroyed. The map then returns to the top with its canvas enabled again.
        GUIManager.uiInputPlayer.Tap("UICancel");
        EngineLoop.Frames(3, 0.02f);

        Assert.False(popup.gameObject.activeSelf);
        Assert.Same(below, gui.windowOnTop);
        Assert.True(below.canvas.enabled);
    }

    static LoadingScreen LoaderPrefab()
    {
        var go = new GameObject("BlackFadeLoader");
        new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(go.transform, false);
        var loader = go.AddComponent<LoadingScreen>();
        // Both yield times are 1, and the frame counts below are sized around them. At 0.02 s a
        // frame, 60 frames is 1.2 s, and the next 40 bring the total to 2 s.
        loader.loadStartYieldTime = 1;
        loader.loadEndYieldTime = 1;
        EngineLoop.MakePrefab(go);
        return loader;
    }

    [Fact]
    public void LoadRunsItsRoutineBehindTheFadeAndThenStopsLoading()
    {
        // Load needs the dialogue's story asset, which is set by name, and a running GameManager.
        // The GameManager's object stays inactive until its collections are assigned, so its
        // start-up sees them.
        Inspector.Set(gui.dialogue, "inkJSONAsset", Resources.Load<TextAsset>("Dialogue/MainStory"));
        var gm = new GameObject("GameManager");
        gm.SetActive(false);
        var manager = gm.AddComponent<GameManager>();
        gm.AddComponent<EventManager>();
        gm.AddComponent<PassengerManager>();
        manager.mssCollection = Resources.Load<MSSCollection>("Data/MSSCollection");
        manager.assetCollection = Resources.Load<AssetListCollection>("Data/AssetListCollection");
        gm.SetActive(true);
        EngineLoop.Frame(0.02f);
        var loader = LoaderPrefab();
        int steps = 0;
        bool covered = false;
        // Records whether the loader's canvas is enabled when the routine starts, and counts two
        // steps around one yield, so the test can tell that it ran to its end behind the fade.
        IEnumerator Routine()
        {
            covered = gui.GetComponentInChildren<LoadingScreen>().GetComponentInChildren<Canvas>().enabled;
            steps++;
            yield return null;
            steps++;
        }

        // After one frame loading has begun, but the routine has not yet taken a step.
        gui.Load(loader, Routine());
        EngineLoop.Frame(0.02f);
        Assert.True(gui.IsLoading());
        Assert.Equal(0, steps);

        // The routine is expected to finish within these 60 frames while loading continues.
        // Loading ends within the next 40 frames, and the loader object is only gone after 60
        // more.
        EngineLoop.Frames(60, 0.02f);
        Assert.Equal(2, steps);
        Assert.True(covered);
        Assert.True(gui.IsLoading());

        EngineLoop.Frames(40, 0.02f);
        Assert.False(gui.IsLoading());
        Assert.NotNull(gui.GetComponentInChildren<LoadingScreen>());

        EngineLoop.Frames(60, 0.02f);
        Assert.Null(gui.GetComponentInChildren<LoadingScreen>());
    }
}

static class Inspector
{
    /// <summary>
    /// Walks from the object's own type up through its base types until a field of that name is
    /// found, public or not, so fields declared on a parent class can be set. A name found on no
    /// type leaves info null, and SetValue then throws a NullReferenceException.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        System.Reflection.FieldInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        info.SetValue(target, value);
    }
}
