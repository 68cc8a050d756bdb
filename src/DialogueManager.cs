/*
 * Runs Ink conversations for the game and links their tags to the camera, characters, audio and
 * UI. A shared Story is created lazily from the Ink JSON asset, together with a second "tester"
 * Story. The tester gets a copy of the live state at most once per frame, so knots can be checked
 * for quests, unseen content or text without moving the real story. Chatter, cutscene dialogue and
 * queued fight banter all go through PlayConversationRoutine. For each line it calls Continue,
 * parses the tags into a dictionary, applies their effects, shows or reuses a DialogueBox and
 * waits until that box (or banter VO) is done. Update does the cutscene bookkeeping, the two-press
 * skip prompt and the banter queue. ReadStoryState and WriteStoryState keep the story state as
 * JSON in CrabFile.current, and progress flags that match Ink variables are copied into the story.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using FMODUnity;
using FMOD.Studio;
using NaughtyAttributes;
using Ink.Runtime;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using PelbeLia;
using Cinemachine;
using System.Linq;

public partial class DialogueManager : MonoBehaviour{
    #region PUBLIC STATES
    /// <summary>
    /// TrySetPortrait and ForceUpdatePortrait set this to the "pic" tag name of the chosen sprite,
    /// or to "default" when the speaker's default sprite is used. Generic and null fallbacks leave
    /// the previous name in place.
    /// </summary>
    public string currentPortraitName {get; private set;}
    /// <summary>
    /// ChatterRoutine and CutsceneDialogueRoutine set this true at their start and false at their
    /// end. Banter never sets it, so UpdateBanterQueue can start banter whenever no chatter or
    /// cutscene dialogue holds this flag.
    /// </summary>
    [ShowNativeProperty]
    public bool playingDialogue{
        get{
            return _pd;
        }
        private set{
            _pd = value;
        }
    }
    /// <summary>
    /// Set by CutsceneRoutine and TrackFakeCutsceneRoutine. UpdateCutscene also clears it when a
    /// non-fake cutscene's object has gone null.
    /// </summary>
    [ShowNativeProperty]
    public bool playingCutscene{ 
        get{
            return _pC;
        } 
        private set{
            if(_pC != value){
                _pC = value;
            }
        }
    }

    /// <summary>
    /// This and playingScene compute the same value: true while either dialogue or a cutscene is
    /// flagged.
    /// </summary>
    public bool controllingCamera{
        get{
            return playingDialogue || playingCutscene;
        }
    }

    public bool playingScene{
        get{
            return playingDialogue || playingCutscene;
        }
    }

    /// <summary>
    /// With no current cutscene object, for example during a tracked fake cutscene on its own, this
    /// and preventingSFX are false whatever the flags say.
    /// </summary>
    public bool preventingRumble {
        get {
            return playingCutscene && currentCutscene != null && currentCutscene.preventRumble;
        }
    }

    public bool preventingSFX {
        get {
            return playingCutscene && currentCutscene != null && currentCutscene.preventSFX;
        }
    }
    #endregion
    #region SINGLETON
    /// <summary>
    /// Resolved first from GUIManager.instance.dialogue, then by a scene search that includes
    /// inactive objects. A non-null result is cached. If both lookups fail, null is returned and
    /// the lookup runs again on the next access.
    /// </summary>
    static DialogueManager _i;
    public static DialogueManager instance{
        get{
            if(_i == null){
                if(GUIManager.instance != null){
                    _i = GUIManager.instance.dialogue;
                }
                if(_i == null){
                    _i = FindObjectOfType<DialogueManager>(true);
                }
            }
            return _i;
        }
    }
    #endregion
    
    #region INK
    public DialogueBox dialogueBoxPrefab;
    public DialogueBox dialogueBoxPrefabLEFT;
    public DialogueBox cutsceneDialogueBox;
    public DialogueBox banterDialogueBox;
    /// <summary>
    /// Update toggles this canvas every frame, so enabling it elsewhere only lasts until the next
    /// Update.
    /// </summary>
    [Required]
    public Canvas canvas;
    public RectTransform dialogueBoxSpot;
    public RectTransform dialogueBoxSpotBanter;
    /// <summary>
    /// Source JSON for both the live and the tester Story. Every reset builds new stories from this
    /// same text.
    /// </summary>
    [SerializeField]
    TextAsset inkJSONAsset;
    [SerializeField] TextMeshProUGUI skipButton;
    /// <summary>
    /// The first access builds both stories from the asset and hooks InitializeBlankStory to the
    /// live story's onError. It needs instance and its inkJSONAsset, so it cannot run before the
    /// manager exists.
    /// </summary>
    public static Story story{
        get{
            if(_story == null){
                _story = new Story(instance.inkJSONAsset.text);
                _testerStory = new Story(instance.inkJSONAsset.text);
                _story.onError += InitializeBlankStory;
            }
            return _story;
        }
    }

    /// <summary>
    /// On any Ink error the live story and the tester are replaced with fresh ones. The handler is
    /// taken off the old story and hooked to the new one, so only the current story reports here.
    /// State that was not saved with WriteStoryState is lost.
    /// </summary>
    static void InitializeBlankStory(string message, Ink.ErrorType type){
        _story.onError -= InitializeBlankStory;
        _story = new Story(instance.inkJSONAsset.text);
        _testerStory = new Story(instance.inkJSONAsset.text);
        _story.onError += InitializeBlankStory;
    }
    static Story _testerStory;
    static Story _story;
    /// <summary>
    /// Filled lazily by the FMODCallbacks property below.
    /// </summary>
    private FMODCallbacks _FMODCallbacks;
    [HideInInspector]
    public DialogueCharacterData currentSpeaker;
    Sprite currentPortrait;
    
    bool _pd;
    bool _pC;
    
    /// <summary>
    /// Key under which the story state JSON is stored in CrabFile.current.
    /// </summary>
    public const string STORY_STATE_INDEX = "STORY_STATE";
    /// <summary>
    /// Time.frameCount at the last tester sync; compared in updatedTesterStoryThisFrame.
    /// </summary>
    int lastUpdatedTesterStory;

    /// <summary>
    /// TestQuestTags lowercases each tag before comparing, so "quest", "Quest" and "QUEST" all
    /// match.
    /// </summary>
    public const string TAG_QUEST = "quest";

    /// <summary>
    /// Set by a maintainCamera tag. ChatterRoutine reads it once at the end of the conversation and
    /// then resets it.
    /// </summary>
    bool maintainCameraOnChatterEnd;








    /// <summary>
    /// Uses the FMODCallbacks component on this object, adds one if there is none, and caches the
    /// result for later VO events.
    /// </summary>
    private FMODCallbacks FMODCallbacks{
        get{
            if(_FMODCallbacks == null){
                _FMODCallbacks = GetComponent<FMODCallbacks>();
                if(_FMODCallbacks == null){
                    _FMODCallbacks = gameObject.AddComponent<FMODCallbacks>();
                }
            }
            return _FMODCallbacks;
        }
    }
    /// <summary>
    /// Loads the saved state into the live story. When the save has none, it builds fresh stories
    /// and writes their state back, so the save holds a state from then on. After either branch,
    /// progress flags are linked to Ink variables, global variables are set and the failsafe runs,
    /// in that order.
    /// </summary>
    [NaughtyAttributes.ButtonAttribute]
    public void ReadStoryState(){
        if(!CrabFile.current){
            Teltavex.LogError("NO CURRENT CRAB FILE");
            return;
        }
        // A null or empty string here means this save has no story state yet.
        var storyState = CrabFile.current.GetString(STORY_STATE_INDEX);
        if(!string.IsNullOrEmpty(storyState)){
            story.state.LoadJson(storyState);
            _story.onError += InitializeBlankStory;
        }else{

            _story = new Story(inkJSONAsset.text);
            _testerStory = new Story(inkJSONAsset.text);
            _story.onError += InitializeBlankStory;
            CrabFile.current.SetString(STORY_STATE_INDEX, story.state.ToJson());    
        }
        InitializeInkProgressFlags(CrabFile.current.progressData);
        UpdateGlobalStoryVars();
        FailsafeStoryState();
    }    

    /// <summary>
    /// Sends the live story to the Test_Banter knot and continues one line, so the story is left
    /// inside that knot. Conversations choose their own path later with ChoosePathString.
    /// </summary>
    private void FailsafeStoryState(){
        story.ChoosePathString("Test_Banter");
        story.Continue();
    }

    /// <summary>
    /// Copies the demo-mode debug setting into the Ink global isDemo, so Ink conditions can branch
    /// on it.
    /// </summary>
    private void UpdateGlobalStoryVars(){
        story.variablesState["isDemo"] = DebugSettings.settings.debugBuildSettings.demoModeActive;
    }

    /// <summary>
    /// Saves the live story's current state JSON under STORY_STATE_INDEX. Nothing happens when
    /// there is no current CrabFile.
    /// </summary>
    public void WriteStoryState(){
        if(!CrabFile.current){
            return;
        }
        var storyState = story.state.ToJson();
        CrabFile.current.SetString(STORY_STATE_INDEX, storyState);
    }

    public void ClearStoryState(){
        if(!CrabFile.current){
            return;
        }
    }
    #region MAINTENANCE
    /// <summary>
    /// InitInk runs first, then the chatter overlay is hidden until a chatter starts.
    /// </summary>
    public void Initialize(){
        InitInk();
        dialogueOverlay.SetActive(false);
    }
    #endregion

    #endregion
    #region UPDATE
    /// <summary>
    /// Cutscene bookkeeping and skip input run first, then at most one banter start. Canvas
    /// visibility is recomputed every frame from the BROLLMODE debug setting and the GUI's hidden
    /// flag.
    /// </summary>
    void Update(){
        UpdateCutscene();
        UpdateBanterQueue();
        canvas.enabled = !DebugSettings.settings.BROLLMODE && !GUIManager.instance.allUIHidden;
    }

    /// <summary>
    /// First-in, first-out list of knot names waiting to play as fight banter; StartFightBanter
    /// adds to it.
    /// </summary>
    List<string> queuedBanter = new List<string>();

    /// <summary>
    /// Only one banter entry starts per frame, and only when no dialogue is flagged as playing and no conversation runs.
    /// </summary>
    void UpdateBanterQueue(){
        if(!playingDialogue && !conversationActive && queuedBanter.Count > 0){
            // Stops any leftover VO and closes boxes from the previous conversation before the new
            // banter takes over the shared banter box.
            StopCurrentConversation();
            currentConversationRoutine = PlayConversationRoutine(queuedBanter[0], ConversationType.FIGHTBANTER);
            StartCoroutine(currentConversationRoutine);
            // The entry is removed only after it has started, so index 0 is always the next knot
            // to play and the order is kept.
            queuedBanter.RemoveAt(0);
        }
    }
    #endregion
    #region KNOT GATHERING

    /// <summary>
    /// True once UpdateTesterStory has copied the live state in the current frame.
    /// </summary>
    bool updatedTesterStoryThisFrame{
        get{
            return Time.frameCount == lastUpdatedTesterStory;
        }
    }


    /// <summary>
    /// Copies the live state into the tester through JSON. Each probe's ChoosePathString and
    /// Continue then run on the tester, not the real story. A second probe in the same frame runs
    /// on the tester as the first probe left it, not on a new copy.
    /// </summary>
    void UpdateTesterStory(){
        if(updatedTesterStoryThisFrame){
            return;
        }
        var state = story.state.ToJson();
        
        _testerStory.ResetState();
        _testerStory.state.LoadJson(state);
        lastUpdatedTesterStory = Time.frameCount;
    }


    /// <summary>
    /// All three outputs start false, and a null or empty knot returns at once. For an existing
    /// knot, the tester runs through every line. Content is unseen when the knot, or any stitch the
    /// tester passes, has zero visits in the live story. hasQuest is set by any line with a quest
    /// tag, and canContinue by any line with non-empty text. An Ink exception is logged and the
    /// outputs keep what was found before it.
    /// </summary>
    public void GetKnotInfo(string stringIndex, out bool canContinue, out bool hasQuest, out bool hasUnseenContent){
        canContinue = false;
        hasQuest = false;
        hasUnseenContent = false;
        if(string.IsNullOrEmpty(stringIndex)){
            return;
        }
        UpdateTesterStory();

        try{
            var text = "";        
            if(story.KnotContainerWithName(stringIndex) != null){
                if(story.state.VisitCountAtPathString(stringIndex) == 0){
                    hasUnseenContent = true;
                }
                
                _testerStory.ChoosePathString(stringIndex);
                while(_testerStory.canContinue){
                    // currentPathString ends in a content index; trimming it gives the knot or
                    // stitch path whose visit count the live story holds.
                    var path = GetKnotAndStitchString(_testerStory.state.currentPathString);
                    if(story.state.VisitCountAtPathString(path) == 0){
                        hasUnseenContent = true;
                    }


                    // Continue advances only the tester; visit counts in the live story do not
                    // change.
                    text = _testerStory.Continue();
                    if(TestQuestTags(_testerStory)){
                        hasQuest = true;
                    }
                    if(!canContinue && !string.IsNullOrEmpty(text)){
                        canContinue = true;
                    }
                }
            }

                
                
            
        }catch(Exception e){
            Teltavex.LogError("FOUND ERROR IN KNOT: " + stringIndex + "\n" + e);
        }
    }

    /// <summary>
    /// Checks only the first line of the knot on the tester: true when it gives non-empty text. Ink
    /// errors, including an unknown path, are logged and return false.
    /// </summary>
    public bool CanContinue(string index){
        if(string.IsNullOrEmpty(index)){
            return false;
        }
        UpdateTesterStory();
        try{
    
            _testerStory.ChoosePathString(index);
            if(!_testerStory.canContinue){
                return false;
            }
            var text = _testerStory.Continue();
            return !string.IsNullOrEmpty(text);
        }
        catch(Exception e){
            Teltavex.LogError("Encountered ink error at index: " + index + "\n" + e);
            return false;
        }
    }

    /// <summary>
    /// Inspector button that walks the named content of one fixed knot in the tester story.
    /// </summary>
    [ButtonAttribute("Debug print knots")]
    void DebugKnotContent(){
        var container = _testerStory.KnotContainerWithName("Nemma_NCCBottomFeeders");
        if(container != null){
            foreach(var n in container.namedContent.Keys){
            }
        }
    }

    /// <summary>
    /// Joins every line of the knot from the tester, each followed by a newline. Any exception is
    /// swallowed, and the text gathered so far is returned, which is empty if the failure came
    /// before the first line.
    /// </summary>
    public string GetAllTextAtKnot(string index){
        string str = "";
        try{
            UpdateTesterStory();
            _testerStory.ChoosePathString(index);
            while(_testerStory.canContinue){
                str += _testerStory.Continue() + "\n";
            }
        }catch{}
        return str;
    }

    /// <summary>
    /// Removes trailing digits and then at most one dot. For example "Intro.Meet.12" becomes
    /// "Intro.Meet." after stripping 2 and 1, then "Intro.Meet". A path with no trailing digit,
    /// such as "Intro.Meet", comes back unchanged.
    /// </summary>
    public string GetKnotAndStitchString(string s){
        while(s.Length > 0 && numbers.Contains(s.Substring(s.Length - 1))){
            s = s.Substring(0, s.Length-1);
        }
        if(s.Substring(s.Length-1) == "."){
            s = s.Substring(0, s.Length-1);
        }
        return s;
    }
    /// <summary>
    /// Each character of the path's end is checked against this string one at a time.
    /// </summary>
    string numbers = "1234567890";

    /// <summary>
    /// Reads the tags of the line that was just continued. Each tag is compared after lowercasing
    /// only, with no trimming.
    /// </summary>
    bool TestQuestTags(Story story){
        
        var tags = story.currentTags;
        for (int i = 0; i < tags.Count; i++) {
            if(tags[i].ToLowerInvariant() == TAG_QUEST){
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stops at the first line with a quest tag and otherwise runs through the whole knot. A knot
    /// that does not exist gives false without an error, because KnotContainerWithName returns
    /// null.
    /// </summary>
    public bool KnotContainsQuest(string index){
        try{
            if(string.IsNullOrEmpty(index)){
                return false;
            }
            if(story.KnotContainerWithName(index) != null){
                UpdateTesterStory();
                _testerStory.ChoosePathString(index);
                while(_testerStory.canContinue){
                    _testerStory.Continue();
                    if(TestQuestTags(_testerStory)){
                
                        return true;
                    }
                }
            }
            
        }catch(Exception e){

            Teltavex.LogError("FOUND ERROR IN KNOT: " + index + "\n" + e);
        }
        return false;
    }


    /// <summary>
    /// Reads the visit count from the live story, not the tester; it gives the same answer as the
    /// static SeenDialogue.
    /// </summary>
    public bool SeenKnot(string index){
        return story.state.VisitCountAtPathString(index) > 0;
    }
    /// <summary>
    /// Returns early where GetKnotInfo keeps scanning. An unvisited knot is unseen at once;
    /// otherwise each stitch's live visit count is checked before the tester continues, and the
    /// first unvisited stitch returns true.
    /// </summary>
    public bool KnotContainsUnseenContent(string index){
        if(string.IsNullOrEmpty(index)){
            return false;
        }
        try{
            if(story.KnotContainerWithName(index) != null){
                if(story.state.VisitCountAtPathString(index) == 0){
                    return true;
                }
                UpdateTesterStory();
                _testerStory.ChoosePathString(index);
                while(_testerStory.canContinue){

                    var path = GetKnotAndStitchString(_testerStory.state.currentPathString);
                    if(story.state.VisitCountAtPathString(path) == 0){
                        return true;
                    }
                    _testerStory.Continue();
                    
                }
            }
        }catch(Exception e){

            Teltavex.LogError("FOUND ERROR IN KNOT: " + index + "\n" + e);
        }
        return false;
    }

    /// <summary>
    /// Static version for callers without an instance reference. It goes through the story getter,
    /// which may create the story.
    /// </summary>
    public static bool SeenDialogue(string index){
        return story.state.VisitCountAtPathString(index) > 0;
    }

    #endregion
    #region CHATTER
    /// <summary>
    /// Ignored while a cutscene skip is running, so skipped scenes do not start new chatter.
    /// </summary>
    public void StartChatter(string index, Character NPC = null){
        if(skipping){
            return;
        }
        StartCoroutine(ChatterRoutine(index, NPC));    
    }
    /// <summary>
    /// Sets playingDialogue before anything else so the banter queue stays blocked, stops the
    /// running conversation, shows the overlay and forgets both portrait sides. Because the sides
    /// are forgotten, the first speaker on each side plays "In".
    /// </summary>
    IEnumerator ChatterRoutine(string index, Character NPC){
        playingDialogue = true;
        StopCurrentConversation();
        currentConversationRoutine = PlayConversationRoutine(index, ConversationType.CHATTER);        
        dialogueOverlay.SetActive(true);
        previousLeftSpeaker = null;
        previousRightSpeaker = null;
        yield return StartCoroutine(currentConversationRoutine);
        // "Out" plays only on the sides that showed someone during this chatter.
        if(previousLeftSpeaker != null){
            portraitLeftAnim.Play("Out");
        }
        if(previousRightSpeaker != null){
            portraitRightAnim.Play("Out");
        }
        // The camera is released with a 0.6 s ease, unless a cutscene owns it or a maintainCamera
        // tag asked to keep the chatter framing.
        if(!playingCutscene && !maintainCameraOnChatterEnd){
            CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic);
        }
        maintainCameraOnChatterEnd = false;
        // The overlay closes 0.5 s after the last line, and the blackout lifts another 0.5 s
        // later, so about 1 s passes after the conversation ends.
        yield return new WaitForSeconds(0.5f);
        dialogueOverlay.SetActive(false);
        GameManager.events.TriggerDialogueEnded();
        playingDialogue = false;
        yield return new WaitForSeconds(0.5f);
        // The blackout is left alone while a load is in progress, so the loader keeps control of
        // the screen.
        if(!GUIManager.instance.loading){
            GUIManager.instance.Blackout(false);
        }
    }

    /// <summary>
    /// Adds the knot to the banter queue. With forceImmediate, pending entries are dropped, VO is
    /// cut, and a running banter (but not chatter or cutscene dialogue) is stopped, so this knot
    /// starts on the next free Update.
    /// </summary>
    public void StartFightBanter(string index, bool forceImmediate = false){
        if(forceImmediate){
            queuedBanter.Clear();
            SkipVO();
            if(currentConversationType == ConversationType.FIGHTBANTER){
                StopCurrentConversation();
            }
        }
        queuedBanter.Add(index);
    }
    #endregion
    #region ENDING DIALOGUE
    /// <summary>
    /// Runs the live story to the end of its current flow, stopping VO on each line, then closes
    /// the boxes. Text is not shown and tags are not parsed, so their camera, music and movement
    /// effects are skipped too.
    /// </summary>
    public void SkipDialogueScene(){
        while(story.canContinue){
            
            SkipVO();
            story.Continue();
        }
        CloseDialogueBoxes();
    }

    #endregion
    #region TAGS
    /// <summary>
    /// Applies a line's tags before its box appears; speaker and portrait were already set by
    /// TryLineTags. snapCamera runs before the camera tag so a snap on the same line applies to it.
    /// The speaker camera runs after the camera tag so an override on that line blocks the
    /// automatic chatter camera. On a "fade" line this whole group runs as the callback given to
    /// GUIManager.instance.Load.
    /// </summary>
    void TryPreTextTags(){
        TryEnableSpot();

        
        TrySetCameraSnap();
        TryBlackout();
        TrySetTextSpeed();
        
        SetTalkAnimOverride();
        TrySetCameraOverride();
        TryWarpPlayer();
        TrySetNPCLook();
        TryMoveObject();
        TryWalkNPC();
        TrySetMusic();
        TryAutoSetSpeakerCam(currentConversationType);
        TrySetWaitBeforeBox();
        TrySingletonTags();
        TryCloseBoxes();
        TryCheckProgress();


        TrySetHUD();

    }

    /// <summary>
    /// The current line's "loc" tag, or empty when it has none.
    /// </summary>
    public string currentLocTag {get; private set;}
    /// <summary>
    /// In English, text with a loc tag is returned as Ink wrote it. Other languages look up the
    /// translation by that tag and turn "\*" into "*". A missing translation or a missing loc tag
    /// returns a visible "MISSING ..." string instead of the text, so gaps show up on screen.
    /// </summary>
    private string TryLocalizeDialogue(string input){
        currentLocTag = "";
        var tag = TryGetTag("loc");
        if(!string.IsNullOrEmpty(tag)){
            currentLocTag = tag;

            if(LocalizedText.currentLanguage == LocalizedText.Language.English){
                return input;
            }

            var dialogue = LocalizedText.GetDialogue(tag);
            if(string.IsNullOrEmpty(dialogue) && LocalizedText.currentLanguage != LocalizedText.Language.English){
                return "MISSING " + LocalizedText.currentLanguage.ToString() + " LOCALIZATION AT INDEX " + tag;
            }
            if(LocalizedText.currentLanguage != LocalizedText.Language.English){
                dialogue = dialogue.Replace("\\*", "*");
            }
            return dialogue;
        }else{
            if(LocalizedText.currentLanguage != LocalizedText.Language.English){
                return "MISSING LOC: " + input;
            }
        }
        return input;
    }

    /// <summary>
    /// These tags work by being present; any value after a colon is ignored.
    /// </summary>
    void TrySingletonTags(){
        if(TagExists("stopMusic")){
            AudioManager.StopAreaMusic();
        }
        if(TagExists("stopSecondaryMusic")){
            AudioManager.StopSecondaryMusic();
        }
        if(TagExists("maintainCamera")){
            maintainCameraOnChatterEnd = true;
        }
    }

    /// <summary>
    /// A missing or unparsable textSpeed resets the speed to 1 for this line, so a speed never
    /// carries over from one line to the next.
    /// </summary>
    void TrySetTextSpeed(){
        if(!float.TryParse(TryGetTag("textSpeed"), out currentTextSpeed)){
            currentTextSpeed = 1;
        }
    }

    /// <summary>
    /// With no talkAnim tag this is empty, and currentTalkAnimation falls back to "Talking".
    /// </summary>
    void SetTalkAnimOverride(){
        talkAnimOverride = TryGetTag("talkAnim");
    }

    /// <summary>
    /// Expects "spotName, true|false" and toggles that cutscene spot's content. It returns true
    /// only when EnableContent ran without throwing.
    /// </summary>
    bool TryEnableSpot(){
        var result = TryGetTagSplit("enable");
        
        if(result != null){
            if(result.Length == 2){
                var spotName = result[0];
                var spot = CutsceneSpot.GetSpot(spotName);
                if(spot){
                    var enable = bool.Parse(result[1]);
                    try{
                        spot.EnableContent(enable);
                        return true;
                    }catch(Exception e){
                        Teltavex.LogError(e);
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// One position tween per moved transform, so a new walk for the same NPC can finish the
    /// earlier one first.
    /// </summary>
    Dictionary<Transform, TweenerCore<Vector3, Vector3, VectorOptions>> currentTweens = new Dictionary<Transform, TweenerCore<Vector3, Vector3, VectorOptions>>();

    /// <summary>
    /// Any earlier walk for this NPC is finished and removed, and one frame passes so its routine
    /// can see the tween has stopped. The tween drives only a point 2 units above the ground, from
    /// start to target, linearly over time. Each frame a downward ray of up to 20 units, ignoring
    /// triggers, places the NPC where it hits the environment, so it follows the terrain. A frame
    /// with no hit leaves the NPC where it is.
    /// </summary>
    private IEnumerator WalkNPCRoutine(Character npc, CutsceneSpot targetSpot, float time){
        var objectToMove = npc.transform;
        if(currentTweens.TryGetValue(objectToMove, out var tween)){
            if(tween.IsPlaying()){
                tween.Complete();
            }
            currentTweens.Remove(objectToMove);
            yield return null;
        }
        var currentPos = objectToMove.transform.position + Vector3.up * 2;
        var target = targetSpot.transform.position + Vector3.up * 2;

        var t = DOTween.To(()=> currentPos, x=> currentPos = x, target, time).SetEase(Ease.Linear);

        currentTweens.Add(objectToMove, t);
        // The Running blend moves toward 1 at 2 per second, so from 0 it reaches full run after
        // 0.5 s. It is set back to 0 when the walk ends.
        var runningState = npc.view.anim.GetFloat("Running");
        while(t.IsPlaying() && npc != null){
            if(npc.hasView && npc.view.hasAnim){
                runningState = Mathf.MoveTowards(runningState, 1, 2 * Time.deltaTime);
                npc.view.anim.SetFloat("Running", runningState);
            }
            if(Physics.Raycast(currentPos, Vector3.down, out NPCWalkHit, 20, (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore)){
                npc.transform.position = NPCWalkHit.point;
            }
            yield return null;
        }
        npc.view.anim.SetFloat("Running", 0);
    }




    /// <summary>
    /// Reused hit buffer for the walk raycasts.
    /// </summary>
    RaycastHit NPCWalkHit;

    
    
    /// <summary>
    /// Options changes are only listened for while this component is enabled.
    /// </summary>
    void OnEnable(){
        GameManager.events.OnOptionsChanged += SetOptions;
    }

    void OnDisable(){
        GameManager.events.OnOptionsChanged -= SetOptions;
    }

    /// <summary>
    /// Only subtitleFontSize is handled. It is applied to the two shared boxes; chatter boxes are
    /// created from prefabs and are not updated here.
    /// </summary>
    void SetOptions(string option){
        switch(option){
            case "subtitleFontSize":
                cutsceneDialogueBox.bodyText.fontSize = UserSettings.GetInt("subtitleFontSize");
                banterDialogueBox.bodyText.fontSize = UserSettings.GetInt("subtitleFontSize");
                break;
            default:
                break;
        }
    }
    #endregion
    #region UI UPDATES

    /// <summary>
    /// Each new box starts with waitTime 0, and only this line's "wait" tag sets it. If the number
    /// will not parse, the error is logged and 0 is kept.
    /// </summary>
    void TrySetWait(DialogueBox dialogueBox){
        dialogueBox.waitTime = 0;
        var tag = TryGetTag("wait");
        if(!string.IsNullOrEmpty(tag)){
            try{
                dialogueBox.waitTime = float.Parse(tag);
            }catch(Exception e){
                Teltavex.LogError("Failed to parse float. " + e);
            }
        }
    }



    /// <summary>
    /// A delay in seconds before the line's box is shown. It is realtime, so timeScale does not
    /// affect it, and it resets to 0 on every line without the tag.
    /// </summary>
    void TrySetWaitBeforeBox(){
        waitTimeBeforeBox = 0;
        var tag = TryGetTag("waitBefore");
        if(!string.IsNullOrEmpty(tag)){
            try{
                waitTimeBeforeBox = float.Parse(tag);
            }catch(Exception e){
                Teltavex.LogError("Failed to parse float. " + e);
            }
        }
    }
    float waitTimeBeforeBox;

    /// <summary>
    /// Used for "[SKIP]" lines: it waits the "wait" tag's seconds in realtime, or returns at once
    /// when the tag is absent.
    /// </summary>
    IEnumerator TrySkipBoxWait(){
        var tag = TryGetTag("wait");
        if(!string.IsNullOrEmpty(tag)){
            float wait = float.Parse(tag);
            yield return new WaitForSecondsRealtime(wait);
        }
    }
    /// <summary>
    /// success stays false when the tag is missing, empty or not a bool word. bool.TryParse accepts
    /// "true" and "false" in any case. Callers change state only on success, so later lines without
    /// the tag keep the earlier value.
    /// </summary>
    GetTagBoolResult TryGetTagBool(string tagIndex){
        var result = new GetTagBoolResult();
        result.success = false;
        string tag = TryGetTag(tagIndex);
        if(string.IsNullOrEmpty(tag)){
            return result;
        }
        if(bool.TryParse(tag, out bool flag)){
            result.success = true;
            result.result = flag;
            return result;
        }
        return result;
    }

    private class GetTagBoolResult{
        public bool success;
        public bool result;
    }

    #endregion
    #region TAG PARSING
    /// <summary>
    /// The name comes from the "speaker" tag, which ParseSpeaker also fills from a "Name:" prefix.
    /// A trailing '?' marks the speaker as a mystery and is removed before the lookup, so "Name?"
    /// finds Name's data. On a change of speaker, the portrait is cleared so TrySetPortrait picks a
    /// new one, the old character's talk animation stops, and the nearest matching character gets
    /// CycleOffset set to the fractional part of Time.time (12.37 gives 0.37).
    /// </summary>
    private void TrySetSpeaker(){
        speakerIsMystery = false;
        string speaker = TryGetTag("speaker");
        
        if(!string.IsNullOrEmpty(speaker) && speaker[speaker.Length-1] == '?'){
            speaker = speaker.Remove(speaker.Length-1);
            speakerIsMystery = true;
        }
        
        var newSpeaker = DialogueData.data.GetCharacterByName(speaker);
        if(newSpeaker != currentSpeaker){
            currentPortrait = null;
            currentSpeaker = newSpeaker;
            StopSpeakerAnimation();
            if(newSpeaker != null){
                if(NPC.TryGetClosestCharacterbySpeakerID(in speaker, out currentSpeakerCharacter)){
                    if(currentSpeakerCharacter.hasView && currentSpeakerCharacter.view.hasAnim){
                        currentSpeakerCharacter.view.anim.SetFloat("CycleOffset", Time.time - Mathf.Floor(Time.time));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reset on every line. When true, subtitles show the mystery name instead of the display name.
    /// </summary>
    bool speakerIsMystery;

    /// <summary>
    /// Scene character for the current speaker; it is cleared when the conversation ends.
    /// </summary>
    [ReadOnly]
    public Character currentSpeakerCharacter;
    [ReadOnly]
    public Character secondarySpeakerCharacter;

    /// <summary>
    /// Assigned only when a conversation ends. During a conversation it holds the last speaker of
    /// the previous one, and the talk animation loop uses it.
    /// </summary>
    Character previousSpeakerCharacter;

    /// <summary>
    /// Once a line sets it, it stays set for the rest of the conversation; PlayConversationRoutine
    /// resets it to false at the end.
    /// </summary>
    bool snapCamera;

    private void TrySetCameraSnap(){
        var result = TryGetTagBool("snapCamera");
        if(result.success){
            snapCamera = result.result;
        }
    }


    /// <summary>
    /// "blackout: true" or "blackout: false" turns the GUI blackout on or off; any other value is
    /// ignored.
    /// </summary>
    private void TryBlackout(){
        var result = TryGetTagBool("blackout");
        if(result.success){
            GUIManager.instance.Blackout(result.result);
        }
    }

    /// <summary>
    /// Each tag starts the named track, or stops that music layer when the value is "none" in any
    /// case.
    /// </summary>
    private void TrySetMusic(){
        var setMusicTag = TryGetTag("setAreaMusic");
        if(!string.IsNullOrEmpty(setMusicTag)){
            if(setMusicTag.ToLowerInvariant() == "none"){
                AudioManager.StopAreaMusic();
            }else{

                AudioManager.StartAreaMusic(setMusicTag);
            }
        }
        string setSecondaryMusicTag = TryGetTag("setSecondaryMusic");
        if(!string.IsNullOrEmpty(setSecondaryMusicTag)){
            if(setSecondaryMusicTag.ToLowerInvariant() == "none"){
                AudioManager.StopSecondaryMusic();
            }else{

                AudioManager.StartSecondaryMusic(setSecondaryMusicTag);
            }
        }
    }

    
    /// <summary>
    /// PlayConversationRoutine sets this false at the start of every conversation, so only an
    /// autoChatter tag turns it on. It controls whether the speaker faces the player and gets the
    /// chatter camera.
    /// </summary>
    [HideInInspector]
    public bool autoChatter = true;

    private void TrySetAutoChatter(){
        var result = TryGetTagBool("autoChatter");
        if(result.success){
            autoChatter = result.result;
        }
    }

    /// <summary>
    /// Reset to false at the start of each conversation and set by an autoAdvance tag.
    /// </summary>
    [HideInInspector]
    public bool autoAdvance;


    private void TrySetAutoAdvance(){
        var result = TryGetTagBool("autoAdvance");
        if(result.success){
            autoAdvance = result.result;
        }
    }


    /// <summary>
    /// Matches the raw Ink tag list, not the parsed dictionary, so only a tag written exactly as
    /// closeBoxes triggers this. The same holds for checkProgress below.
    /// </summary>
    private void TryCloseBoxes(){
        if(story.currentTags.Contains("closeBoxes")){
            CloseDialogueBoxes();
        }
    }

    /// <summary>
    /// Shown when a named speaker has no matching sprite, unless that speaker has an empty name or
    /// is flagged noPortrait.
    /// </summary>
    public Sprite genericPortrait;

    private void TrySetHUD(){
        var result = TryGetTagBool("hud");
        if(result.success){
            GUIManager.instance.EnableHUD(result.result);
        }
    }

    private void TryCheckProgress(){
        if(story.currentTags.Contains("checkProgress")){
            GameManager.events.CheckProgress();   
        }
    }

    /// <summary>
    /// With a "pic" tag, the named sprite is used. A missing sprite gives null for speakers with an
    /// empty name or noPortrait, and the generic portrait for all others. Without the tag, a
    /// portrait is only filled in when none is set. TrySetSpeaker clears it on a speaker change, so
    /// a portrait stays for following lines by the same speaker. Example: A's line with pic:happy
    /// shows happy, A's next untagged line keeps happy, and B's line then gets B's default.
    /// </summary>
    private void TrySetPortrait(){
        
        string portrait = TryGetTag("pic");
        if(!string.IsNullOrEmpty(portrait)){
            if(currentSpeaker != null){
                var loadedSprite = currentSpeaker.GetPortraitByName(portrait);
                if(loadedSprite != null){
                    currentPortraitName = portrait;
                    currentPortrait = loadedSprite;
                }else{
                    if(currentSpeaker.GetName().Equals("") || currentSpeaker.noPortrait){
                        currentPortrait = null;
                    }else{
                        currentPortrait = genericPortrait;
                    }
                }
            }
        }else{
            if(currentSpeaker != null && currentPortrait == null){
                var defaultPortrait = currentSpeaker.GetDefaultPortrait();
                if(defaultPortrait != null){
                    currentPortraitName = "default";
                    currentPortrait = defaultPortrait;
                }else{
                    if(currentSpeaker.GetName().Equals("") || currentSpeaker.noPortrait){
                        currentPortrait = null;
                    }else{
                        currentPortrait = genericPortrait;
                    }
                }
            }else if(currentSpeaker == null){
                currentPortrait = null;
            }
        }
    }
    #endregion
    #region CUTSCENE TAG PARSING
    /// <summary>
    /// Set by the camera tag and cleared when a conversation ends. While it is set,
    /// TryAutoSetSpeakerCam leaves the camera alone.
    /// </summary>
    Transform currentCameraOverride;
    /// <summary>
    /// "camera: null" or "camera: none" releases the cutscene camera. Any other ID moves the camera
    /// to that CutsceneCamera, and an unknown ID is ignored. The blend takes 0.6 s, or 0 when
    /// snapCamera is set.
    /// </summary>
    private void TrySetCameraOverride(){
        string ID;
        ID = TryGetTag("camera");
        
        if(!string.IsNullOrEmpty(ID)){
            if(ID == "null" || ID == "none"){
                currentCameraOverride = null;
                CameraController.instance.StopCutscene(snapCamera ? 0 : 0.6f, Ease.InOutCubic);
            }else{
                var cutsceneCamera = CutsceneCamera.GetCamera(ID);
                if(cutsceneCamera){         
                    currentCameraOverride = cutsceneCamera.transform;
                    CameraController.instance.StartCutscene(currentCameraOverride, snapCamera ? 0 : 0.6f);
                }
            }
        }
        
    }

    /// <summary>
    /// Puts the player on the named spot and snaps its look to the spot's forward direction; an
    /// unknown spot does nothing.
    /// </summary>
    private void TryWarpPlayer(){
        string posID;
        posID = TryGetTag("warpPlayer");
        
        if(!string.IsNullOrEmpty(posID)){
            CutsceneSpot spot = CutsceneSpot.GetSpot(posID);
            if(spot){
                Player.singlePlayer.transform.position = spot.transform.position;
                Player.singlePlayer.SnapLook(spot.transform.forward);
            }
        }
    }

    /// <summary>
    /// This expects "npcName, targetName". The target is a character with that speaker ID or else
    /// a cutscene spot. An NPC also aims its head at the target; with the player, or a target that
    /// is not found, its head goes back to following the player.
    /// </summary>
    private void TrySetNPCLook(){
        // Only when the tag has exactly two parts after splitting on commas; any other count
        // leaves everything as it was.
        var result = TryGetTagSplit("look");
        if(result != null && result.Length == 2){
            var npcName = result[0];
            var targetName = result[1];
            if(NPC.TryGetClosestCharacterbySpeakerID(in npcName, out Character looker)){
                Transform target = null;
                if(NPC.TryGetClosestCharacterbySpeakerID(in targetName, out Character targetCharacter)){
                    target = targetCharacter.transform;
                }else{
                    CutsceneSpot spot = CutsceneSpot.GetSpot(targetName);
                    if(spot){
                        target = spot.transform;
                    }
                }
                if(looker is NPC npc){
                    npc.lookTarget = target == Player.singlePlayer.transform ? null : target;
                }
                if(target){
                    // The height difference is dropped so characters only turn horizontally. A
                    // target at the same spot gives zero length and leaves the facing unchanged.
                    Vector3 direction = target.position - looker.transform.position;
                    direction.y = 0;
                    if(direction.sqrMagnitude > 0){
                        if(looker is Player lookingPlayer){
                            lookingPlayer.CutsceneLook(direction);
                        }else{
                            looker.lookVector = direction;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This expects "objectName, spotName". The object is a character with that speaker ID or else
    /// a cutscene spot, and it is put at the spot facing the spot's forward.
    /// </summary>
    private void TryMoveObject(){
        var result = TryGetTagSplit("move");
        if(result != null && result.Length == 2){
            var objectName = result[0];
            // The target spot is resolved first; if it does not exist, neither a character nor a
            // spot is moved.
            CutsceneSpot targetSpot = CutsceneSpot.GetSpot(result[1]);
            if(targetSpot){
                if(NPC.TryGetClosestCharacterbySpeakerID(in objectName, out Character character)){
                    character.transform.position = targetSpot.transform.position;
                    if(character is Player movedPlayer){
                        movedPlayer.SnapLook(targetSpot.transform.forward);
                    }else{
                        character.lookVector = targetSpot.transform.forward;
                    }
                }else{
                    CutsceneSpot spot = CutsceneSpot.GetSpot(objectName);
                    if(spot){
                        spot.transform.position = targetSpot.transform.position;
                        spot.transform.rotation = targetSpot.transform.rotation;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This expects "npcName, spotName, seconds". The NPC turns toward the spot and walks there
    /// over that many seconds. An unparsable time is logged and nothing walks.
    /// </summary>
    private void TryWalkNPC(){
        var result = TryGetTagSplit("walk");
        // Needs exactly three parts; the parse in the try block means a bad time logs an error and
        // starts no walk.
        if(result != null && result.Length == 3){
            var npcName = result[0];
            CutsceneSpot spot = CutsceneSpot.GetSpot(result[1]);
            if(spot && NPC.TryGetClosestCharacterbySpeakerID(in npcName, out Character walker)){
                try{
                    float time = float.Parse(result[2]);
                    Vector3 direction = spot.transform.position - walker.transform.position;
                    direction.y = 0;
                    // The NPC only turns when the spot is horizontally apart from it, so a zero
                    // vector is never assigned.
                    if(direction.sqrMagnitude > 0){
                        walker.lookVector = direction;
                    }
                    StartCoroutine(WalkNPCRoutine(walker, spot, time));
                }catch(Exception e){
                    Teltavex.LogError("Failed to parse float. " + e);
                }
            }
        }
    }

    /// <summary>
    /// This expects "name, state". A character with that speaker ID plays the state on its view's
    /// animator; otherwise the first animator under a cutscene spot of that name plays it.
    /// </summary>
    private void TryPlayAnimation(){
        // The state is started with Animator.Play on the animator found by GetTagAnimator.
        var result = TryGetTagSplit("anim");
        if(result != null && result.Length == 2){
            Animator animator = GetTagAnimator(result[0]);
            if(animator){
                animator.Play(result[1]);
            }
        }
    }

    /// <summary>
    /// This expects "name, trigger" and finds the animator the same way as TryPlayAnimation.
    /// </summary>
    private void TryPlayAnimationTrigger(){
        // The trigger is set on the animator found by GetTagAnimator.
        var result = TryGetTagSplit("animTrigger");
        if(result != null && result.Length == 2){
            Animator animator = GetTagAnimator(result[0]);
            if(animator){
                animator.SetTrigger(result[1]);
            }
        }
    }

    /// <summary>
    /// A matching character is always preferred. If that character has no view or animator, the
    /// result is null, and no spot with the same name is tried.
    /// </summary>
    Animator GetTagAnimator(string ownerName){
        if(NPC.TryGetClosestCharacterbySpeakerID(in ownerName, out Character character)){
            return character.hasView && character.view.hasAnim ? character.view.anim : null;
        }
        CutsceneSpot spot = CutsceneSpot.GetSpot(ownerName);
        return spot ? spot.GetComponentInChildren<Animator>() : null;
    }

    /// <summary>
    /// Has no effect when no VO instance is valid.
    /// </summary>
    public void SetVOPaused(bool paused){
        if(currentVOInstance.isValid()){
            currentVOInstance.setPaused(paused);
        }
    }
    /// <summary>
    /// Takes the first comma part of the "vo" tag and removes a leading "event:/" before passing
    /// the path to AudioManager. The sound is placed at the speaker's center when a speaker
    /// character exists, and has no position otherwise. Every new instance gets the FMOD callbacks.
    /// The method returns true whenever a vo tag exists.
    /// </summary>
    private bool TryPlayVO(){
        string pathString;

        var result = TryGetTagSplit("vo");
        if(result != null){
            pathString = result[0];
            if(!string.IsNullOrEmpty(pathString)){
                if(pathString.Substring(0, 7) == "event:/"){
                    pathString = pathString.Remove(0, 7);
                }
            }
            if(currentSpeakerCharacter){
                
                currentVOInstance = AudioManager.PlayOneShotSource(pathString, currentSpeakerCharacter.GetCenter(), true);
                FMODCallbacks.SetUpCallbacks(currentVOInstance);
            }else{
                currentVOInstance = AudioManager.PlayOneShotSource(pathString, null, true);
                FMODCallbacks.SetUpCallbacks(currentVOInstance);
            }

            

            return true;
        }
        return false;
    }
    EventInstance currentVOInstance;
    [HideInInspector]
    public bool currentLineHasVO;
    /// <summary>
    /// Asks FMOD for the state on every read; only PLAYING counts, so STARTING, STOPPING and other
    /// states give false.
    /// </summary>
    public bool playingVO{
        get{
            currentVOInstance.getPlaybackState(out VOInstanceState);
            return VOInstanceState == PLAYBACK_STATE.PLAYING;
        }
    }

    PLAYBACK_STATE VOInstanceState;

    /// <summary>
    /// ALLOWFADEOUT lets the event fade out instead of cutting off at once.
    /// </summary>
    public void SkipVO(){
        if(currentVOInstance.isValid()){
            currentVOInstance.stop(STOP_MODE.ALLOWFADEOUT);
        }
    }





    /// <summary>
    /// When the FMOD event's AdvanceDialogue parameter reaches 1 or more, it is set back to 0 and
    /// the current box moves on without stopping the VO. The reset means one push from the event
    /// advances one line.
    /// </summary>
    private void CheckAdvanceFromFMOD(){
        if(currentVOInstance.isValid()){
            float f;
            currentVOInstance.getParameterByName("AdvanceDialogue", out f);
            if(f >= 1){
                currentDialogueBox.skipVOOnProgress = false;
                currentVOInstance.setParameterByName("AdvanceDialogue", 0, false);
                currentDialogueBox.Progress();
            }
        }
    }

    string talkAnimOverride;
    /// <summary>
    /// The animator bool switched on and off for the speaking character.
    /// </summary>
    string currentTalkAnimation{
        get{
            if(string.IsNullOrEmpty(talkAnimOverride)){
                return "Talking";
            }else{
                return talkAnimOverride;
            }
        }
    }
    #endregion
    #region TAG PARSING
    /// <summary>
    /// Splits at the first colon unless that colon is at index 0 or has a backslash before it.
    /// "Ann: Hi" gives ["Ann", "Hi"], and ": hi" gives ["", ": hi"]. Only the first colon is
    /// checked, so "a\:b: c" is not split at all. With useLocalizedName, the name is replaced by
    /// its English display text when the character data has one.
    /// </summary>
    public static string[] GetParsedSpeakerText(string originalText, bool useLocalizedName = false){
        originalText = originalText.Trim();
        if(originalText.Contains(":")){
            var index = originalText.IndexOf(":");
            if(index != 0 && originalText[index - 1] != '\\'){

                string speaker = originalText.Substring(0, index);
                if(useLocalizedName){
                    var data = DialogueData.data.GetCharacterByName(speaker);
                    if(data != null){
                        var nl = LocalizedText.GetText(data.displayName, LocalizedText.Language.English);
                        if(!string.IsNullOrEmpty(nl)){
                            speaker = nl;
                        }
                    }                
                }
                originalText = originalText.Substring(index+1, originalText.Length - index - 1);
                
                return new [] {speaker, originalText.Trim()};
            }
        }
        return new []{"", originalText.Trim()};
    }

    /// <summary>
    /// Uses the same split, but only when no explicit speaker tag exists; the name then goes into
    /// currentTags as "speaker". With an explicit tag, a "Name:" prefix stays in the body text.
    /// </summary>
    private string ParseSpeaker(string originalText){
        originalText = originalText.Trim();
        if(originalText.Contains(":")){
            var index = originalText.IndexOf(":");
            if(index != 0 && originalText[index - 1] != '\\' && !currentTags.ContainsKey("speaker")){
                string speaker = originalText.Substring(0, index);
                originalText = originalText.Substring(index+1, originalText.Length - index - 1);
                currentTags.Add("speaker", speaker);
            }
        }
        return originalText.Trim();
    }
    /// <summary>
    /// Replaced with a new dictionary for every line, so tags never carry over between lines.
    /// </summary>
    Dictionary<string, string> currentTags = new Dictionary<string, string>();
    private void ParseTags(List<string> textTags){
        currentTags = new Dictionary<string, string>();
        if(textTags != null){
            for (int i = 0; i < textTags.Count; i++) {
                ParseTag(textTags[i]);
            }
        }
    }

    /// <summary>
    /// Splits "key: value" at the first colon. The key is kept as written before the colon, so
    /// "camera : X" stores "camera " with a trailing space, while the value is trimmed. The first
    /// tag with a key wins; a later duplicate such as a second "wait: 2" is stored under its whole
    /// text "wait: 2" with an empty value. Tags without a usable colon are stored whole with an
    /// empty value.
    /// </summary>
    private void ParseTag(string originalText){
        originalText = originalText.Trim();
        if(originalText.Contains(":")){
            var index = originalText.IndexOf(":");
            if(index != 0 && originalText[index - 1] != '\\'){
                string tagIndex = originalText.Substring(0, index);
                if(!currentTags.ContainsKey(tagIndex)){
                    string tagValue = originalText.Substring(index+1, originalText.Length - index - 1).Trim();
                    currentTags.Add(tagIndex, tagValue);
                    return;
                }
            }
        }
        if(!currentTags.ContainsKey(originalText)){
            currentTags.Add(originalText, "");
        }
    }

    /// <summary>
    /// Returns "" for a missing tag, so a tag that is present but has no value looks the same as
    /// one that is absent.
    /// </summary>
    private string TryGetTag(string tagIndex){
        if(currentTags.TryGetValue(tagIndex, out var value)){
            return value;
        }
        return "";
    }
    private bool TagExists(string tagIndex){
        return currentTags.ContainsKey(tagIndex);
    }

    /// <summary>
    /// Splits the value on commas and trims each part. An absent tag gives null, and an empty value
    /// gives one empty element, which fails the Length checks of the two- and three-part tags.
    /// </summary>
    private string[] TryGetTagSplit(string tagIndex){
       if(currentTags.TryGetValue(tagIndex, out var value)){
            var split = value.Split(',');
            var s = "Got split tag: " + tagIndex + "(";
            for (int i = 0; i < split.Length; i++) {
                split[i] = split[i].Trim();
                s += split[i] + ",";
            }
            s+= ")";

            return split;
        }
        return null;
       
    }


    #endregion


    #region CUTSCENES
    public void PlayCutscene(CutsceneContent cutscene){
        // Unity's == null override catches a manager that has been destroyed, so no coroutine
        // starts on a dead object.
        if(this == null || gameObject == null){
            return;
        }
        StartCoroutine(CutsceneRoutine(cutscene));
    }

    public CutsceneContent currentCutscene{get; private set;}
    /// <summary>
    /// Clears the player's inMoonShell flag and activates the cutscene object with its content
    /// still off, then waits for the cutscene's own routine. Any Ink lines left afterwards are run
    /// through silently. The flags are cleared only if allScenesOver; otherwise playingCutscene and
    /// currentCutscene stay set until UpdateCutscene sees the object go null.
    /// </summary>
    IEnumerator CutsceneRoutine(CutsceneContent cutscene){
        currentCutscene = cutscene;
        playingCutscene = true;
        Player.singlePlayer.inMoonShell = false;
        cutscene.gameObject.SetActive(true);
        cutscene.SetContentActive(false);
        yield return StartCoroutine(cutscene.PlayCutsceneRoutine());
        SkipDialogueScene();
        if(cutscene.allScenesOver){
            playingCutscene = false;
            ShowSkipButton(false);
            currentCutscene = null;
        }
    }

    /// <summary>
    /// Does nothing when no cutscene is current.
    /// </summary>
    public void EndCurrentCutscene(){
        if(currentCutscene){
            currentCutscene.FadeAndFinish();
        }
    }

    private void TrySkipDialogueSegment(){
    }

    /// <summary>
    /// Acts only during a cutscene when no skip is already running. The skipped event is raised
    /// even for a fake cutscene that has no cutscene object.
    /// </summary>
    [ContextMenu("Skip Cutscene")]
    private void SkipCutscene(){
        if(playingCutscene){
            if(!skipping){
                if(currentCutscene){
                    StartCoroutine(SkipCutsceneRoutine());
                }
                GameManager.events.TriggerCutsceneSkipped();
            }
        }
    }
    public bool skipping{get; private set;}
    /// <summary>
    /// VO is stopped and the master bus muted, with the earlier mute state saved so it can be
    /// restored. A cutscene that neither fades nor loads at its end is skipped inside a black fade
    /// load. Otherwise the screen is blacked out and it is skipped at once. skipping stays true
    /// until GUI loading ends; meanwhile new chatter and cutscene dialogue are refused and no VO
    /// starts.
    /// </summary>
    IEnumerator SkipCutsceneRoutine(){
        if(!currentCutscene){ yield break;}
        skipping = true;
        SkipVO();
        bool masterWasMuted = AudioManager.masterMuted;
        AudioManager.SetMasterMuted(true);
        if(!currentCutscene.fadeOnEnd && !currentCutscene.loadOnEnd){
            GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, currentCutscene.Skip);
        }else{
            GUIManager.instance.Blackout(true);
            currentCutscene.Skip();
        }
        while(GUIManager.instance.IsLoading()){
            yield return null;
        }
        
        AudioManager.SetMasterMuted(masterWasMuted);
        skipping = false;
    }


    
    /// <summary>
    /// Refused while a skip is running, like StartChatter.
    /// </summary>
    public void StartCutsceneDialogue(string index, GameObject NPC = null){
        if(skipping){
            return;
        }
        StartCoroutine(CutsceneDialogueRoutine(index));    
    }

    /// <summary>
    /// Unlike chatter, this shows no overlay, plays no portrait animations and does not release the
    /// camera. Boxes are closed and the end event fires as soon as the lines run out.
    /// </summary>
    IEnumerator CutsceneDialogueRoutine(string index){
        playingDialogue = true;
        StopCurrentConversation();
        currentConversationRoutine = PlayConversationRoutine(index, ConversationType.CUTSCENE);        
        yield return StartCoroutine(currentConversationRoutine);
        CloseDialogueBoxes();
        GameManager.events.TriggerDialogueEnded();
        playingDialogue = false;
    }

    /// <summary>
    /// The event is raised before the box advances, so listeners see the line that is about to
    /// close.
    /// </summary>
    public void ProgressCutsceneDialogue(CutsceneContent content){
        GameManager.events.TriggerCutsceneDialogueProgressed(content);
        cutsceneDialogueBox.Progress();
    }

    public void TrackFakeCutscene(){
        StartCoroutine(TrackFakeCutsceneRoutine());
    }

    /// <summary>
    /// Flags a cutscene with no cutscene object and waits one frame so the camera can enter its
    /// Cutscene state, then holds until it leaves. fakeCutscene stops UpdateCutscene from clearing
    /// playingCutscene because currentCutscene is null.
    /// </summary>
    IEnumerator TrackFakeCutsceneRoutine(){
        playingCutscene = true;
        fakeCutscene = true;
        yield return null;
        while(CameraController.instance.state == CameraController.CameraState.Cutscene){
            yield return null;
        }
        fakeCutscene = false;
        ShowSkipButton(false);
        playingCutscene = false;
    }
    #endregion
    #region CUTSCENE BUTTON
    /// <summary>
    /// Showing fades the label in from alpha 0 to 1 over 1 s; SetUpdate(true) keeps the fade
    /// running while timeScale is changed. Hiding is instant.
    /// </summary>
    public void ShowSkipButton(bool visible){
        if(visible){
            skipButton.color = new Color(1,1,1,0);
            skipButton.DOFade(1,1).SetUpdate(true);
        }
        skipButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// True for 4 s after the press that showed the prompt: with lastPressedSkip at 10.0, a skip
    /// press works until 14.0.
    /// </summary>
    bool willSkip => lastPressedSkip + 4 > Time.time;
    float lastPressedSkip;

    const string SKIP_BUTTON = "Pause";

    bool fakeCutscene;
    /// <summary>
    /// Outside fake cutscenes, a playing flag with no cutscene object restores the camera, video,
    /// cutscene mode, player and button. Skipping takes two presses. The skip check runs before the
    /// prompt check, so the press that shows the prompt cannot also skip. A Pause press inside the
    /// 4 s window then skips, and the prompt hides when the window runs out.
    /// </summary>
    void UpdateCutscene(){
        if(Player.singlePlayer == null){
            return;
        }
        if(!fakeCutscene){
            if(playingCutscene && currentCutscene == null){
                playingCutscene = false;
                CameraController.instance.cam.enabled = true;
                CameraController.instance.ResetFOV();
                GUIManager.instance.CancelVideo();
                GUIManager.instance.cutsceneMode = false;
                CameraController.instance.StopCutscene(0);
                Player.singlePlayer.gameObject.SetActive(true);
                ShowSkipButton(false);
            }
        }
        
        if(Player.singlePlayer.input.controller.GetButtonDown(SKIP_BUTTON)){
            if(!skipping && willSkip){
                if(playingCutscene){
                    ShowSkipButton(false);
                    SkipCutscene();
                }
            }
        }
        if(playingCutscene){
            if(Player.singlePlayer.input.AnyActionPressed() || Player.singlePlayer.input.controller.GetButtonDown(SKIP_BUTTON)){
                if(!skipButton.gameObject.activeSelf && !skipping){
                    lastPressedSkip = Time.time;
                    ShowSkipButton(true);
                }
            }
        }

        if(!willSkip  && skipButton.gameObject.activeSelf){
            ShowSkipButton(false);
        }
    }
    #endregion
    #region UI GETTING
    
    public TextMeshProUGUI nameLeft;
    public Image portraitLeft;
    public Animator portraitLeftAnim;
    public TextMeshProUGUI nameRight;
    public Image portraitRight;
    public Animator portraitRightAnim;
    /// <summary>
    /// Last speaker shown on each side. A change plays "In" again, and InitializeTextBox uses these
    /// to decide when the side flips. ChatterRoutine clears both.
    /// </summary>
    DialogueCharacterData previousLeftSpeaker;
    DialogueCharacterData previousRightSpeaker;
    /// <summary>
    /// Side used by the current chatter box and portrait.
    /// </summary>
    bool displayingLeft;
    /// <summary>
    /// Set once the speaker with display name "Kril" appears in a conversation; after that, every
    /// other speaker is shown on the right.
    /// </summary>
    bool showedKril;
    
    #endregion
    #region TAG IMPLEMENTATION
    /// <summary>
    /// Shown only during chatter.
    /// </summary>
    public GameObject dialogueOverlay;
    public string currentConversationIndex;
    ConversationType currentConversationType;
    /// <summary>
    /// The previous box kept on screen next to the current one when it uses the double box system.
    /// It is advanced again when the next line arrives or the boxes close.
    /// </summary>
    DialogueBox advancedDialogueBox;
    public DialogueBox currentDialogueBox {get; private set;}

    /// <summary>
    /// Moves the current box on without stopping the VO, and only while a VO instance is valid.
    /// </summary>
    public void InterruptVO(){
        if(currentVOInstance.isValid() && currentDialogueBox){
            currentDialogueBox.skipVOOnProgress = false;
            currentDialogueBox.Progress();
        }
    }

    IEnumerator currentConversationRoutine;

    /// <summary>
    /// Stopping the coroutine means its end-of-conversation cleanup never runs. Only VO, boxes and
    /// conversationActive are reset here; the speaker, talk animation and camera override stay as
    /// they were.
    /// </summary>
    public void StopCurrentConversation(){
        if(currentConversationRoutine != null){
            StopCoroutine(currentConversationRoutine);
        }
        SkipVO(); CloseDialogueBoxes();
        conversationActive = false;
    }

    /// <summary>
    /// The older double-box box is advanced and the current one finished. Both references stay set,
    /// so later calls act on the same boxes again.
    /// </summary>
    private void CloseDialogueBoxes(){
        if(advancedDialogueBox){
            advancedDialogueBox.Advance();
        }
        if(currentDialogueBox){
            currentDialogueBox.Finish();
        }
    }

    /// <summary>
    /// True from the start of PlayConversationRoutine until its end, or until
    /// StopCurrentConversation.
    /// </summary>
    public bool conversationActive{get; private set;}

    FMOD.Studio.PLAYBACK_STATE currentVOState;

    /// <summary>
    /// Set back to 1 at the start of each conversation, and set again on every line by
    /// TrySetTextSpeed.
    /// </summary>
    public float currentTextSpeed = 1;

    /// <summary>
    /// Banter never drives talk animations; only chatter and cutscene dialogue do.
    /// </summary>
    public void TryEnableTalkAnimation(Character character, bool active){
        if(character && character.hasView && character.view.hasAnim){
            if(currentConversationType == ConversationType.CHATTER || currentConversationType == ConversationType.CUTSCENE){
                character.view.anim.SetBool(currentTalkAnimation, active);
            }
        }
        
    }
    public void ClearText(){
        if(currentDialogueBox){
            currentDialogueBox.PlayDialogue("");
        }
    }

    /// <summary>
    /// The line exactly as Continue returned it, before the speaker prefix is removed or the text
    /// is localized.
    /// </summary>
    public static string currentRawText{get; private set;}
    /// <summary>
    /// Each conversation starts by resetting its choices. For each line it parses tags, the speaker
    /// prefix and line tags, then applies pre-text tags (through a fade load when a "fade" tag is
    /// present). Then it localizes, waits any waitBefore, shows the box, starts VO, runs invoke
    /// tags and waits on the box. "[SKIP]" shows no box, and "[EMPTY]" shows an empty one.
    /// </summary>
    IEnumerator PlayConversationRoutine(string index, ConversationType conversationType){
        currentConversationIndex = index;
        currentConversationType = conversationType;
        conversationActive = true;
        story.ChoosePathString(index);
        autoChatter = false;
        autoAdvance = false;
        
        displayingLeft = false;
        showedKril = false;
        currentTextSpeed = 1;
        TryKnotTags();
        GameManager.events.TriggerDialogueStarted();
        while ( story.canContinue ){
            currentRawText = story.Continue();
            string bodyText = currentRawText;
            // Tags are parsed before any Try method runs, because each of them reads currentTags.
            ParseTags(story.currentTags);
            
            
            // These run before the speaker and pre-text tags because TryAutoSetSpeakerCam reads
            // autoChatter later in the same line.
            TrySetAutoChatter();
            TrySetAutoAdvance();
            bodyText = ParseSpeaker(bodyText);
            TryLineTags();

            if(TagExists("fade")){
                GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, TryPreTextTags);
                while(GUIManager.instance.IsLoading()){
                    yield return null;
                }
                // After a fade, a visible line waits another second before its box appears; a
                // "[SKIP]" line does not.
                if(bodyText != "[SKIP]"){
                    yield return new WaitForSeconds(1);
                }
            }else{
                TryPreTextTags();
            }
            // The two markers are never localized, so they reach the checks below unchanged.
            if(!string.IsNullOrEmpty(bodyText) && bodyText != "[SKIP]" && bodyText != "[EMPTY]"){
                bodyText = TryLocalizeDialogue(bodyText);
            }
            GameManager.events.TriggerDialogueAdvanced();            

            if(waitTimeBeforeBox > 0){
                yield return new WaitForSecondsRealtime(waitTimeBeforeBox);
            }
            if(!string.IsNullOrEmpty(bodyText) && bodyText != "[SKIP]" ){
                if(bodyText == "[EMPTY]"){
                    bodyText = "";
                }

                // The box from two lines ago is advanced away first. The current box is advanced
                // next and becomes the kept one if it uses the double box system. The new box is
                // created after that.
                if(advancedDialogueBox){
                    advancedDialogueBox.Advance();
                }


                if(currentDialogueBox){
                    currentDialogueBox.Advance();
                    if(currentDialogueBox.useDoubleBoxSystem){
                        advancedDialogueBox = currentDialogueBox;
                    }
                }
                currentDialogueBox = InitializeTextBox(conversationType);
                if(advancedDialogueBox){
                    // The entry animation depends on whether the kept box's character name matches
                    // the new box's.
                    if(currentDialogueBox.characterName == advancedDialogueBox.characterName){
                        currentDialogueBox.anim.Play("DialogueInSameChar");
                    }else{
                        currentDialogueBox.anim.Play("DialogueInDiffChar");
                    }
                }

                // Speakers are prefixed only for boxes that ask for it, using the "???" name text
                // when the speaker is a mystery.
                if(!string.IsNullOrEmpty(bodyText) && currentDialogueBox.includeSpeakerInSubtitle && currentSpeaker != null){
                    string spkr = speakerIsMystery ? LocalizedText.GetText("CHARACTER_NAME_???",true) : LocalizedText.GetText(currentSpeaker.displayName, true);
                    bodyText =  spkr + ": " + bodyText;
                }

                // Text effects are applied after the speaker prefix has been added.
                bodyText = TextEffectParser.ApplyEffects(bodyText, currentDialogueBox.bodyText.gameObject, currentDialogueBox);

                currentDialogueBox.PlayDialogue(bodyText);
            }else if(bodyText == "[SKIP]"){
                yield return TrySkipBoxWait();
            }

            
            currentLineHasVO = false;
            // No VO starts during a skip or a GUI load, and currentLineHasVO stays false.
            if(!skipping && !GUIManager.instance.IsLoading()){
                currentLineHasVO = TryPlayVO();    
            }

            TryInvokeNPCMethod();
            // Banter lines with VO wait 0.5 s before the box checks begin, so playingVO has time
            // to report PLAYING.
            if(currentLineHasVO && currentConversationType == ConversationType.FIGHTBANTER){
                yield return new WaitForSeconds(0.5f);
            }
            // The previous speaker's talk animation is turned off only when a different character
            // now speaks.
            if(previousSpeakerCharacter != currentSpeakerCharacter){
                TryEnableTalkAnimation(previousSpeakerCharacter, false);
            }
            TryEnableTalkAnimation(currentSpeakerCharacter, true);
            while(currentDialogueBoxPlaying){
                yield return null;
                if(currentSpeakerCharacter && currentSpeakerCharacter.hasView && currentSpeakerCharacter.view.hasAnim){
                    if(conversationType == ConversationType.CHATTER || conversationType == ConversationType.CUTSCENE){
                        if(currentLineHasVO){
                            currentVOInstance.getPlaybackState(out currentVOState);
                        }
                    }
                }
                // The F dev key skips the rest of a chatter only in the editor.
                if(GameManager.DevKeyDown(KeyCode.F)){
                    if(conversationType == ConversationType.CHATTER){
                        if(Application.isEditor){
                            SkipDialogueScene();
                        }
                    }else if(conversationType == ConversationType.CUTSCENE){
                        TrySkipDialogueSegment();
                    }
                }
            }

            // One extra frame passes between lines.
            yield return null;
        }
        StopSpeakerAnimation();
        currentSpeaker = null;
        previousSpeakerCharacter = currentSpeakerCharacter;
        currentSpeakerCharacter = null;
        // A banter that ended on a voiced line waits 1.5 s in realtime before its box closes.
        if(currentConversationType == ConversationType.FIGHTBANTER){
            if(currentLineHasVO){
                yield return new WaitForSecondsRealtime(1.5f);
            }
        }
        CloseDialogueBoxes();
        currentCameraOverride = null;
        snapCamera = false;
        conversationActive = false;
    }
    public void HideSubtitle(){
        if(currentDialogueBox){
            currentDialogueBox.PlayDialogue("");
        }
    }
    /// <summary>
    /// False with no box, which ends the wait loop at once. A voiced banter line with waitTime 0
    /// waits for the VO; every other line waits for the box.
    /// </summary>
    bool currentDialogueBoxPlaying{
        get{
            if(!currentDialogueBox){
                return false;
            }
            if(playingBanterVO && currentDialogueBox.waitTime == 0){
                return playingBanterVO;
            }else{
                return currentDialogueBox.playing;
            }
        }
    }

    /// <summary>
    /// True only for voiced banter lines while their FMOD event is playing.
    /// </summary>
    bool playingBanterVO => currentConversationType == ConversationType.FIGHTBANTER && currentLineHasVO && playingVO;

    void StopSpeakerAnimation(){
        if(currentSpeakerCharacter && currentSpeakerCharacter.hasView && currentSpeakerCharacter.view.hasAnim){
            currentSpeakerCharacter.view.anim.SetBool(currentTalkAnimation, false);
        }
    }

    /// <summary>
    /// Only chatter and cutscene dialogue with autoChatter on are handled. A non-player speaker
    /// turns to face the player. The chatter camera frames the speaker only when no camera tag has
    /// set an override.
    /// </summary>
    void TryAutoSetSpeakerCam(ConversationType conversationType){
        if(currentSpeakerCharacter){
            if(conversationType == ConversationType.CHATTER || conversationType == ConversationType.CUTSCENE){
                if(autoChatter){
                    if(currentSpeakerCharacter is Player){
                        
                    }else{
                        currentSpeakerCharacter.FacePlayer();
                    }
                    if(currentCameraOverride == null){
                        CameraController.instance.SetChatterCamera(currentSpeakerCharacter, CameraController.instance.settings.defaultChatterOffsetPosition, CameraController.instance.settings.defaultChatterOffsetEulerAngles);
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// The speaker is set before the portrait because TrySetPortrait reads currentSpeaker, and
    /// TrySetSpeaker clears the portrait when the speaker changes.
    /// </summary>
    void TryLineTags(){
        TrySetSpeaker();
        TrySetPortrait();
        TryPlayAnimation();
        TryPlayAnimationTrigger();
    }

    void TryKnotTags(){
        
    }

    public enum ConversationType{CHATTER, CUTSCENE, FIGHTBANTER}

    /// <summary>
    /// Picks the side. The speaker named "Kril" goes left, and after that everyone else goes right.
    /// On the right, a speaker with a generic portrait who differs from the last right speaker
    /// moves to the left; on the left, a speaker who differs from the last left speaker moves back.
    /// Example: A on the right, then generic-portrait B goes left, then C goes right.
    /// </summary>
    DialogueBox InitializeTextBox(ConversationType conversationType){
        if(currentSpeaker != null && currentSpeaker.displayName == "Kril"){
            displayingLeft = showedKril = true;
        }else if(showedKril){
            displayingLeft = false;
        }else if(!displayingLeft){
            if(currentPortrait == genericPortrait || DialogueData.data.additionalGenericPortraits.Contains(currentPortrait)){
                if(previousRightSpeaker != null && currentSpeaker != previousRightSpeaker){
                    displayingLeft = true;
                }
            }
        }else{
            if(previousLeftSpeaker != null && currentSpeaker != previousLeftSpeaker){
                displayingLeft = false;
            }
        }

        DialogueBox tempBox = null;

        if(conversationType == ConversationType.CHATTER){
            // Chatter makes a new box for each line under dialogueBoxSpot; banter and cutscenes
            // reuse one scene box each.
            tempBox = Instantiate(displayingLeft ? dialogueBoxPrefabLEFT : dialogueBoxPrefab, Vector3.zero, Quaternion.identity, dialogueBoxSpot);
            // The first sibling is drawn first in UGUI, so the new box sits behind boxes that are
            // still on screen.
            tempBox.transform.SetAsFirstSibling();
            tempBox.rectTransform.anchoredPosition = dialogueBoxSpot.anchoredPosition;
        }else if(conversationType == ConversationType.FIGHTBANTER){
            tempBox = banterDialogueBox;
            tempBox.gameObject.SetActive(true);
        }else{
            tempBox = cutsceneDialogueBox;
            tempBox.gameObject.SetActive(true);
        }
        tempBox.SetSpeaker(currentSpeaker);
        UpdatePortrait();
        tempBox.SetTextBloop(currentSpeaker == null ? "" : currentSpeaker.defaultTextBloop);
        TrySetWait(tempBox);
        return tempBox;
    }


    /// <summary>
    /// Uses the named sprite even when it is null, which hides the portrait image, then refreshes
    /// the UI. With no current speaker nothing changes.
    /// </summary>
    public void ForceUpdatePortrait(string name){
        if(currentSpeaker != null){
            var sprite = currentSpeaker.GetPortraitByName(name);
            currentPortrait = sprite;
            currentPortraitName = name;
            UpdatePortrait();
        }
    }


    /// <summary>
    /// Handled only for chatter. The left portrait is mirrored for the speaker named "Kril" by
    /// building its x scale from ±y scale, so its size follows the y scale. "In" plays only when a
    /// side's speaker changes, and the side in use is marked Talking. Other conversation types hide
    /// both portraits.
    /// </summary>
    public void UpdatePortrait(){
        if(currentConversationType == ConversationType.CHATTER){
            bool invert = currentSpeaker != null && currentSpeaker.displayName == "Kril";
            if(displayingLeft){
                portraitLeft.transform.localScale = new Vector3(invert ? portraitLeft.transform.localScale.y * -1 : portraitLeft.transform.localScale.y, portraitLeft.transform.localScale.y, portraitLeft.transform.localScale.z);
                portraitLeft.sprite = currentPortrait;
                portraitLeft.gameObject.SetActive(currentPortrait != null);
                
                nameLeft.text = currentSpeaker != null && !currentSpeaker.GetName().Equals("") ? LocalizedText.GetText(currentSpeaker.displayName, true) : "";
                if(currentSpeaker != previousLeftSpeaker){
                    portraitLeftAnim.Play("In");
                }
                previousLeftSpeaker = currentSpeaker;
                portraitLeftAnim.SetBool("Talking", true);
                portraitRightAnim.SetBool("Talking", false);
            }else{
                portraitRight.sprite = currentPortrait;
                portraitRight.gameObject.SetActive(currentPortrait != null);

                nameRight.text = currentSpeaker != null && !currentSpeaker.GetName().Equals("") ? LocalizedText.GetText(currentSpeaker.displayName, true) : "";
                if(currentSpeaker != previousRightSpeaker){
                    portraitRightAnim.Play("In");
                }
                previousRightSpeaker = currentSpeaker;
                portraitLeftAnim.SetBool("Talking", false);
                portraitRightAnim.SetBool("Talking", true);
            }
            
            
            
        }else{
            portraitLeft.gameObject.SetActive(false);
            portraitRight.gameObject.SetActive(false);
        }
    }
    #endregion
    #region INVOKERS
    /// <summary>
    /// This expects "npcName, methodName" and runs after the line's box is shown.
    /// </summary>
    private void TryInvokeNPCMethod(){
        // Runs after the box and VO have started, and only with exactly two parts.
        var result = TryGetTagSplit("invoke");
        if(result != null && result.Length == 2){
            TryInvokeNPC(result[0], result[1]);
        }
    }

    /// <summary>
    /// A matching character is tried first, then a spot of that name. SendMessage calls the method
    /// on every script on the object; with its default options, Unity logs an error when no script
    /// has the method.
    /// </summary>
    public void TryInvokeNPC(string npcName, string invoke){
        if(NPC.TryGetClosestCharacterbySpeakerID(in npcName, out Character c)){
            c.gameObject.SendMessage(invoke);
        }else{
            CutsceneSpot spot = CutsceneSpot.GetSpot(npcName);
            if(spot){
                spot.gameObject.SendMessage(invoke);
            }
        }
    }

    #endregion
    #region TUTORIALS
    /// <summary>
    /// Shows the attack tutorial side prompt on the HUD.
    /// </summary>
    private void PlayAttackTutorial(){
        GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.KillPrawnathan);
    }

    /// <summary>
    /// Shows the roll tutorial side prompt on the HUD.
    /// </summary>
    private void PlayRollTutorial(){
        GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.Roll);
    }

    #endregion
    #region INK_PARSING
    public void InitInk(){
    }

    /// <summary>
    /// Inspector button that starts debugChatterIndex as a chatter; it does nothing outside Play
    /// mode.
    /// </summary>
    [NaughtyAttributes.ButtonAttribute]
    private void DebugChatter(){
        if(!Application.isPlaying){ return;}
        StartChatter(debugChatterIndex);
    }
    [SerializeField]
    string debugChatterIndex;

    public TextMeshProUGUI cutsceneTimescale;

    /// <summary>
    /// Progress flags whose ID names a variable in the story; UpdateInkProgressFlags copies only
    /// these.
    /// </summary>
    List<ProgressData.ProgressBool> progressDataInkVars = new List<ProgressData.ProgressBool>();
    
    /// <summary>
    /// Rebuilds the list from each area's flag collection. Values are copied into the story only
    /// when at least one flag matched, so a story with no matching variables is left alone.
    /// </summary>
    private void InitializeInkProgressFlags(ProgressData data){
        progressDataInkVars.Clear();
        InitializeInkProgressFlags(data.shallowsBools.Cast<ProgressData.ProgressBool>().ToList());
        InitializeInkProgressFlags(data.newCarciniaBools.Cast<ProgressData.ProgressBool>().ToList());
        InitializeInkProgressFlags(data.expiredGroveBools.Cast<ProgressData.ProgressBool>().ToList());
        InitializeInkProgressFlags(data.openOceanBools.Cast<ProgressData.ProgressBool>().ToList());
        InitializeInkProgressFlags(data.scuttleportBools.Cast<ProgressData.ProgressBool>().ToList());
        
        InitializeInkProgressFlags(data.theUnfathomBools.Cast<ProgressData.ProgressBool>().ToList());
        InitializeInkProgressFlags(data.theBleachedCityBools.Cast<ProgressData.ProgressBool>().ToList());
        InitializeInkProgressFlags(data.trashIslandBools.Cast<ProgressData.ProgressBool>().ToList());
        

        if(progressDataInkVars.Count > 0){
            UpdateInkProgressFlags(data);
        }
    }

    /// <summary>
    /// Null flags and flags with empty IDs are skipped. A flag is kept only when the story's
    /// variablesState returns a value for its ID, meaning the Ink script declares it.
    /// </summary>
    private void InitializeInkProgressFlags(List<ProgressData.ProgressBool> progressBools){
        for (int i = 0; i < progressBools.Count; i++)
        {
            if(progressBools[i] != null){
                string stringID = progressBools[i].GetIDString();
                if(!string.IsNullOrEmpty(stringID)){
                    if(story.variablesState[stringID] != null){
                        progressDataInkVars.Add(progressBools[i]);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// An empty tracking list triggers a full initialise, which calls this method again if the
    /// list is then filled. Each tracked flag's unlocked value is then copied into the story.
    /// </summary>
    public void UpdateInkProgressFlags(ProgressData data){
        // If the list is still empty after initialising, the loop below runs zero times, so the
        // two methods cannot keep calling each other.
        if(progressDataInkVars.Count == 0){
            InitializeInkProgressFlags(data);
        }
        for (int i = 0; i < progressDataInkVars.Count; i++)
        {
            var pView = progressDataInkVars[i];
            if(pView != null){
                // The flag's unlocked bool becomes the Ink variable's value, so Ink conditions see
                // the current progress.
                story.variablesState[pView.GetIDString()] = pView.unlocked;
            }
        }
    }

    #endregion
    #region CUTSCENE TIMESCALE

    /// <summary>
    /// The label is shown only when timeScale is not 1; for example 0.5 shows "0.5x".
    /// </summary>
    public void SetCutsceneTimeScale(){
        cutsceneTimescale.gameObject.SetActive(Time.timeScale != 1);
        cutsceneTimescale.text = Time.timeScale.ToString() + "x";
    }
    #endregion
    
}
