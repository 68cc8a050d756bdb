/*
 * Shared base component for characters that runs an AI state machine, tracks stun, prone and
 * electrocuted states, grabs and releases other entities, and turns motion of a child lunge
 * transform into velocity. UpdateEntity runs each frame and calls TestStartThonk, TestStunEnd and
 * UpdateMiniStun in that order. Physics runs separately, through the static PhysicsUpdateAllChars
 * loop over the physicsEnabledChars registry. Awake must gather the child AIStates and hitboxes
 * before TestStartThonk can enter a state, and OnEnable/OnDisable keep the static registries in
 * step with each character's active state. Most methods share the state value, currentAIState,
 * currentAttackBehavior and grabbedEntity, so interrupting actions call BreakAI and
 * ReleaseGrabbedEntity before changing state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using FMOD.Studio;
using NaughtyAttributes;
using Random = UnityEngine.Random;

// Base component for NPCs and the player
public class Character : InteractableEntity
{
	
	/// <summary>
	/// When false, TestStartThonk never enters an AI state, and pathfinding reads true only through
	/// forcePathfinding.
	/// </summary>
	[BoxGroup("AI")] 
	public bool _hasBrain = true;

	[BoxGroup("Culling")] 
	public float cullDistanceMultiplier = 1;
    public enum PATHFINDINGMODE
    {
	    Default = 0,
	    RocketShip = 1,
	    Direct = 2
    }

    private PATHFINDINGMODE _pthfd;
    /// <summary>
    /// Reading never yields Default: a stored value of 0 (Default) is reported as RocketShip. For
    /// example, setting Direct reads back Direct, but setting Default reads back RocketShip.
    /// </summary>
    public PATHFINDINGMODE pathfindingMode {
	    get
	    {
		    if (_pthfd == 0)
			    return PATHFINDINGMODE.RocketShip;
		    else
			    return _pthfd;
	    }

	    set
	    {
		    _pthfd = value;
	    }
    }
	/// <summary>
	/// Holds only enabled characters: OnEnable adds and OnDisable removes, and the Contains checks
	/// stop duplicates when a character is re-enabled.
	/// </summary>
	public static List<Character> allChars = new List<Character>();
	/// <summary>
	/// Iterated by PhysicsUpdateAllChars. Membership is decided by physicsEnabled at enable and
	/// disable time only.
	/// </summary>
	public static List<Character> physicsEnabledChars = new List<Character>();

	// Character AI States
	protected AIState[] aiStates = new AIState[0];

	// Character Hitboxes
	[ReadOnly] [SerializeField] [BoxGroup("Hitboxes")]
	protected StaticHitbox[] hitboxes = new StaticHitbox[0];

	// Misc Animation Strings
	public virtual string INTERRUPT_ANIMATION
	{
		// State names passed to view.anim.Play. Subclasses override these to point at their own
		// clips.
		get { return "Hurt"; }
	}

	public virtual string STUN_ANIMATION
	{
		get { return "Hurt"; }
	}

	public virtual string DOWNED_ANIMATION
	{
		get { return "FlipStart"; }
	}

	public virtual string DOWNED_LOOP_ANIMATION
	{
		get { return "FlipLoop"; }
	}


	// MISC PROPERTIES
	public enum CHARACTERSTATE
	{
		/// <summary>
		/// Once the state is Dead, the state setter ignores every later write. Only Revive can
		/// leave it.
		/// </summary>
		Normal = 0,
		Stunned = 1,
		Rattled = 2,
		Proned = 3,
		Dead = 99
	}
	public enum CHARACTERWEIGHT
	{
		Small,
		Medium,
		Large,
		Colossal,
		UltraColossal
	}

	[BoxGroup("Stats")]
	[ShowIf("serializeWeight")]
	[SerializeField]
	protected CHARACTERWEIGHT characterWeight;
	public virtual CHARACTERWEIGHT weight
	{
		get { return characterWeight; }
	}
	/// <summary>
	/// Drives the ShowIf on characterWeight, so subclasses returning false hide the serialized
	/// weight in the inspector.
	/// </summary>
	protected virtual bool serializeWeight
	{
		get { return true; }
	}


	/// <summary>
	/// Only rigidbodies on this layer are toggled by InitRagdoll and ActivateRagdoll. Bodies on
	/// other layers keep their own settings.
	/// </summary>
	public const int RAGDOLLLAYER = 15;

	// Ground Detector References
	[HideInInspector]
	public GroundDetector groundDetector;

	[HideInInspector]
	public GroundDetector waterDetector;

	[ReadOnly]
	public float aimOffset;

	// Boolean wrapper around hasBrain variable
	public bool hasBrain
	{
		get { return _hasBrain; }
		set
		{
			_hasBrain = value;
		}
	}

	/// <summary>
	/// True from the moment TestStartThonk enters a state until it sees currentAIState cleared;
	/// while true, no new state is entered.
	/// </summary>
	protected bool thonking;

	// Get/Set for attacking bool
	protected bool _attacking;
	/// <summary>
	/// Read by hasSuperArmor, lunging, OnCollisionStay and EmergencyReleaseRoutine, so clearing it
	/// ends lunges and lets the emergency release fire.
	/// </summary>
	public virtual bool attacking
	{
		get { return _attacking; }
		set
		{
			_attacking = value;
		}
	}

	[BoxGroup("Debug")]
	public bool DEBUG_AI = false;

	[ShowIf("DEBUG_AI")]
	[BoxGroup("Debug")]
	public AIState debugState;

	[BoxGroup("Debug")]
	public bool DEBUGPRINTTHONK = false;


	// Are we currently forcing pathfinding, even through hasBrain is false?
	[HideInInspector]
	public bool forcePathfinding = false;

	// Are we currently charging an attack? (And we are now aiming/timing it)
	protected bool _chargingAttack;

	// Get/Set for chargingAttack bool
	public virtual bool chargingAttack
	{
		get { return _chargingAttack; }
		set { _chargingAttack = value; }
	}

	// Are we currently charging an umami attack?
	protected bool _chargingUmamiAttack;

	// Get/Set for chargingUmamiAttack bool
	public virtual bool chargingUmamiAttack
	{
		get { return _chargingUmamiAttack; }
		set { _chargingUmamiAttack = value; }
	}

	// How fast our smoothing rate is for lookVector. Lower use raw lookVector input, anything above 0 is interpolation/slerp
	[SerializeField]
	[ReadOnly]
	protected float currentLookSmoothRate;

	public bool debugLookVector;

	[BoxGroup("Culling")]
	[SerializeField]
    bool neverCull;
	[BoxGroup("Culling")]
	[Range(0, 1)]
    public float platformSpecificCullRatio;
    public virtual bool canBeCulled { get { return !neverCull; } }
	protected Vector3 _lookVector;

	/// <summary>
	/// The setter normalizes the input, then turns it by aimOffset degrees about the Y axis. For
	/// example, an input of (0,0,1) with aimOffset 90 becomes (1,0,0). Any turn larger than 20
	/// degrees from the current vector zeroes currentLookSmoothRate.
	/// </summary>
	public virtual Vector3 lookVector
	{
		get { return _lookVector; }

		set
		{

			var vector = value.normalized;
			if (aimOffset != 0)
			{
				vector = Quaternion.Euler(0, aimOffset, 0) * vector;
			}
			if (Vector3.Angle(_lookVector, vector) > 20f)
			{
				currentLookSmoothRate = 0f;
			}
			if (vector != lookVector)
			{
				_lookVector = vector;
			}
		}
	}

	private AIState _currentAIState;
	[ShowNativeProperty]
	public AIState currentAIState
	{
		get { return _currentAIState; }
		set
		{
			_currentAIState = value;
		}
	}

	[BoxGroup("AI")]
	public AIState p_startingState;
	[BoxGroup("AI")]
	public AIState p_defaultState;
	[BoxGroup("AI")]
	public AIState p_idleState;
	protected string displayName;

	// All Ragdoll rigidbodies are set to isKinematic=true except for the root rigidbody... And any others they make us add in the inspector. Only exception. StaticHitbox Components are not included in activateRagdoll AT ALL. They should be managed outside of this shit. Oh and obviously this doesnt support muliple ragdolls... Whaty...

	protected Rigidbody[] ragdolls;
	/// <summary>
	/// Falls back from p_startingState to p_defaultState, then to the first child AIState found by
	/// InitAIStates. It is null only when none of these exist, and TestStartThonk never calls it
	/// while aiStates is empty.
	/// </summary>
	protected AIState startingState
    {
        get
        {
			if (p_startingState) return p_startingState;
			if (p_defaultState) return p_defaultState;
			if (aiStates.Length > 0) return aiStates[0];
			return null;
		}
    }
	/// <summary>
	/// Uses the explicit idle state if one is assigned, otherwise the same chain as startingState.
	/// </summary>
	public AIState idleState
    {
        get
        {
			if (p_idleState) return p_idleState;
			return startingState;
        }
    }
	public string DisplayName { get { return displayName; } }
	/// <summary>
	/// Same chain as startingState but skips p_startingState. TestStartThonk uses it for every
	/// entry after the first.
	/// </summary>
	protected AIState defaultState
    {
        get
        {
			if (p_defaultState)
				return p_defaultState;
			if (aiStates.Length > 0)
				return aiStates[0];
			return null;
        }
    }
	/// <summary>
	/// Backing value written by the pathfinding setter; it only counts while hasBrain is true.
	/// </summary>
	protected bool uo;
	[HideInInspector]
	public Vector3 viewForward;
	[HideInInspector]
	public Vector3 pathfindingTarget;
	[ReadOnly]
	[BoxGroup("ReadOnly")]
	public CharacterAttackBehavior currentAttackBehavior;
	/// <summary>
	/// Written through the state setter, which enforces the Dead lock, except in Revive.
	/// </summary>
	protected CHARACTERSTATE _state;
	[BoxGroup("ReadOnly")]
	[HideInInspector]
	public int currentStunID;
	/// <summary>
	/// Counted down by UpdateMiniStun and set directly by SetMiniStun.
	/// </summary>
	public float miniStunTime { get; protected set; }
	[ReadOnly]
	[BoxGroup("ReadOnly")]
	public Entity grabbedEntity;
	/// <summary>
	/// Target used by InitLunge to measure lunge distance. Here it is the single player when one
	/// exists, and subclasses may override it.
	/// </summary>
	public virtual Character teltavexTarget
    {
        get
        {
			if (Player.singlePlayer)
				return Player.singlePlayer;
            return null;
        }
    }
    /// <summary>
    /// Shifted each physics step in PhysicsUpdate. RewindVelocity restores it.
    /// </summary>
    public Vector3 previousVelocity { get; protected set; }
    public Vector3 velocityFrom2FramesAgo { get; protected set; }

	[ShowNativeProperty]
	public virtual bool pathfinding
	{
		// Setting true does not guarantee reading true. The getter also needs the object active in
		// the hierarchy and hasBrain, unless forcePathfinding is set.
		get { return gameObject.activeInHierarchy && ((uo && hasBrain) || forcePathfinding); }
		set { uo = value; }
	}

    protected LedgeDetector ledgeDetector;

	/// <summary>
	/// Writes the field directly, because the state setter refuses to leave Dead.
	/// </summary>
	public void Revive()
	{
		_state = CHARACTERSTATE.Normal;
	}
	[ShowNativeProperty]
	public virtual CHARACTERSTATE state {
		get { return _state; }
		// Once Dead, writes are ignored. Any new value that counts as stunned (Stunned, Rattled or
		// Dead) stamps lastStunned, which TestStunEnd uses for its 0.02 second rule.
		set { if (_state != CHARACTERSTATE.Dead) { _state = value; if (stunned) lastStunned = Time.time; } }
	}

	public override bool dead
	{
		get { return state == CHARACTERSTATE.Dead; }
	}

    float lastRaycasted;
	bool raycastGroundResult;
    /// <summary>
    /// Without a GroundDetector, casts 0.5 units down from the transform on environment layers,
    /// ignoring triggers. The result is cached per fixed step via lastRaycasted, so repeated reads
    /// in one step cost one raycast.
    /// </summary>
    public virtual bool onGround {
		get
		{
			if (groundDetector != null)
			{
				return groundDetector.touchingGround;
			}
			else
			{
				if (!raycastedGroundThisFrame)
				{
					lastRaycasted = Time.fixedTime;
					raycastGroundResult = Physics.Raycast(cachedSelfTransform.position, Vector3.down, 0.5f, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore);
				}
				return raycastGroundResult;
			}
		}
    }


	bool raycastedGroundThisFrame
    {
        get { return lastRaycasted == Time.fixedTime; }
    }
    [HideInInspector]
    public bool onMagnet;
	[HideInInspector]
	public bool climbing;

	/// <summary>
	/// Finds a child GroundDetector only if none is assigned, then registers in the static lists.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		if (!groundDetector)
		{
			groundDetector = GetComponentInChildren<GroundDetector>();
		}
		if (!allChars.Contains(this))
		{
			allChars.Add(this);
		}
		if (physicsEnabled && !physicsEnabledChars.Contains(this))
        {
			physicsEnabledChars.Add(this);
        }
    }
	/// <summary>
	/// Binds the child AIStates to this character and caches hitboxes and the ledge detector. It
	/// hides the lunge transform because lunging requires it active, and sets currentStunID to -1,
	/// the "no stun id" value TestStunEnd checks.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		InitAIStates();
		InitHitboxes();
		ledgeDetector = GetComponentInChildren<LedgeDetector>(true);
        viewForward = cachedSelfTransform.forward;
		if (lungeTransform)
			lungeTransform.gameObject.SetActive(false);
        currentStunID = -1;
	}
    protected override void Start()
	{
		base.Start();
	}
	/// <summary>
	/// The order matters: a stun that ends in TestStunEnd sets the state back to Normal, and
	/// TestStartThonk only re-enters AI on the next update.
	/// </summary>
	protected override void UpdateEntity()
	{
		TestStartThonk();
		TestStunEnd();
		UpdateMiniStun();
    }
    /// <summary>
    /// Clears thonking and currentAIState together. That lets TestStartThonk enter defaultState on
    /// a later update once the state is Normal again.
    /// </summary>
    public virtual void BreakAI()
	{
		if (currentAIState)
		{
			currentAIState.Break();
		}
		ReleaseGrabbedEntity();
		thonking = false;
		currentAIState = null;
        currentAttackBehavior = null;
    }

    public override void UpdateInteractableIndicator() { }

    [Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
    public void SetCulled(bool culled)
    {
	    // Acts only when the culled flag changes. Dead characters keep their active state, while a
	    // culled live one is deactivated (which also runs OnDisable) and loses its AI.
	    if (this.culled != culled)
	    {
		    this.culled = culled;
		    if (!dead)
		    {
			    gameObject.SetActive(!culled);
			    if (culled)
				    BreakAI();
		    }
	    }

    }

    protected void UpdateMiniStun()
	{
		// Frozen during hit pause and clamped at zero. For example, 0.1 with a deltaTime of 0.016
		// drops to 0.084.
		if (hasView && !view.hitPauseActive)
			miniStunTime = Mathf.Max(miniStunTime - Time.deltaTime, 0);
	}

	public void SetMiniStun(float val)
	{
		miniStunTime = val;
	}


    protected virtual void PhysicsUpdate()
    {
        ProcessHitEvents();
        if (rb != null)
        {
            // Order matters: the older slot is filled from previousVelocity before
            // previousVelocity takes the current velocity, keeping a two-step history.
            velocityFrom2FramesAgo = previousVelocity;
            previousVelocity = velocity;
        }
        ProcessHitPause();
		if (!dead) UpdateIntangibility();
        previousPosition = cachedSelfTransform.position;
    }

    protected virtual void UpdateMovement() { }

    /// <summary>
    /// Static entry point so the static loop can reach the protected virtual PhysicsUpdate.
    /// </summary>
    public static void CallPhysicsUpdate(Character character)
    {
        character.PhysicsUpdate();
    }

    /// <summary>
    /// Ignores duplicates. A hit between non-hostile entities is dropped unless it is a GrabPummel
    /// or its hitbox can hit friendlies, and the check is skipped when source or target is missing.
    /// </summary>
    public override void RegisterHitEvent(HitEvent e)
    {
        if (hitEventCache.Contains(e))
            return;
        if (e.source && e.target && !e.source.IsHostile(e.target) && e.hitWeight != HITWEIGHT.GrabPummel)
        {
            if (!e.hitbox || !e.hitbox.canHitFriendlies)
                return;
        }
        hitEventCache.Add(e);
    }


    /// <summary>
    /// While thonking, this only notices a cleared currentAIState and returns. Otherwise it waits
    /// out dialogue scenes and acts only in the Normal state with at least one AIState. The first
    /// entry after each enable uses startingState, and later ones use defaultState, because
    /// OnDisable resets startedThonk.
    /// </summary>
    protected void TestStartThonk()
	{
		if (!hasBrain)
			return;
		if (thonking)
		{
			if (currentAIState == null)
			{
				thonking = false;
			}
			return;
		}

		if (DialogueManager.instance.playingScene)
			return;

		if (state == CHARACTERSTATE.Normal && aiStates.Length > 0)
		{
            thonking = true;

			if (!startedThonk)
			{
				startedThonk = true;
				startingState.EnterState();
			}
			else
			{
                defaultState.EnterState();
			}
		}
	}
    protected virtual void UpdateDrag()
    {

    }
    protected void InitAIStates()
    {
        // Includes inactive children, so disabled state objects are still bound to this character.
        aiStates = GetComponentsInChildren<AIState>(true);
        for (int i = 0; i < aiStates.Length; i++)
        {
            aiStates[i].character = this;
        }
    }
    protected bool startedThonk;
    public virtual bool avoidGunkInPathfinding
    {
        get { return true; }
    }
    /// <summary>
    /// A zero direction or a missing LedgeDetector reports no cliff. Otherwise the check is
    /// delegated, passing avoidGunkInPathfinding.
    /// </summary>
    public virtual bool FacingCliff(Vector3 dir, float distance, float minCliffHeight, bool detailed = false, float minDetailedDistance = 5, bool debug = false)
    {
        if (dir.magnitude == 0)
            return false;
        if (ledgeDetector == null)
            return false;
        return ledgeDetector.FacingLedge(dir, distance, minCliffHeight, avoidGunkInPathfinding, detailed, minDetailedDistance, debug);
    }
    RaycastHit raycastHit;
    /// <summary>
    /// Casts from GetCenter on environment layers, ignoring triggers. The hit is kept in the
    /// raycastHit field.
    /// </summary>
    public virtual bool FacingWall(Vector3 dir, float distance)
    {
        return Physics.Raycast(GetCenter(), dir, out raycastHit, distance, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore);
    }
    protected void InitHitboxes()
    {
        hitboxes = GetComponentsInChildren<StaticHitbox>(true);
    }
    /// <summary>
    /// Puts every ragdoll-layer body to sleep, kinematic with its collider disabled, so that only
    /// the root body simulates until ActivateRagdoll.
    /// </summary>
    protected void InitRagdoll()
    {
        ragdolls = GetComponentsInChildren<Rigidbody>(true);
        for (int i = 0; i < ragdolls.Length; i++)
        {
            if (ragdolls[i].gameObject.layer == RAGDOLLLAYER)
            {
                ragdolls[i].isKinematic = true;
                Collider f = ragdolls[i].GetComponent<Collider>();
                if (f)
                {
                    f.enabled = false;
                }
            }
        }
	}
    /// <summary>
    /// Turns off the animator so it stops driving the bones, freezes the root body, and detaches
    /// the view so the ragdoll moves freely. It then makes ragdoll-layer bodies dynamic with
    /// gravity off and their colliders on.
    /// </summary>
    protected virtual void ActivateRagdoll()
    {
		if (view.hasAnim)
			view.anim.enabled = false;
        rb.isKinematic = true;
        view.transform.SetParent(null);

        for (int i = 0; i < ragdolls.Length; i++)
        {
            if (ragdolls[i].gameObject.layer == RAGDOLLLAYER)
            {
                ragdolls[i].isKinematic = false;
                ragdolls[i].useGravity = false;

                Collider f = ragdolls[i].GetComponent<Collider>();
                if (f)
                {
                    f.enabled = true;
                }
            }
        }
    }
    /// <summary>
    /// Rattled, Dead and proned characters cannot be stunned again, but an already Stunned one can.
    /// </summary>
    public virtual bool canBeStunned
    {
        get { return (state == CHARACTERSTATE.Normal || state == CHARACTERSTATE.Stunned) && !proned; }
    }
	public virtual bool canBeParried
    {
        get { return state == CHARACTERSTATE.Normal || stunned; }
	}
	public bool electrocuted { get; set; }
    /// <summary>
    /// Dead counts as stunned, so dead characters also fail the lunging and UpdateLunge checks.
    /// </summary>
    public override bool stunned
    {
        get
        {
            return state == CHARACTERSTATE.Stunned || state == CHARACTERSTATE.Rattled || state == CHARACTERSTATE.Dead;
        }
    }
	public virtual bool hasSuperArmor
	{
		get
		{
			return attacking && currentAttackBehavior != null && currentAttackBehavior.hasSuperArmor;
		}
	}
	public override void TakeSelfKnockback(Entity otherEntity, float knockbackAmount, bool cancelLunge = false)
	{
		if (knockbackAmount > 0)
			StopLunge(false);
		base.TakeSelfKnockback(otherEntity, knockbackAmount, cancelLunge);
	}
	/// <summary>
	/// The hit event is not used, and the canBeStunned check is repeated inside GetStunned.
	/// </summary>
	public override void GetStunned(HitEvent e)
    {
        if (canBeStunned)
		    GetStunned();
    }
    /// <summary>
    /// Does nothing without an animator. It drops any grab and AI before setting the state, and
    /// sets the state last so the new state is stamped into lastStunned.
    /// </summary>
    public override void GetStunned()
    {
        if (!view.hasAnim)
            return;
        if (canBeStunned)
        {
            view.StopOneShots();
            ReleaseGrabbedEntity();
            BreakAI();
            view.anim.StartPlayback();
            view.anim.Play(STUN_ANIMATION, 0, 0);
            view.anim.StopPlayback();
            DisableAllHitboxes();
            DisableLunge();
            state = CHARACTERSTATE.Stunned;
        }
    }

    public virtual void GetStunnedFromFishing()
	{
        GetStunned();
	}

    /// <summary>
    /// Same sequence as GetStunned but with the interrupt clip and no playback toggling.
    /// </summary>
    public override void GetInterrupted()
    {
        if (!view.hasAnim)
            return;
        if (canBeStunned)
        {
            view.StopOneShots();
            ReleaseGrabbedEntity();
            BreakAI();
            view.anim.Play(INTERRUPT_ANIMATION, 0, 0);
            DisableAllHitboxes();
            DisableLunge();
            state = CHARACTERSTATE.Stunned;
        }
    }
	public bool proned { get; protected set; }
    /// <summary>
    /// Unlike the other stuns, this opens the dispatch interaction and starts the prone timer for
    /// poiseBreakTime seconds.
    /// </summary>
    public override void GetDowned()
    {
        if (!view.hasAnim)
            return;
        if (canBeStunned)
        {
            view.StopOneShots();
            ReleaseGrabbedEntity();
            BreakAI();
            view.anim.Play(DOWNED_ANIMATION);
            EnableDispatch();
            StartFlippedLoop(poiseBreakTime);
            DisableLunge();
            DisableAllHitboxes();
            state = CHARACTERSTATE.Stunned;
        }
    }
	public virtual float poiseBreakTime
    {
        get { return GlobalSettings.settings.defaultPoiseBreakTime; }
	}
	/// <summary>
	/// Keeps the enumerator in flippedRoutine so CancelFlippedTimer can stop it later.
	/// </summary>
	public void StartFlippedLoop(float duration)
    {
        view.anim.SetBool("Flipped", true);
        flippedRoutine = StopFlippedLoopRoutine(duration);
        StartCoroutine(flippedRoutine);
    }

    /// <summary>
    /// Sets proned for the whole loop and adds deltaTime each frame until the total exceeds
    /// loopTime. For example, with a loopTime of 2 at 60 frames per second, it runs about 121
    /// frames. It then clears Flipped, hides dispatch and clears proned.
    /// </summary>
    public IEnumerator StopFlippedLoopRoutine(float loopTime) {
		bool hasCompleted = false;
		float t = 0;
        print("FlipLoopStarted");
		proned = true;
		while (!hasCompleted)
		{
			t += Time.deltaTime;
			yield return null;
			if (t > loopTime)
			{
				hasCompleted = true;
			}
		}
		if (hasCompleted)
		{
			view.anim.SetBool("Flipped", false);
			DisableDispatch();
			proned = false;
		}

		print("FlipLoopEnded");

	}
    [Button]
    public void CancelFlippedTimer()
	{
		// Stops the stored routine only when its enumerator reports it can continue. When stopped
		// here, the Flipped bool, dispatch and proned are not reset by this method.
		if (flippedRoutine != null && flippedRoutine.MoveNext()) {
			StopCoroutine (flippedRoutine);

            downCoroutine = null;
        }
    }


	Coroutine downCoroutine;
    IEnumerator flippedRoutine;

    [ReadOnly] public DispatchInteractable dispatch;
    /// <summary>
    /// Reuses an existing dispatch object. Otherwise it needs the Dispatch unlock and the prefab,
    /// and it instantiates the prefab under the rigidbody at local origin. Every successful path
    /// ends by pointing the dispatch at this character.
    /// </summary>
    public void EnableDispatch()
    {
        if (dispatch)
            dispatch.gameObject.SetActive(true);
        else
        {
            if (!CrabFile.current.unlocks[SkillTreeUnlocks.Dispatch].unlocked)
            {
                return;
            }

            if (AssetListCollection.instance.dispatchInteractPrefab == null)
            {
                PelbeLia.Teltavex.LogError("ASSET COLLECTION IS MISSING THE INTERACT_Dispatch PREFAB");
                return;
            }

            GameObject obj = Instantiate(AssetListCollection.instance.dispatchInteractPrefab, rb.transform);

            var component = obj.GetComponent<DispatchInteractable>();
            if (component)
                dispatch = component;
            dispatch.transform.localPosition = Vector3.zero;
        }
        dispatch.SetEnemy(this);
    }

    /// <summary>
    /// Deactivates rather than destroys, so EnableDispatch can reuse the object.
    /// </summary>
    public void DisableDispatch()
    {
        if (dispatch)
            dispatch.gameObject.SetActive(false);
    }

    /// <summary>
    /// -1 means no timed stun end is pending.
    /// </summary>
    [HideInInspector]
    public float stunEndTime;
    protected float lastStunned;

    /// <summary>
    /// Ends a timed stun once stunEndTime passes. Stuns without an id (currentStunID -1) also end
    /// on the first update more than 0.02 seconds after lastStunned. For example, stunned at 10.00,
    /// they end on the first update after 10.02.
    /// </summary>
    protected virtual void TestStunEnd()
    {
        if (stunEndTime != -1 && Time.time > stunEndTime)
        {
            EndStun();
        }
        if (state == CHARACTERSTATE.Stunned || electrocuted)
        {
            if (currentStunID == -1 && Time.time - lastStunned > 0.02f)
            {
                EndStun();
            }
        }
    }
	public override bool bouncePlayer
    {
        get { return true; }
    }
	/// <summary>
	/// Requires a view with an animator. Setting Normal is ignored for dead characters, but the
	/// timers and flags are still cleared before the OnStunEnd hook runs.
	/// </summary>
	public virtual void EndStun()
	{
        if (!hasView || !view.hasAnim)
            return;
        state = CHARACTERSTATE.Normal;
        view.anim.SetBool("Stunned", false);
        view.anim.SetBool("Parried", false);
        stunEndTime = -1;
        electrocuted = false;
        proned = false;
        OnStunEnd();
    }
    protected virtual void OnStunEnd() { }
	public void DisableAllHitboxes()
	{
		for (int i = 0; i < hitboxes.Length; i++)
		{
			hitboxes[i].hitboxEnabled = false;
		}
	}

    /// <summary>
    /// Zeroes horizontal velocity only mid-lunge. Hiding the lunge transform also makes lunging
    /// read false.
    /// </summary>
    public void DisableLunge()
    {
        if (lunging)
        {
            velocity = new Vector3(0, velocity.y, 0);
        }
        if (lungeTransform)
            lungeTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds a new list on every call. It contains only hitboxes that are both active in the
    /// hierarchy and enabled.
    /// </summary>
    public List<StaticHitbox> GetActiveHitboxes()
	{
		List<StaticHitbox> a = new List<StaticHitbox>();
		for (int i = 0; i < hitboxes.Length; i++)
		{
			if (hitboxes[i].gameObject.activeInHierarchy && hitboxes[i].hitboxEnabled)
			{
				a.Add(hitboxes[i]);
            }
        }
		return a;
	}
    public float lastGrabbed { get; private set; }
    /// <summary>
    /// Reports a zero-damage Phantom hit through OnSuccessfulHit, which can stop a lunge. It
    /// remembers the grab transform so the release applies knockback, and starts a fresh 5 second
    /// emergency release for each grab.
    /// </summary>
    public virtual void GrabEntity(Entity e, Transform grabTransform, Transform grabCameraTransform = null)
	{
		e.GetGrabbed(grabTransform, grabCameraTransform);

        HitEvent b = new HitEvent(e, this, 0f, Vector3.zero, e.transform.position, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE);
        
        OnSuccessfulHit(b);
		grabbedEntity = e;
        releaseTransform = grabTransform;
        lastGrabbed = Time.time;
        // Deal grab damage
        if (grabbedEntity && currentAttackBehavior)
		{
			var b2 = currentAttackBehavior as CharacterGrabBehavior;
			if (b2 && b2.dealDamageOnStart)
			{
                view.DealGrabDamageChoice(0);
			}
        }

		StartCoroutine(EmergencyReleaseRoutine());
	}

    /// <summary>
    /// After 5 seconds, releases only if the character is no longer attacking. Otherwise the grab
    /// stays until something else releases it.
    /// </summary>
    IEnumerator EmergencyReleaseRoutine()
    {
		yield return new WaitForSeconds(5f);
        if (!attacking)
            ReleaseGrabbedEntity();
    }
    /// <summary>
    /// Builds the release knockback from the grab behavior's local releaseDirection turned to world
    /// space and normalized. For example, (0,0,1) on a character facing +X gives (1,0,0), and a
    /// releaseForce of 10 gives (10,0,0).
    /// </summary>
    public void ReleaseGrabbedEntity()
    {
        if (grabbedEntity)
        {
            Entity entityRef = grabbedEntity;

            CharacterGrabBehavior b = currentAttackBehavior as CharacterGrabBehavior;
            Vector3 putativeKnockback = Vector3.zero;
			if (b && entityRef)
			{
				putativeKnockback = cachedSelfTransform.TransformVector(b.releaseDirection).normalized;
                if (entityRef.isActiveAndEnabled)
                {
                    HitEvent a = new HitEvent(grabbedEntity, this, 0f, b.releaseForce * putativeKnockback,
                        grabbedEntity.GetCenter(), HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE);
                    entityRef.cachedKnockbackEvent = a;
				}
			}
            // Caches a zero-knockback UltraHeavy event on a grabbed player before GetReleased
            // runs.
            if (b && b.raycastToGroundOnRelease)
            {
                if (grabbedEntity is Player p)
                    p.cachedKnockbackEvent = new HitEvent(p, this, 0f, Vector3.zero, p.transform.position, HITWEIGHT.UltraHeavy, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE);
            }
            grabbedEntity.GetReleased();

            // Casts from 10 units above the entity for 30 units, reaching 20 below it, snaps the
            // entity to the ground hit, and stuns a player victim.
            if (b && b.raycastToGroundOnRelease)
            {

                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(grabbedEntity.transform.position + Vector3.up * 10, Vector3.down, out hit, 30, GlobalSettings.settings.environmentLayers))
                {
                    grabbedEntity.transform.position = hit.point;

                    if (grabbedEntity is Player playa)
                        playa.GetStunned(playVO: false, force: true, giveIFrames: true);
                }

            }

            // If environment geometry lies between a point 10 units above the grabber and the
            // entity, the entity is placed at the hit pulled 1 unit back toward that point.
            // Breakable props are exempt.
            if (b && b.raycastFromGrabberOnRelease)
            {
                RaycastHit hit = new RaycastHit();
                Vector3 from = transform.position + Vector3.up * 10;
                if (Physics.Linecast(from, grabbedEntity.transform.position, out hit, GlobalSettings.settings.environmentLayers.value))
                {
                    if (!hit.collider.gameObject.GetComponentInParent<BreakableProp>())
                    {
                        grabbedEntity.transform.position = hit.point + (from - grabbedEntity.transform.position).normalized;

                        if (grabbedEntity is Player playa)
                            playa.GetStunned(playVO: false, force: true, giveIFrames: true);
                    }
                }
            }


            // A dead player is ragdolled with the release knockback instead of receiving velocity,
            // and the method returns here.
            if (grabbedEntity is Player p2 && grabbedEntity.dead)
            {
                grabbedEntity.IgnoreCollisions(this, 1.0f);
				grabbedEntity = null;
				Player.singlePlayer.view.Ragdoll((b ? b.releaseForce : 0f) * putativeKnockback);
				return;
            }


            // Characters get knockback through ApplyKnockback, so it follows terrain. Other
            // entities get a physics impulse.
            if (b && releaseTransform)
			{
				grabbedEntity.velocity = Vector3.zero;
				if(entityRef is Character c2)
                    c2.ApplyKnockback(b.releaseForce * putativeKnockback);
                else
                    grabbedEntity.rb.AddForce(b.releaseForce * putativeKnockback, ForceMode.Impulse);
            }
            grabbedEntity.IgnoreCollisions(this, 1.0f);
            grabbedEntity = null;
		}
    }
    Transform releaseTransform;



    [ShowNativeProperty]
	public virtual bool prioritizeGroundRaycast
	{
		get { return false; }
	}
	public override bool interactable
	{
		get
		{
			return false;
		}
	}



	[BoxGroup("References")]
	public Transform lungeTransform;

	protected float currentLungeDistance;

	protected Vector3 currentLungeVector;
	protected Quaternion currentLungeRotation;

    /// <summary>
    /// Caches whether lungeTransform exists on the first read only, so assigning it later is not
    /// picked up. A lunge needs the transform active, no StopLunge block, not stunned, and
    /// attacking.
    /// </summary>
    public bool lunging
    {
	    get
	    {
		    if (!checkedForLungeTransform)
		    {
			    checkedForLungeTransform = true;
			    hasLungeTransform = lungeTransform != null;
			    if (hasLungeTransform)
				    cachedLungeTransformGameObject = lungeTransform.gameObject;
		    }

		    if (!hasLungeTransform)
			    return false;

			return !lungeBlocked && cachedLungeTransformGameObject.activeInHierarchy && !stunned && attacking;
	    }
    }

    bool hasLungeTransform { get; set; }
    bool checkedForLungeTransform { get; set; }
    GameObject cachedLungeTransformGameObject { get; set; }
    protected bool lungeBlocked;



	protected Vector3 previousLungePosition;
	protected Vector3 previousLungeForward;
	protected bool wasLunging;


	[SerializeField]
	[ReadOnly]
    protected float dragXZ;
    public float dragY;
	/// <summary>
	/// Records the horizontal distance to teltavexTarget. Without a target, the previous distance
	/// is kept.
	/// </summary>
	public virtual void InitLunge()
	{
		if(teltavexTarget)
			currentLungeDistance = Util.ZeroY(cachedSelfTransform.position - teltavexTarget.transform.position).magnitude;

	}

	void ExitLunge()
	{
		viewForward = cachedSelfTransform.forward;
	}

	/// <summary>
	/// Detects lunge start and end edges. It stores this call's change in the lunge transform's
	/// local position. The local rotation is inverted when the X scale is negative, and when the
	/// transform is hidden the block clears so the next lunge starts unblocked.
	/// </summary>
	protected virtual void UpdateLungeState()
	{

		if (!cachedLungeTransformGameObject)
			return;

        if (lunging && !wasLunging)
        {
            InitLunge();
        }
        else if (!lunging && wasLunging)
		{
			ExitLunge();
		}
		
		if (lungeTransform.gameObject.activeInHierarchy)
        {
			currentLungeVector = lungeTransform.localPosition - previousLungePosition;

			// Why did we inverse the rotation of the lungeTransform on iceAuroros? What is the point?

			if (transform.localScale.x > 0)
			{
				currentLungeRotation = lungeTransform.localRotation;

			}
			else
			{
				currentLungeRotation = Quaternion.Inverse(lungeTransform.localRotation);
			}
        }
        else
        {
			lungeBlocked = false;
			currentLungeVector = Vector3.zero;
			currentLungeRotation = Quaternion.identity;

        }

		wasLunging = lunging;
		previousLungePosition = lungeTransform.localPosition;
	}

    public void ResumeLunge()
    {

        lungeBlocked = false;
    }

	/// <summary>
	/// Blocks lunging until ResumeLunge or until the lunge transform is hidden. It keeps velocity
	/// unless asked to zero it.
	/// </summary>
	public void StopLunge(bool cancelVelocity = false)
	{  
		lungeBlocked = true;
		if (cancelVelocity)
			velocity = Vector3.zero;
    }


	// New Lunge stuff
	public Vector3 vectorToPathfindingTarget
    {
        get
        {
            return pathfindingTarget - cachedSelfTransform.position;
        }
    }
    bool prevValidSlope;
    protected virtual bool onSteepSlope
    {
        get { return false; }
    }
    /// <summary>
    /// Turns the lunge delta into world space through the view and lays its horizontal part along
    /// the ground plane. It may scale it by clamp(distance/(defaultDistance*sizeScalar),0,1); for
    /// example, 3/(6*1) halves it. The velocity is delta/fixedDeltaTime, so a delta of 0.1 at 0.02
    /// gives 5 units per second.
    /// </summary>
    protected virtual void UpdateLunge()
    {
        if (lunging && !stunned && !dead)
        {
			Vector3 currentVector = view.transform.TransformVector(currentLungeVector);
			if (groundDetector.touchingGround && !onSteepSlope)
			{
				currentVector = Vector3.ProjectOnPlane(new Vector3(currentVector.x, 0, currentVector.z), groundDetector.groundNormal) + Vector3.up * currentVector.y;
			}
			if (currentAttackBehavior && currentAttackBehavior.scaleLungeWithDistanceFromPlayer)
            {

				float distanceScalar = Mathf.Clamp(currentLungeDistance / (currentAttackBehavior.defaultDistance * sizeScalar), 0, 1);
				currentVector *= distanceScalar;
            }
			currentVector *= lungeScalar;

            if (!currentAttackBehavior || (currentAttackBehavior && currentAttackBehavior.lungeControlsVelocity))
            {
				velocity = currentVector / Time.fixedDeltaTime;
            }

            if (currentAttackBehavior && currentAttackBehavior.lungeControlsRotation)
            {
				transform.forward = currentLungeRotation * viewForward;
			}
		}
    }

    /// <summary>
    /// Casts from 2 units above the center, ignoring triggers. Any environment hit counts as
    /// blocked.
    /// </summary>
    public bool LineOfSight(Vector3 pos)
    {
        return !Physics.Linecast(GetCenter() + Vector3.up * 2f, pos, GlobalSettings.settings.environmentLayers,
            QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// While lunging into characters with a behavior that allows it, the lunge stops and each
    /// touched character's velocity is rewound.
    /// </summary>
    protected virtual void OnCollisionStay(Collision coll)
	{
		if (!lunging)
		{
			return;
		}
		if (hasView && lunging && attacking && currentAttackBehavior && currentAttackBehavior.stopLungeOnCollision)
		{
			List<Character> chars;
			if (Entity.TryGetTypedEntityFromCollider(coll.collider, out chars))
			{
				foreach (Character c in chars)
				{
					StopLunge(false);
					c.RewindVelocity();
				}
			}
		}
	}
    protected float lastKnocked;
    public virtual void RewindVelocity()
    {
        // Skipped within two fixed steps of a knockback so fresh knockback is not undone. For
        // example, knocked at 5.00 with a step of 0.02, rewinds before 5.04 are ignored.
        if ((Time.fixedTime - lastKnocked) < Time.fixedDeltaTime * 2) return;
        willRewindVelocity = true;
        velocity = previousVelocity;
    }
	/// <summary>
	/// Hitting something can end the lunge, keeping only vertical velocity.
	/// </summary>
	public override void OnSuccessfulHit(HitEvent e)
	{
		base.OnSuccessfulHit(e);
        if (hasView && lunging && attacking && currentAttackBehavior && currentAttackBehavior.stopLungeIfHitEnemy)
        {
			StopLunge(false);
			velocity = new Vector3(0, velocity.y, 0);
        }
	}

	/// <summary>
	/// Plays only when the current behavior names a non-empty impact sound.
	/// </summary>
	protected virtual void TryPlayImpactSound(HitEvent e)
    {
        if (currentAttackBehavior && !string.IsNullOrEmpty(currentAttackBehavior.impactSound))
        {
            AudioManager.PlayOneShot(currentAttackBehavior.impactSound, transform.position);
        }
    }

    /// <summary>
    /// Lays the horizontal part along the ground plane while keeping its length, then restores the
    /// vertical part. For example, (3,1,4) keeps a horizontal length of 5 plus 1 up.
    /// </summary>
    public Vector3 TranslateToTerrain(Vector3 vec)
    {
        if (groundDetector)
        {
            Vector3 horz = new Vector3(vec.x, 0, vec.z);
            return Vector3.ProjectOnPlane(horz, groundDetector.groundNormal).normalized * horz.magnitude + Vector3.up * vec.y;
        }
        return vec;
    }
    /// <summary>
    /// Grounded knockback follows the slope, and the time stamp blocks RewindVelocity for two fixed
    /// steps.
    /// </summary>
    protected override void ApplyKnockback(Vector3 knockback)
    {
        if (onGround)
        {
            knockback = TranslateToTerrain(knockback);
        }
        lastKnocked = Time.fixedTime;
        base.ApplyKnockback(knockback);
    }

    [ContextMenu("Electrocute")]
	public void Electrocute()
    {
		// Inspector shortcut with a 2 second duration.
		Electrocute(2);
    }


    /// <summary>
    /// Ignored while proned and for Voltai characters, and for the player when the rubber stowaway
    /// modifier is above zero. The routine runs on GameManager's instance, so disabling this
    /// character does not stop it.
    /// </summary>
    public void Electrocute(float time, bool showEffects = true)
    {
        if (!proned && !(this is Voltai))
        {
            if (this is Player && PassengerManager.GetStowawayModValue(StowawayModType.isRubber) > 0)
            {
                return;
            }

            GameManager.instance.StartCoroutine(ElectrocuteRoutine(time, showEffects));
        }
    }
    /// <summary>
    /// Waits one frame, then stuns, sets a timed end through stunEndTime and replays the stun clip
    /// every 0.075 seconds, toggling _Dead between 0.12 and 0. It ends when the character is no
    /// longer stunned, dies or is proned, and then restores the effects.
    /// </summary>
    protected virtual IEnumerator ElectrocuteRoutine(float time, bool showEffects = true)
    {
        yield return null;
        if (!gameObject)
            yield break;
		ParticleSystem sys = null;
		if (showEffects)
        {
            AudioManager.StartLoop("ShellAbilities/ShellshockEnemy", transform);
            sys = ParticleManager.instance.Electrocute(this);
        }
        BreakAI();
        DisableAllHitboxes();
		if (hasView && view.hasAnim)
			view.anim.Play(STUN_ANIMATION, 0, 0);
        state = CHARACTERSTATE.Stunned;
        electrocuted = true;
        bool black = true;
        float t = 0;
        stunEndTime = Time.time + time;
        while (stunned && !dead && !proned)
        {
            t += Time.deltaTime;
            if (t >= 0.075f)
            {
				view.anim.Play(STUN_ANIMATION, 0, 0);
                if (showEffects)
                {
                    view.SetProperty("_Dead", black ? 0.12f : 0f);
                    black = !black;
                }
                t = 0;
            }
            yield return null;
        }

        if (showEffects)
        {
            view.SetProperty("_Dead", 0f);
            sys.Stop();
            AudioManager.StopLoop("ShellAbilities/ShellshockEnemy", transform);
        }
        electrocuted = false;
    }
    public virtual bool physicsEnabled { get { return true; } }
    /// <summary>
    /// Resets startedThonk so a re-enabled character enters startingState again, then leaves the
    /// static lists.
    /// </summary>
    protected override void OnDisable()
    {
        startedThonk = false;
        base.OnDisable();
        if (allChars.Contains(this))
        {
            allChars.Remove(this);
        }
        if (physicsEnabled && physicsEnabledChars.Contains(this))
        {
            physicsEnabledChars.Remove(this);
        }
    }

    public void FacePlayer()
    {
        StartCoroutine(FacePlayerForABit());
    }

    /// <summary>
    /// For about one second, each frame turns this character toward the player and the player back
    /// toward it.
    /// </summary>
    IEnumerator FacePlayerForABit()
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime;
            Vector3 dir = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
            lookVector = dir;
            Player.singlePlayer.CutsceneLook(-dir);
            yield return null;
        }
    }

    /// <summary>
    /// Reruns Awake and Start by hand, which rebinds AI states and hitboxes and resets
    /// currentStunID.
    /// </summary>
    public void ReAwaken()
    {
        enabled = true;
        Awake();
        Start();
    }


	EnemyScaler _scaler;
    /// <summary>
    /// Looks up EnemyScaler once. Later reads return the cached result even if a scaler is added
    /// afterward.
    /// </summary>
    public EnemyScaler scaler
    {
        get
        {

            if (!scalerInitialized)
            {
                scalerInitialized = true;
                _scaler = GetComponent<EnemyScaler>();
                if (_scaler == null)
                {
                    _scaler = null;
                }
            }
            return _scaler;
        }
    }
    bool scalerInitialized;

	public virtual float sizeScalar
    {
        get
        {
			if (scaler != null)
				return scaler.sizeScale;
			return 1f;
        }
    }
	/// <summary>
	/// Shrinks lunges back to unscaled size. For example, a sizeScale of 2 gives 0.5.
	/// </summary>
	public virtual float lungeScalar
	{
		get
		{
			if (scaler && scaler.maintainOriginalLungeSize)
				return 1 / scaler.sizeScale;
			return 1f;
		}
	}
	public virtual float healthScalar
	{
		get
		{
			if (scaler)
				return scaler.healthScale;
			return 1f;
		}
	}
	public virtual float damageScalar
	{
		get
		{
			if (scaler)
				return scaler.damageScale;
			return 1f;
		}
	}
	public virtual float knockbackScalar
	{
		get
		{
			if (scaler)
				return scaler.knockbackScale;
			return 1f;
		}
	}

    public void CancelVerticalVelocity()
    {
        velocity = Util.ZeroY(velocity);
    }

    bool willRewindVelocity;

    /// <summary>
    /// Uses an index loop and skips destroyed entries, so Unity's null check catches destroyed
    /// characters still in the list.
    /// </summary>
    public static void PhysicsUpdateAllChars()
    {
        for (int i = 0; i < physicsEnabledChars.Count; i++)
        {
            if (physicsEnabledChars[i] != null)
                CallPhysicsUpdate(physicsEnabledChars[i]);
        }
    }
}
