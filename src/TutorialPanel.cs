/*
 * Tutorial browser inside the pause menu. Opening rebuilds one button for each tutorial that is
 * not side-prompt-only and passes IsDataValidForDisplay. That check needs the tutorial to be seen
 * in the save file and to have a title or side prompt, unless god mode is on. Choosing a button
 * calls SetTutorial, which fills the popup, chooses between the skill/adaptation image, the plain
 * thumbnail and a video, and scrolls the list. Video clips are loaded on demand and unloaded when
 * another tutorial is chosen or the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Video;
using NaughtyAttributes;

public class TutorialPanel : MenuWindow
{
    [BoxGroup("Tutorial Panel")]
    public TutorialPopup mainPopup;
    [BoxGroup("Tutorial Panel")]
    public TutorialButtonFlag tutorialButton;
    [BoxGroup("Tutorial Panel")]
    public ButtonList tutorialButtonList;
    [BoxGroup("Tutorial Panel")]
    public GameObject thumbnail;
    [BoxGroup("Tutorial Panel")]
    public GameObject skillOrAdaptationThumbnail;
    [BoxGroup("Tutorial Panel")]
    public UnityEngine.UI.Image skillOrAdaptationThumbnailImage;

    [BoxGroup("Tutorial Panel")]
    public VideoPlayer videoPlayer;
    [BoxGroup("Tutorial Panel")]
    public GameObject videoPlayerGO;


    [BoxGroup("Tutorial Panel")]
    public ScrollRect scrollRect;
    [BoxGroup("Tutorial Panel")]
    public TutorialSidePrompt sidePrompt;
    [BoxGroup("Tutorial Panel")]
    public GameObject navParent;

    [BoxGroup("Tutorial Panel")]
    public TutorialCollection collection;
    /// <summary>
    /// Stays -1 until SetTutorial picks an entry. GetNextValidData steps from this index.
    /// </summary>
    [FoldoutAttribute("Browser")]
    public int tutorialIndex = -1;
    [BoxGroup("Tutorial Panel")]
    public TextMeshProUGUI numberDisplay;
    [BoxGroup("Tutorial Panel")]
    [ReadOnly]
    public TutorialData data;



    protected override MenuWindow OpenWindow()
    {
        SpawnTutorials();
        return base.OpenWindow();
    }

    private void SpawnTutorials()
    {
        // Clears the direct children of the list's transform before the buttons are rebuilt.
        foreach (Transform child in tutorialButtonList.transform)
        {
            Destroy(child.gameObject);
        }

        bool first = true;
        for (int i = 0; i < collection.tutorials.Length; i++)
        {
            if (collection.tutorials[i].isOnlySidePrompt || !IsDataValidForDisplay(collection.tutorials[i])) continue;

            TutorialButtonFlag t = Instantiate(tutorialButton, tutorialButtonList.listTransform);
            // An empty buttonTitle falls back to the tutorial's title.
            t.Init(i, this, collection.tutorials[i].buttonTitle.Equals("") ? collection.tutorials[i].title : collection.tutorials[i].buttonTitle);
            // The first button spawned becomes the list's starting selection.
            if(first)
            {
                first = false;
                tutorialButtonList.SetStartingSelectedObject(t.GetComponent<Button>());
            }
        }
    }
    /// <summary>
    /// Uses the same filter as SpawnTutorials, so the guides button is enabled only when at least
    /// one button would be spawned.
    /// </summary>
    public bool ValidTutorialExists()
    {
        for (int i = 0; i < collection.tutorials.Length; i++)
        {
            if (collection.tutorials[i].isOnlySidePrompt || !IsDataValidForDisplay(collection.tutorials[i])) continue;
            return true;
        }
        return false;
    }

    protected override void Update()
    {
        // Pressing E rebuilds the button list every time.
        if(Input.GetKeyDown(KeyCode.E))
        {
            SpawnTutorials();
        }
        base.Update();
    }
    public void SetTutorial(int index, int siblingIndex)
    {
        SetTutorial(index);
        if (tutorialButtonList.transform.childCount > 1)
        {
            // Maps sibling position to scroll position with the top at 1. With 5 children, sibling
            // 0 gives 1.0, sibling 2 gives 0.5 and sibling 4 gives 0. With a single child this
            // step is skipped, since the divisor would be zero.
            float y = 1.0f - (float)siblingIndex / (float)(tutorialButtonList.transform.childCount - 1);

            scrollRect.verticalNormalizedPosition = y;
        }
    }

    public void SetTutorial(int index)
    {
        // The previous clip is unloaded before switching, so at most one tutorial video is held.
        if (videoPlayer.clip)
        {
            Resources.UnloadAsset(videoPlayer.clip);
            videoPlayer.clip = null;
        }
        tutorialIndex = index;
        data = collection.tutorials[tutorialIndex];
        // The popup is hidden for tutorials without a title.
        mainPopup.gameObject.SetActive(!string.IsNullOrEmpty(data.title));
        mainPopup.SetFromIndex(tutorialIndex);


        //PICTURE

        if(data.isSkillOrAdaptation)
        {
            // Skill and adaptation tutorials show their picture with its UI material in a
            // dedicated image. Other tutorials show the plain thumbnail only when a picture
            // exists.
            skillOrAdaptationThumbnail.SetActive(true);
            thumbnail.SetActive(false);
            skillOrAdaptationThumbnailImage.sprite = data.picture;
            skillOrAdaptationThumbnailImage.material = data.uiMaterial;
        }
        else
        {
            skillOrAdaptationThumbnail.SetActive(false);
            thumbnail.SetActive(data.picture != null);
        }


        //VIDEO 
        if(data.hasTutorialVideo)
        {
            // A video replaces both images, which are hidden even if they were just enabled above.
            videoPlayer.clip = data.LoadVideo();
            thumbnail.SetActive(false);
            skillOrAdaptationThumbnail.SetActive(false);
            videoPlayerGO.SetActive(true);
        } 
        else
        {
            videoPlayerGO.SetActive(false);
        }
    }
    /// <summary>
    /// Steps one index forward or back with wraparound until IsDataValidForDisplay passes. With 10
    /// tutorials, forward from 9 goes to 0 and back from 0 goes to 9. Side-prompt-only entries are
    /// not skipped here, unlike the button list. If the current entry is the only valid one, it
    /// comes back after a full lap.
    /// </summary>
    public int GetNextValidData(bool forward)
    {
        bool foundValue = false;
        int i = tutorialIndex;
        
        while(!foundValue)
        {
            i += forward ? 1 : -1;

            if (i >= collection.tutorials.Length)
            {
                i = 0;
            }
            if (i < 0)
            {
                i = collection.tutorials.Length - 1;
            }
           
            TutorialData d = collection.tutorials[i];

            foundValue = IsDataValidForDisplay(d);
        }
        return i;
    }


	/// <summary>
	/// True if any tutorial in the collection is seen, without the god-mode or title/side-prompt
	/// checks.
	/// </summary>
	public bool HasUnlockedAny()
	{
		for (int i = 0; i < collection.tutorials.Length; i++)
		{
			if (CrabFile.IsTutorialSeen(collection.tutorials[i].valueTableID))
			{
				return true;
			}
		}
		return false;
	}

    protected override void FinishClosing()
    {
        base.FinishClosing();
        // The base close runs first, and then the clip is unloaded as in SetTutorial.
        if (videoPlayer.clip)
        {
            Resources.UnloadAsset(videoPlayer.clip);
            videoPlayer.clip = null;
        }
    }

    public bool IsDataValidForDisplay(TutorialData d)
    {
        // God mode shows every tutorial regardless of seen state.
        if (GameManager.instance.IsGodMode()) return true;

        return CrabFile.IsTutorialSeen(d.valueTableID) && (!string.IsNullOrEmpty(d.title) || d.hasSidePrompt);
    }

}
