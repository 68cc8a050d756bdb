/*
 * Builds the Shallows' scenes at runtime and tests resting at, leaving and teleporting between
 * moon snail shells, the loading screen's area map, fishing, and debug tools. InShallows.Load
 * builds the player, loads Player_Main, starts the saved level through StartScreen.Load and
 * activates the first shell. Its sceneLoaded handler builds each level manager scene's objects as
 * it loads. The test classes then act through the shell menu, the teleport panel, the Rewired pads
 * and the debug panel, advancing the loop in 0.02 s frames and checking that PlayerRig.exceptions
 * stayed empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The Shallows as the player reaches it from the title's Continue: the player in Player_Main, and the level manager
// scenes as they hold their managers, world points and moon snail shells (the Shallows' second is the moon snail's
// own) at the places their level data was baked from, each with its section's loading zone. The GUIManager prefab
// holds the shell's menu. The player has activated the Shallows' first shell.
static class InShallows
{
    public static Player Load()
    {
        var player = PlayerRig.Build();
        player.gameObject.tag = "Player";
        player.stats.flaskCount = new[] { 2, 3 };
        // The handler stays subscribed for the rest of the test, so a level loaded later by a
        // teleport is built too.
        SceneManager.sceneLoaded += (scene, mode) => LevelScene(scene);
        SceneManager.LoadSceneAsync("Player_Main", LoadSceneMode.Additive);
        EngineLoop.Frame(0.02f);
        // Every root of the active scene, the rig built above included, moves into Player_Main so
        // it belongs to that scene.
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            SceneManager.MoveGameObjectToScene(root, SceneManager.GetSceneByName("Player_Main"));
        // The shell menu is in place before the level loads, so it exists when a shell is used.
        GUIManager.instance.MSSMenuManager = ShellMenu();
        StartScreen.Load(false);
        // 150 frames (3 s) let the level's scenes load and the handler build their managers before
        // Shells is read.
        EngineLoop.Frames(150, 0.02f);
        Shells[0].Activate(true);
        EngineLoop.Frames(20, 0.02f);
        return player;
    }

    // A level manager scene's objects, built as it loads.
    public static void LevelScene(Scene scene)
    {
        // The Shallows gets one world point at (0, 1, 0) and two shells; the Expired Grove gets no
        // world point and one shell.
        if (scene.name == "TheShallows_LevelManager") Manager(scene, Level.TheShallows, new[] { Vector3.up }, new Vector3(0, 0, 8), new Vector3(40, 0, 8));
        if (scene.name == "TheExpiredGrove_LevelManager") Manager(scene, Level.TheExpiredGrove, new Vector3[0], new Vector3(20, 0, -20));
    }

    /// <summary>
    /// Reads the first level manager LevelDirector holds, so after a teleport to another level it
    /// returns that level's shells.
    /// </summary>
    public static System.Collections.Generic.List<MoonSnailShell> Shells => LevelDirector.instance.levelManagers[0].moonSnailShells;

    static void Manager(Scene scene, Level level, Vector3[] points, params Vector3[] shells)
    {
        // With the loading scene active, the GameObjects created below, the unparented
        // LoadingZone_0 included, go into it and leave with it when it unloads.
        SceneManager.SetActiveScene(scene);
        var go = new GameObject("LevelManager");
        // Inactive until its zone, points and shells are set, so LevelManager's Awake and OnEnable
        // see them.
        go.SetActive(false);
        var manager = go.AddComponent<LevelManager>();
        manager.level = level;
        var zone = new GameObject("LoadingZone_0");
        zone.AddComponent<MeshRenderer>();
        manager.LoadingZones = new[] { zone.AddComponent<LoadingZone>() };
        manager.LoadingZones[0].loadSections = new int[0];
        foreach (var at in points)
        {
            var point = InLevel.Part(go, "WorldPoint").AddComponent<WorldPoint>();
            point.transform.position = at;
            point.loadingGate = manager.LoadingZones[0];
            manager.worldPoints.Add(point);
        }
        // Index 1 is built as MoonSnailShell_Domain, the moon snail's own shell; the Grove, with a
        // single shell, has none.
        for (int i = 0; i < shells.Length; i++) manager.moonSnailShells.Add(Shell(shells[i], manager.LoadingZones[0], i == 1));
        go.SetActive(true);
    }

    static MoonSnailShell Shell(Vector3 at, LoadingZone zone, bool moonSnails)
    {
        var go = new GameObject("MoonSnailShell");
        go.SetActive(false);
        go.transform.position = at;
        var shell = moonSnails ? go.AddComponent<MoonSnailShell_Domain>() : go.AddComponent<MoonSnailShell>();
        shell.anim = go.AddComponent<Animator>();
        var view = InLevel.Part(go, "View");
        view.AddComponent<Animator>();
        shell.view = view.AddComponent<EntityView>();
        InLevel.Part(view, "Body").AddComponent<MeshRenderer>();
        shell.loadZone = zone;
        Program.Fill(go);
        // The spawn point sits 1 up and 2 back from the shell; the tests compare the player's
        // position with it within 0.5.
        shell.playerSpawnTransform.localPosition = new Vector3(0, 1, -2);
        go.SetActive(true);
        return shell;
    }

    // The shell's menu: its level-up and teleport panels.
    static MSSMenuManager ShellMenu()
    {
        // Parented under the GUIManager so it lives where the prefab holds it.
        var go = InLevel.Part(GUIManager.instance.gameObject, "MSSMenu");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var menu = go.AddComponent<MSSMenuManager>();
        menu.isPersistentWindow = true;
        menu.header = InLevel.Label(go, "Header");
        menu.subheader = InLevel.Label(go, "Subheader");
        menu.levelPanel = Panel<LevelPanel>(go);
        menu.teleportPanel = Panel<TeleportPanel>(go);
        menu.teleportPanel.zoneButtonList = InLevel.Part(menu.teleportPanel.gameObject, "Zones").AddComponent<ButtonList>();
        menu.teleportPanel.mssButtonList = InLevel.Part(menu.teleportPanel.gameObject, "Shells").AddComponent<ButtonList>();
        Program.Fill(menu.teleportPanel.zoneButtonList.gameObject);
        Program.Fill(menu.teleportPanel.mssButtonList.gameObject);
        Program.Fill(go);
        go.SetActive(true);
        return menu;
    }

    static T Panel<T>(GameObject parent) where T : MenuWindow
    {
        // Named after the panel's type, so LevelPanel and TeleportPanel each get their own child
        // of the menu.
        var go = InLevel.Part(parent, typeof(T).Name);
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var panel = go.AddComponent<T>();
        panel.isPersistentWindow = true;
        Program.Fill(go);
        go.SetActive(true);
        return panel;
    }
}

public class ShellTests : GameTest
{
    /// <summary>
    /// Built from the current slot, so it names the file the game writes for the slot
    /// InShallows.Load started.
    /// </summary>
    static string SaveFile => GameManager.persistentDataPath + GameManager.savePaths[GameManager.instance.saveSlot] + "SaveFile_" + GameManager.instance.saveSlot + ".CRAB";

    [Fact]
    public void RestingAtAnActiveShellRefillsSavesAndOpensItsMenu()
    {
        var player = InShallows.Load();
        // Deleted first, so the file's presence afterwards shows that resting wrote it.
        System.IO.File.Delete(SaveFile);
        // A 10-damage hit lowers health while umami and eggs are drained, so each refill can be
        // seen.
        player.RegisterHitEvent(new HitEvent(player, null, 10, Vector3.zero, player.GetCenter(), HITWEIGHT.Default));
        player.umami = 10;
        player.healthyEggCount = 0;
        EngineLoop.Frames(5, 0.02f);
        Assert.True(player.health < player.startingHealth);

        InShallows.Shells[0].Interact();
        // 150 frames (3 s) cover the rest, the save and the menu opening.
        EngineLoop.Frames(150, 0.02f);

        Assert.Equal(player.startingHealth, player.health);
        Assert.Equal(player.stats.startingUmami, player.umami);
        // 2 matches the first entry of the flaskCount set in InShallows.Load.
        Assert.Equal(2, player.healthyEggCount);
        Assert.True(System.IO.File.Exists(SaveFile));
        Assert.True(GUIManager.instance.MSSMenuManager.windowActive);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void WithoutTheForkTheShellGivesItAfterTheFailsafeChatter()
    {
        InShallows.Load();
        // With the fork locked, using the shell first hands it over in dialogue, and the menu
        // waits until that ends.
        CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked = false;
        DialogueTests.DialogueBoxes();

        InShallows.Shells[0].Interact();
        EngineLoop.Frames(150, 0.02f);

        Assert.True(CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked);
        Assert.True(GUIManager.instance.dialogue.playingDialogue);
        Assert.False(GUIManager.instance.MSSMenuManager.windowActive);
        // Confirm is tapped every 30 frames, at most 20 times, until the dialogue stops; only then
        // should the menu open.
        for (int i = 0; i < 20 && GUIManager.instance.dialogue.playingDialogue; i++) { GUIManager.uiInputPlayer.Tap("UIConfirm"); EngineLoop.Frames(30, 0.02f); }
        Assert.True(GUIManager.instance.MSSMenuManager.windowActive);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void LeavingTheShellPutsThePlayerAtItsSpawnAndSaves()
    {
        var player = InShallows.Load();
        var shell = InShallows.Shells[0];
        shell.Interact();
        EngineLoop.Frames(150, 0.02f);
        // Deleted after resting, so a file found later comes from leaving, not from the rest's own
        // save.
        System.IO.File.Delete(SaveFile);

        GUIManager.uiInputPlayer.Tap("UICancel");
        EngineLoop.Frames(150, 0.02f);

        Assert.False(GUIManager.instance.MSSMenuManager.windowActive);
        Assert.True(Vector3.Distance(shell.playerSpawnTransform.position, player.transform.position) < 0.5f, player.transform.position.ToString());
        Assert.False(player.inMoonShell);
        Assert.True(System.IO.File.Exists(SaveFile));
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}

public class TeleportTests : GameTest
{
    /// <summary>
    /// Points the teleport panel at a level; MssButton then chooses that level's shell by index.
    /// </summary>
    static TeleportPanel Panel(TeleportPanel.ZoneSelection zone)
    {
        var panel = GUIManager.instance.MSSMenuManager.teleportPanel;
        panel.currentSelection = zone;
        return panel;
    }

    [Fact]
    public void TeleportTakesThePlayerToAnActiveShellOfTheLevelWithoutActivatingItAgain()
    {
        var player = InShallows.Load();
        var shells = InShallows.Shells;
        // Shell 1 is activated first so the teleport has an active target.
        shells[1].Activate(true);

        Panel(TeleportPanel.ZoneSelection.TheShallows).MssButton(1);
        EngineLoop.Frames(250, 0.02f);

        // The moon snail's shell is on: the player is not held through its five-second activation again.
        Assert.True(Vector3.Distance(shells[1].playerSpawnTransform.position, player.transform.position) < 0.5f, player.transform.position.ToString());
        // mssIndex records the shell the player now stands at.
        Assert.Equal(1, CrabFile.current.locationData.mssIndex);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void TeleportToAShellOfAnotherLevelLoadsThatLevelAndPutsThePlayerAtIt()
    {
        var player = InShallows.Load();

        Panel(TeleportPanel.ZoneSelection.TheExpiredGrove).MssButton(0);
        EngineLoop.Frames(300, 0.02f);

        Assert.Equal(Level.TheExpiredGrove, LevelDirector.instance.loadedLevel);
        // Leaving the Shallows unloads its level manager scene.
        Assert.False(SceneManager.GetSceneByName("TheShallows_LevelManager").isLoaded);
        Assert.True(SceneManager.GetSceneByName("2_TheExpiredGrove_Game_0").isLoaded);
        // Shells now reads the Grove's manager, whose only shell stands at (20, 0, -20).
        var shell = InShallows.Shells[0];
        Assert.True(Vector3.Distance(shell.playerSpawnTransform.position, player.transform.position) < 0.5f, player.transform.position.ToString());
        Assert.Equal(Level.TheExpiredGrove, CrabFile.current.locationData.currentLevel);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}

public class AreaMapTests : GameTest
{
    // The illustrated loading screen's map of the saved place: the Shallows' page with its corners, two shell icons.
    static void LoaderMap()
    {
        var loader = GUIManager.instance.blackFadeLoaderIllustrated;
        var view = InLevel.Part(loader.gameObject, "MapView");
        view.AddComponent<RectTransform>();
        var go = InLevel.Part(view, "AreaMap");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        var map = loader.areaMap = go.AddComponent<AreaMap>();
        map.mapFromCrabfile = true;
        map.pagurusIcon = InLevel.Part(go, "Pagurus").AddComponent<MapBossIcon>();
        Program.Fill(map.pagurusIcon.gameObject);
        Program.Fill(go);
        // One icon per Shallows shell; an icon should show only once its shell is active.
        map.mssIcons = new[] { Rect(go, "MSS_0"), Rect(go, "MSS_1") };
        var page = new AreaMapDataSet { level = Level.TheShallows, bgTransform = Rect(go, "Background"), mapTransform = Rect(go, "Map") };
        page.areaMapBottomLeft = Rect(page.bgTransform.gameObject, "BottomLeft");
        page.areaMapBottomLeft.anchoredPosition = new Vector2(-200, -200);
        page.areaMapTopRight = Rect(page.bgTransform.gameObject, "TopRight");
        page.areaMapTopRight.anchoredPosition = new Vector2(200, 200);
        page.mapTransform.gameObject.AddComponent<UnityEngine.UI.Image>();
        map.areaMapDataSets = new[] { page };
        go.SetActive(true);
    }

    static RectTransform Rect(GameObject parent, string name) => InLevel.Part(parent, name).AddComponent<RectTransform>();

    /// <summary>
    /// The newest entry of AreaMap.areaMaps, the map the latest loading screen built.
    /// </summary>
    static AreaMap Shown => AreaMap.areaMaps[AreaMap.areaMaps.Count - 1];

    [Fact]
    public void LoadingScreenMapShowsTheActivatedShellsAndWhereThePlayerWillBe()
    {
        InShallows.Load();
        LoaderMap();
        var shells = InShallows.Shells;
        var panel = GUIManager.instance.MSSMenuManager.teleportPanel;
        panel.currentSelection = TeleportPanel.ZoneSelection.TheShallows;

        panel.MssButton(0);
        EngineLoop.Frames(5, 0.02f);

        // Shell 0 at (0, 0, 8) of the Shallows' map from (-100, -100) to (100, 100), on a page from (-200, -200) to (200, 200).
        Assert.True(Shown.mssIcons[0].gameObject.activeSelf);
        Assert.False(Shown.mssIcons[1].gameObject.activeSelf);
        // World x 0 maps to 0 and world z 8 to 8 × 200 / 100 = 16, so the icon sits at (0, 16);
        // the player icon matches because the player will arrive at that shell.
        Assert.True(Vector2.Distance(new Vector2(0, 16), Shown.mssIcons[0].anchoredPosition) < 0.01f, Shown.mssIcons[0].anchoredPosition.ToString());
        Assert.True(Vector2.Distance(new Vector2(0, 16), Shown.playerIcon.anchoredPosition) < 0.01f, Shown.playerIcon.anchoredPosition.ToString());

        // 250 frames let the first teleport finish before the second starts.
        EngineLoop.Frames(250, 0.02f);
        shells[1].Activate(true);
        panel.MssButton(1);
        EngineLoop.Frames(5, 0.02f);

        Assert.True(Shown.mssIcons[0].gameObject.activeSelf);
        Assert.True(Shown.mssIcons[1].gameObject.activeSelf);
        // Shell 1 at (40, 0, 8) maps to (80, 16) by the same doubling, and both icons show now
        // that both shells are active.
        Assert.True(Vector2.Distance(new Vector2(80, 16), Shown.playerIcon.anchoredPosition) < 0.01f, Shown.playerIcon.anchoredPosition.ToString());
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}

public class FishingTests : GameTest
{
    /// <summary>
    /// Rewired player 0, the pad these tests press and tilt.
    /// </summary>
    static Rewired.Player Pad => Rewired.ReInput.players.GetPlayer(0);

    // A fish of the level in front of the player, who has learnt fishing and carries hooks, hooked by a thrown spear
    // (the player's spear hits the enemies' layer). The fishing UI's prefab holds the fish on its holder's offset.
    static FishingUI Hook()
    {
        var player = PlayerRig.Build();
        CrabFile.current.unlocks[SkillTreeUnlocks.Fishing].unlocked = true;
        player.barbedHooks = 3;
        player.stats.spearHitMask = 1 | 1 << Enemy.LAYER;
        var fish = InLevel.Enemy(Character.CHARACTERWEIGHT.Small);
        fish.transform.position = new Vector3(0, 1, 8);
        fish.stats.requireFishingGame = true;
        fish.stats.fishingStats = ScriptableObject.CreateInstance<FishingStats>();
        var ui = GUIManager.instance.fishingUI;
        // Rebuilds the prefab's nesting of fish under offset under holder, keeping local positions
        // because worldPositionStays is false.
        ui.fishOffset.SetParent(ui.theFishHolder, false);
        ui.theFish.transform.SetParent(ui.fishOffset, false);
        // 60 frames let the player settle, Throw is held for 10 frames, then the spear is thrown
        // through the view directly.
        EngineLoop.Frames(60, 0.02f);
        Pad.Press("Throw");
        EngineLoop.Frames(10, 0.02f);
        Pad.Release("Throw");
        EngineLoop.Frame(0.02f);
        player.view.ThrowSpear();
        // Up to 60 frames for the spear to reach the fish 8 units ahead and start the fishing
        // game.
        for (int i = 0; i < 60 && !ui.fishingInProgress; i++) EngineLoop.Frame(0.02f);
        Assert.True(ui.fishingInProgress);
        return ui;
    }

    [Fact]
    public void HoldingTheStickAwayFromTheFishLandsIt()
    {
        var ui = Hook();

        for (int i = 0; i < 200 && ui.fishingInProgress; i++)
        {
            // Recomputed every frame because the fish moves; the stick points from the fish toward
            // the UI's centre.
            Vector3 away = (ui.center.position - ui.theFish.transform.position).normalized;
            Pad.SetAxis("CameraHorizontal", away.x);
            Pad.SetAxis("CameraVertical", away.y);
            EngineLoop.Frame(0.02f);
        }

        Assert.True(ui.succeeded);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void LeavingTheStickAloneLosesTheFish()
    {
        var ui = Hook();

        // 200 frames (4 s) without input must be enough for the fish to get away.
        EngineLoop.Frames(200, 0.02f);

        Assert.True(ui.failed);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}

public class DebugToolTests : GameTest, System.IDisposable
{
    // The build settings a test changed are loaded afresh for the next.
    void System.IDisposable.Dispose()
    {
        // The static is cleared so debugMode or enableDevHotkeys set by one test do not carry into
        // the next; then the ordinary teardown runs.
        DebugSettings.settings = null;
        Dispose();
    }

    static DebugSettings.DebugBuildSettings Build => DebugSettings.settings.debugBuildSettings;

    // The GUIManager prefab's god mode readout.
    static void Readout()
    {
        var readout = InLevel.Part(GUIManager.instance.gameObject, "GodmodeReadout");
        GUIManager.instance.godmodeUI = readout.AddComponent<GodmodeReadout>();
        Program.Fill(readout);
    }

    // The GUIManager prefab's pause menu with the debug panel that debug builds add as a tab, opened.
    static DebugPanel PauseMenuWithDebugPanel()
    {
        Readout();
        var menu = GUIManager.instance.pauseMenu = MenuTests.PauseMenu();
        var go = InLevel.Part(menu.gameObject, "DebugPanel");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        menu.debugPanel = go.AddComponent<DebugPanel>();
        Program.Fill(go);
        go.SetActive(true);
        // 60 frames let the scene settle before Pause opens the menu, and three more frames finish
        // opening it.
        EngineLoop.Frames(60, 0.02f);
        GUIManager.uiInputPlayer.Tap("Pause");
        EngineLoop.Frames(3, 0.02f);
        return menu.debugPanel;
    }

    [Fact]
    public void DebugPanelGivesEveryItemHealsAndMakesThePlayerUnhurtable()
    {
        var player = PlayerRig.Build();
        // With debugMode on, the debug panel should appear among the pause menu's tabs.
        Build.debugMode = true;
        GUIManager.instance.tutorialPopupMini = InLevel.TutorialPopupPrefab();
        player.RegisterHitEvent(new HitEvent(player, null, 10, Vector3.zero, player.GetCenter(), HITWEIGHT.Default));
        var panel = PauseMenuWithDebugPanel();
        Assert.Contains(panel, GUIManager.instance.pauseMenu.tabs);

        panel.GiveAllItems();
        panel.HealPlayer();
        panel.ToggleGodMode();
        EngineLoop.Frames(60, 0.02f);
        // A second 10-damage hit after god mode is on: health still at startingHealth shows it did
        // no harm, since HealPlayer had restored it.
        player.RegisterHitEvent(new HitEvent(player, null, 10, Vector3.zero, player.GetCenter(), HITWEIGHT.Default));
        EngineLoop.Frames(10, 0.02f);

        Assert.Equal(99, CrabFile.current.inventoryData["StainlessRelic"].amount);
        Assert.Equal(7, CrabFile.current.inventoryData["LurePouch"].amount);
        Assert.Equal(player.startingHealth, player.health);
        Assert.True(GameManager.instance.IsGodMode());
        Assert.False(GUIManager.instance.pauseMenu.windowActive);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void ShippedSettingsLeaveTheDebugPanelOutOfThePauseMenu()
    {
        PlayerRig.Build();

        // debugMode is left at the shipped setting, so the menu opens without the panel among its
        // tabs.
        var panel = PauseMenuWithDebugPanel();

        Assert.True(GUIManager.instance.pauseMenu.windowActive);
        Assert.DoesNotContain(panel, GUIManager.instance.pauseMenu.tabs);
    }

    [Fact]
    public void DevHotkeyGTogglesGodModeOnlyWhereTheSettingsEnableHotkeys()
    {
        PlayerRig.Build();
        Readout();
        EngineLoop.Frames(10, 0.02f);

        // G is ignored while enableDevHotkeys is off; once it is on, G turns god mode on and shows
        // the readout's header.
        Input.Tap(KeyCode.G);
        EngineLoop.Frames(2, 0.02f);
        Assert.False(GameManager.instance.IsGodMode());

        Build.enableDevHotkeys = true;
        Input.Tap(KeyCode.G);
        EngineLoop.Frames(2, 0.02f);

        Assert.True(GameManager.instance.IsGodMode());
        Assert.True(GUIManager.instance.godmodeUI.header.gameObject.activeSelf);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}
