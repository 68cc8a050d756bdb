/*
 * Describes one tutorial popup: its localized title and copy, an optional side prompt, a picture,
 * and an optional video loaded from Resources by name. tutorialType ties the asset to its
 * TutorialCollection entry, and ActivatePopUp passes that same value to TutorialPopup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "NewTutorial", menuName = "Game Data/UI Stuff/Tutorial Data")]
public class TutorialData : ScriptableObject
{
    public TutorialCollection.Tutorials tutorialType;
    [Localized]
    public string title;
    [Localized]
    public string copy;

    public bool hasSidePrompt;
    [Localized]
    public string buttonTitle;
    [Localized, ShowIf("hasSidePrompt")]
    public string prompt, altPrompt;

    public List<TutorialData> extraSidePrompts;

    public Sprite picture;
    public string pictureResourcesLocation;
    public bool forceMini;

    public bool isSkillOrAdaptation;
    [ShowIf("isSkillOrAdaptation")]
    public Material uiMaterial;

    [SerializeField]
    private string videoClipName;

    public string postCompletionChatter;
    
    /// <summary>
    /// valueTableID is the enum member's name, so Sword gives "Sword".
    /// </summary>
    public string valueTableID { get { return tutorialType.ToString(); } }

    [ContextMenu("Activate Pop Up")]
    public void ActivatePopUp()
    {
        TutorialPopup.ActivatePopUp(tutorialType);
    }

    /// <summary>
    /// A title of exactly "" marks a side-prompt-only entry; a null title would throw here.
    /// </summary>
    public bool isOnlySidePrompt { get { return title.Equals(""); } }

    public VideoClip LoadVideo()
    {
        string s = TutorialVideoName;

        if (!string.IsNullOrEmpty(s))
        {
            // A clip named "Dodge" loads from "Videos/Tutorials/Dodge" in a Resources folder.
            // Resources.Load returns null if no such clip exists.
            return Resources.Load<VideoClip>("Videos/Tutorials/" + s);
        }

        return null;
    }

    public ResourceRequest LoadVideoAsync()
    {
        string s = TutorialVideoName;

        if (!string.IsNullOrEmpty(s))
        {
            // When no clip name is set, this returns null instead of a request, so callers must
            // check the result before waiting on it.
            return Resources.LoadAsync<VideoClip>("Videos/Tutorials/" + s);
        }

        return null;
    }

    public bool hasTutorialVideo { get { return !string.IsNullOrEmpty(TutorialVideoName); } }
    public string TutorialVideoName { get { return videoClipName; } }

    /// <summary>
    /// New assets default to Rarity.None.
    /// </summary>
    public CollectableItemData.Rarity tutorialRarity = CollectableItemData.Rarity.None;

}
