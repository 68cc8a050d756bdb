/*
 * Binds one settings control (a toggle, a slider or a cycling enum button) to a stored value. The
 * value lives in user settings, or in the current save file when isAssistMode is set. Init finds
 * the control type and hooks its change event to SetToggle, SetSlider or SwitchEnum; those write
 * the value and raise an options-changed event, and UpdateUIFromFile reads it back into the
 * control. Enum options keep lastEnum as the committed value, so a change can wait on a confirm
 * button and be reverted on disable. Enabled assist options register in a shared static list so
 * that a preset change can refresh all of them.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static InventoryData;
using static OptionsMenu;

public class OptionsMenuOption : MonoBehaviour
{
    /// <summary>
    /// Registry of the currently enabled assist-mode options; OnEnable adds to it and OnDisable
    /// removes from it, and the static helpers below walk it.
    /// </summary>
    public static List<OptionsMenuOption> assistOptions = new List<OptionsMenuOption>();

    protected enum OPTIONTYPE
    {
        NONE = 0,
        Toggle = 1,
        Slider = 2,
        Enum = 3,
    }

    protected Toggle toggle;
    protected Slider slider;
    protected Button enumButton;
    public bool isAssistMode;

    public bool lockBehindFork = false;

    [NaughtyAttributes.ShowIf("lockBehindFork")]
    public TextMeshProUGUI titleText;

    [NaughtyAttributes.ShowIf("lockBehindFork")]
    public Color greyColor;

    /// <summary>
    /// Key for the stored value, either in UserSettings or in the save's assist values; the
    /// inspector dropdown offers the keys from UserSettings.GetKeys().
    /// </summary>
    [DropdownAttribute("StringValues")]
    public string optionIndex; //the int/bool is read from here

    /// <summary>
    /// True while UpdateUIFromFile pushes stored values into the control, so SetToCustom can tell a
    /// load from a player edit.
    /// </summary>
    public bool setFromCode;

    bool isEnum => optionType == OPTIONTYPE.Enum;
    bool isSlider => optionType == OPTIONTYPE.Slider;
    bool isToggle => optionType == OPTIONTYPE.Toggle;

    //fields for enum
    [NaughtyAttributes.ShowIf("isEnum")]
    public LocalizedText enumButtonText;

    [NaughtyAttributes.ShowIf("isEnum")]
    public string[] enumOptions;

    [NaughtyAttributes.ShowIf("isEnum")]
    public bool isLanguage;

    //fields for slider
    [NaughtyAttributes.ShowIf("isSlider")]
    public TextMeshProUGUI sliderValueText;

    [NaughtyAttributes.ShowIf("isSlider")]
    public bool displayAsPercentage;

    [NaughtyAttributes.ShowIf("isSlider")]
    public int percentageMultiplier;

    /// <summary>
    /// currentEnum is the index shown on the button and lastEnum the committed one; while they
    /// differ, the change is unconfirmed.
    /// </summary>
    protected int currentEnum = 0;
    protected int lastEnum = 0;


    string[] StringValues
    {
        get
        {
            return UserSettings.GetKeys();
        }
    }

    public bool ExcludeOptionOnConsoles;

    [ReadOnly]
    [SerializeField]
    protected OPTIONTYPE optionType = OPTIONTYPE.NONE;

    //assist mode
    [NaughtyAttributes.ShowIf("isEnum")]
    public Color activeEnumColor;

    [NaughtyAttributes.ShowIf("isEnum")]
    public bool useActiveEnumColor;

    [NaughtyAttributes.ShowIf("isEnum")]
    public Image enumFill;

    //assist mode toggle
    [NaughtyAttributes.ShowIf("isToggle")]
    public RectTransform togglePip;
    /// <summary>
    /// Side the toggle pip animates toward in Update; SetToggle sets it.
    /// </summary>
    bool toggledOn;

    bool indexExists(string s)
    {
        return UserSettings.DefaultsContainKey(s);
    }

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Raised only while SetEnum runs SetAssistPreset.
    /// </summary>
    static bool settingPreset;

    void OnEnable()
    {
        // Init runs here as well as in Awake; it clears listeners before adding them, so repeated
        // enables don't stack callbacks.
        Init();
        if (Application.isPlaying)
            UpdateUIFromFile();

        if (isAssistMode)
        {
            if (!assistOptions.Contains(this))
                assistOptions.Add(this);
        }

        if (toggle)
        {
            // Snaps the pip straight to its end position so it doesn't slide when the menu opens;
            // Update animates later changes.
            togglePip.anchoredPosition = new Vector2(toggle.isOn ? 15 : -15, 0);
        }
        // Makes the value just loaded the committed baseline, which hides any confirm button.
        SaveLast();
    }
    void OnDisable()
    {
        // A non-assist enum left with an unconfirmed change is rolled back when the control is
        // hidden, so closing the menu discards it.
        if (lastEnum != currentEnum && !isAssistMode)
        {
            RevertEnum();
        }

        if (isAssistMode)
        {
            if (assistOptions.Contains(this))
                assistOptions.Remove(this);
        }
    }

    /// <summary>
    /// Reloads every registered assist control from the save, for example after a preset has
    /// rewritten several values at once.
    /// </summary>
    public static void RefreshAllAssist()
    {
        for (int i = 0; i < assistOptions.Count; i++)
        {
            assistOptions[i].UpdateUIFromFile();
        }
    }

    [NaughtyAttributes.Button]
    protected void Init()
    {
        // GetComponent returns a single Selectable, and Toggle, Slider and Button are separate
        // classes, so at most one of these casts succeeds and sets optionType.
        Selectable selectable = GetComponent<Selectable>();
        toggle = selectable as Toggle;
        slider = selectable as Slider;
        enumButton = selectable as Button;

        if (toggle)
        {
            optionType = OPTIONTYPE.Toggle;
            // Clearing first keeps SetToggle from being added again on each enable.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(SetToggle);
        }
        if (slider)
        {
            optionType = OPTIONTYPE.Slider;
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(SetSlider);
        }
        if (enumButton)
        {
            optionType = OPTIONTYPE.Enum;
            enumButton.onClick.RemoveAllListeners();
            enumButton.onClick.AddListener(SwitchEnum);
            if (useActiveEnumColor)
            {
                enumFill.color = activeEnumColor;
                enumFill.enabled = currentEnum != 0;
            }
        }

        if (confirmButton)
            confirmButton.gameObject.SetActive(false);

        if (lockBehindFork)
        {
            // Unlocked only when a save is loaded and BasicFork is unlocked in it; only a toggle
            // is greyed out and made non-interactable.
            bool unlocked = CrabFile.current && CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked;
            if (toggle)
            {
                var p = toggle.colors;
                p.disabledColor = greyColor;
                p.normalColor = unlocked ? Color.white : greyColor;
                toggle.colors = p;
                toggle.interactable = unlocked;
            }
        }
    }



    private void Update()
    {
        if (toggle)
        {
            // Moves 300 units per second of unscaled time, so it animates while the game is
            // paused; the 30-unit trip from -15 to 15 takes 0.1 seconds.
            togglePip.anchoredPosition = Vector2.MoveTowards(togglePip.anchoredPosition, new Vector2(toggledOn ? 15 : -15, 0), Time.unscaledDeltaTime * 300);
        }
    }

    void OnDestroy()
    {
        if (toggle)
        {
            toggle.onValueChanged.RemoveListener(SetToggle);
        }
        if (slider)
        {
            slider.onValueChanged.RemoveListener(SetSlider);
        }
    }

    void SetToggle(bool on)
    {
        // Outside play mode only the pip target changes; nothing is stored and no event is raised.
        if (Application.isPlaying)
        {
            if (isAssistMode)
            {
                CrabFile.current.SetAssistBool(optionIndex, on);
            }
            else
                UserSettings.SetBool(optionIndex, on);

            GameManager.events.TriggerOptionsChanged(optionIndex);
        }
        toggledOn = on;
    }

    void SetSlider(float f)
    {
        if (Application.isPlaying)
        {
            if (isAssistMode)
                CrabFile.current.SetAssistInt(optionIndex, Mathf.FloorToInt(f));
            else
                UserSettings.SetInt(optionIndex, Mathf.FloorToInt(f));
            GameManager.events.TriggerOptionsChanged(optionIndex);
            print($"{optionIndex} is being set to f:{f} the result is: {(isAssistMode ? CrabFile.current.GetAssistInt(optionIndex) : UserSettings.GetInt(optionIndex))}");
        }
        UpdateSliderText();
    }

    protected void SetEnum()
    {
        if (Application.isPlaying)
        {
            if (isAssistMode)
            {
                // The preset entry rewrites many assist values at once instead of storing its own
                // index.
                if (optionIndex == "assist_preset")
                {
                    settingPreset = true;
                    CrabFile.current.SetAssistPreset((CrabFile.AssistPreset)currentEnum);
                    settingPreset = false;
                    // RefreshAllAssist pushes the new preset values into every assist control, and
                    // SaveLastAllEnum then makes them the baselines, so none of those controls
                    // shows a confirm button or reverts on disable.
                    RefreshAllAssist();
                    SaveLastAllEnum();
                }
                else
                    CrabFile.current.SetAssistInt(optionIndex, currentEnum);
            }
            else
            {
                UserSettings.SetInt(optionIndex, currentEnum);
            }
            GameManager.events.TriggerOptionsChanged(optionIndex);

            // The push sound plays only in play mode and only if a ButtonFlag sits on the same
            // object, so RevertEnum triggers it too.
            var flag = GetComponent<ButtonFlag>();
            if (flag)
                flag.PlayPushSound();
        }


    }

    /// <summary>
    /// Commits the current value of every registered assist enum control.
    /// </summary>
    public void SaveLastAllEnum()
    {
        for (int i = 0; i < assistOptions.Count; i++)
        {
            if (assistOptions[i].isEnum)
                assistOptions[i].SaveLast();
        }
    }

    protected virtual void SwitchEnum()
    {
        // Steps to the next option and wraps; with three options the index goes 0, 1, 2, 0.
        currentEnum++;
        if (currentEnum >= enumOptions.Length)
        {
            currentEnum = 0;
        }
        // With four preset entries, stepping from 2 reaches 3, the last entry, and wraps to 0; the
        // last entry is set only through SetToCustom.
        if (optionIndex == "assist_preset" && currentEnum >= enumOptions.Length - 1)
        {
            currentEnum = 0;//custom is no longer available
        }

        if (useActiveEnumColor)
        {
            enumFill.color = activeEnumColor;
            enumFill.enabled = currentEnum != 0;
        }

        // With confirmPrompt, the change only shows the confirm button and waits; without it, the
        // change is stored at once.
        RefreshConfirmButton();
        if (!confirmPrompt)
        {
            UpdateEnum();
        }
        UpdateEnumText();
    }

    /// <summary>
    /// Stores currentEnum, then either commits it as the baseline (no prompt) or opens the graphics
    /// confirm prompt.
    /// </summary>
    public void UpdateEnum()
    {
        SetEnum();
        OpenConfirm();
    }

    protected virtual void UpdateEnumText()
    {
        // A language option leaves its text and fill untouched here.
        if (isLanguage)
        {

            return;
        }
        // Each enumOptions entry is a localization key shown for that index.
        enumButtonText.SetIndex(enumOptions[currentEnum]);

        if (useActiveEnumColor)
        {
            enumFill.enabled = currentEnum != 0;
        }
    }

    private void UpdateSliderText()
    {
        if (sliderValueText)
        {
            if (displayAsPercentage)
            {
                // The value is rounded before scaling, so a value of 7 with a multiplier of 10
                // shows "70%".
                int percent = Mathf.RoundToInt(slider.value) * percentageMultiplier;
                sliderValueText.text = percent + "%";
                return;
            }

            sliderValueText.text = slider.value.ToString();
        }
    }

    [ContextMenu("Debug Toggle True")]
    public void TestToggle()
    {
        SetToggle(true);
    }

    /// <summary>
    /// Switches the assist preset to index 3 after the player edits a single assist option; it does
    /// nothing when the preset is already 3 or the control is being loaded from file.
    /// </summary>
    public void SetToCustom()
    {
        print("SET TO CUSTOM FROM " + gameObject.name);
        if (CrabFile.current.GetAssistInt("assist_preset") == 3 || setFromCode)
        {
            return;
        }
        CrabFile.current.SetAssistInt("assist_preset", 3);
        UpdatePresetUIFromFile();
    }

    public static void UpdatePresetUIFromFile()
    {
        for (int i = 0; i < assistOptions.Count; i++)
        {
            if (assistOptions[i].optionIndex == "assist_preset")
            {
                assistOptions[i].UpdateUIFromFile();
            }
        }
    }


    public void UpdateUIFromFile()
    {
        // Raised for the whole load so SetToCustom ignores the changes it causes; the early return
        // for a missing save leaves it raised.
        setFromCode = true;



        if (isAssistMode)
        {
            if (CrabFile.current == null)
                return;
        }

        switch (optionType)
        {
            case OPTIONTYPE.Toggle:
                bool boolFromFile = false;
                if (isAssistMode)
                {
                    boolFromFile = CrabFile.current.GetAssistBool(optionIndex);
                }
                else
                {
                    boolFromFile = UserSettings.GetBool(optionIndex);
                }
                print(gameObject.name);

                toggle.isOn = boolFromFile;
                // Assigning isOn raises onValueChanged only when the value changes, so SetToggle
                // is called directly to set the pip target and store the value even when it is
                // unchanged.
                SetToggle(toggle.isOn);
                setFromCode = false;
                break;
            case OPTIONTYPE.Slider:
                int intFromSlider = isAssistMode ? CrabFile.current.GetAssistInt(optionIndex) : UserSettings.GetInt(optionIndex);
                // Assigning value calls SetSlider through the listener only when it changes, so
                // the text is refreshed directly as well.
                slider.value = intFromSlider;
                UpdateSliderText();
                setFromCode = false;
                break;
            case OPTIONTYPE.Enum:
                currentEnum = isAssistMode ? CrabFile.current.GetAssistInt(optionIndex) : UserSettings.GetInt(optionIndex);
                // The loaded index becomes the committed baseline, so no confirm button appears.
                SaveLast();

                UpdateEnumText();

                setFromCode = false;
                break;
            default:
                // Reached when Init found no toggle, slider or button on the object.
                if (useActiveEnumColor)
                {
                    enumFill.color = activeEnumColor;
                    enumFill.enabled = currentEnum != 0;
                }

                setFromCode = false;
                break;
        }
    }

    [Button]
    public void RevertEnum()
    {
        // Restores the committed index, hides the confirm button, writes the value back to storage
        // and refreshes the label.
        currentEnum = lastEnum;
        RefreshConfirmButton();


        if (useActiveEnumColor)
        {
            enumFill.color = activeEnumColor;
            enumFill.enabled = currentEnum != 0;
        }
        SetEnum();
        
        UpdateEnumText();
    }

    public void SaveLast()
    {
        lastEnum = currentEnum;
        RefreshConfirmButton();
    }

    public void RefreshConfirmButton()
    {
        if (confirmPrompt)
        {
            // The confirm button shows only while a change is unconfirmed; the parent ButtonList
            // is refreshed only when that visibility flips, so navigation picks the button up or
            // drops it.
            bool b = !(lastEnum == currentEnum);
            if (b != confirmButton.gameObject.activeInHierarchy)
            {
                confirmButton.gameObject.SetActive(b);
                ButtonList bList = GetComponentInParent<ButtonList>();
                if (bList) bList.Refresh();
            }
        }
    }

    
    public void OpenConfirm()
    {
        // Without a prompt, the stored value is simply committed as the new baseline.
        if (!confirmPrompt)
        {
            SaveLast();
            return;
        }
        OptionsMenu.instance.graphicConfirmPrompt.Open();
    }

    [NaughtyAttributes.ShowIf("isEnum")]
    public bool confirmPrompt;
    [NaughtyAttributes.ShowIf("isEnum")]
    public ButtonFlag confirmButton;

}
