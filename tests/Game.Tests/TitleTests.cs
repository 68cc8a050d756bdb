/*
 * Drives the game from Program.Start through the title screen: the pretitle, credits, deleting
 * save slots, migrating an old save, new game, continue and returning to the title. The
 * constructor hooks sceneLoaded, so each scene that loads gets its test objects built at once, and
 * Title() brings a test to the start window. Saves are written with BootTests before Title() is
 * called, so the save menu reads them when it initialises. Each test then advances the loop in
 * 0.02 s frames and checks scenes, files and player state.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest
{
    // What the scenes a game loads hold, built as each loads: Title its menus, Player_Main the player with the level
    // parts it touches, a level manager scene its manager with its world points and shells.
    public TitleTests()
    {
        PlayerRig.Watch();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // The just-loaded scene is made active so the GameObjects created below land in it,
            // then the previous active scene is restored so the game's own choice is left as it
            // was.
            var was = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            if (scene.name == "Title") TitleScene();
            if (scene.name == "Player_Main") PlayerRig.PlayerMain().gameObject.tag = "Player";
            InShallows.LevelScene(scene);
            SceneManager.SetActiveScene(was);
        };
    }

    // The Title scene: StartScreen with its windows, its menu buttons and the save menu.
    static void TitleScene()
    {
        // Kept inactive while its fields are wired, since Unity defers Awake and OnEnable of
        // components on an inactive object until the SetActive(true) at the end.
        var go = new GameObject("StartScreen");
        go.SetActive(false);
        var title = go.AddComponent<StartScreen>();
        title.startWindow = Window(go, "StartWindow");
        title.optionsWindow = Window(go, "OptionsWindow");
        title.presetWindow = Window(go, "PresetWindow");
        title.savemenu = BootTests.TitleSaveMenu();
        title.saveFileWindow = title.savemenu;
        // Every public ButtonFlag field of StartScreen gets a flag object under the start window
        // named after the field, so new ButtonFlag fields are covered without edits here.
        foreach (var field in typeof(StartScreen).GetFields())
            if (field.FieldType == typeof(ButtonFlag)) field.SetValue(title, OptionsUI.Flag(title.startWindow.gameObject, field.Name));
        title.buttonList = InLevel.Part(title.startWindow.gameObject, "Buttons").AddComponent<ButtonList>();
        title.buttonList.autoDetectListElements = true;
        Program.Fill(go);
        go.SetActive(true);
    }

    // The start, up to the title's menu: the pretitle is skipped.
    static StartScreen Title()
    {
        Program.Start();
        EngineLoop.Frames(3, 0.02f);
        // This tap of Pause is what skips the pretitle; three frames then let the menu come up
        // before StartScreen.instance is read.
        GUIManager.uiInputPlayer.Tap("Pause");
        EngineLoop.Frames(3, 0.02f);
        return StartScreen.instance;
    }

    static MenuWindow Window(GameObject parent, string name)
    {
        var go = InLevel.Part(parent, name);
        go.AddComponent<Canvas>();
        var window = go.AddComponent<MenuWindow>();
        window.isPersistentWindow = true;
        return window;
    }

    [Fact]
    public void StartLoadsTheTitleOnceThePretitleEndsAndLeavesNoPretitle()
    {
        Program.Start();

        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        // Exactly one loaded scene means the pretitle's scene was unloaded rather than kept beside
        // Title.
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.False(Pretitle.preTitleActive);
        Assert.Null(Object.FindObjectOfType<Pretitle>());
        Assert.NotNull(GameManager.instance);
        // Save1 is slot 0's folder, as the save file paths in the deletion test show.
        Assert.True(Directory.Exists(BootTests.DataPath("Save1")));
    }

    [Fact]
    public void TitleCreditsRollFromTheCreditsTableAndPauseReturnsToTheStartWindow()
    {
        var title = Title();
        Assert.True(title.startWindow.windowActive);

        title.TitleCredits();
        // 300 frames (6 s) let the credits load and the list build its rows from the table.
        EngineLoop.Frames(300, 0.02f);

        var credits = Object.FindObjectOfType<ThanksForPlaying>();
        Assert.NotNull(credits);
        Assert.False(title.startWindow.windowActive);
        var header = credits.GetComponent<CreditsManager>().creditsListTransform.GetChild(0);
        // Instantiated prefabs carry a "(Clone)" suffix, stripped before comparing with the
        // prefab's name.
        Assert.Equal("HEADER_Credits", header.name.Replace("(Clone)", ""));
        Assert.Equal("Credits", header.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

        GUIManager.uiInputPlayer.Tap("Pause");
        EngineLoop.Frames(3, 0.02f);

        Assert.Null(Object.FindObjectOfType<ThanksForPlaying>());
        Assert.True(title.startWindow.windowActive);
    }

    [Fact]
    public void ConfirmHeldOnASlotInDeletionModeDeletesItsFileAndLettingGoEarlyKeepsIt()
    {
        BootTests.WriteSave(0, BootTests.StarterFile());
        BootTests.WriteSave(1, BootTests.StarterFile());
        var menu = Title().savemenu;
        var slot = menu.saveButtons[0];
        menu.SwapDeletionMode();
        GUIManager.instance.SetSelectedObject(slot.gameObject);

        GUIManager.uiInputPlayer.Press("UIConfirm");
        // 75 frames is 1.5 s of holding, short of the deletion, so letting go must keep the file
        // and reset the slot's fill to 0.
        EngineLoop.Frames(75, 0.02f);
        GUIManager.uiInputPlayer.Release("UIConfirm");
        EngineLoop.Frames(2, 0.02f);
        Assert.True(File.Exists(BootTests.DataPath("Save1/SaveFile_0.CRAB")));
        Assert.Equal(0, slot.loadFill.fillAmount);

        GUIManager.uiInputPlayer.Press("UIConfirm");
        // 110 frames is 2.2 s, long enough for the hold to finish; only slot 0's file goes while
        // slot 1's stays.
        EngineLoop.Frames(110, 0.02f);

        Assert.False(File.Exists(BootTests.DataPath("Save1/SaveFile_0.CRAB")));
        Assert.True(slot.newGame.activeSelf);
        Assert.Null(menu.loadedFiles[0]);
        Assert.True(File.Exists(BootTests.DataPath("Save2/SaveFile_1.CRAB")));

        GUIManager.uiInputPlayer.Release("UIConfirm");
        // The slot is reloaded from a fresh file and deletion mode toggled twice with confirm
        // already released, so the file must survive.
        BootTests.WriteSave(0, BootTests.StarterFile());
        menu.LoadSaveSlot(0);
        menu.SwapDeletionMode();
        menu.SwapDeletionMode();
        EngineLoop.Frames(5, 0.02f);
        Assert.True(File.Exists(BootTests.DataPath("Save1/SaveFile_0.CRAB")));
    }

    [Fact]
    public void SaveFromBeforeTheRefundPatchGetsItsCrystalsBackAndIsRewrittenOnce()
    {
        var old = BootTests.StarterFile();
        // An older VERSION string makes the migration apply to this save, together with the three
        // skill unlocks set below.
        old.VERSION = "Release: v1.0.70.0";
        old.unlocks[SkillTreeUnlocks.Skewer].unlocked = true;
        old.unlocks[SkillTreeUnlocks.Parries].unlocked = true;
        old.unlocks[SkillTreeUnlocks.AirDodge].unlocked = true;
        int crystals = old.inventoryData.wallet.UmamiCrystals;
        BootTests.WriteSave(0, old);
        var menu = Title().savemenu;

        Assert.Equal(crystals + 15, menu.loadedFiles[0].inventoryData.wallet.UmamiCrystals);
        string rewritten = File.ReadAllText(BootTests.DataPath("Save1/SaveFile_0.CRAB"));
        // After the refund the file is written back with a current version, so the old string is
        // gone from it.
        Assert.DoesNotContain("v1.0.70.0", rewritten);

        // Re-reading the slots must neither add another 15 crystals nor rewrite the file, since it
        // no longer carries the old version.
        menu.InitAllSlots();

        Assert.Equal(crystals + 15, menu.loadedFiles[0].inventoryData.wallet.UmamiCrystals);
        Assert.Equal(rewritten, File.ReadAllText(BootTests.DataPath("Save1/SaveFile_0.CRAB")));
    }

    [Fact]
    public void NewGameStartsInSlotZeroAtTheShallowsFirstWorldPoint()
    {
        var title = Title();

        title.VeryFirstNewGame();
        EngineLoop.Frames(300, 0.02f);

        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
        var player = Player.singlePlayer;
        Assert.NotNull(player);
        // Vector3.up is the only Shallows world point InShallows.LevelScene builds, so a new game
        // spawns there.
        Assert.Equal(Vector3.up, player.transform.position);
        Assert.Equal(Level.TheShallows, LevelDirector.instance.loadedLevel);
        Assert.True(SceneManager.GetSceneByName("TheShallows_Art_0").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
        Assert.Equal(0, GameManager.instance.saveSlot);
        // A new game has not been saved yet, but its story state string has already been filled
        // in.
        Assert.Equal(0, CrabFile.current.locationData.analytics.timesSaved);
        Assert.False(string.IsNullOrEmpty(CrabFile.current.GetString(DialogueManager.STORY_STATE_INDEX)));
    }

    // A save of a game left standing in the Shallows' first section.
    static CrabFile Saved(long ticks, Vector3 spawn, int health, int umami, int clips)
    {
        var file = BootTests.StarterFile();
        file.locationData.analytics.timeOfSaveLong = ticks;
        // The continue test expects the player at spawnPos, which this spawn mode makes the load
        // use as it stands.
        file.locationData.SetSpawnIn(PlayerLocationData.SpawnIn.AnyPos);
        file.locationData.spawnPos = spawn;
        file.locationData.spawnFDir = Vector3.forward;
        file.locationData.activeSection = 0;
        file.locationData.playerHealth = health;
        file.locationData.umami = umami;
        file.locationData.shellHealth = -1;
        file.inventoryData.wallet.clips = clips;
        return file;
    }

    [Fact]
    public void ContinueLoadsTheNewerSaveWithItsSpawnHealthUmamiAndClips()
    {
        // Slot 0 gets the smaller tick count and slot 2 the larger, with slot 1 empty, so Continue
        // must pick the newest by timeOfSaveLong rather than the lowest slot.
        BootTests.WriteSave(0, Saved(new System.DateTime(2025, 1, 1).Ticks, new Vector3(-20, 1, 0), 2, 10, 5));
        BootTests.WriteSave(2, Saved(new System.DateTime(2025, 6, 1).Ticks, new Vector3(30, 1, 5), 3, 40, 250));
        var title = Title();
        Assert.True(title.continueButton.gameObject.activeSelf);

        title.LoadLastUsedSlot();
        EngineLoop.Frames(300, 0.02f);

        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
        var player = Player.singlePlayer;
        Assert.Equal(2, GameManager.instance.saveSlot);
        Assert.Equal(new Vector3(30, 1, 5), player.transform.position);
        Assert.Equal(3, player.health);
        Assert.Equal(40, player.umami);
        Assert.Equal(250, CrabFile.current.inventoryData.wallet.clips);
    }

    [Fact]
    public void ReturnToTitleSavesWhereThePlayerStandsUnloadsTheLevelAndOffersContinue()
    {
        var saved = Saved(new System.DateTime(2025, 6, 1).Ticks, new Vector3(30, 1, 5), 3, 40, 250);
        saved.unlocks[SkillWorldUnlocks.BasicFork].unlocked = true;
        BootTests.WriteSave(1, saved);
        Title().LoadLastUsedSlot();
        EngineLoop.Frames(300, 0.02f);
        // Holding left for 300 frames walks the player from x = 30 past x = 0, so the saved spot
        // can be told apart from the loaded one.
        GUIManager.uiInputPlayer.SetAxis("Horizontal", -1);
        EngineLoop.Frames(300, 0.02f);
        GUIManager.uiInputPlayer.SetAxis("Horizontal", 0);
        EngineLoop.Frames(20, 0.02f);
        var stood = Player.singlePlayer.currentSafeSpot;
        Assert.True(stood.x < 0);

        RestartGameManager.ReturnToTitle();
        EngineLoop.Frames(300, 0.02f);

        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.True(Player.singlePlayer == null);
        Assert.Equal(Level.NoLevel, LevelDirector.instance.loadedLevel);
        var title = StartScreen.instance;
        Assert.True(title.startWindow.windowActive);
        Assert.True(title.continueButton.gameObject.activeSelf);
        // The save written on the way back holds the last safe spot, not the (30, 1, 5) it was
        // loaded with.
        Assert.Equal(stood, title.savemenu.loadedFiles[1].locationData.spawnPos);
    }
}
