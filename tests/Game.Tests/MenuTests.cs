/*
 * Drives menu windows through simulated frames and UI input to check pausing, a timed yes/no
 * prompt, wrapping list navigation and paged lists, plus achievement counting without Steam. Each
 * test builds its window objects inactive, sets their fields, then activates them. EngineLoop
 * advances fixed 0.02 s frames and GUIManager.uiInputPlayer feeds taps and axis values. The
 * assertions then read the window state, time scale, selection and navigation links that result.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    // The GUIManager prefab's pause menu: a persistent window that pauses while open, with its options window and
    // guides panel.
    internal static PauseMenuManager PauseMenu()
    {
        var go = new GameObject("PauseMenu");
        // Kept inactive while its fields are set, so the components' Awake and OnEnable run only
        // at activation, once every reference exists.
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var menu = go.AddComponent<PauseMenuManager>();
        menu.isPersistentWindow = true;
        menu.pauseWhileOpen = true;
        menu.blockInputWhileOpen = true;
        menu.hideOtherWindowsWhileOpen = true;
        menu.menuColors = new[] { Color.white };
        menu.options = OptionsUI.Menu();
        var guides = InLevel.Part(go, "Guides");
        guides.SetActive(false);
        menu.tutorialPanel = guides.AddComponent<TutorialPanel>();
        menu.tutorialPanel.collection = GlobalSettings.settings.tutorialCollection;
        Program.Fill(go);
        go.SetActive(true);
        return menu;
    }

    [Fact]
    public void PauseOpensThePauseMenuWhichStopsTimeUntilItIsCancelled()
    {
        PlayerRig.Build();
        var menu = PauseMenu();
        GUIManager.instance.pauseMenu = menu;
        // Sixty 0.02 s frames (1.2 s) let everything settle before the unpaused time scale of 1 is
        // checked.
        EngineLoop.Frames(60, 0.02f);
        Assert.Equal(1f, Time.timeScale);

        // The tap gets three frames to pass through input handling before the window, the pause
        // flag, the time scale and the paused audio snapshot are checked.
        GUIManager.uiInputPlayer.Tap("Pause");
        EngineLoop.Frames(3, 0.02f);

        Assert.True(menu.windowActive);
        Assert.True(GameManager.instance.IsPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioManager.LoopRunning("Snapshots/Paused", GameManager.instance.transform));

        GUIManager.uiInputPlayer.Tap("UICancel");
        // Forty frames give the close 0.8 s; afterwards the time scale must be back at 1 and no
        // frame may have thrown.
        EngineLoop.Frames(40, 0.02f);

        Assert.False(menu.windowActive);
        Assert.False(GameManager.instance.IsPaused());
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void UnansweredPromptAnswersNoWhenItsCountdownRunsOut()
    {
        InLevel.Boot();
        var go = new GameObject("Prompt");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var prompt = go.AddComponent<YesNoMenuWindow>();
        prompt.isPersistentWindow = true;
        prompt.hasTimer = true;
        prompt.duration = 3;
        prompt.localText = InLevel.Label(go, "Countdown");
        prompt.yesButton = OptionsUI.Flag(go, "Yes");
        prompt.noButton = OptionsUI.Flag(go, "No");
        Program.Fill(go);
        go.SetActive(true);
        bool yes = false, no = false;

        prompt.Open("Keep these settings?", () => yes = true, () => no = true);
        // 140 frames are 2.8 s of the 3 s countdown: No has not fired yet, and the shown count has
        // dropped to 1.
        EngineLoop.Frames(140, 0.02f);
        Assert.False(no);
        Assert.Equal(1, YesNoMenuWindow.displayTime);

        // Twenty more frames reach 3.2 s, past the duration, so the unanswered prompt answers No
        // and not Yes.
        EngineLoop.Frames(20, 0.02f);
        Assert.True(no);
        Assert.False(yes);
    }

    /// <summary>
    /// Adds a named Button under the list, with a ButtonFlag that points back at it.
    /// </summary>
    static Button ListButton(Transform list, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(list, false);
        var button = go.AddComponent<Button>();
        go.AddComponent<ButtonFlag>().button = button;
        Program.Fill(go);
        return button;
    }

    static MenuWindow ListWindow()
    {
        var go = new GameObject("ListWindow");
        go.AddComponent<Canvas>();
        return go.AddComponent<MenuWindow>();
    }

    [Fact]
    public void VerticalListWrapsAndSkipsAButtonThatIsHidden()
    {
        InLevel.Boot();
        var window = ListWindow();
        var go = InLevel.Part(window.gameObject, "List");
        // The list is activated only after its three child buttons exist, in the order Save,
        // Options, Quit.
        go.SetActive(false);
        var list = go.AddComponent<ButtonList>();
        list.autoDetectListElements = true;
        var save = ListButton(go.transform, "Save");
        var options = ListButton(go.transform, "Options");
        var quit = ListButton(go.transform, "Quit");
        go.SetActive(true);
        window.Open();
        EngineLoop.Frames(2, 0.02f);
        // Down from Save reaches Options, and the ends wrap: down from Quit and up from Save cross
        // between the last and first buttons.
        Assert.Same(options, save.navigation.selectOnDown);
        Assert.Same(save, quit.navigation.selectOnDown);
        Assert.Same(quit, save.navigation.selectOnUp);

        // Hiding Options must relink the remaining buttons within two frames, so Save and Quit now
        // point at each other both ways.
        options.gameObject.SetActive(false);
        EngineLoop.Frames(2, 0.02f);

        Assert.Same(quit, save.navigation.selectOnDown);
        Assert.Same(save, quit.navigation.selectOnUp);
    }

    // A list that the game fills with one button per entry.
    class EntryList : PagedButtonList
    {
        /// <summary>
        /// How many capsules SpawnCapsules creates.
        /// </summary>
        public int entries;

        /// <summary>
        /// Names each spawned capsule Entry plus its index, which the test reads back as the
        /// selection, then runs the base spawn step.
        /// </summary>
        protected override void SpawnCapsules()
        {
            for (int i = 0; i < entries; i++) SpawnCapsule().name = "Entry" + i;
            SpawnCapsulesBase();
        }
    }

    [Fact]
    public void HorizontalInputTurnsThePagesOfAPagedList()
    {
        InLevel.Boot();
        var window = ListWindow();
        var prefab = new GameObject("EntryButton");
        var flag = prefab.AddComponent<ButtonFlag>();
        flag.button = prefab.AddComponent<Button>();
        Program.Fill(prefab);
        EngineLoop.MakePrefab(prefab);
        var go = InLevel.Part(window.gameObject, "List");
        go.SetActive(false);
        var list = go.AddComponent<EntryList>();
        list.listElements = new System.Collections.Generic.List<Selectable>();
        list.entries = 5;
        // Five entries at two per page give three pages: Entry0-1, Entry2-3 and Entry4.
        list.itemsPerPage = 2;
        list.buttonPrefab = flag;
        list.pageText = InLevel.Part(window.gameObject, "Page").AddComponent<TextMeshProUGUI>();
        list.pageLeftArrow = InLevel.Part(window.gameObject, "Left");
        list.pageLeftArrow.AddComponent<Image>();
        list.pageRightArrow = InLevel.Part(window.gameObject, "Right");
        list.pageRightArrow.AddComponent<Image>();
        list.listTransform = go.transform;
        go.SetActive(true);
        window.startingSelectedElement = list;
        window.Open();
        EngineLoop.Frames(3, 0.02f);
        Assert.Equal("1", list.pageText.text);
        Assert.Equal("Entry0", GUIManager.instance.eventSystem.currentSelectedGameObject.name);

        // A horizontal tap turns to page 2 and selects its first entry; only Entry2 and Entry3
        // remain among the list's active buttons.
        GUIManager.uiInputPlayer.Tap("UIHorizontal");
        EngineLoop.Frames(2, 0.02f);

        Assert.Equal("2", list.pageText.text);
        Assert.Equal("Entry2", GUIManager.instance.eventSystem.currentSelectedGameObject.name);
        Assert.Equal(new[] { "Entry2", "Entry3" },
            list.GetComponentsInChildren<Button>().Select(b => b.name).ToArray());

        // Two separate left presses, each released so it counts anew, go from page 2 to page 1 and
        // then wrap to the last page, 3, whose only entry is Entry4.
        GUIManager.uiInputPlayer.SetAxis("UIHorizontal", -1);
        EngineLoop.Frames(1, 0.02f);
        GUIManager.uiInputPlayer.Release("UIHorizontal");
        GUIManager.uiInputPlayer.SetAxis("UIHorizontal", -1);
        EngineLoop.Frames(1, 0.02f);
        GUIManager.uiInputPlayer.Release("UIHorizontal");

        Assert.Equal("3", list.pageText.text);
        Assert.Equal("Entry4", GUIManager.instance.eventSystem.currentSelectedGameObject.name);
    }
}

public class AchievementTests : GameTest
{
    [Fact]
    public void WithoutSteamAchievementsAreCountedButNothingIsThrownAndPlayGoesOn()
    {
        var exceptions = new System.Collections.Generic.List<string>();
        // Collects the conditions of logged exceptions, so the test can assert that play without
        // Steam throws nothing.
        Application.logMessageReceived += (condition, stack, type) => { if (type == LogType.Exception) exceptions.Add(condition); };
        InLevel.Boot();
        var wallet = CrabFile.current.inventoryData.wallet;
        int before = wallet.clips;

        // Adding 250 clips also counts 250 toward CollectLimit_Microplastic, and falling off sets
        // Misc_HasFallenOff to 1, while SteamManager reports it is not initialized.
        wallet.AddCurrency(InventoryData.CURRENCY.Clips, 250);
        CrabFile.current.locationData.analytics.SetFallOff();

        Assert.False(SteamManager.Initialized);
        Assert.Equal(before + 250, wallet.clips);
        Assert.Equal(250, AchievementThrower.LookupAcheivement("CollectLimit_Microplastic").currentValue);
        Assert.True(CrabFile.current.locationData.analytics.hasFallenOff);
        Assert.Equal(1, AchievementThrower.LookupAcheivement("Misc_HasFallenOff").currentValue);
        Assert.Empty(exceptions);
    }
}
