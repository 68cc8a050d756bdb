/*
 * Drives a stationary dialogue character. It keeps interactable, quest and unseen-content flags in
 * sync with the dialogue manager and spawns a chat bubble on the HUD when first needed. Each frame
 * it turns the body and blends a head-look rig and eyes toward a target, and a coroutine fires
 * random blinks. Start and OnDestroy add it to and remove it from allNPCs, while OnEnable and
 * OnDisable handle activeNPCs and the dialogue-ended and progress-check subscriptions, both of
 * which re-query the knot info. Physics is switched off by empty overrides, and subclasses replace
 * the dialogue index, bubble rules and Interact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using NaughtyAttributes;
using UnityEngine.Serialization;

public class NPC : Character, GameManager.ICullable
{
    [BoxGroup("Dialogue")]
    public string speakerID;
    /// <summary>
    /// Knot name handed to the dialogue manager; OnEnable trims it before any lookup.
    /// </summary>
    [BoxGroup("Dialogue"),SerializeField] protected string dialogueIndex;
    [BoxGroup("Dialogue")]
    public bool debugChatBubble;
    public float rotateSpeed;
    public MultiAimConstraint headLook;
    [HideInInspector]
    public Vector3 initialHeadLookLocalPosition;
    /// <summary>
    /// Cache behind the eyeTracker property; the flag below makes the child search run at most
    /// once.
    /// </summary>
    private EyeTracker _eyeTracker;
    private bool triedToGetEyeTracker;
    public bool alwaysTalking;
    public Transform lookTarget;
    /// <summary>
    /// Filled only through the out parameter of GetKnotInfo in UpdateInteractable.
    /// </summary>
    [SerializeField, ReadOnly] private bool _interactable;
    [HideInInspector]
    public bool blockInteraction;

    /// <summary>
    /// allNPCs is added to in Start and removed from in OnDestroy, so it also holds disabled NPCs;
    /// activeNPCs follows OnEnable/OnDisable and is what the speaker search scans.
    /// </summary>
    public static List<NPC> allNPCs = new List<NPC>();
    public static List<NPC> activeNPCs = new List<NPC>();
    [BoxGroup("Dialogue")] public Transform overrideChatBubbleSpot;
    
    /// <summary>
    /// Created on the first UpdateChatBubble call and destroyed along with this NPC in OnDestroy.
    /// </summary>
    [ReadOnly] private ChatBubble chatBubble;

    const string talkingParam = "Talking";
    const string blinkString = "Blink";
    [BoxGroup("Dialogue")]
    public bool facePlayerOnInteract = true;
    [BoxGroup("Dialogue")] public bool dontSpawnChatBubble;
    /// <summary>
    /// Measured in UpdateHeadLook from a point one unit in front of the NPC, not from its origin.
    /// </summary>
    public float lookRadius = 10;

    [HideInInspector] public bool hasQuest;
    [HideInInspector] public bool dialogueHasUnseenContent;

    public override bool isNPC { get { return true; } }

    public virtual string currentDialogueIndex
    {
        get { return dialogueIndex; }
    }


    /// <summary>
    /// Searches children only when nothing is cached and no search has been tried; the flag is set
    /// on every call, so a failed search is not repeated and null keeps being returned.
    /// </summary>
    public EyeTracker eyeTracker
    {
        get
        {
            if (!triedToGetEyeTracker && !_eyeTracker)
            {
                _eyeTracker = GetComponentInChildren<EyeTracker>();
            }
            triedToGetEyeTracker = true;
            return _eyeTracker;
        }
    }

    public virtual bool alwaysShowChatBubble
    {
        get { return isShopkeep; }
    }

    public virtual bool isShopkeep
    {
        get { return false; }
    }

    /// <summary>
    /// Returns -1 when there is no quest.
    /// </summary>
    public virtual int chatBubbleImageOverride
    {
        get
        {
            if (hasQuest)
            {
                //quest override
                return 4;
            }
            return -1;
        }
    }



    public override bool interactable
    {
        get { return _interactable && !blockInteraction; }
    }

    protected override void Awake()
    {
        if (chatBubble == null)
        {
            chatBubble = null;
        }
        base.Awake();
    }

    /// <summary>
    /// The head-look rest position is recorded so OnDisable can put the rig target back.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (headLook)
        {
            initialHeadLookLocalPosition = headLook.transform.localPosition;
        }

        if (eyeTracker)
        {
            eyeTracker.npc = this;
            // The tracker is left disabled because UpdateEyes drives it manually each frame.
            eyeTracker.enabled = false;
        }
        else
        {
            // Stores a plain null so the `is not null` test in UpdateEyes, which bypasses Unity's
            // overloaded equality, sees no tracker.
            _eyeTracker = null;
        }

        // While a level is loading the knot query is skipped; the flags then stay at their
        // defaults until a dialogue-ended or progress-check event runs UpdateInteractable.
        if (!LevelDirector.instance || !LevelDirector.instance.isLoading)
        {
            UpdateInteractable();
        }

        // Tells GameManager to rebuild its cullable list now that this NPC exists.
        GameManager.ListOfCullablesDirty = true;
        allNPCs.Add(this);
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        GameManager.events.OnDialogueEnded += OnDialogueEnded;
        GameManager.events.OnProgressCheck += ProgressCheck;
        dialogueIndex = dialogueIndex.Trim();
        // Unity stops coroutines when the object is disabled, so blinking is restarted on every
        // enable.
        StartCoroutine(BlinkRoutine());
        activeNPCs.Add(this);
        if (chatBubble)
        {
            chatBubble.UpdateVisibility();
        }
    }

    public override bool onGround
    {
        get { return true; }
    }


    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.events.OnDialogueEnded -= OnDialogueEnded;
        GameManager.events.OnProgressCheck -= ProgressCheck;
        activeNPCs.Remove(this);
        if (headLook)
        {
            headLook.transform.localPosition = initialHeadLookLocalPosition;
        }

        if (chatBubble)
        {
            chatBubble.EndVisibility();
        }
    }

    protected virtual void OnDestroy()
    {
        if (chatBubble)
        {
            Destroy(chatBubble.gameObject);
        }
        GameManager.ListOfCullablesDirty = true;
        allNPCs.Remove(this);
    }

    /// <summary>
    /// The two listed IDs return the player. Otherwise, spaces are stripped from each NPC's
    /// speakerID, but not from the query, and the nearest match to the player wins. Example:
    /// enabled NPCs "Shop Keep" at 5 and 12 units, query "ShopKeep", return the one at 5. Strict
    /// less-than keeps the first of equal distances. Returns false with null when nothing matches.
    /// </summary>
    public static bool TryGetClosestCharacterbySpeakerID( in string speakerID, out Character closestCharacter)
    {
        if (speakerID == "Kril" || speakerID == "Player")
        {
            closestCharacter = Player.singlePlayer;
            return true;
        }
        closestCharacter = null;
        bool returnStatement = false;
        var minDist = float.MaxValue;
        for (var i = 0; i < activeNPCs.Count; i++)
        {
            var character = activeNPCs[i];
            if (character.speakerID.Replace(" ","") != speakerID)
                continue;
            var dist = Vector3.Distance(character.cachedSelfTransform.position, Player.singlePlayer.cachedSelfTransform.position);
            if (dist >= minDist)
                continue;
            closestCharacter = character;
            returnStatement = true;
            minDist = dist;
        }
        return returnStatement;
    }

    public Vector3 GetChatBubblePos()
    {
        if (overrideChatBubbleSpot)
            return overrideChatBubbleSpot.position;
        return view.GetCachedCenterTop();
    }

    protected override void OnCollisionStay(Collision coll)
    {
    }

    protected override void PhysicsUpdate()
    {
    }

    public override bool physicsEnabled
    {
        get { return false; }
    }

    protected override void UpdateEntity()
    {
        UpdateFacing();
    }

    /// <summary>
    /// Order per frame: indicator, head and eyes, chat bubble, then the view's own update.
    /// </summary>
    protected override void UpdateEntityLate()
    {
        UpdateInteractableIndicator();
        UpdateCutscene();
        UpdateChatBubble();
        if (hasView)
        {
            view.ManagedUpdate();
        }
    }

    protected override void UpdateCutscene()
    {
        UpdateHeadLook();
        UpdateEyes();
    }

    private void UpdateEyes()
    {
        if (eyeTracker is not null && view.entityVisible)
            eyeTracker.UpdateEyes();
    }

    protected virtual void OnDialogueStarted()
    {

    }

    protected void ProgressCheck(ProgressData progressData)
    {
        UpdateInteractable();
    }

    protected virtual void OnDialogueEnded()
    {
        UpdateInteractable();
    }

    /// <summary>
    /// A single query sets all three flags; the bubble is then refreshed so its visibility reflects
    /// the new state.
    /// </summary>
    private void UpdateInteractable()
    {
        DialogueManager.instance.GetKnotInfo( currentDialogueIndex, out _interactable, out hasQuest, out dialogueHasUnseenContent);
        UpdateChatBubble();
    }

    /// <summary>
    /// The first call instantiates the global bubble prefab, names it after this object, parents it
    /// under the HUD's bubble container and links it back. Later calls only refresh visibility.
    /// </summary>
    void UpdateChatBubble()
    {
        if (dontSpawnChatBubble)
        {
            return;
        }
        if (!dontSpawnChatBubble && chatBubble is null)
        {
            chatBubble = Instantiate(GlobalSettings.settings.chatBubble);
            chatBubble.name = "ChatBubble_" + gameObject.name;
            chatBubble.transform.SetParent(GUIManager.instance.HUD.npcChatBubblesTF);
            chatBubble.npc = this;
        }
        chatBubble.UpdateVisibility();
    }

    /// <summary>
    /// The direction is flattened to the ground plane. The NPC turns toward the player gradually
    /// through UpdateFacing, while the player snaps to face the NPC. The shop subclasses repeat
    /// these steps before their own routines.
    /// </summary>
    public override void Interact()
    {
        base.Interact();
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        if (facePlayerOnInteract)
            lookVector = direction;
        Player.singlePlayer.SnapLook(-direction);
        GUIManager.instance.dialogue.StartChatter(currentDialogueIndex, this);
    }

    protected void LookAtPlayer()
    {
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        lookVector = direction;
    }

    /// <summary>
    /// rotateSpeed is degrees per second, converted to radians per frame: 180 at 60 fps turns about
    /// 3 degrees per frame. A value of zero or less never turns. A max-magnitude delta of 0 keeps
    /// forward's length.
    /// </summary>
    protected virtual void UpdateFacing()
    {
        lookVector = Vector3.ProjectOnPlane(lookVector, Vector3.up);
        if (rotateSpeed > 0)
        {
            transform.forward = Vector3.RotateTowards(transform.forward, lookVector, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 0f);
        }
    }

    /// <summary>
    /// The target is lookTarget, or one unit above the player's center. It is tracked only within
    /// lookRadius and while the flattened direction's dot with forward exceeds -0.33, which accepts
    /// up to roughly 109 degrees off forward. Weight eases toward 1 or 0 by 5×deltaTime per frame,
    /// about 8% of the gap at 60 fps, and the eyes copy it.
    /// </summary>
    private void UpdateHeadLook()
    {
        if (!headLook)
        {
            return;
        }
        if (alwaysTalking)
        {
            // With alwaysTalking set the head-look weight is left untouched.
            view.anim.SetBool(talkingParam, alwaysTalking);
            return;
        }

        var head = lookTarget != null ? lookTarget.position : Player.singlePlayer.GetCenter() + Vector3.up;
        if (headLook)
        {
            if (Vector3.Distance(head, transform.position + transform.forward) < lookRadius)
            {
                if (Vector3.Dot(Util.ZeroY((head - transform.position)).normalized, transform.forward) > -0.33f)
                {
                    headLook.transform.position = head;
                    headLook.weight = Mathf.Lerp(headLook.weight, 1, Time.deltaTime * 5f);
                    if (eyeTracker)
                    {
                        eyeTracker.weight = headLook.weight;
                    }
                }
                else
                {
                    headLook.weight = Mathf.Lerp(headLook.weight, 0, Time.deltaTime * 5f);
                    if (eyeTracker)
                    {
                        eyeTracker.weight = headLook.weight;
                    }
                }
            }
            else
            {
                headLook.weight = Mathf.Lerp(headLook.weight, 0, Time.deltaTime * 5f);
                if (eyeTracker)
                {
                    eyeTracker.weight = headLook.weight;
                }
            }
        }

    }

    /// <summary>
    /// Waits a random 2 to 6 seconds between blinks and ends once the view or its animator is gone.
    /// </summary>
    IEnumerator BlinkRoutine()
    {
        while (hasView && view.hasAnim)
        {
            yield return new WaitForSeconds(Random.Range(2f, 6f));
            view.anim.SetTrigger(blinkString);
        }

    }

    public void SetCullByDistanceThresholdPassed(bool distanceThresholdPassed)
    {
        SetCulled(distanceThresholdPassed);
    }

    public Transform GetTransform()
    {
        return cachedSelfTransform;
    }

    /// <summary>
    /// Only an NPC with a view that allows culling goes into GameManager's cullable list.
    /// </summary>
    public bool ShouldBeInCullableList => hasView && canBeCulled;
}
