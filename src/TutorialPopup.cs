/*
 * Shows tutorial and item-pickup popups as MenuWindow instances. The static ActivatePopUp
 * overloads pick a prefab from GUIManager (full, mini, assist or movie), instantiate it and run
 * SpawnPopUpRoutine on GUIManager. That routine loads an optional picture, sets the text, waits
 * out the delay and any blocking state, then opens the window, plays a rarity sound, pauses game
 * audio and marks the tutorial seen. For video tutorials, PlayVideoOnReady runs after opening,
 * prepares the clip and switches the camera to a paused render texture; FinishClosing reverses
 * that and unloads loaded assets. The popup closes only after confirm is held until the fill bar
 * is full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using FMODUnity;

public class TutorialPopup : MenuWindow
{
    /// <summary>
    /// The video-setup coroutine started on GUIManager by SpawnPopUpRoutine, kept so FinishClosing
    /// can stop it.
    /// </summary>
    private Coroutine VideoPlayingCoroutine { get; set; }
    private static Coroutine PlayVideoCoroutine { get; set; } = null;
    public TutorialCollection tutorials;
    [SerializeField]
    public LocalizedText title;
    [SerializeField]
    public LocalizedText body;
    [SerializeField]
    public LocalizedText type;
    [SerializeField]
    private Image image;
    [SerializeField]
    private TextMeshProUGUI exitPrompt;

    [SerializeField]
    private Image buttonFill;
    /// <summary>
    /// Fill gained per second of held confirm, with 1 meaning full: a rate of 0.5 needs a
    /// two-second hold.
    /// </summary>
    public float buttonFillRate;
    private float buttonFillAmount;


    public ButtonFlag exitButton;

    public TutorialData data;
    public GameObject panel;
    public VideoPlayer videoPlayer;
    public GameObject videoRenderTextureHolder;

    private float delay;

    public Animator anim;
    private Selectable prevSelectedElement;

    /// <summary>
    /// Unscaled time the window opened; confirm holds count only from one second after this.
    /// </summary>
    private float spawnedTime;

    /// <summary>
    /// Static and shared by every popup: set by VideoPlayer callbacks and reported, then cleared,
    /// by the prepare loop in PlayVideoOnReady.
    /// </summary>
    private static bool canary = false;
    private static string canaryText = "";


    public static TutorialPopup ActivatePopUp(TutorialCollection.Tutorials tutorial, float delay = 0, bool mini = false, bool assist = false, bool yieldForWindows = false)
    {
        return ActivatePopUp(GlobalSettings.settings.tutorialCollection.GetPopup(tutorial), delay, mini, assist, null, yieldForWindows);
    }

    /// <summary>
    /// Returns null without spawning when tutorial popups are turned off in user settings. mini or
    /// the data's forceMini picks the assist or mini prefab, and a tutorial video overrides any
    /// choice with the movie prefab. Video setup is built only if that clone has a VideoPlayer, and
    /// it runs later as SpawnPopUpRoutine's last step. The title and copy are passed as
    /// localization keys (useLocIndex true).
    /// </summary>
    public static TutorialPopup ActivatePopUp(TutorialData data, float delay = 0, bool mini = false, bool assist = false, CollectableItemData cItemData = null, bool yieldForWindows = false)
    {
        if (!UserSettings.GetBool("tutorialPopupsActive"))
        {
            return null;
        }

        if (PlayVideoCoroutine != null)
        {
            GUIManager.instance.StopCoroutine(PlayVideoCoroutine);
            PlayVideoCoroutine = null;
        }

        TutorialPopup prefab = (mini || data.forceMini) ? (assist ? GUIManager.instance.tutorialPopupAssist : GUIManager.instance.tutorialPopupMini) : GUIManager.instance.tutorialPopup;
        if(data.hasTutorialVideo)
        {
            prefab = GUIManager.instance.tutorialPopupMovie;
        }
        IEnumerator videoActivation = null;

        TutorialPopup clone = Instantiate(prefab);
        clone.data = data;

        if(clone.videoPlayer && data.hasTutorialVideo)
        {
            Debug.Log("[TutorialPopup.ActivatePopup] Loading video");
            
            videoActivation = PlayVideoOnReady(clone, data.LoadVideoAsync());
        }

        if (clone && cItemData && cItemData is AdaptationCollectable)
        {
            clone.image.sprite = null;
            clone.image.material = ((AdaptationCollectable)cItemData).GetIconMaterial();
            clone.SetTypeCopy("TECHNIQUES");
        }
        GUIManager.instance.StartCoroutine(clone.SpawnPopUpRoutine(clone.data.title, clone.data.copy, clone.data.picture, delay, "", yieldForWindows, data.tutorialRarity, videoActivation, true));
        return clone;
    }

    /// <summary>
    /// Waits for the async resource load, then hides the render-texture holder while the player
    /// prepares, polling isPrepared once per frame. Only after preparation does it switch the
    /// camera to the pause render texture and show and play the video, so the frozen frame never
    /// appears without a ready clip.
    /// </summary>
    static IEnumerator PlayVideoOnReady(TutorialPopup popup, ResourceRequest clip)
    {
        yield return clip;

        VideoClip c = clip.asset as VideoClip;
        
        Debug.Log("[TutorialPopup.PlayVideoOnReady] Video received, starting to prepare");

        popup.videoPlayer.errorReceived += (VideoPlayer problemPlayer, string error) => { canary = true; canaryText = error; };
        popup.videoPlayer.prepareCompleted += (VideoPlayer problemPlayer) => { canary = true; canaryText = "finished"; } ;

        popup.videoPlayer.clip = c;

        popup.videoRenderTextureHolder.gameObject.SetActive(false);

        popup.videoPlayer.Prepare();
        Debug.Log("[TutorialPopup.PlayVideoOnReady] Prepare called");
        while (!popup.videoPlayer.isPrepared)
        {
            Debug.Log($"[TutorialPopup.PlayVideoOnReady] Still not finished preparing, but still alive. videoPlayer active? {popup.videoPlayer.isActiveAndEnabled} {popup.videoPlayer.gameObject.activeInHierarchy}");
            if(canary)
            {
                Debug.LogError(canaryText);
                canary = false;
            }

            yield return null;
        }

        Debug.Log("[TutorialPopup.PlayVideoOnReady] Setting camera render texture while tutorial is playing");
        CameraController.instance.SetPauseRenderTextureAndDisableCamera();

        Debug.Log("[TutorialPopup.PlayVideoOnReady] Preparations complete, playing video clip");
        popup.videoRenderTextureHolder.gameObject.SetActive(true);
        popup.videoPlayer.Play();
    }

    /// <summary>
    /// Common, Uncommon and Rare map to low, medium and high pickup sounds. Every other rarity,
    /// including None used by plain tutorials, plays the tutorial open sound.
    /// </summary>
    static void PlayOpenSound(CollectableItemData.Rarity rarity)
    {
        if (rarity == CollectableItemData.Rarity.Common)
        { AudioManager.PlayOneShot("UI/UI_Item_Pickup_Low", null); }

        else if (rarity == CollectableItemData.Rarity.Uncommon)
        { AudioManager.PlayOneShot("UI/UI_Item_Pickup_Med", null); }

        else if (rarity == CollectableItemData.Rarity.Rare)
        { AudioManager.PlayOneShot("UI/UI_Item_Pickup_High", null); }

        else
        { 
            AudioManager.PlayOneShot("UI/Tutorial/UI_Tutorial_Open_NoStinger", null);
        }
    }

    /// <summary>
    /// Item-pickup variant. It always uses the mini prefab, skips the tutorial-popups setting and
    /// sets the text as raw strings. With no item given, the rarity sound defaults to Rare. The
    /// type label is set after the spawn routine has started, which runs synchronously only up to
    /// its first yield.
    /// </summary>
    public static TutorialPopup ActivatePopUp(string nameIndex, string descIndex, Sprite sprite, float delay = 0.5f, string addendum = "", CollectableItemData cItemData = null)
    {
        TutorialPopup clone = Instantiate(GUIManager.instance.tutorialPopupMini);
        GUIManager.instance.StartCoroutine(clone.SpawnPopUpRoutine(nameIndex, descIndex, sprite, delay, addendum, rarity: (cItemData) ? cItemData.rarity : CollectableItemData.Rarity.Rare));
        if (clone && cItemData)
        {
            if (cItemData is AdaptationCollectable)
            {
                clone.image.sprite = null;
                clone.image.material = ((AdaptationCollectable)cItemData).GetIconMaterial();
                clone.SetTypeCopy("TECHNIQUES");
            }
            else if (cItemData is StowawayCollectable)
                clone.SetTypeCopy("PASSENGERS");
            else if (cItemData is JunkCollectable)
                clone.SetTypeCopy("JUNK");
            else
                clone.SetTypeCopy("");
        }

        return clone;
    }

    /// <summary>
    /// Same prefab choice as the data overload but without forceMini or video, with data taken from
    /// the clone's own collection and rarity None. It starts the spawn on GUIManager and ends at
    /// once, so a caller yielding on it does not wait for the popup.
    /// </summary>
    public static IEnumerator ActivatePopUpRoutine(TutorialCollection.Tutorials tutorial, float delay = 0, bool mini = false, bool assist = false, bool yieldForWindows = false)
    {
        if (!UserSettings.GetBool("tutorialPopupsActive"))
        {
            yield break;
        }

        TutorialPopup clone = Instantiate(mini ? (assist ? GUIManager.instance.tutorialPopupAssist : GUIManager.instance.tutorialPopupMini) : GUIManager.instance.tutorialPopup);
        clone.data = clone.tutorials.GetPopup(tutorial);
        GUIManager.instance.StartCoroutine(clone.SpawnPopUpRoutine(clone.data.title, clone.data.copy, clone.data.picture, delay, "", yieldForWindows, CollectableItemData.Rarity.None, null, true));
        yield break;
    }

    public static void ActivatePopUp(SkillWorldUnlocks itemUnlock, float delay = 0)
    {
        TutorialCollection.Tutorials tutorial = TutorialCollection.Tutorials.DebugTest;

        if (tutorial == TutorialCollection.Tutorials.DebugTest)
        {
            return;
        }
        ActivatePopUp(tutorial, delay);
    }

    /// <summary>
    /// Remembers the selection in place before the popup so FinishClosing can restore it.
    /// </summary>
    protected override MenuWindow OpenWindow()
    {
        prevSelectedElement = GUIManager.instance.GetCurrentSelectable();
        return base.OpenWindow();
    }

    /// <summary>
    /// A loaded clip means the video path ran, so the clip is unloaded, its coroutine stopped and
    /// the camera restored. A sprite is unloaded only when it came from pictureResourcesLocation,
    /// not when it was passed in directly.
    /// </summary>
    protected override void FinishClosing()
    {
        if(videoPlayer != null && videoPlayer.clip)
        {
            Debug.Log("[TutorialPopup.FinishClosing] Unloading previously loaded clip");
            Resources.UnloadAsset(videoPlayer.clip);
            videoPlayer.clip = null;
            GUIManager.instance.StopCoroutine(VideoPlayingCoroutine);
            VideoPlayingCoroutine = null;

            Debug.Log("[TutorialPopup.FinishClosing] Restoring camera");
            CameraController.instance.UnsetPauseRenderTextureAndEnableCamera();
        }

        if(data != null && !string.IsNullOrEmpty(data.pictureResourcesLocation))
        {
            Resources.UnloadAsset(image.sprite);
        }

        base.FinishClosing();
        if (prevSelectedElement)
        {
            GUIManager.instance.SetSelectedObject(prevSelectedElement.gameObject);
        }
    }

    /// <summary>
    /// With yieldForWindows set, waits while another window or a dialogue scene is up. In every
    /// case it waits while the player is throwing the spear outside the pause menu.
    /// </summary>
    bool IsYielding(bool yieldForWindows)
    {
        if (yieldForWindows)
        {
            if (GUIManager.instance.windowOpen || DialogueManager.instance.playingScene)
            {
                return true;
            }
        }
        if (Player.singlePlayer != null && Player.singlePlayer.throwingSpear && !GameManager.instance.IsPaused())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A Resources picture path overrides the sprite argument. The panel stays hidden and the fill
    /// is reset during the one-frame wait and the delay, which uses realtime so a zero timeScale
    /// does not stall it. Opening, the sound, spawnedTime, the audio pause and the seen flag all
    /// happen together once IsYielding clears. A video coroutine is then started on GUIManager and
    /// awaited.
    /// </summary>
    IEnumerator SpawnPopUpRoutine(string nameIndex, string descIndex, Sprite sprite, float delay = 0, string addendum = "", bool yieldForWindows = false, CollectableItemData.Rarity rarity = CollectableItemData.Rarity.None, IEnumerator coroutineToRunAfterDelay = null, bool useLocIndex = false)
    {
        if(data != null && !string.IsNullOrEmpty(data.pictureResourcesLocation))
        {
            ResourceRequest req = Resources.LoadAsync<Sprite>(data.pictureResourcesLocation);
            yield return req;

            sprite = req.asset as Sprite;
        }

        SetCopy(nameIndex, descIndex, sprite, addendum, useLocIndex);
        panel.SetActive(false);
        buttonFill.fillAmount = 0;
        yield return null;
        if (delay > 0)
        {
            this.delay = delay;
            yield return new WaitForSecondsRealtime(delay);
        }
        while (IsYielding(yieldForWindows))
        {
            yield return null;
        }
        panel.SetActive(true);
        OpenWindow();
        PlayOpenSound(rarity);
        spawnedTime = Time.unscaledTime;
        AudioManager.OnGamePaused(true);
        

        if(data)
            CrabFile.TutorialSeen(data.valueTableID);

        if(coroutineToRunAfterDelay != null)
        {
            VideoPlayingCoroutine = GUIManager.instance.StartCoroutine(coroutineToRunAfterDelay);

            yield return VideoPlayingCoroutine;
        }
    }


    /// <summary>
    /// Does nothing without a type label; an empty index hides the label instead of setting it.
    /// </summary>
    private void SetTypeCopy(string index)
    {
        if (!type)
            return;

        if (index.Equals(""))
        {
            type.gameObject.SetActive(false);
            return;
        }
        type.gameObject.SetActive(true);
        type.SetIndex(index);
    }

    /// <summary>
    /// With useNameIndex both texts are localization keys that the labels keep auto-updating,
    /// otherwise they are shown as given. The image shows if there is a sprite or a material, since
    /// adaptation icons use a material with no sprite.
    /// </summary>
    public void SetCopy(string nameIndex, string descIndex, Sprite sprite, string addendum = "", bool useNameIndex = false)
    {
        title.autoSet = useNameIndex;
        body.autoSet = useNameIndex;

        if (useNameIndex)
        {
            title.SetIndex(nameIndex);
            body.SetIndex(descIndex);
        }
        else
        {
            title.SetText(nameIndex);
            body.SetText(descIndex);
        }

        body.addendum = addendum;
        body.RefreshText();

        image.enabled = sprite != null || image.material != null;
        image.sprite = sprite;
    }

    /// <summary>
    /// Edits the displayed TextMeshPro text directly, adding the addendum after a blank line.
    /// </summary>
    public void AppendBodyText(string addendum)
    {
        string s = body.tmpro.text;
        s += "\n\n";
        s += addendum;
        body.tmpro.text = s;
    }


    /// <summary>
    /// Pressed and held checks both look at the controller/keyboard and mouse confirm actions on
    /// GUIManager's UI input player.
    /// </summary>
    bool confirmButtonPressed
    {
        get
        {
            return GUIManager.uiInputPlayer.GetButtonDown("UIConfirm") || GUIManager.uiInputPlayer.GetButtonDown("MouseUIConfirm");
        }
    }

    bool confirmButtonHeld
    {
        get
        {
            return GUIManager.uiInputPlayer.GetButton("UIConfirm") || GUIManager.uiInputPlayer.GetButton("MouseUIConfirm");
        }
    }

    bool confirmPressed;

    FMOD.Studio.EventInstance confirmLoopInstance;
    bool playingLoop;

    /// <summary>
    /// The fill rises only while a press latched in confirmPressed is still held, so a button
    /// already down beforehand must be released and pressed again. In the first second after
    /// spawning, the fill is forced to 0. Releasing resets it to 0 and stops the accept loop, whose
    /// pitch rises from 0.2 to 0.3 with the fill. Example: rate 2 at 0.016 s per frame adds 0.032 a
    /// frame and fills in about 31 frames. Once the fill reaches 1 the block is skipped, so it
    /// stays full.
    /// </summary>
    protected override void UpdateInput()
    {
        base.UpdateInput();

        if (buttonFillAmount < 1f)
        {
            if (confirmButtonPressed)
            {
                confirmPressed = true;
            }

            if (Time.unscaledTime > spawnedTime + 1f)
            {
                if (confirmPressed && confirmButtonHeld)
                {
                    buttonFillAmount = Mathf.Min(1f, buttonFillAmount + buttonFillRate * Time.unscaledDeltaTime);

                    if (!playingLoop)
                    {
                        playingLoop = true;
                        confirmLoopInstance = AudioManager.StartLoop("UI/Tutorial/UI_Tutorial_Accept", transform, false);
                    }

                    confirmLoopInstance.setParameterByName("Pitch", Mathf.Lerp(0.2f, 0.3f, buttonFillAmount));
                }
                else
                {
                    confirmPressed = false;
                    buttonFillAmount = 0f;

                    if (playingLoop)
                    {
                        playingLoop = false;
                        AudioManager.StopLoop("UI/Tutorial/UI_Tutorial_Accept", transform);
                    }
                }
            }
            else
            {
                buttonFillAmount = 0f;
                if(confirmLoopInstance.isValid())
                {
                    AudioManager.StopLoop("UI/Tutorial/UI_Tutorial_Accept", transform);
                }
            }
        }

        buttonFill.fillAmount = buttonFillAmount;
    }

    /// <summary>
    /// The base window reads this as its close request, so the popup closes only on a completed
    /// hold.
    /// </summary>
    protected override bool closePressed
    {
        get
        {
            return buttonFillAmount >= 1f;
        }
    }
    /// <summary>
    /// Stops the accept loop and plays the close animation before the base routine. The side prompt
    /// and the audio unpause wait until that routine has finished.
    /// </summary>
    protected override IEnumerator CustomCloseRoutine()
    {
        AudioManager.StopLoop("UI/Tutorial/UI_Tutorial_Accept", transform);

        anim.Play("Close");

        yield return base.CustomCloseRoutine();


        if (data && data.hasSidePrompt)
        {
            GUIManager.instance.HUD.SpawnTutorialSidePrompt(data);
        }

        AudioManager.OnGamePaused(false);
    }


    /// <summary>
    /// Resolves the texts through LocalizedText.GetText and passes them as raw text, so they do not
    /// auto-update.
    /// </summary>
    public void SetFromIndex(int index)
    {
        data = tutorials.tutorials[index];
        SetCopy(LocalizedText.GetText(data.title), LocalizedText.GetText(data.copy), data.picture);
    }

}
