/*
 * Turns action tags in display text into controller or keyboard sprite tags for TextMeshPro, and
 * keeps each text's sprite sheet matched to the active input device. CheckControllerChanged works
 * out the platform from a Rewired controller's names and, when the platform changes, refreshes
 * localized text and raises GameManager.events.PlatformChanged. RefreshPlatformIconDictionary asks
 * Rewired, for player 0, which element each action in actionToIndex is bound to. It stores either
 * a sprite tag body (gamepads) or a key name (PC) in actionToSpriteIndex. ReplaceInputPrompts
 * rewrites strings from that table and UpdatePrompt swaps the sheet. Both steps read the table by
 * platform, so it should be rebuilt after a platform change and before text is rewritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;
using FMODUnity;
using UnityEngine;
using Rewired;
using Steamworks;
using TMPro;
using Data = Rewired.Data;

public static class PromptManager
{
    /// <summary>
    /// While DebugSettings forces platform prompts, the getter returns the forced platform and
    /// ignores the stored value. The setter still writes _currentPlatform, so a platform set during
    /// forcing only takes effect once forcing is turned off.
    /// </summary>
    public static Platform currentPlatform
    {
        get
        {
            if (DebugSettings.settings.forcePlatformPrompts)
                return DebugSettings.settings.forcedPlatform;
            else
                return _currentPlatform;
        }

        set
        {
            _currentPlatform = value;
        }
    }

    /// <summary>
    /// Keys are the tags as written in text, square brackets included, and values are Rewired
    /// action ids passed to the map lookups. RefreshPlatformIconDictionary walks only these keys,
    /// so an action missing here is never replaced in text.
    /// </summary>
    private static Dictionary<string, int> actionToIndex = new Dictionary<string, int>()
    {
        {"[Attack]", 12},
        {"[Block]", 9},
        {"[Dodge]", 38},
        {"[UmamiAttack]", 16},
        {"[Interact]", 10},
        {"[Focus]", 4},
        {"[Jump]", 15},
        {"[UIConfirm]", 25},
        {"[UICancel]", 26},
        {"[Throw]", 39},
        {"[Drink]", 40},
        {"[SwapHammer]", 51},
        {"[CycleTechnique]", 42},
        {"[ShellAbility]", 48},
        {"[TapSprint]", 50},
        {"[UIAlt]", 37},
        
    }; // This needs adding if we want additional prompts
        

    /// <summary>
    /// Keyed by Rewired elementIndex rather than by element name, and reached only through
    /// GetIntToSpriteDict for Xbox with isAxis false. Values are tag bodies without angle brackets,
    /// as in the name tables.
    /// </summary>
    private static Dictionary<int, string> buttonIndexToSpriteIndexXbox = new Dictionary<int, string>
    {
        {0,  "sprite=0 tint=1"}, // A
        {1,  "sprite=1 tint=1"}, // B
        {2,  "sprite=2 tint=1"}, // X
        {3,  "sprite=3 tint=1"}, // Y

        {4,  "sprite=4 tint=1"}, // LB
        {5,  "sprite=5 tint=1"}, // RB
        
        {9,  "sprite=10 tint=1"}, // R3
        {10,  "sprite=11 tint=1"}, // L3

        {11,  "sprite=12 tint=1"}, // D-Pad up
        {12,  "sprite=15 tint=1"}, // D-Pad right
        {13,  "sprite=13 tint=1"}, // D-Pad down
        {14,  "sprite=14 tint=1"}, // D-Pad left
    };

    /// <summary>
    /// Axis counterpart of the table above, returned for Xbox when the map found came from an axis;
    /// elementIndex 4 gives "sprite=6 tint=1".
    /// </summary>
    private static Dictionary<int, string> axisIndexToSpriteIndexXbox = new Dictionary<int, string>
    {
        {4,  "sprite=6 tint=1"}, // LT
        {5,  "sprite=7 tint=1"}, // RT
    };
    
    /// <summary>
    /// Keyed by Rewired's elementIdentifierName and compared ignoring case, so "left trigger" finds
    /// the same entry as "Left Trigger". Several names share one sprite, such as Left Shoulder and
    /// Left Bumper both giving 4, so either naming of the same pad element resolves.
    /// </summary>
    private static Dictionary<string, string> buttonNameToSpriteIndexXbox = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        {"A",  "sprite=0 tint=1"}, // A
        {"B",  "sprite=1 tint=1"}, // B
        {"X",  "sprite=2 tint=1"}, // X
        {"Y",  "sprite=3 tint=1"}, // Y
        {"Left Shoulder",  "sprite=4 tint=1"}, // LB
        {"Right Bumper",  "sprite=5 tint=1"}, // RB
        {"Right Shoulder",  "sprite=5 tint=1"}, // RB
        {"Left Bumper",  "sprite=4 tint=1"}, // LB
        {"Left Stick Button",  "sprite=10 tint=1"}, // L3
        {"Right Stick Button",  "sprite=11 tint=1"}, // R3

        {"D-Pad Up",  "sprite=12 tint=1"}, // D-Pad up
        {"D-Pad Down",  "sprite=13 tint=1"}, // D-Pad down
        {"D-Pad Left",  "sprite=14 tint=1"}, // D-Pad left
        {"D-Pad Right",  "sprite=15 tint=1"}, // D-Pad right

        {"Left Trigger",  "sprite=6 tint=1"}, // LT
        {"Right Trigger",  "sprite=7 tint=1"}, // RT
        
        {"Right Stick Y",  "sprite=18 tint=1"}, // Right stick y
        {"Right Stick X",  "sprite=19 tint=1"}, // Right stick x
        
        {"Right Stick Up",  "sprite=20 tint=1"}, // Right stick up
        {"Right Stick Down",  "sprite=21 tint=1"}, // Right stick down
        {"Right Stick Left",  "sprite=22 tint=1"}, // Right stick left
        {"Right Stick Right",  "sprite=23 tint=1"}, // Right stick right

        
        {"Left Stick Y",  "sprite=26 tint=1"}, // Left stick y
        {"Left Stick X",  "sprite=27 tint=1"}, // Left stick x
        
        {"Left Stick Up",  "sprite=28 tint=1"}, // Left stick up
        {"Left Stick Down",  "sprite=29 tint=1"}, // Left stick down
        {"Left Stick Left",  "sprite=30 tint=1"}, // Left stick left
        {"Left Stick Right",  "sprite=31 tint=1"}, // Left stick right

        {"Back",  "sprite=9 tint=1"}, // View
        {"Start",  "sprite=8 tint=1"}, // Menu
        {"Menu button",  "sprite=8 tint=1"}, // Menu
        {"View button",  "sprite=9 tint=1"}, // View
    };

    //Dictionary for all buttons names in rewired for each styles buttons to control prompts better
    private static Dictionary<string, string> buttonNameToSpriteIndexPlaystation = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        {"cross button",  "sprite=0 tint=1"}, // A
        {"circle button",  "sprite=1 tint=1"}, // B
        {"square button",  "sprite=2 tint=1"}, // X
        {"triangle button",  "sprite=3 tint=1"}, // Y
        {"L1 button",  "sprite=4 tint=1"}, // LB
        {"R1 button",  "sprite=5 tint=1"}, // RB
        {"L3 button",  "sprite=10 tint=1"}, // L3
        {"R3 button",  "sprite=11 tint=1"}, // R3

        {"up button",  "sprite=12 tint=1"}, // D-Pad up
        {"right button",  "sprite=15 tint=1"}, // D-Pad right
        {"down button",  "sprite=13 tint=1"}, // D-Pad down
        {"left button",  "sprite=14 tint=1"}, // D-Pad left

        {"L2 button",  "sprite=6 tint=1"}, // LT
        {"R2 button",  "sprite=7 tint=1"}, // RT
        
        {"cross",  "sprite=0 tint=1"}, // A
        {"circle",  "sprite=1 tint=1"}, // B
        {"square",  "sprite=2 tint=1"}, // X
        {"triangle",  "sprite=3 tint=1"}, // Y
        {"L1",  "sprite=4 tint=1"}, // LB
        {"R1",  "sprite=5 tint=1"}, // RB
        {"L3",  "sprite=10 tint=1"}, // L3
        {"R3",  "sprite=11 tint=1"}, // R3

        {"up",  "sprite=12 tint=1"}, // D-Pad up
        {"right",  "sprite=15 tint=1"}, // D-Pad right
        {"down",  "sprite=13 tint=1"}, // D-Pad down
        {"left",  "sprite=14 tint=1"}, // D-Pad left

        {"L2",  "sprite=6 tint=1"}, // LT
        {"R2",  "sprite=7 tint=1"}, // RT
        
        {"Left Stick Button",  "sprite=10 tint=1"}, // L3
        {"Right Stick Button",  "sprite=11 tint=1"}, // R3
        {"D-Pad Up",  "sprite=12 tint=1"}, // D-Pad up
        {"D-Pad Right",  "sprite=15 tint=1"}, // D-Pad right
        {"D-Pad Down",  "sprite=13 tint=1"}, // D-Pad down
        {"D-Pad Left",  "sprite=14 tint=1"}, // D-Pad left
        

        {"Right Stick Y",  "sprite=18 tint=1"}, // Right stick y
        {"Right Stick X",  "sprite=19 tint=1"}, // Right stick x
        
        {"Right Stick Up",  "sprite=20 tint=1"}, // Right stick up
        {"Right Stick Down",  "sprite=21 tint=1"}, // Right stick down
        {"Right Stick Left",  "sprite=22 tint=1"}, // Right stick left
        {"Right Stick Right",  "sprite=23 tint=1"}, // Right stick right

        
        {"Left Stick Y",  "sprite=26 tint=1"}, // Left stick y
        {"Left Stick X",  "sprite=27 tint=1"}, // Left stick x
        
        {"Left Stick Up",  "sprite=28 tint=1"}, // Left stick up
        {"Left Stick Down",  "sprite=29 tint=1"}, // Left stick down
        {"Left Stick Left",  "sprite=30 tint=1"}, // Left stick left
        {"Left Stick Right",  "sprite=31 tint=1"}, // Left stick right

        {"Touchpad Button",  "sprite=9 tint=1"}, // Touchpad
        {"touch pad button",  "sprite=9 tint=1"}, // Touchpad
        
        {"Create",  "sprite=24 tint=1"}, // Create
        {"Options",  "sprite=8 tint=1"}, // Options
        {"options button",  "sprite=8 tint=1"}, // Options
        {"Back",  "sprite=31 tint=1"}, // Back
        {"Start",  "sprite=31 tint=1"}, // Start
        
    };

    /// <summary>
    /// Face buttons are keyed by their Switch labels, but each gets the slot number that the Xbox
    /// table gives the button in the same physical position. For example B, the bottom button on a
    /// Switch pad, gets 0 like Xbox A.
    /// </summary>
    private static Dictionary<string, string> buttonNameToSpriteIndexSwitch = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        {"B",  "sprite=0 tint=1"}, // A
        {"A",  "sprite=1 tint=1"}, // B
        {"Y",  "sprite=2 tint=1"}, // X
        {"X",  "sprite=3 tint=1"}, // Y
        {"L",  "sprite=4 tint=1"}, // LB
        {"R",  "sprite=5 tint=1"}, // RB
        {"Left Stick",  "sprite=10 tint=1"}, // L3
        {"Right Stick",  "sprite=11 tint=1"}, // R3

        {"Up Button",  "sprite=12 tint=1"}, // D-Pad up
        {"Down Button",  "sprite=13 tint=1"}, // D-Pad down
        {"Left Button",  "sprite=14 tint=1"}, // D-Pad left
        {"Right Button",  "sprite=15 tint=1"}, // D-Pad right
        {"+Control Pad Up",  "sprite=12 tint=1"}, // D-Pad up
        {"+Control Pad Right",  "sprite=15 tint=1"}, // D-Pad right
        {"+Control Pad Down",  "sprite=13 tint=1"}, // D-Pad down
        {"+Control Pad Left",  "sprite=14 tint=1"}, // D-Pad left
        

        {"ZL",  "sprite=6 tint=1"}, // LT
        {"ZR",  "sprite=7 tint=1"}, // RT
        
        {"Right Stick Y",  "sprite=18 tint=1"}, // Right stick y
        {"Right Stick X",  "sprite=19 tint=1"}, // Right stick x
        
        {"Right Stick Up",  "sprite=20 tint=1"}, // Right stick up
        {"Right Stick Down",  "sprite=21 tint=1"}, // Right stick down
        {"Right Stick Left",  "sprite=22 tint=1"}, // Right stick left
        {"Right Stick Right",  "sprite=23 tint=1"}, // Right stick right

        
        {"Left Stick Y",  "sprite=26 tint=1"}, // Left stick y
        {"Left Stick X",  "sprite=27 tint=1"}, // Left stick x
        
        {"Left Stick Up",  "sprite=28 tint=1"}, // Left stick up
        {"Left Stick Down",  "sprite=29 tint=1"}, // Left stick down
        {"Left Stick Left",  "sprite=30 tint=1"}, // Left stick left
        {"Left Stick Right",  "sprite=31 tint=1"}, // Left stick right
        
    };
    


    /// <summary>
    /// Filled only by RefreshPlatformIconDictionary and read by ReplaceInputPrompts; until the
    /// first refresh it is empty and action tags are not replaced. On PC its values are Rewired key
    /// names such as "Space", and on gamepads they are sprite tag bodies such as "sprite=6 tint=1",
    /// so what a value means depends on the platform at refresh time.
    /// </summary>
    private static Dictionary<string, string> actionToSpriteIndex = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Keyboard key names mapped to sprite numbers in the keyboard sheet, compared ignoring case.
    /// Digits and keypad digits share a number, as do left and right modifiers, so "Keypad 7" and
    /// "7" both give 7.
    /// </summary>
    private static Dictionary<string, int> codeToSpriteKeyboard = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
    {
        {"Left Mouse Button", 109},
        {"Right Mouse Button", 110},
        {"Mouse Button 3", 111},

        {"MOUSE", 108},

        {"WASD", 115},

        {"0", 0},
        {"1", 1},
        {"2", 2},
        {"3", 3},
        {"4", 4},
        {"5", 5},
        {"6", 6},
        {"7", 7},
        {"8", 8},
        {"9", 9},

        {"Keypad 0", 0},
        {"Keypad 1", 1},
        {"Keypad 2", 2},
        {"Keypad 3", 3},
        {"Keypad 4", 4},
        {"Keypad 5", 5},
        {"Keypad 6", 6},
        {"Keypad 7", 7},
        {"Keypad 8", 8},
        {"Keypad 9", 9},

        {"A", 10},
        {"B", 11},
        {"C", 12},
        {"D", 13},
        {"E", 14},
        {"F", 15},
        {"G", 16},
        {"H", 17},
        {"I", 18},
        {"J", 19},
        {"K", 20},
        {"L", 21},
        {"M", 22},
        {"N", 23},
        {"O", 24},
        {"P", 25},
        {"Q", 26},
        {"R", 27},
        {"S", 28},
        {"T", 29},
        {"U", 30},
        {"V", 31},
        {"W", 32},
        {"X", 33},
        {"Y", 34},
        {"Z", 35},

        {"F1", 36},
        {"F2", 37},
        {"F3", 38},
        {"F4", 39},
        {"F5", 40},
        {"F6", 41},
        {"F7", 42},
        {"F8", 43},
        {"F9", 44},
        {"F10", 45},
        {"F11", 46},
        {"F12", 47},

        {"Left Control", 49},
        {"Right Control", 49},
        {"Left Alt", 50},
        {"Right Alt", 50},
        {"Left Shift", 51},
        {"Right Shift", 51},
        {"Caps Lock", 52},
        {"Tab", 53},
        {"Esc", 54},
        {"Backspace", 55},

        {"Up Arrow", 56},
        {"Right Arrow", 57},
        {"Down Arrow", 58},
        {"Left Arrow", 59},

        {"Return", 68},
        {"Space", 69},

        {"/", 76},
        {"Keypad /", 76},
        {"Keypad *", 77},
        {"-", 78},
        {"Keypad -", 78},
        {"Keypad +", 79},

        {"=", 80},
        {"Keypad Enter", 80},
        {"Back Quote", 81},
        {"[", 82},
        {"]", 83},
        {"\\", 84},
        {";", 85},
        {"'", 86},
        {",", 87},
        {".", 88},

        {"Insert", 70},
        {"Delete", 71},
        {"Home", 72},
        {"End", 73},
        {"Page Up", 74},
        {"Page Down", 75},

        {"Left Command", 60},
        {"Right Command", 60}
    };
    
    private static Dictionary<string, string> additionalKeyboardReplacements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        {"Left Control", "LCtrl"},
        {"Right Control", "RCtrl"},
        {"Left Shift", "LShift"},
        {"Right Shift", "RShift"},
        {"Left Alt", "LAlt"},
        {"Right Alt", "RAlt"}
    };
    

    /// <summary>
    /// Literal sprite tags that may already be in a string, mapped to the keyboard key that
    /// replaces them on PC. ReplaceInputPrompts finds them with string.Contains, so they must match
    /// exactly, including case. For example "&lt;sprite=0 tint=1&gt;" becomes "&lt;sprite=109
    /// tint=1&gt;", and an empty value deletes the tag. "ESC" resolves to 54 because the keyboard
    /// table ignores case.
    /// </summary>
    private static Dictionary<string, string> actionToPromptKeyboard = new Dictionary<string, string>()
    {
        {"<sprite=1>","ESC"},
        {"<sprite=1 tint=1>","ESC"},
        
        {"<sprite=4 tint=1>",""},
        {"<sprite=5 tint=1>",""},

        {"<sprite=0>","Left Mouse Button"},
        {"<sprite=0 tint=1>","Left Mouse Button"},
        {"<sprite=17 tint=1>","MOUSE"},

        {"<sprite=16 tint=1>", "WASD"},

        {"<sprite=8 tint=1>", "ESC"},
        {"<sprite=8>", "ESC"},
    };
    
    /// <summary>
    /// Built on first access from GlobalSettings and then reused, so sheets assigned in
    /// GlobalSettings afterwards are not seen. These are the sheets UpdatePrompt may overwrite, and
    /// the null entry makes Contains(null) true; a text on any other sheet keeps it.
    /// </summary>
    static List<TMP_SpriteAsset> swappableSheets
    {
        get
        {
            if (sS == null)
            {
                sS = new List<TMP_SpriteAsset>()
                {
                    GlobalSettings.settings.defaultSpriteSheet,
                    GlobalSettings.settings.xboxSpriteSheet,
                    GlobalSettings.settings.ps4SpriteSheet,
                    GlobalSettings.settings.ps5SpriteSheet,
                    GlobalSettings.settings.switchSpriteSheet,
                    GlobalSettings.settings.keyboardSpriteSheet,
                    GlobalSettings.settings.keyboardSpriteSheetRussian,
                    GlobalSettings.settings.keyboardSpriteSheetAsian,
                    GlobalSettings.settings.keyboardSpriteSheet,
                    null
                };
            }

            return sS;
        }
    }
    
    /// <summary>
    /// Playstation uses the PS4 sheet and Playstation5 its own; any platform not tested here falls
    /// back to the default sheet.
    /// </summary>
    public static TMP_SpriteAsset currentSpriteAsset
    {
        get
        {
            if (currentPlatform == Platform.Xbox)
                return GlobalSettings.settings.xboxSpriteSheet;
            if (currentPlatform == Platform.Playstation)
                return GlobalSettings.settings.ps4SpriteSheet;
            if (currentPlatform == Platform.Playstation5)
                return GlobalSettings.settings.ps5SpriteSheet;
            if (currentPlatform == Platform.PC)
                return GlobalSettings.settings.keyboardSpriteSheet;
            if (currentPlatform == Platform.Switch)
                return GlobalSettings.settings.switchSpriteSheet;
        
            return GlobalSettings.settings.defaultSpriteSheet;
        }
    }

    

    

    //Gets a string and returns the same string but with all sprites removed
    public static string RemoveSprites(string originalString)
    {
        // Each pass turns the first "<[" tag into plain bracketed text. It deletes the '<' and
        // then the next '>', or, when "tint=" comes before that '>', everything from the tint
        // through the '>'. So "Press <[Jump]> now" becomes "Press [Jump] now". Each pass shortens
        // the string, so the loop ends even when no '>' follows.
        while (originalString.Contains("<["))
        {
            int indexOfStartTag = originalString.IndexOf("<[");
            // Found before the '<' is removed, so in the shortened string the tint starts one
            // position earlier, which the -1 below corrects for. A tint belonging to a later tag
            // fails the check against the closing '>' and is ignored.
            int indexOfTint = originalString.ToLower().IndexOf("tint=", indexOfStartTag);

            originalString = originalString.Remove(indexOfStartTag, 1);

            for (int i = indexOfStartTag; i < originalString.Length; i++)
            {
                if (originalString[i] == '>')
                {
                    if (indexOfTint != -1 && indexOfTint <= i) // We have a tint, remove the tint instead
                    {
                        // Trace for "<[Jump] tint=1>": indexOfTint is 8. After the '<' is removed
                        // the string is "[Jump] tint=1>", with '>' at 13. Remove(7, 7) then leaves
                        // "[Jump] ", keeping the space that stood before the tint.
                        originalString = originalString.Remove(indexOfTint - 1, i - indexOfTint + 2);
                    }
                    else
                    {
                        originalString = originalString.Remove(i, 1);
                    }

                    break;
                }
            }
        }

        return originalString;
    }

    /// <summary>
    /// A known key name becomes a full tag, so "space" gives "&lt;sprite=69 tint=1&gt;". The lookup
    /// ignores case anyway, so the upper-casing only shows in the fallback, where "Num Lock" comes
    /// back as plain text "NUM LOCK".
    /// </summary>
    public static string GetKeyboardSprite(string originalString)
    {
        string newString = originalString.ToUpper();

        if (codeToSpriteKeyboard.ContainsKey(newString))
        {
            int index = codeToSpriteKeyboard[newString];
            newString = $"<sprite={index} tint=1>";
        }

        return newString;
    }
    //Replaces the action tags and sprite tags in a string with the prompts of the current platform
    public static string ReplaceInputPrompts(string originalString)
    {
        // PC text is rewritten in two passes: first literal sprite tags from
        // actionToPromptKeyboard, then action tags whose stored values are key names. Every
        // replacement first runs RemoveSprites over the whole string. This strips the brackets
        // around all "<[Action]>" tags, because GetKeyboardSprite brings its own, which would
        // otherwise give "<<sprite=69 tint=1>>". If the platform changed after the last refresh, a
        // gamepad value such as "sprite=5 tint=1" is taken here as a key name and shown as
        // "SPRITE=5 TINT=1".
        if (currentPlatform == Platform.PC)
        {
            foreach (string key in actionToPromptKeyboard.Keys)
            {
                string code = actionToPromptKeyboard[key];
                if (originalString.Contains(key))
                {
                    // A known key name becomes its sprite tag, an empty value deletes the match,
                    // and any other name falls through GetKeyboardSprite and shows as upper-cased
                    // text.
                    if (codeToSpriteKeyboard.ContainsKey(code))
                    {
                        originalString = RemoveSprites(originalString).Replace(key, GetKeyboardSprite(code));
                    }
                    else if (string.IsNullOrEmpty(code))
                    {
                        originalString = RemoveSprites(originalString).Replace(key, "");
                    }
                    else
                    {
                        originalString = RemoveSprites(originalString).Replace(key, GetKeyboardSprite(code));
                    }
                }
            }
            
            // RemoveSprites only runs when some key matches, so a string with no matching tag
            // keeps its "<[...]>" tags untouched. Example: with [Jump] bound to "Space", "Press
            // <[Jump]>" becomes "Press [Jump]" and then "Press <sprite=69 tint=1>".
            foreach (string key in actionToSpriteIndex.Keys)
            {
                if (originalString.Contains(key))
                {
                    string code = actionToSpriteIndex[key];
                    if (codeToSpriteKeyboard.ContainsKey(code))
                    {
                        originalString = RemoveSprites(originalString).Replace(key, GetKeyboardSprite(code));
                    }
                    else if (string.IsNullOrEmpty(code))
                    {
                        originalString = RemoveSprites(originalString).Replace(key, "");
                    }
                    else
                    {
                        originalString = RemoveSprites(originalString).Replace(key, GetKeyboardSprite(code));
                    }
                }
            }

        }
        else
        {
            // On gamepads only the tag body is substituted, and the text's own angle brackets
            // complete the tag. With [Attack] stored as "sprite=5 tint=1", "<[Attack]>" becomes
            // "<sprite=5 tint=1>", while a bare "[Attack]" would show the body as plain text.
            foreach (string key in actionToSpriteIndex.Keys)
            {
                originalString = originalString.Replace(key, actionToSpriteIndex[key]);
            }
        }
        
        return originalString;
    }

    /// <summary>
    /// Rebuilds actionToSpriteIndex from scratch for Rewired player 0 and the platform current at
    /// the call. The whole loop sits in one try, so an exception is logged and leaves only the
    /// actions handled before it. An unbound action, or one whose element has no sprite, is logged
    /// and left out, so its tag stays unreplaced.
    /// </summary>
    public static void RefreshPlatformIconDictionary()
    {
        try
        {
            actionToSpriteIndex.Clear();

            Rewired.Player inputPlayer = ReInput.players.GetPlayer(0);

            // Try to find the first joystick map (in case a controller is connected when the game starts)
            foreach (string name in actionToIndex.Keys)
            {
                int index = actionToIndex[name];
                // isAxis records where the map came from and only matters to the index-based
                // lookup. It is true for a joystick axis map and for a mouse map, and false for a
                // keyboard map.
                bool isAxis = false;
                // buttonMap is the object that stores pretty much all the info we need to translate the action to a name for Rewired to know which button the move is
                ActionElementMap inputMap = currentPlatform == Platform.PC ? null : inputPlayer.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Joystick, 0, index);
                // Lookup order is joystick button, then joystick axis, then keyboard, then mouse.
                // The first map found wins, so a pad binding beats a keyboard one for the same
                // action, except on PC where joystick maps are skipped.
                if (inputMap == null && currentPlatform != Platform.PC)
                {
                    inputMap = inputPlayer.controllers.maps.GetFirstAxisMapWithAction(ControllerType.Joystick, index);
                    isAxis = true;
                }

                if (inputMap == null)
                {
                    isAxis = false;
                    inputMap = inputPlayer.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, index);
                }

                if (inputMap == null)
                {
                    isAxis = true;
                    inputMap = inputPlayer.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Mouse, index);
                }
                
                if (inputMap != null)
                {
                    if (currentPlatform == Platform.PC)
                    {
                        // We are on keyboard
                        string value = inputMap.elementIdentifierName;

                        // The raw element name, such as "Space" or "Left Mouse Button", is stored
                        // and only turned into a sprite later by ReplaceInputPrompts.
                        actionToSpriteIndex.Add(name, value);
                    }
                    else if (currentPlatform == Platform.Playstation ||
                             currentPlatform == Platform.Playstation5 ||
                             currentPlatform == Platform.Switch ||
                             currentPlatform == Platform.Xbox)
                    {
                        // We are on a common gamepad
                        string value;
                        // PS4 and PS5 share the PlayStation table, and the match ignores case. On
                        // Xbox, an action bound to "Right Trigger" is stored as "sprite=7 tint=1".
                        if (GetStringToSpriteDict(currentPlatform).TryGetValue(inputMap.elementIdentifierName,
                                out value))
                        {
                            actionToSpriteIndex.Add(name, value);
                        }
                        else
                        {
                            // We are on controller but found no match
                            Teltavex.LogWarning(
                                $"[PromptManager.RefreshPlatformIconDictionary] The actionName {name} has a corresponding mapping in Rewired, but does not have a match in the sprite dictionary for its elementIdentifierName {inputMap.elementIdentifierName}. This will probably result in the prompt not replacing the sprite.");
                        }
                    }
                    else
                    {
                        // Fallback to the old code for systems we don't test
                        string value;
                        if (GetIntToSpriteDict(currentPlatform, isAxis).TryGetValue(inputMap.elementIndex, out value))
                        {
                            actionToSpriteIndex.Add(name, value);
                        }
                        else
                        {
                            Teltavex.LogWarning(
                                $"[PromptManager.RefreshPlatformIconDictionary] The actionName {name} has a corresponding mapping in Rewired, but does not have a match in the sprite dictionary for its elementIndex {inputMap.elementIndex}. This will probably result in the prompt not replacing the sprite.");
                        }
                    }
                }
                else
                {
                    Teltavex.LogWarning(
                        $"[PromptManager.RefreshPlatformIconDictionary] The actionName {name} does not have a corresponding map in Rewired. Is this ability not bound?");
                }
            }
        }
        catch (Exception e)
        {
            Teltavex.LogError(e);
        }
    }

    /// <summary>
    /// Unlike the stored table values, the result comes wrapped in angle brackets, so "Right
    /// Trigger" on Xbox gives "&lt;sprite=7 tint=1&gt;". On PC and any platform without a name
    /// table, the empty table makes it return the input unchanged.
    /// </summary>
    public static string GetSpriteFromRewiredInputName(string original)
    {
        var dict = GetStringToSpriteDict(currentPlatform);
        if (dict.ContainsKey(original))
        {
            return $"<{dict[original]}>";
        }

        return original;
    }

    private static Platform _currentPlatform;
    
    // REWIRED stuff
    private static Dictionary<int, string> emptyIntDict = new Dictionary<int, string>();
    private static Dictionary<string, string> emptyStringDict = new Dictionary<string, string>();
    private static List<TMP_SpriteAsset> sS;

    /// <summary>
    /// PC and any platform not listed get an empty table, so name lookups there simply miss.
    /// </summary>
    private static Dictionary<string,string> GetStringToSpriteDict(Platform platform)
    {
        switch (platform)
        {
            case Platform.Playstation:
                return buttonNameToSpriteIndexPlaystation;
            case Platform.Playstation5:
                return buttonNameToSpriteIndexPlaystation;
            case Platform.Switch:
                return buttonNameToSpriteIndexSwitch;
            case Platform.Xbox:
                return buttonNameToSpriteIndexXbox;
            default:
                return emptyStringDict;
        }
    }

    /// <summary>
    /// Only Xbox has index tables, and isAxis picks the trigger table or the button table.
    /// </summary>
    private static Dictionary<int, string> GetIntToSpriteDict(Platform platform, bool isAxis = false)
    {
        // This is only here because it's a fallback, since it returns an empty dictionary if nothing is found
        if (platform == Platform.Xbox)
        {
            if (isAxis)
                return axisIndexToSpriteIndexXbox;
            else
                return buttonIndexToSpriteIndexXbox;
        }

        return emptyIntDict;
    }

    public static Platform FORCE_PLATFORM = Platform.PC;

    /// <summary>
    /// A Keyboard sets PC, and a Joystick is classified by substrings of its lower-cased hardware
    /// and controller names; any other controller type leaves the platform as it was. The tests run
    /// in order, so an Xbox, XInput or Microsoft match wins over the rest. "dualsense" is checked
    /// before the wider PlayStation test, and an unrecognised pad is treated as Xbox.
    /// </summary>
    public static void CheckControllerChanged(Rewired.Controller newController)
    {
        // Read through the getter, so while debug forcing is on, both this and the new value equal
        // the forced platform and nothing is refreshed.
        Platform old = currentPlatform;
        
        if (newController is Rewired.Keyboard)
        {
            // Not much to do here, since it will be the same keyboard in most cases
            currentPlatform = Platform.PC;
        }
        else if (newController is Rewired.Joystick)
        {
            // These strings need lower here since change when we switch to Big Picture for some reason
            string hardwareName = newController.hardwareName.ToLower();
            string name = newController.name.ToLower();
            
            Debug.Log("TESTING CONTROLLER SWAP: " + hardwareName + " - " + newController.hardwareIdentifier + " - " + newController.name + " - " + newController.hardwareTypeGuid.ToString());
            
            if (hardwareName.Contains("xbox") || hardwareName.Contains("xinput") || name.Contains("xinput") || hardwareName.Contains("microsoft"))
            {
                currentPlatform = Platform.Xbox;
            }
            else if (hardwareName.Contains("dualsense"))
            {
                currentPlatform = Platform.Playstation5;
            }
            else if (hardwareName.Contains("playstation") || name.Contains("sony") || name.Contains("dualshock"))
            {
                currentPlatform = Platform.Playstation;
            }
            else if (hardwareName.Contains("nintendo") || name.Contains("switch") || name.Contains("joycon"))
            {
                currentPlatform = Platform.Switch;
            }
            else
            {
                currentPlatform = Platform.Xbox;
            }
        }

        // Only refresh the text if we change controller
        if (old != currentPlatform)
        {
            LocalizedText.RefreshAllText(true, true);
            GameManager.events.PlatformChanged();
        }
    }

    /// <summary>
    /// Swaps the sheet to the current platform's when the text has none or uses a swappable sheet;
    /// a custom sheet is left alone. Only the sheet changes here, not the string.
    /// </summary>
    public static void UpdatePrompt(TextMeshProUGUI textAsset)
    {
        // Check sprite sheet
        if (DebugSettings.settings.forcePlatformPrompts)
        {
            FORCE_PLATFORM = DebugSettings.settings.forcedPlatform;
        }

        if (swappableSheets.Contains(textAsset.spriteAsset) || textAsset.spriteAsset == null)
        {
            textAsset.spriteAsset = currentSpriteAsset;
        }
    }

    /// <summary>
    /// Same test and swap as the TextMeshProUGUI overload, for TextMeshPro components.
    /// </summary>
    public static void UpdatePrompt(TextMeshPro textAsset)
    {
        // Check sprite sheet
        if (DebugSettings.settings.forcePlatformPrompts)
        {
            FORCE_PLATFORM = DebugSettings.settings.forcedPlatform;
        }

        if (swappableSheets.Contains(textAsset.spriteAsset) || textAsset.spriteAsset == null)
        {
            textAsset.spriteAsset = currentSpriteAsset;
        }
    }
    
    /// <summary>
    /// Uses the same condition as UpdatePrompt, so it is true exactly for texts whose sheet
    /// UpdatePrompt would replace. Unity's bool check also treats a destroyed sprite asset as
    /// missing.
    /// </summary>
    public static bool CheckIfPrompt(TextMeshProUGUI textAsset)
    {
        // A text without a sprite asset or with a swappable sprite sheet counts as a prompt
        if (!textAsset.spriteAsset)
        {
            return true;
        }

        if (swappableSheets.Contains(textAsset.spriteAsset))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same check as the overload above, for TextMeshPro.
    /// </summary>
    public static bool CheckIfPrompt(TextMeshPro textAsset)
    {
        // A text without a sprite asset or with a swappable sprite sheet counts as a prompt
        if (!textAsset.spriteAsset)
        {
            return true;
        }

        if (swappableSheets.Contains(textAsset.spriteAsset))
        {
            return true;
        }

        return false;
    }
}
