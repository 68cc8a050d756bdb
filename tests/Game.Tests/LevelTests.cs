/*
 * Level tests that move a PlayerRig-built player through triggers, then check what the save data
 * in CrabFile.current and the loaded scenes record. Sections and Manager describe a three-section
 * level and register it with the LevelDirector before the manager starts. Zone, Shell, MoonJelly,
 * Prompt and the inline objects are the triggers and interactables that a level scene holds.
 * WalkInto moves the player into a trigger and runs physics frames so that its OnTriggerEnter
 * fires. Each test ends by checking that PlayerRig collected no exceptions during the frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    // A level of three sections in a row, each an art scene and a gameplay scene.
    static LevelData Sections()
    {
        // Section i loads Art_i and Game_i, and the alternate scenes are empty strings. For
        // example, section 1 is Art_1 and Game_1.
        var data = ScriptableObject.CreateInstance<LevelData>();
        data.levelManagerSceneName = "Test_LevelManager";
        data.sections = new List<LevelData.SectionData>();
        for (int i = 0; i < 3; i++)
            data.sections.Add(new LevelData.SectionData { name = "Section_" + i, artScene = "Art_" + i, gameScene = "Game_" + i, altArtScene = "", altGameScene = "" });
        return data;
    }

    // The level manager scene's manager, registered with the player's level director.
    static LevelManager Manager(Level level, LevelData data)
    {
        // The level data goes to the director before the manager's object is activated, so the
        // manager's start-up finds it. LoadingZones is an empty array rather than null.
        LevelDirector.instance.currentLevelData = data;
        var go = new GameObject("LevelManager");
        go.SetActive(false);
        var manager = go.AddComponent<LevelManager>();
        manager.level = level;
        manager.LoadingZones = new LoadingZone[0];
        go.SetActive(true);
        return manager;
    }

    // A section's loading trigger, as the level manager scene holds it.
    static LoadingZone Zone(float x, int section, params int[] neighbours)
    {
        // Each zone is a 10-unit trigger cube centred at x, and loadSections lists the sections
        // loaded alongside it. Zones placed 30 units apart do not overlap, so the player is inside
        // only one at a time.
        var go = new GameObject("LoadingZone_" + section);
        go.AddComponent<MeshRenderer>();
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(10, 10, 10);
        go.transform.position = new Vector3(x, 0, 0);
        var zone = go.AddComponent<LoadingZone>();
        zone.sectionIndex = section;
        zone.loadSections = neighbours;
        return zone;
    }

    // The player, tagged as its prefab is, so the level's triggers know it.
    static Player Player()
    {
        // The Player tag is set after the rig is built, and three frames then let the player
        // start.
        var player = PlayerRig.Build();
        player.gameObject.tag = "Player";
        EngineLoop.Frames(3, 0.02f);
        return player;
    }

    // The player steps into a trigger's volume; the physics frames send its OnTriggerEnter.
    static void WalkInto(Player player, Component zone)
    {
        // Both the rigidbody and the transform are moved, so the body and its transform agree at
        // the new spot. One unit up is still inside the 10-unit box, and 20 frames give the
        // trigger time to fire.
        player.rb.position = player.transform.position = zone.transform.position + Vector3.up;
        EngineLoop.Frames(20, 0.02f);
    }

    [Fact]
    public void WalkingIntoTheNextSectionLoadsOnlyItsNewNeighbourAndDropsTheOneLeftBehind()
    {
        var player = Player();
        Manager(Level.TheShallows, Sections());
        var first = Zone(0, 0, 1);
        var middle = Zone(30, 1, 0, 2);
        var last = Zone(60, 2, 1);
        var loads = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loads.Add(scene.name);

        // Entering section 0 is expected to load its neighbour, section 1, first and then its own
        // scenes, with art before game in each pair.
        WalkInto(player, first);
        Assert.Equal(new[] { "Art_1", "Game_1", "Art_0", "Game_0" }, loads);

        loads.Clear();
        // Section 1's neighbours are 0 and 2, and only 2 is new, so only its scenes load. The save
        // then records 1 as active and 0 and 2 as extra.
        WalkInto(player, middle);
        Assert.Equal(new[] { "Art_2", "Game_2" }, loads);
        Assert.Equal(1, CrabFile.current.locationData.activeSection);
        Assert.Equal(new[] { 0, 2 }, CrabFile.current.locationData.extraSections);

        loads.Clear();
        // Section 2's only neighbour is 1, so nothing new loads. Section 0 is expected to be
        // unloaded, while 1 and 2 stay loaded.
        WalkInto(player, last);
        Assert.Empty(loads);
        Assert.False(SceneManager.GetSceneByName("Art_0").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Game_0").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Game_1").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Game_2").isLoaded);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void WorldPointCheckpointMakesThePlayerRespawnThereInThisLevel()
    {
        var player = Player();
        Manager(Level.TheExpiredGrove, Sections());
        var go = new GameObject("Checkpoint");
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(10, 10, 10);
        go.transform.position = new Vector3(30, 0, 0);
        var checkpoint = go.AddComponent<WorldPointCheckpointTriggerZone>();
        // Entering is expected to record world point 2 of the manager's level, TheExpiredGrove, as
        // the spawn, with the spawn kind WorldPoint.
        checkpoint.worldPoint = 2;
        checkpoint.eventOnEnter = new UnityEvent();

        WalkInto(player, go.transform);

        var location = CrabFile.current.locationData;
        Assert.Equal(PlayerLocationData.SpawnIn.WorldPoint, location.spawnIn);
        Assert.Equal(Level.TheExpiredGrove, location.currentLevel);
        Assert.Equal(2, location.worldIndex);
        Assert.Empty(PlayerRig.exceptions);
    }

    // A moon snail shell of the Shallows as the level holds it: animator, view, the collider of its closed form, the
    // cutscene camera's spot; the level manager gives it its collectable.
    static MoonSnailShell Shell()
    {
        // The shell is built inactive until every field is set. Its collectable is loaded here
        // directly, and the test later looks for it in the inventory.
        var go = new GameObject("MoonSnailShell");
        go.SetActive(false);
        go.transform.position = new Vector3(0, 0, 8);
        var shell = go.AddComponent<MoonSnailShell>();
        shell.anim = go.AddComponent<Animator>();
        var view = InLevel.Part(go, "View");
        view.AddComponent<Animator>();
        shell.view = view.AddComponent<EntityView>();
        shell.inactiveCollider = InLevel.Part(go, "InactiveCollider");
        shell.cutsceneCameraTransform = InLevel.Part(go, "CutsceneCamera").transform;
        shell.triggerAfterActivation = new UnityEvent();
        shell.mssCollectable = Resources.Load<MSSCollectable>("Data/Inventory/InventoryDatas/MSS_TheShallows_0");
        go.SetActive(true);
        return shell;
    }

    [Fact]
    public void TouchingAnInactiveMoonSnailShellSavesAndMakesItTheSpawnPoint()
    {
        Player();
        var shell = Shell();
        EngineLoop.Frames(3, 0.02f);
        int slot = GameManager.instance.saveSlot;
        // The save path joins GameManager.persistentDataPath, the slot's savePaths entry and
        // SaveFile_<slot>.CRAB. The file is checked as absent first, so finding it later shows
        // that Interact wrote it.
        string save = GameManager.persistentDataPath + GameManager.savePaths[slot] + "SaveFile_" + slot + ".CRAB";
        Assert.False(System.IO.File.Exists(save));

        // Interacting is expected to start a cutscene, save, add the collectable and make this
        // shell the spawn point: index 0 in TheShallows. It should also hide the closed form's
        // collider.
        shell.Interact();
        EngineLoop.Frames(20, 0.02f);

        Assert.True(CameraController.instance.inCutscene);
        Assert.True(System.IO.File.Exists(save));
        var location = CrabFile.current.locationData;
        Assert.True(CrabFile.current.inventoryData.HasItem(shell.mssCollectable));
        Assert.Equal(PlayerLocationData.SpawnIn.MSS, location.spawnIn);
        Assert.Equal(Level.TheShallows, location.currentLevel);
        Assert.Equal(0, location.mssIndex);
        Assert.Equal(Level.TheShallows, location.lastActivatedMSSLevel);
        Assert.False(shell.inactiveCollider.activeSelf);

        // The cutscene is expected to end within 400 frames, which is 8 s at 0.02 s a frame.
        EngineLoop.Frames(400, 0.02f);
        Assert.False(CameraController.instance.inCutscene);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void LevelGateTakesThePlayerToTheWorldPointOfTheNextLevel()
    {
        var player = Player();
        var director = LevelDirector.instance;
        // The player's root objects are moved into an additively loaded Player_Main scene, so they
        // are not lost when the level's scenes unload. Making Test_LevelManager the active scene
        // puts the objects created after it into that scene, which the gate later unloads.
        var playerMain = SceneManager.LoadSceneAsync("Player_Main", LoadSceneMode.Additive);
        EngineLoop.Frame(0.02f);
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            SceneManager.MoveGameObjectToScene(root, SceneManager.GetSceneByName("Player_Main"));
        SceneManager.LoadSceneAsync("Test_LevelManager", LoadSceneMode.Additive);
        EngineLoop.Frame(0.02f);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Test_LevelManager"));
        Manager(Level.TheShallows, Sections());
        Zone(0, 0, 1);
        var gateObject = new GameObject("LevelChangeGate");
        var box = gateObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(10, 10, 10);
        gateObject.transform.position = new Vector3(30, 0, 0);
        var gate = gateObject.AddComponent<LevelChangeGate>();
        gate.dest = Level.TheExpiredGrove;
        gate.worldIndex = 1;
        EngineLoop.Frames(20, 0.02f);
        // Art_0 being loaded shows that zone 0 has taken effect before the player is sent to the
        // gate.
        Assert.True(SceneManager.GetSceneByName("Art_0").isLoaded);

        // The grove's level manager scene holds its manager with two world points, each with its section's loading zone.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Only the grove's level manager scene is populated. Making it active puts the new
            // manager, world points and zones into that scene.
            if (scene.name != "TheExpiredGrove_LevelManager") return;
            SceneManager.SetActiveScene(scene);
            var go = new GameObject("LevelManager");
            go.SetActive(false);
            var manager = go.AddComponent<LevelManager>();
            manager.level = Level.TheExpiredGrove;
            manager.LoadingZones = new LoadingZone[0];
            for (int i = 0; i < 2; i++)
            {
                var point = new GameObject("WorldPoint_" + i).AddComponent<WorldPoint>();
                // World point i stands at x = -40·i, so point 1 is at (-40, 1, 20), where the
                // gate's worldIndex of 1 should place the player. Each point's loading zone covers
                // section 0 with no neighbours.
                point.transform.position = new Vector3(-40 * i, 1, 20);
                point.loadingGate = Zone(-40 * i, 0);
                manager.worldPoints.Add(point);
            }
            go.SetActive(true);
        };

        WalkInto(player, gate);
        // 300 frames (6 s) are expected to cover unloading the Shallows scenes and loading the
        // grove's art and game scenes named in the asserts.
        EngineLoop.Frames(300, 0.02f);

        Assert.Equal(Level.TheExpiredGrove, director.loadedLevel);
        Assert.False(SceneManager.GetSceneByName("Test_LevelManager").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Art_0").isLoaded);
        Assert.True(SceneManager.GetSceneByName("TheExpiredGrove_Art_0").isLoaded);
        Assert.True(SceneManager.GetSceneByName("2_TheExpiredGrove_Game_0").isLoaded);
        Assert.False(director.isLoading);
        Assert.Equal(Level.TheExpiredGrove, CrabFile.current.locationData.currentLevel);
        Assert.True(Vector3.Distance(new Vector3(-40, 1, 20), player.transform.position) < 1, player.transform.position.ToString());
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    // A yes/no prompt prefab.
    static YesNoMenuWindow Prompt()
    {
        var go = new GameObject("Prompt");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var prompt = go.AddComponent<YesNoMenuWindow>();
        InLevel.Serialized(prompt, "prompt", InLevel.Part(go, "Text").AddComponent<TMPro.TextMeshProUGUI>());
        Program.Fill(go);
        // The prompt is made a prefab so that the respawn point and the no-return zone each get
        // their own copy. It is built inactive, so the prompt text field is set before its
        // start-up runs.
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        return prompt;
    }

    // A moon jelly respawn point with its zone around it and its prompt.
    static RespawnSpawnPoint MoonJelly(Vector3 position)
    {
        // The respawn zone is a separate 10-unit trigger at the same spot that refers back to the
        // point. Walking into it is expected to make the point the active one.
        var point = new GameObject("MoonJelly").AddComponent<RespawnSpawnPoint>();
        point.transform.position = position;
        point.useMoonJelly = true;
        point.prompt = Prompt();
        var zone = new GameObject("RespawnZone");
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(10, 10, 10);
        zone.transform.position = position;
        zone.AddComponent<RespawnZone>().respawnPoint = point;
        return point;
    }

    [Fact]
    public void PlayerWhoDiesAfterPassingAMoonJellyIsAskedAndRespawnsThereOnYes()
    {
        var player = Player();
        var jelly = MoonJelly(new Vector3(-30, 1, 0));
        EngineLoop.Frames(3, 0.02f);
        WalkInto(player, jelly);
        Assert.Equal(jelly, RespawnSpawnPoint.activePoint);

        // The player prefab's ragdoll and loose fork, which take over the body on death.
        var view = (PlayerView)player.view;
        var ragdoll = InLevel.Part(view.gameObject, "Ragdoll");
        ragdoll.SetActive(false);
        view.ragdoll = ragdoll.AddComponent<Ragdoll>();
        view.ragdoll.center = ragdoll.transform;
        InLevel.Part(ragdoll, "Body").AddComponent<SkinnedMeshRenderer>();
        view.fork = InLevel.Part(view.gameObject, "Fork").AddComponent<Rigidbody>();
        view.fork.gameObject.AddComponent<SphereCollider>();
        // Dying with no hit, followed by 400 frames (8 s), is expected to leave the yes/no prompt
        // on top of the window stack.
        player.Die(null);
        EngineLoop.Frames(400, 0.02f);
        var prompt = Assert.IsType<YesNoMenuWindow>(GUIManager.instance.windowOnTop);

        // Answering yes is expected to set a moon jelly port spawn at the jelly's exact position,
        // with the spawn kind AnyPos.
        prompt.Yes();

        var location = CrabFile.current.locationData;
        Assert.True(location.useMoonJellyport);
        Assert.Equal(PlayerLocationData.SpawnIn.AnyPos, location.spawnIn);
        Assert.Equal(jelly.transform.position, location.spawnPos);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void PointOfNoReturnSavesAsksAndSendsThePlayerBackOnNo()
    {
        var player = Player();
        var go = new GameObject("PointOfNoReturn");
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(10, 10, 10);
        go.transform.position = new Vector3(30, 0, 0);
        var zone = go.AddComponent<PointOfNoReturn>();
        zone.eventOnEnter = new UnityEvent();
        zone.yesNoWindowPrefab = Prompt();
        zone.resetPlayerPosition = new GameObject("Back").transform;
        zone.resetPlayerPosition.position = new Vector3(10, 1, 0);
        int slot = GameManager.instance.saveSlot;
        string save = GameManager.persistentDataPath + GameManager.savePaths[slot] + "SaveFile_" + slot + ".CRAB";

        // Entering the zone is expected to save, open the prompt on top and deactivate the zone's
        // own object.
        WalkInto(player, go.transform);

        Assert.True(System.IO.File.Exists(save));
        var prompt = Assert.IsType<YesNoMenuWindow>(GUIManager.instance.windowOnTop);
        Assert.False(go.activeSelf);

        // Answering no is expected, within five frames, to put the player at the reset point,
        // leave the point-of-no-return progress locked and reactivate the zone.
        prompt.No();
        EngineLoop.Frames(5, 0.02f);

        Assert.Equal(new Vector3(10, 1, 0), player.transform.position);
        Assert.False(CrabFile.current.progressData[ProgressData.TrashIslandProgress.PointOfNoReturnActive].unlocked);
        Assert.True(go.activeSelf);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}
