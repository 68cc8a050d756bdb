using System;
using System.Collections.Generic;
using PelbeLia;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the string for its index in the current language on the TMP text beside it, and holds the
/// static tables read from the localization CSV: one row per index, then one column per Language
/// in the enum's order.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public enum Language
    {
        English,
        French,
        Italian,
        German,
        Spanish,
        Portuguese,
        Russian,
        Japanese,
        Korean,
        SimplifiedChinese,
        TraditionalChinese,
    }

    public const string MAIN_PATH = "Localization/Localized_Text";

    static Dictionary<string, string[]> mainTable;
    static readonly List<LocalizedText> activeTexts = new List<LocalizedText>();
    static Language _currentLanguage;

    [Localized]
    public string index;
    /// <summary>
    /// When set, every refresh (enable, language or prompt change) shows the index's string;
    /// otherwise the text keeps the last string given by SetText or SetIndex.
    /// </summary>
    public bool autoSet = true;
    public string addendum;
    public TMP_Text tmpro;

    string baseText;

    /// <summary>
    /// The debug language override wins over the language set from the user settings, the way
    /// PromptManager's forced platform does.
    /// </summary>
    public static Language currentLanguage
    {
        get
        {
            DebugSettings settings = DebugSettings.settings;
            if (settings && settings.overrideDefaultLanguage)
            {
                return settings.languageOverride;
            }
            return _currentLanguage;
        }
    }

    /// <summary>
    /// An index that is not a Language falls back to English. triggerEvent raises the
    /// language-changed event after the texts are refreshed.
    /// </summary>
    public static void SetLanguage(int languageIndex, bool triggerEvent)
    {
        _currentLanguage = Enum.IsDefined(typeof(Language), languageIndex) ? (Language)languageIndex : Language.English;
        RefreshAllText();
        if (triggerEvent)
        {
            GameManager.events.LanguageChanged();
        }
    }

    public static void TryInitTables()
    {
        if (mainTable == null)
        {
            LoadMainTable();
        }
    }

    /// <summary>
    /// Reads the table again even if it is loaded. A missing CSV leaves an empty table, so every
    /// lookup then misses.
    /// </summary>
    public static void LoadMainTable()
    {
        mainTable = new Dictionary<string, string[]>();
        TextAsset csv = Resources.Load<TextAsset>(MAIN_PATH);
        if (!csv)
        {
            Teltavex.LogError(LoggerType.Localization, "No localization table found at Resources/" + MAIN_PATH);
            return;
        }

        string[,] grid = CSVReader.SplitCsvGrid(csv.text, true);
        int columns = grid.GetLength(0);
        int languages = Enum.GetValues(typeof(Language)).Length;
        for (int row = 0; row < grid.GetLength(1); row++)
        {
            string key = grid[0, row];
            if (string.IsNullOrEmpty(key))
            {
                continue;
            }

            string[] texts = new string[languages];
            for (int lang = 0; lang < languages; lang++)
            {
                texts[lang] = lang + 1 < columns ? grid[lang + 1, row] ?? "" : "";
            }
            mainTable[key.Trim()] = texts;
        }
    }

    public static string GetText(string index, bool replacePrompts = false)
    {
        string text = GetText(index, currentLanguage);
        return replacePrompts ? ReplacePrompts(text) : text;
    }

    /// <summary>
    /// An index missing from the table comes back as itself; an empty cell comes back empty.
    /// </summary>
    public static string GetText(string index, Language language)
    {
        if (string.IsNullOrEmpty(index))
        {
            return "";
        }

        TryInitTables();
        if (!mainTable.TryGetValue(index, out string[] texts))
        {
            return index;
        }
        return texts[(int)language];
    }

    /// <summary>
    /// Null when the tag has no row, so the caller can mark the line as missing.
    /// </summary>
    public static string GetDialogue(string locTag)
    {
        if (string.IsNullOrEmpty(locTag))
        {
            return null;
        }

        TryInitTables();
        if (!mainTable.TryGetValue(locTag, out string[] texts))
        {
            return null;
        }
        return texts[(int)currentLanguage];
    }

    /// <summary>
    /// refreshPrompts rebuilds the input prompt icons first (bindings or device changed).
    /// directTarget also reaches the texts on inactive objects; otherwise only enabled texts
    /// refresh, and the others refresh when they are enabled.
    /// </summary>
    public static void RefreshAllText(bool refreshPrompts = false, bool directTarget = false)
    {
        if (refreshPrompts)
        {
            PromptManager.RefreshPlatformIconDictionary();
        }

        activeTexts.RemoveAll(t => t == null);
        LocalizedText[] targets = directTarget ? FindObjectsOfType<LocalizedText>(true) : activeTexts.ToArray();
        foreach (LocalizedText text in targets)
        {
            text.RefreshText();
        }
    }

    static string ReplacePrompts(string text)
    {
        return text.Contains("[") ? PromptManager.ReplaceInputPrompts(text) : text;
    }

    void Awake()
    {
        if (!tmpro)
        {
            tmpro = GetComponent<TMP_Text>();
        }
        if (baseText == null && tmpro)
        {
            baseText = tmpro.text;
        }
    }

    void OnEnable()
    {
        if (!activeTexts.Contains(this))
        {
            activeTexts.Add(this);
        }
        if (autoSet)
        {
            RefreshText();
        }
    }

    void OnDisable()
    {
        activeTexts.Remove(this);
    }

    public string GetText()
    {
        return GetText(index);
    }

    /// <summary>
    /// Shows the index's string now, whatever autoSet says.
    /// </summary>
    public void SetIndex(string newIndex)
    {
        index = newIndex ?? "";
        baseText = GetText(index);
        ShowText();
    }

    /// <summary>
    /// Shows the given text as it is, prompts aside. It stays until a refresh with autoSet set.
    /// </summary>
    public void SetText(string text)
    {
        baseText = text ?? "";
        ShowText();
    }

    /// <summary>
    /// With no index there is nothing to look up, so the text given last stays.
    /// </summary>
    public void RefreshText()
    {
        if (autoSet && !string.IsNullOrEmpty(index))
        {
            baseText = GetText(index);
        }
        ShowText();
    }

    /// <summary>
    /// Input prompt tags such as "[Jump]" are swapped for the current device's sprites, and the
    /// text takes the device's sprite sheet.
    /// </summary>
    void ShowText()
    {
        if (!tmpro)
        {
            tmpro = GetComponent<TMP_Text>();
        }
        if (!tmpro)
        {
            return;
        }

        string text = (baseText ?? "") + addendum;
        if (text.Contains("["))
        {
            text = PromptManager.ReplaceInputPrompts(text);
            if (tmpro is TextMeshProUGUI uiText)
            {
                PromptManager.UpdatePrompt(uiText);
            }
            else if (tmpro is TextMeshPro worldText)
            {
                PromptManager.UpdatePrompt(worldText);
            }
        }
        tmpro.text = text;
    }
}
