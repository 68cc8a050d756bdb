/*
 * Exercises the options window. OptionsUI builds the window and its slider, choice and toggle
 * widgets the way the prefab holds them, and OptionsTests drives them through clicks, slider
 * values and cancel input. Each test starts from cleared cached settings and a booted level. It
 * then reads back the applied effect, the settings JSON file under the persistent data path, or
 * the save file.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The options window of the pause menu's prefab: its tabs' option widgets sit under optionsParent, each with an
// OptionsMenuOption naming its setting.
static class OptionsUI
{
    public static OptionsMenu Menu()
    {
        var go = new GameObject("OptionsMenu");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var menu = go.AddComponent<OptionsMenu>();
        menu.isPersistentWindow = true;
        menu.hideOtherWindowsWhileOpen = true;
        menu.assistMenu = Flag(go, "AssistMenu");
        menu.killKrilButton = Flag(go, "KillKril");
        Program.Fill(go);
        go.SetActive(true);
        return menu;
    }

    public static ButtonFlag Flag(GameObject parent, string name)
    {
        var go = InLevel.Part(parent, name);
        var flag = go.AddComponent<ButtonFlag>();
        flag.button = go.AddComponent<Button>();
        Program.Fill(go);
        return flag;
    }

    // An option widget as the prefab holds it: the Selectable with its range set, then the option script.
    public static OptionsMenuOption Slider(OptionsMenu menu, string index, int max)
    {
        var go = Inactive(menu, index);
        var slider = go.AddComponent<Slider>();
        slider.maxValue = max;
        var option = go.AddComponent<OptionsMenuOption>();
        option.optionIndex = index;
        option.sliderValueText = InLevel.Part(go, "Value").AddComponent<TextMeshProUGUI>();
        go.SetActive(true);
        return option;
    }

    public static OptionsMenuOption Choice(OptionsMenu menu, string index, bool assist, params string[] choices)
    {
        var go = Inactive(menu, index);
        go.AddComponent<Button>();
        var option = go.AddComponent<OptionsMenuOption>();
        option.optionIndex = index;
        option.isAssistMode = assist;
        // The choice labels in order; each click steps to the next one, so one click from the
        // first picks index 1.
        option.enumOptions = choices;
        option.enumButtonText = InLevel.Label(go, "Text");
        go.SetActive(true);
        return option;
    }

    public static OptionsMenuOption Toggle(OptionsMenu menu, string index, bool assist)
    {
        var go = Inactive(menu, index);
        go.AddComponent<Toggle>();
        var option = go.AddComponent<OptionsMenuOption>();
        option.optionIndex = index;
        option.isAssistMode = assist;
        option.togglePip = InLevel.Part(go, "Pip").AddComponent<RectTransform>();
        go.SetActive(true);
        return option;
    }

    static GameObject Inactive(OptionsMenu menu, string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        // Parents the widget under menu.optionsParent, which must already exist, and leaves it
        // inactive until the caller has set the option's fields.
        go.transform.SetParent(menu.optionsParent.transform, false);
        return go;
    }
}

public class OptionsTests : GameTest
{
    public OptionsTests()
    {
        // Clears the cached static UserSettings instance through reflection before booting, so
        // each test loads its settings anew rather than reusing an earlier test's.
        typeof(UserSettings).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        InLevel.Boot();
    }

    static JObject SettingsFile() =>
        JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "UserSettings.userSettings")));

    [Fact]
    public void ChosenOptionIsAppliedAndSavedWhenTheWindowCloses()
    {
        var menu = OptionsUI.Menu();
        var maxFps = OptionsUI.Choice(menu, "maxFPS", false, "Uncapped", "120", "90", "60", "30");
        var music = OptionsUI.Slider(menu, "musicVolume", 10);
        menu.Open();
        EngineLoop.Frames(3, 0.02f);

        maxFps.GetComponent<Button>().onClick.Invoke();
        music.GetComponent<Slider>().value = 3;

        // One click on the first choice picks index 1, "120", and the frame rate is applied at
        // once.
        Assert.Equal(120, Application.targetFrameRate);
        Assert.Equal("3", music.sliderValueText.text);
        // The slider's label already shows 3, but the file still holds 8 for music: the new volume
        // reaches the file only when the window closes.
        Assert.Equal(8, (int)SettingsFile()["musicVolume"]);

        GUIManager.uiInputPlayer.Tap("UICancel");
        EngineLoop.Frames(5, 0.02f);

        Assert.False(menu.windowActive);
        var saved = SettingsFile();
        // Once the cancel has closed the window, the file holds both changes, with maxFPS stored
        // as its choice index 1 rather than 120.
        Assert.Equal(1, (int)saved["maxFPS"]);
        Assert.Equal(3, (int)saved["musicVolume"]);
    }

    [Fact]
    public void ResetPutsTheDefaultsBackButKeepsTheLanguage()
    {
        var menu = OptionsUI.Menu();
        var music = OptionsUI.Slider(menu, "musicVolume", 10);
        menu.Open();
        UserSettings.SetInt("languageIndex", 2);
        music.GetComponent<Slider>().value = 2;

        // The reset writes the file straight away: music goes back to 8, while the language index
        // of 2 is kept.
        menu.ResetSettingsToDefault();

        Assert.Equal(8, music.GetComponent<Slider>().value);
        var saved = SettingsFile();
        Assert.Equal(8, (int)saved["musicVolume"]);
        Assert.Equal(2, (int)saved["languageIndex"]);
    }

    [Fact]
    public void AssistOptionsGoToTheSaveFileNotTheSettings()
    {
        var menu = OptionsUI.Menu();
        var itemLoss = OptionsUI.Toggle(menu, "assist_preventItemLoss", true);
        var pitfall = OptionsUI.Toggle(menu, "assist_preventPitfallDamage", true);
        var preset = OptionsUI.Choice(menu, "assist_preset", true, "Hard", "Easy", "Story", "Custom");
        menu.Open();

        itemLoss.GetComponent<Toggle>().isOn = true;

        // The assist option lands in the current save's assist data and leaves the user setting at
        // 0.
        Assert.True(CrabFile.current.GetAssistBool("assist_preventItemLoss"));
        Assert.Equal(0, UserSettings.GetInt("assist_preventItemLoss"));

        // Two clicks step the preset from Hard through Easy to Story, index 2, which also sets
        // damageTaken to 2 and switches the pitfall toggle on.
        preset.GetComponent<Button>().onClick.Invoke();
        preset.GetComponent<Button>().onClick.Invoke();

        Assert.Equal((int)CrabFile.AssistPreset.Story, CrabFile.current.GetAssistInt("assist_preset"));
        Assert.Equal(2, CrabFile.current.GetAssistInt("assist_damageTaken"));
        Assert.True(pitfall.GetComponent<Toggle>().isOn);

        GameManager.instance.SetSaveSlot(0);
        GameManager.instance.ForceSave(false);
        var save = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Save1/SaveFile_0.CRAB")));
        // The save holds its assist table as a JSON string inside the save JSON, so it is parsed a
        // second time; the toggle's true is stored as 1.
        var assist = JObject.Parse((string)save["assistTable"]);
        Assert.Equal(2, (int)assist["assist_preset"]);
        Assert.Equal(1, (int)assist["assist_preventItemLoss"]);
    }

    [Fact]
    public void ChoosingFrenchShowsTheFrenchTextAtOnce()
    {
        var menu = OptionsUI.Menu();
        var language = OptionsUI.Choice(menu, "languageIndex", false, "English", "Francais");
        var title = InLevel.Label(menu.gameObject, "Title");
        title.SetIndex("LOADING");
        menu.Open();
        EngineLoop.Frames(3, 0.02f);
        Assert.Equal("Loading", title.tmpro.text);

        // One click picks Francais, index 1, and the title changes within the same call, before
        // any frame runs.
        language.GetComponent<Button>().onClick.Invoke();

        Assert.Equal("Chargement", title.tmpro.text);
    }
}
