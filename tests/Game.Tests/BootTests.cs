/*
 * Exercise start-up and the title save menu. A test either boots through Program.Boot and a few
 * frames, or first writes .CRAB files into the slot folders under the persistent data path and
 * then boots. It then builds the title scene's save menu by hand and calls InitAllSlots, checking
 * which slots hold a file and what their labels, counters and flags show. The constructor nulls
 * UserSettings' static _current through reflection, so each test's boot starts with no settings
 * held in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
    // A started game has no settings in memory yet; the settings class keeps them in a static across tests.
    public BootTests()
    {
        typeof(UserSettings).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Every file the tests read or write lives under Application.persistentDataPath, the same root
    /// the booted game writes its settings and slot folders to.
    /// </summary>
    internal static string DataPath(string file) => Path.Combine(Application.persistentDataPath, file);

    /// <summary>
    /// Booting alone is not enough before the asserts: five 0.02-second frames follow so that the
    /// booted objects' Start and first updates have run.
    /// </summary>
    static void Boot()
    {
        Program.Boot();
        EngineLoop.Frames(5, 0.02f);
    }

    // The title scene's save menu: SaveMenu and its three slot buttons with the parts the scene sets.
    internal static SaveMenu TitleSaveMenu()
    {
        // The menu is built inactive so that SaveMenu's Awake and OnEnable wait until every field
        // and slot button below has been assigned. It is switched on only at the end.
        var go = new GameObject("SaveMenu");
        go.SetActive(false);
        var menu = go.AddComponent<SaveMenu>();
        menu.canvas = go.AddComponent<Canvas>();
        menu.title = Label(go, "Title");
        menu.deleteButtonImage = Part<Image>(go, "Delete");
        // There is one entry per slot, starting null; InitAllSlots fills only the slots where it
        // finds a file, so an empty slot stays null.
        menu.loadedFiles = new List<CrabFile> { null, null, null };
        menu.saveButtons = new SaveFileButtonFlag[3];
        for (int i = 0; i < 3; i++)
        {
            var b = new GameObject("File" + (i + 1));
            b.transform.SetParent(go.transform, false);
            b.AddComponent<Button>();
            var flag = b.AddComponent<SaveFileButtonFlag>();
            flag.fileText = Part<TextMeshProUGUI>(b, "FileText");
            flag.playtimeText = Part<TextMeshProUGUI>(b, "Playtime");
            flag.dateText = Part<TextMeshProUGUI>(b, "Date");
            flag.levelText = Part<TextMeshProUGUI>(b, "Level");
            flag.areaText = Label(b, "Area");
            flag.subAreaText = Label(b, "SubArea");
            flag.lastSavedTime = Label(b, "LastSaved");
            flag.thumbnail = Part<Image>(b, "Thumbnail");
            flag.panel = Part<Image>(b, "Panel");
            flag.loadFill = Part<Image>(b, "LoadFill");
            flag.newGame = new GameObject("NewGame");
            flag.existingGame = new GameObject("ExistingGame");
            flag.error = new GameObject("Error");
            flag.continueText = new GameObject("Continue");
            // It starts hidden because the tests expect only the most recently saved slot to
            // switch it on.
            flag.continueText.SetActive(false);
            flag.breadCounter = Part<CurrencyCounter>(b, "Bread");
            // The bread counter is bound to the Clips currency, so it shows wallet.clips, for
            // example "345".
            flag.breadCounter.currencyType = InventoryData.CURRENCY.Clips;
            flag.breadCounter.currencyCounterText = Part<TextMeshProUGUI>(b, "BreadText");
            flag.umamiCounter = Part<CurrencyCounter>(b, "Umami");
            flag.umamiCounter.currencyType = InventoryData.CURRENCY.UmamiCrystals;
            flag.umamiCounter.currencyCounterText = Part<TextMeshProUGUI>(b, "UmamiText");
            menu.saveButtons[i] = flag;
        }
        go.SetActive(true);
        return menu;
    }

    /// <summary>
    /// The TextMeshProUGUI and the LocalizedText share one object; the tests read the
    /// LocalizedText's index, such as the sub-area name.
    /// </summary>
    static LocalizedText Label(GameObject parent, string name)
    {
        var text = Part<TextMeshProUGUI>(parent, name);
        return text.gameObject.AddComponent<LocalizedText>();
    }

    /// <summary>
    /// The false argument parents the new child without keeping its world position, so it sits at
    /// the parent's origin.
    /// </summary>
    static T Part<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// It returns CrabFile.Replicate of the new-game resource; tests edit the result before writing
    /// it.
    /// </summary>
    internal static CrabFile StarterFile() => CrabFile.Replicate(Resources.Load<CrabFile>("Data/Starter Data/New Game(NO Touch!)"));

    // What SaveData.SaveScrobToFile writes for a slot.
    internal static void WriteSave(int slot, CrabFile file)
    {
        // The slot is zero-based, but the folder number is one higher: slot 2 goes to
        // "Save3/SaveFile_2.CRAB". The JSON is followed by a newline.
        Directory.CreateDirectory(DataPath("Save" + (slot + 1)));
        File.WriteAllText(DataPath($"Save{slot + 1}/SaveFile_{slot}.CRAB"), JsonUtility.ToJson(SaveData.CreateJsonFile(file)) + "\n");
    }

    [Fact]
    public void BootWritesTheDefaultSettingsAndMakesTheSaveSlots()
    {
        Boot();

        var settings = JObject.Parse(File.ReadAllText(DataPath("UserSettings.userSettings")));
        Assert.Equal(10, (int)settings["masterVolume"]);
        Assert.Equal(8, (int)settings["musicVolume"]);
        Assert.Equal(60, (int)settings["framerateCap"]);
        Assert.Equal(24, (int)settings["subtitleFontSize"]);
        Assert.True((int)settings["languageIndex"] >= 0);
        // With nothing remapped, the control mapping file must parse to a JSON object that has no
        // properties.
        Assert.Empty(JObject.Parse(File.ReadAllText(DataPath("ControlMapping.userSettings"))));
        Assert.True(Directory.Exists(DataPath("Save1")));
        Assert.True(Directory.Exists(DataPath("Save2")));
        Assert.True(Directory.Exists(DataPath("Save3")));
    }

    [Fact]
    public void TitleListsTheSaveFilesFoundInTheSlotFolders()
    {
        var older = StarterFile();
        // 3 × 3600 + 25 × 60 = 12300, which the slot must show as "03:25".
        older.locationData.analytics.totalPlayTimeLong = 3 * 3600 + 25 * 60;
        older.locationData.analytics.timeOfSaveLong = new DateTime(2024, 3, 1, 10, 0, 0).Ticks;
        older.inventoryData.wallet.clips = 345;
        WriteSave(0, older);
        var newer = StarterFile();
        newer.locationData.analytics.totalPlayTimeLong = 90;
        newer.locationData.analytics.timeOfSaveLong = new DateTime(2024, 5, 2, 10, 0, 0).Ticks;
        // Slot index 1 is left without a file. Slot 2 gets the later save time, so it must become
        // the last used file and the only one with its continue text shown.
        WriteSave(2, newer);
        Boot();

        var menu = TitleSaveMenu();
        menu.InitAllSlots();

        Assert.NotNull(menu.loadedFiles[0]);
        Assert.Null(menu.loadedFiles[1]);
        Assert.NotNull(menu.loadedFiles[2]);
        Assert.Equal(older.locationData.analytics.timeOfSaveLong, menu.loadedFiles[0].locationData.analytics.timeOfSaveLong);
        var first = menu.saveButtons[0];
        Assert.True(first.existingGame.activeSelf);
        Assert.Equal("03:25", first.playtimeText.text);
        Assert.Equal("345", first.breadCounter.currencyCounterText.text);
        Assert.Contains("2024", first.dateText.text);
        Assert.True(menu.saveButtons[1].newGame.activeSelf);
        Assert.False(menu.saveButtons[1].existingGame.activeSelf);
        // The last used file is the slot with the latest timeOfSaveLong (May against March), not
        // the lowest or highest index.
        Assert.Equal(2, menu.lastUsedFile);
        Assert.True(menu.saveButtons[2].continueText.activeSelf);
        Assert.False(first.continueText.activeSelf);
    }

    [Fact]
    public void SaveMadeThroughGameManagerIsListedInItsSlot()
    {
        Boot();
        var game = GameManager.instance;
        // Slot 1 maps to the folder "Save2", the file "SaveFile_1.CRAB" and the label "File 2".
        game.SetSaveSlot(1);
        game.activeCrabfile.inventoryData.wallet.clips = 77;

        game.ForceSave(false);

        Assert.True(File.Exists(DataPath("Save2/SaveFile_1.CRAB")));
        // The HUD's autosave wheel animator must already be in its "Save" state straight after the
        // forced save.
        Assert.True(GUIManager.instance.HUD.autosaveWheel.GetCurrentAnimatorStateInfo(0).IsName("Save"));
        var menu = TitleSaveMenu();
        menu.InitAllSlots();
        var saved = menu.loadedFiles[1];
        Assert.NotNull(saved);
        Assert.Null(menu.loadedFiles[0]);
        // A single save through GameManager must leave a save count of 1 and record slot 1 as the
        // slot last saved in.
        Assert.Equal(1, saved.locationData.analytics.timesSaved);
        Assert.Equal(1, saved.locationData.analytics.lastSlotSavedIn);
        Assert.Equal(77, saved.inventoryData.wallet.clips);
        Assert.True(menu.saveButtons[1].existingGame.activeSelf);
        Assert.Equal("File 2", menu.saveButtons[1].fileText.text);
        Assert.Equal("77", menu.saveButtons[1].breadCounter.currencyCounterText.text);
        Assert.Equal(1, menu.lastUsedFile);
    }

    [Fact]
    public void SlotOfASaveLeftStandingShowsItsOwnLevelsSection()
    {
        var file = StarterFile();
        file.locationData.currentLevel = Level.PinBarge;
        file.locationData.spawnIn = PlayerLocationData.SpawnIn.AnyPos;
        file.locationData.activeSection = 1;
        WriteSave(0, file);
        Boot();
        var collection = GameManager.instance.mssCollection;
        // The Scuttle list has three entries, so looking up the wrong level's list with section 1
        // would give "Scuttle_1" rather than "PinBarge_1". The collection is filled after boot and
        // before the menu reads it.
        collection.scuttleSectionData = Sections("Scuttle_0", "Scuttle_1", "Scuttle_2");
        collection.pinbargeSectionData = Sections("PinBarge_0", "PinBarge_1");

        var menu = TitleSaveMenu();
        menu.InitAllSlots();

        Assert.Equal("PinBarge_1", menu.saveButtons[0].subAreaText.index);
    }

    /// <summary>
    /// One SectionSaveFileData is made per name, in the given order, so a section's index equals
    /// its position in the argument list.
    /// </summary>
    static SectionSaveFileData[] Sections(params string[] names) => Array.ConvertAll(names, name =>
    {
        var section = ScriptableObject.CreateInstance<SectionSaveFileData>();
        section.displayName = name;
        return section;
    });
}
