/*
 * Loads one global dialogue data asset from Resources and looks up speaking characters and their
 * portraits, either by case-insensitive name or by index. DialogueData searches its main character
 * array before the side one. Each DialogueCharacterData maps portrait names and indices to
 * sprites, with "default" and -1 both standing for the default portrait.
 */
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Settings Files/DialogueData")]
public class DialogueData : ScriptableObject
{
    public string defaultTextBloop;
    public float defaultBloopDelay;
    public List<Sprite> additionalGenericPortraits;

    [SerializeField] DialogueCharacterData[] characterData;
    [SerializeField] DialogueCharacterData[] sideCharacterData;

    void copy()
    {
        // Overwrites the start of sideCharacterData with the main entries; sideCharacterData must
        // be at least as long, or CopyTo throws.
        characterData.CopyTo(sideCharacterData, 0);
    }

    static bool initialized;
    static DialogueData _s;

    [ShowNativeProperty]
    public static DialogueData data
    {
        get
        {
            TryInitDialogueData();
            return _s;
        }
    }

    public static void TryInitDialogueData()
    {
        // initialized is set even when Load returns null, so a missing asset is never retried and
        // data stays null.
        if(!initialized)
        {
            _s = Resources.Load<DialogueData>("Data/GlobalDialogueData");
            initialized = true;
        }
    }

    public DialogueCharacterData GetCharacterByName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        // Main characters are searched first, so a name found in both arrays returns the main
        // entry; both sides are lowercased before comparing.
        for (int i = 0; i < characterData.Length; i++)
        {
            if (characterData[i].GetName().ToLower() == name.ToLower())
            {
                return characterData[i];
            }
        }
        for (int i = 0; i < sideCharacterData.Length; i++)
        {
            if (sideCharacterData[i].GetName().ToLower() == name.ToLower())
            {
                return sideCharacterData[i];
            }
        }
        return null;
    }

    [Button("Alphabetize")]
    void Alphabetize()
    {
        characterData = characterData.OrderBy(t => t.GetName()).ToArray();
        sideCharacterData = sideCharacterData.OrderBy(t => t.GetName()).ToArray();
    }
}

[System.Serializable]
public class DialogueCharacterData
{
    [SerializeField] string name;

    [Localized] public string displayName;
    public string defaultTextBloop;
    public bool noPortrait = false;
    public Sprite defaultPortrait;
    public DialogueCharacterPortrait[] portraits;
    public Color textBoxTint = Color.white;

    public Sprite GetPortraitByName(string name)
    {
        // "default" is matched exactly and before the case-insensitive search, so "Default" is
        // looked up among the named portraits instead.
        if (name == "default")
            return defaultPortrait;
        for (int i = 0; i < portraits.Length; i++)
        {
            if (portraits[i].name.ToLower() == name.ToLower())
            {
                return portraits[i].image;
            }
        }
        return null;
    }
    public Sprite GetPortraitByIndex(int index)
    {
        if (index == -1)
            return defaultPortrait;
        // Indices out of range, including negatives other than -1, fall through the loop and
        // return null.
        for (int i = 0; i < portraits.Length; i++)
        {
            if (i == index)
            {
                return portraits[i].image;
            }
        }
        return null;
    }
    public int GetPortraitIndexByName(string name)
    {
        if (name == "default")
            return -1;
        for (int i = 0; i < portraits.Length; i++)
        {
            if (portraits[i].name.ToLower() == name.ToLower())
            {
                return i;
            }
        }
        // -2 marks not found, kept distinct from -1 for the default portrait, so a valid result
        // passes straight to GetPortraitByIndex or GetPortraitNameByIndex.
        return -2;
    }
    public string GetPortraitNameByIndex(int index)
    {
        if (index == -1)
            return "default";
        for (int i = 0; i < portraits.Length; i++)
        {
            if (i == index)
            {
                return portraits[i].name;
            }
        }
        // Unknown indices give an empty string rather than null.
        return "";
    }

    public Sprite GetDefaultPortrait()
    {
        return defaultPortrait;
    }
    public string GetName()
    {
        // A null serialized name becomes empty, so the lowercase comparisons and the alphabetical
        // sort always get a string.
        if (name != null)
            return name;
        return "";
    }
}

[System.Serializable]
public class DialogueCharacterPortrait
{
    public string name;
    [ShowAssetPreview(200, 200)]
    public Sprite image;

    public string textBloopOverride;
}

[System.Serializable]
public class ItemDrop
{
    public GameObject item;
    public int dropWeight;
    public ItemDrop(GameObject i, int weight)
    {
        dropWeight = weight;
        item = i;
    }
}
