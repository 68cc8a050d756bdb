/*
 * Holds the player character's state and its setup. Most of the state is flags and backing fields,
 * plus lazy lookups of the view, tech holder, stat block and spear tech. A buffered-action slot
 * expires unless it holds an attack. Health, flask, hook and umami values are rebuilt from
 * inventory counts and the stat tables, and shells are spawned or equipped. Umami techniques are
 * assigned to two slots. Awake wires components and registers the non-puppet player as
 * singlePlayer. Start then initializes the stat block before health, so the health calculations
 * read an initialized block.
 */
using System;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using Rewired;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Random = UnityEngine.Random;


public partial class Player : Character {
     /// <summary>
     /// Filled from children in Awake.
     /// </summary>
     private TerrainDetector terrainDetector;
     
     [SerializeField, BoxGroup("DEBUG")] public bool debugPrintAttack;
     [SerializeField, BoxGroup("DEBUG")] public bool debugPrintBlock;
     [SerializeField] private bool DebugPrintFocus;
     /// <summary>
     /// Prints only when the flag is set and the game is not paused (time scale above zero).
     /// </summary>
     public bool debugPrintFocus => DebugPrintFocus && Time.timeScale > 0;
     /// <summary>
     /// Animator parameter names passed as strings; each must match a parameter in the animator
     /// controller exactly.
     /// </summary>
     protected const string runningParam = "Running";
     protected const string runSpeedParam = "RunningSpeed";
     protected const string groundedParam = "Grounded";
     private const string yVelocityParam = "YVelocity";
     private const string blockParam = "Block";
    private const string climbParam = "Climbing";
    private const string sprintParam = "Sprinting";
     private const string grabbedParam = "Grabbed";
     private const string plungingParam = "Plunging";
    private const string chargingParam = "Charging";
    private const string chargingPlungeParam = "ChargingPlunge";
    public const string climbableTag = "Climbable";
    public const string climbableNoGrappleTag = "ClimbableNoGrapple";
    /// <summary>
    /// Puppet players skip singleton registration, the rotation and music resets in Awake, most of
    /// Start, and the health resets.
    /// </summary>
    public bool isPuppetPlayer;
    public const int LAYER = 8;
    private bool _blockControls;
    /// <summary>
    /// Setting this true makes inputEnabled false.
    /// </summary>
    [HideInInspector] public bool blockControls { get => _blockControls; set { var oldVal = _blockControls; _blockControls = value; }}
    public PlayerStats defaultStats;
    /// <summary>
    /// True only when every listed blocker is off: controls blocked, dialogue owning the camera,
    /// loading, a window recently opened or closed, a scene playing, a spear throw or a shell swap.
    /// Needs both manager instances to exist.
    /// </summary>
    [HideInInspector]
    public bool inputEnabled => !blockControls && !DialogueManager.instance.controllingCamera &&
                                GUIManager.instance.IsLoading() == false &&
                                GUIManager.instance.windowOpenOrClosedRecently == false &&
                                DialogueManager.instance.playingScene == false &&
                                !throwingSpear && !swappingShell;
    public PlayerStats stats;
    public ExtraPlayerStats extraStats;
    private SpearTech _spearTech;
    /// <summary>
    /// Created on first access and kept for the player's lifetime.
    /// </summary>
    public SpearTech spearTech { get { if (_spearTech == null) _spearTech = new SpearTech(this); return _spearTech;}}

    private bool _depressed;
    /// <summary>
    /// The setter also writes two animator floats through view: GetUpSpeedMultiplier becomes 0.2
    /// when depressed and 1 otherwise, and Depressed becomes 1 or 0. It therefore needs a view with
    /// an animator.
    /// </summary>
    public bool depressed { get { return _depressed; } set { _depressed = value; view.anim.SetFloat("GetUpSpeedMultiplier", _depressed ? 0.2f : 1); view.anim.SetFloat("Depressed", _depressed ? 1 : 0); var oldVal = _depressed; } }
    private RuntimeAnimatorController animatorController;
    public Collider bodyCollider;
    public Collider footCollider;
    public Collider climbCollider;
    public PhysicMaterial frictionMaterial;
    public PhysicMaterial noFrictionMaterial;
    private bool _isSpeedRolling;
    public bool isSpeedRolling {
        get { return _isSpeedRolling; }
        // SetSpeedMode runs only on a real change, and before the field is updated, so during that
        // call the field still holds the old value.
        set { if (_isSpeedRolling != value) { SetSpeedMode(value); } _isSpeedRolling = value; }
    }
    [ReadOnly]
    public bool isAfk;
    private float afkTime;
    private float fovTime;
    public GroundDetector gravityDetector;

    private float _ax;
    [InfoBox("PLAYER STAT BLOCK HERE")] private StatBlock _playerStatBlock;
    public GrabRadius grabRadius;
    public Transform audioListener;
    [HideInInspector]
    public float aimAngleY { get; set; }
    /// <summary>
    /// The getter wraps the stored angle into -180..180 and writes the result back; for example 190
    /// becomes -170 and -540 becomes -180.
    /// </summary>
    public float aimAngleX {
        get {
            while (_ax > 180) _ax -= 360;
            while (_ax < -180) _ax += 360;
            return _ax;
        }
        set { var oldVal = _ax; _ax = value; }
    }
    /// <summary>
    /// In play mode the first access finds the StatBlock component or adds one; outside play mode
    /// it returns whatever the field holds.
    /// </summary>
    public StatBlock playerStatBlock {
        get {
            if (_playerStatBlock == null && Application.isPlaying) {
                var comp = gameObject.GetComponent<StatBlock>();
                if (comp == null) {
                    comp = gameObject.AddComponent<StatBlock>();
                }
                _playerStatBlock = comp;
            }
            return _playerStatBlock;
        }
    }

    [HideInInspector]
    public bool controlsLocked;
    [HideInInspector]
    public bool camControlsLocked;
    /// <summary>
    /// Reads true while drinking or grabbing an item even if canBuffer is false; the setter only
    /// writes canBuffer.
    /// </summary>
    public bool canBufferAction { get => canBuffer || drinking || grabbingItem; set { var oldVal = canBuffer; canBuffer = value; } }

    private bool _hasTriedPlayerViewGet;
    private bool _hasPlayerView;
    private PlayerView _playerView;
    /// <summary>
    /// The lookup runs once; a missing view is remembered so later accesses do not search again.
    /// </summary>
    private void TryViewGet() { _playerView = GetComponentInChildren<PlayerView>(); _hasTriedPlayerViewGet = true; _hasPlayerView = _playerView != null; }
    /// <summary>
    /// When no view was found, every access logs an error and returns null; use hasView to check
    /// quietly.
    /// </summary>
    public PlayerView view {
        get {
            if (!_hasTriedPlayerViewGet) TryViewGet();
            if (!_hasPlayerView) PelbeLia.Teltavex.LogError(LoggerType.Player, "Player has no view! That's bad, right?", null);
            return _playerView;
        }
    }
    public bool hasView {
        get {
            if (!_hasTriedPlayerViewGet) TryViewGet();
            return _hasPlayerView;
        }
    }

    private TechHolder _techHolder;
    /// <summary>
    /// Unity's null comparison also treats a destroyed holder as null, so a destroyed holder
    /// triggers a fresh search.
    /// </summary>
    public TechHolder techHolder => _techHolder == null ? _techHolder = GetComponentInChildren<TechHolder>() : _techHolder;
    
    private float attackAnimSpeed;

    public bool canBuffer;
    
    private bool _canAttackCancel;
    private bool _canNonAttackCancel;
    
    [HideInInspector]
    public bool canAttackCancel { get => _canAttackCancel; set { var oldVal = _canAttackCancel; _canAttackCancel = value; } }
    [HideInInspector]
    public bool canNonAttackCancel {
        // Any time an attack cancel is allowed, a non-attack cancel is allowed as well.
        get => _canNonAttackCancel || _canAttackCancel;
        set { var oldVal = _canNonAttackCancel; _canNonAttackCancel = value; }
    }
    
    public bool preventOneNonAttackCancel;
    /// <summary>
    /// Reads the raw field rather than bufferedAction, so attack-type actions are never hidden by
    /// the time limit.
    /// </summary>
    public bool attackBuffered => _ba != null && (_ba.actionType is BufferedAction.ACTIONTYPE.ATTACK or BufferedAction.ACTIONTYPE.HEAVYATTACK or BufferedAction.ACTIONTYPE.EBBANDFLOW or BufferedAction.ACTIONTYPE.UMAMIATTACK or BufferedAction.ACTIONTYPE.SHELLSPELL);
    /// <summary>
    /// Dodge, jump and drink go through the expiring getter; a buffered drink also needs at least
    /// one egg.
    /// </summary>
    public bool dodgeBuffered => bufferedAction != null && bufferedAction.actionType is BufferedAction.ACTIONTYPE.DODGE;
    public bool jumpBuffered => bufferedAction != null && bufferedAction.actionType is BufferedAction.ACTIONTYPE.JUMP;
    public bool drinkBuffered => bufferedAction != null && bufferedAction.actionType is BufferedAction.ACTIONTYPE.DRINK && healthyEggCount > 0;


    private BufferedAction _ba;
    private float lastBufferedAction;
    /// <summary>
    /// A non-attack action older than maxBufferedActionTime reads as null, but the field is not
    /// cleared, so attackBuffered still sees it.
    /// </summary>
    public BufferedAction bufferedAction {
        get {
            // If not attack buffer, clear after a certain time
            if (Time.time > lastBufferedAction + maxBufferedActionTime) {
                if (!attackBuffered) {
                    return null;
                }
            }
            return _ba;
        }
        protected set {
            // The timestamp is refreshed on every assignment, including clearing to null.
            lastBufferedAction = Time.time;
            if (value == null) {
                var oldVal = _ba;
            }
            _ba = value;
        }
    }

    public override bool prioritizeGroundRaycast => true;

    public Shell equippedShell;
    public Shell equippedShellHammer;
    public bool inMoonShell;
    /// <summary>
    /// Uses a plain reference check rather than Unity's overloaded null comparison.
    /// </summary>
    public bool HasEquippedShell => equippedShell is not null;
    public Transform shellTransform;
    public Transform shellHammerTransform;
    public Hitbox shellHammerHitbox;
    public InteractableEntity interactableEntity;
    [HideInInspector] public Animator anim;
    [HideInInspector] public float currentLungeForceMultiplier;
    [HideInInspector] public float currentLungeTime;
    protected PlayerInputRewired _input;
    public PlayerInputRewired input { get => _input; protected set => _input = value; }

    private bool _grabbingItem;
    private bool _drinking;
    
    /// <summary>
    /// Ending an attack closes the buffer window and both cancel windows and drops any buffered
    /// action; starting one leaves them unchanged.
    /// </summary>
    public override bool attacking { get => _attacking;
        set {
            _attacking = value;
            if (!_attacking) {
                canBufferAction = false;
                canAttackCancel = false;
                canNonAttackCancel = false;
                bufferedAction = null;
            }
        } }

    /// <summary>
    /// Affliction levels and their decay cooldowns; Start resets them through ResetAfflictions.
    /// </summary>
    [HideInInspector] public float fearAffliction;
    [HideInInspector] public float gunkAffliction;
    [HideInInspector] public float venomAffliction;
    [HideInInspector] public float hypnosisAffliction;
    [HideInInspector] public float scourAffliction;
    [HideInInspector] public float bleachAffliction;
    [HideInInspector] public float fearDecayCooldown;
    [HideInInspector] public float gunkDecayCooldown;
    [HideInInspector] public float venomDecayCooldown;
    [HideInInspector] public float hypnosisDecayCooldown;
    [HideInInspector] public float scourDecayCooldown;
    [HideInInspector] public float bleachDelayCooldown;

    protected float currentSpeed;
    public bool jumpBlocked { get; set; }
    public bool healBlocked { get; set; }
    public bool dropShellBlocked { get; set; }
    [HideInInspector]
    public bool drinking { get => _drinking;
        set {
            if (_drinking != value) {
                if(!value)
                    TryRunBufferedAction();
            }
            _drinking = value;
        } }
    /// <summary>
    /// Same order as drinking: the buffered action is tried while grabbingItem still reads true.
    /// </summary>
    public bool grabbingItem { get => _grabbingItem;
        set {
            if (_grabbingItem != value) {
                if(!value)
                    TryRunBufferedAction();
            }
            _grabbingItem = value;
        } }
    [HideInInspector] public bool pivoting;
    
    [HideInInspector] public bool reloading;
    [HideInInspector] public bool blocking;
    [HideInInspector] public bool nakedBlocking;

    /// <summary>
    /// Null when no tech is equipped in the current slot or the equipped one is the empty-space
    /// technique; otherwise returns that tech's attack data.
    /// </summary>
    public UmamiAttack umamiAttack {
        get {
            var a = CurrentUmamiAttack();
            if (a == null) return null;
            if (a.name == "Technique_EmptySpace") return null;
            return a.GetAttackData;
        }
    }

    [ShowNativeProperty]
    protected override bool onSteepSlope {
        get{
            if(climbing) return false;
            if(groundDetector.touchingGround){
                if(groundDetector.groundTag == "Slippery")
                    return true;
                return Vector3.Angle(groundDetector.groundNormal, Vector3.up) >= stats.maxSlopeWalkAngle;
            }
            return false;
        }
    }

    /// <summary>
    /// Parsed as base OR (a current attack with mantis super armor AND MantisPunch level at least
    /// 2).
    /// </summary>
    public override bool hasSuperArmor => base.hasSuperArmor || currentAttackBehavior is not null && currentAttackBehavior.hasMantisSuperArmor && !(CrabFile.GetAdaptation(Adaptation.MantisPunch).GetCurrentLevel() < 2);

    /// <summary>
    /// Nonzero only mid-attack with a current attack behavior; it then returns that behavior's
    /// damage reduction.
    /// </summary>
    public float superArmorDamageResist {
        get {
            if (attacking && currentAttackBehavior is not null) return currentAttackBehavior.damageReduction;
            return 0;
        }
    }

    /// <summary>
    /// Set in Awake by the non-puppet player; OnDestroy clears it only if it still points at this
    /// instance.
    /// </summary>
    public static Player singlePlayer { get; set; }
    public Vector3 currentWalkVector { get; protected set; }
    public Vector3 cameraRelativeWalkVector { get; protected set; }
    public bool visuallyBlocking => blocking || nakedBlocking;

    private Enemy _focusedEnemy;
    public bool focusedEnemyIsBoss { get; private set; }
    /// <summary>
    /// The setter keeps focusedEnemyIsBoss in step; Unity's bool conversion makes a null or
    /// destroyed enemy count as not a boss.
    /// </summary>
    public Enemy focusedEnemy {
        get {
            return _focusedEnemy;
        }
        private set {
            focusedEnemyIsBoss = value && value.isBoss;
            _focusedEnemy = value;
        }
    }

    private int _healthyEggCount;
    /// <summary>
    /// No clamping here; the setter refreshes the HUD drink text when a GUIManager exists.
    /// </summary>
    public int healthyEggCount{
        get{ return _healthyEggCount; }
        set{ 
            _healthyEggCount = value;
            if(GUIManager.instance)
                GUIManager.instance.HUD.UpdateDrinkText();
            }
    }
    private int _barbedHooks;
    public int barbedHooks{
        get{ return _barbedHooks; }
        set{
            _barbedHooks = value;
            if(GUIManager.instance)
                GUIManager.instance.HUD.UpdateFishinglineText();
        }
    }
    private Vector3 initSkullPos;

    /// <summary>
    /// Read from the inventory on each access; InitializeUmami adds 100 umami per unit.
    /// </summary>
    private int umamiUnlockTotal => CrabFile.current.inventoryData["WhorlHusk"].amount;

    private float lastOnGround;

    /// <summary>
    /// With a coyoteTime of 0.15 and the last ground contact at fixed time 5.00, a jump is still
    /// allowed at 5.10 but not at 5.20, and never while the jump cooldown is active.
    /// </summary>
    private bool coyoteTimeActive => !onGround && Time.fixedTime - lastOnGround < stats.coyoteTime && !jumpOnCooldown;
    public float umami;

    protected bool safeSpotActive;
    private Vector3 _safeSpot;
    /// <summary>
    /// Falls back to the last grounded position unless an explicit safe spot is active.
    /// </summary>
    public Vector3 currentSafeSpot {
        get {
            if (safeSpotActive) return _safeSpot;
            return lastGroundedPosition;
        }
        private set { _safeSpot = value; }
    }
    /// <summary>
    /// A turn of more than 20° resets the smoothing rate to 0. The value is stored normalized, so a
    /// zero vector stays zero.
    /// </summary>
    public override Vector3 lookVector {
        get { return _lookVector; }
        set {
            if (Vector3.Angle(_lookVector, value) > 20) {
                currentLookSmoothRate = 0;
            }
            var v = value.normalized;
            if (v != _lookVector) {
                _lookVector = v;
            }
        }
    }
    private ClimbDetector climbDetector;

    private Coroutine armorRegenRoutine;
    [HideInInspector]
    public float baseHealth;
    [HideInInspector]
    public float extraHealth;

    [HideInInspector]
    public float currentAttackUmamiCost;

    private float selfRepairWaitTime;

    private float currentRattleTime;

    [ReadOnly]
    public bool canEndEmote = false;
    [ReadOnly]
    public bool isEmoting;

    private FMOD.Studio.EventInstance rollLoopInstance;
    public Transform krilTransform;
    
    public Transform rollTransform;
    private float rollCooldown;

    [HideInInspector]
    public bool lockLook;
    [HideInInspector]
    public float lastJumped;
    public bool airActioned;

    [HideInInspector]
    public bool bouncePadLock;

    private bool _gliding;
    
    float lastStartedGliding;

    private float glideJuice;

    private bool chargingRollout;
    private bool _rolling;

    #region ANIMATOR PARAMS AND ANIMS

    private const string inputXParam = "InputX";
    private const string inputYParam = "InputY";
    private const string climbSpeed = "ClimbSpeed";
    private const string climbDir = "ClimbDir";
    public const string crabnessParam = "Crabness";

    private float afterClimbCantClimbAgainTime;
    /// <summary>
    /// Climbing is refused for 0.3 seconds after leaving a climb.
    /// </summary>
    private const float afterClimbCantClimbAgainMaxTime = 0.3f;

    #endregion
    
    [HideInInspector]
    public bool jumpingFromSludge;
    public PlayerStats airPocketPlayerStats;
    /// <summary>
    /// Static, so it is shared by every player instance; Start pushes it to the AirPocketBubbleHide
    /// shader global.
    /// </summary>
    public static bool inAirPocket = false;
    private Coroutine blurRoutine;

    private Sludge currentSludge;
    [HideInInspector]
    public GunkEffect currentGunk;
    [HideInInspector]
    public ScourEffect currentScour;
    [HideInInspector]
    public FearEffect currentFear;
    [HideInInspector]
    public HypnosisEffect currentHypnosis;
    [HideInInspector]
    public BleachEffect currentBleach;
    public TrailRenderer oneWithNatureTrail;
    private float currentJumpForce;
    private float currentWalkSpeedModifier;
    [HideInInspector]
    public float currentStatusEffectWalkSpeedModifier;

    private float lastReleasedBlock;
    private int recentParryAttempts;

    private bool banBlockHold;
    private float lastStartedBlock;

    private bool blockInputBlocked;
    [HideInInspector]
    public bool interactBlocked;
    public Hitbox shellHitbox;
    [HideInInspector]
    public bool swappingShell;
    private Shell shellToEquip;

    private float lastStartedChargingUmamiAttack;
    [HideInInspector]
    public bool chargingCycleOfDecay;
    private bool throwReady;
    [HideInInspector]
    public float lastStartedThrow;
    [HideInInspector]
    public float lastTriggeredThrow;
    private bool requireThrowReinput;
    
    [SerializeField]
    private bool _throwingSpear;
    [HideInInspector]
    public bool finishingThrow;
    private float spearLastExisted;
    [ReadOnly]
    public bool cycleOfDecayLock;
    private float lastFished;

    public MeshRenderer spearTether;
    public ParticleSystem spearTetherBreak;

    private PlayerSpear _spear;

    private bool waveBreakerActive;
    public Transform spearHandTransform;
    public ParticleSystem yankingParticle;
    private RaycastHit grapplePointHit;
    private bool retractingSpearFailsafeActive;
    private StandEntity currentTentacle;
    private float lastAutoAimed;
    private Entity autoAimTarget;
    private bool molted;
    private const string AttackSpeedString = "AttackSpeed";
    private const string HammerSpeedString = "HammerSpeed";
    public const string DEFAULT_IMPACT_SOUND = "Player/Impacts/PlayerImpact";
    
    #region DODGE

    private bool _sprinting;
    private float currentDodgeLockTime;
    private float currentDodgeCliffPreventionTime;
    private bool _dodging;
    public bool dodgeInvincibility;
    private float dodgeCooldown;
    private float lastDodged;
    public bool isStepBackDodge;

    private float dodgeTimer;

    private int dodgeFrames;
    #endregion

    public Transform fakePivotTransform;
    public Transform pivotTransform;
    public Transform chestPivotTransform;
    public Transform headPivotTransform;
    public Transform chestPivotVFXTransform;


    private Vector3 acceleration;
    private Vector3 lerpedAcceleration;

    private Vector3 startingHipLocalEulerAngles;

    private float _lastFixedUpdateProcessedTime;

    private Vector3 lookTilt;
    public MultiAimConstraint headLook;
    public MultiAimConstraint bodyLook;
    [HideInInspector]
    public ElectroMagnet magnet;

    [BoxGroup("Dynamic Hitboxes")]
    public Hitbox dodgeHitbox;
    [BoxGroup("Dynamic Hitboxes")]
    public Hitbox speedModeHitbox;

    private Vector3 lastCenterPosition;

    private float lowRollSpeedTime;
    private int autoRollTick;
    private float forcedBlockTime;
    private float lastHadSafeVelocity;

    private int groundMaterialIndex;

    private float lerpedRunVelocity;
    private float lerpedYVelocity;
    private float climbWeight;
    private float climbBodyWeight;
    private float lerpedInputXParam;
    private float lerpedInputYParam;

    private bool groundedUpdate;
    [HideInInspector]
    public bool spinning;
    private const string hammerEquippedString = "HammerEquipped";
    private Vector3 prevClimbPos;
    private Vector3 prevClimbAngle;
    private float lerpedClimbAngleChange;

    private Vector3 nonVerticalForce;

    private StairDetector _sd;
    private int stairFrames;
    private int nonStairFrames;

    private float lastSentAudioTeltavexEvent;

    private bool pivotFired;
    private bool wasOnGround;
    private float lastLanded;
    private float lastLandedWithoutInput;
    public bool bouncePadIgnoreGravity;

    public bool debugOnGround;
    
    private Vector3 previousXZAirVelocity;
    private float previousYAirVelocity;
    private float lastApexHeight;
    public ParticleSystem bigLandFX;
    public ParticleSystem smallLandFX;
    private bool _centeredAimThisFrame;

    private float lastParried;
    private Entity ebbAndFlowTarget;
    [HideInInspector]
    public float lastVenomed;

    bool canRiposte;
    bool riposteRegenActive;

    private float _cachedArmor;

    private float lastKnockbackHeight;
    protected bool _prone;
    [HideInInspector]
    public bool canTechRoll;
    private float lastStunnedHeight;
    
    private StatusEffect effectToApply;

    private float lastPlayedHurtSound;

    public bool grabbed;
    private Transform grabTransform;

    private float attackLungeEndTime;
    public float forcedLungeEndTime;

    public TwoBoneIKConstraint leftLegIK;
    public TwoBoneIKConstraint rightLegIK;
    public PlayerProceduralLimb[] proceduralLimbs;
    public Transform climbGuide;
    public MultiRotationConstraint climbConstraint;

    private float lastEnteredClimb;
    private Vector3 climbSurfaceNormal;
    private Vector3 climbSurfacePos;

    private float climbBoost;
    private int exitClimbFrames;

    const string electricTag = "Electric";
    private RaycastHit bounceHit;
    private float lastPlayedClimbEffects;

    public Transform climbFXSpot;
    public Transform bubbleShootDir;

    public Transform offhandTransform;
    private bool leftTwinkle;

    private UrchinTossUrchin urchin;

    private bool _respawningFromCliff;

    private int cliffFallCounterFailsafe;
    private float lastRespawnedFromCliff;
    protected const int safeSpotAngleTestCount = 5;
    protected const float safeSpotAngleTestDistance = 0.5f;
    private RaycastHit safeSpotHit;

    private float lDamageScale;

    public bool canKintsugi;

    /// <summary>
    /// Awake runs in this order: registration, status effects, input, animator and detectors, then
    /// aim angle, reset rotation and centre position. The depressed reset writes animator floats
    /// through view, and base.Awake runs last.
    /// </summary>
    protected override void Awake() {
        terrainDetector = GetComponentInChildren<TerrainDetector>();
        if (!isPuppetPlayer) {
            singlePlayer = this;
            // Only the non-puppet player sets the debug respawn.
            GameManager.instance.SetDebugRespawn();
        }
        UpdateStatusEffects();
        input = new PlayerInputRewired();
        anim = GetComponentInChildren<Animator>();

        animatorController = anim.runtimeAnimatorController;
        climbDetector = GetComponentInChildren<ClimbDetector>();
        if(!groundDetector)
            groundDetector = GetComponent<GroundDetector>();
        // The view's world yaw is read before the player's rotation is reset to identity, so aim
        // keeps the current facing.
        aimAngleX = view.transform.eulerAngles.y;
        if(!isPuppetPlayer)
            transform.rotation = Quaternion.identity;
        if(!isPuppetPlayer)
            AudioManager.SetMusicMuted(0);

        lastCenterPosition = GetCenter();
        
        afkTime = 0;

        depressed = false;
        
        base.Awake();
    }

    private void OnDestroy() {
        if (singlePlayer == this) {
            singlePlayer = null;
        }
    }
    
    /// <summary>
    /// base.Start runs for puppets too; the rest runs only for the real player.
    /// </summary>
    protected override void Start() {
        base.Start();
        if (isPuppetPlayer) return;

        InitializeUmamiAttacks();
        ResetAfflictions();
        
        focusing = false;
        
        Shader.SetGlobalFloat("AirPocketBubbleHide", inAirPocket ? 1 : 0);

        GUIManager.instance.HUD.compassUnderMagnet = false;
        anim.SetFloat("Magnetic", 0);
        RechargeKintsugi();
        // Must run before ResetHealth, which derives base and extra health from the stat block.
        playerStatBlock.Init();
        PassengerManager.instance.Init();
        
        // singlePlayer is this instance here, because Awake registered it and puppets have already
        // returned.
        singlePlayer.ResetHealth();
        singlePlayer.ResetDrink();
        GUIManager.instance.HUD.RefreshHUD();

        spearTether.material.SetColor("_Color", GUIManager.instance.fishingUI.tetherStartColor);
        StartScreen.hasPlayedPreTitle = true;
    }
    /// <summary>
    /// Returns null for a missing prefab. While in the moon shell, that shell is destroyed first,
    /// then a new instance is equipped and shown on the HUD. Returns the instance, not the prefab.
    /// </summary>
    public Shell SpawnShell(Shell s) {
        if (!s)
            return null;
        if (inMoonShell) {
            RemoveAndDestroyShell();
        }

        var shell = Instantiate(s);
        SwapShell(shell, false, false);
        GUIManager.instance.HUD.SetShell(shell);

        return shell;
    }

    /// <summary>
    /// Same as SpawnShell but sets the shell hammer and does not update the HUD.
    /// </summary>
    public Shell SpawnHammer(Shell s) {
        if (!s)
            return null;
        if (inMoonShell) {
            RemoveAndDestroyShell();
        }

        var shell = Instantiate(s);
        SetShellHammer(shell, false);
        
        return shell;
    }

    public Shell CreateAndEquipSpectralShell() {
        // Indexed by SnailSanctum level minus one: level 1 picks element 0 and level 2 picks
        // element 1.
        var shell = Instantiate(techHolder.spectralShell[CrabFile.GetAdaptation(Adaptation.SnailSanctum).GetCurrentLevel() - 1]);
        
        SwapShell(shell, false, false);
        return shell;
    }
    /// <summary>
    /// A negative sprout count clamps to entry 0.
    /// </summary>
    public int maxHealthyEggCount {
        get {
            int cur = CrabFile.current.inventoryData["Heartkelp Sprout"].amount;
            // The sprout count is clamped to the flask table, e.g. 9 sprouts read its last entry.
            int max = stats.flaskCount[Mathf.Clamp(cur, 0, stats.flaskCount.Length - 1)];
            return max;
        }
    }
    /// <summary>
    /// Refills flasks to the same value maxHealthyEggCount returns; the Button attribute also
    /// exposes it in the inspector.
    /// </summary>
    [Button]
    public void ResetDrink(){
        // The sprout count is clamped to the flask table length before it is used as the index.
        healthyEggCount = stats.flaskCount[Mathf.Clamp(CrabFile.current.inventoryData["Heartkelp Sprout"].amount, 0, stats.flaskCount.Length - 1)];
    }

    /// <summary>
    /// Adds and then caps at the LurePouch table entry: holding 3, adding 4 with a cap of 5 leaves
    /// 5. There is no lower bound for negative amounts.
    /// </summary>
    public void AddBarbedHooks(int amt) {
        int cur = CrabFile.current.inventoryData["LurePouch"].amount;
        int max = stats.maxBarbedHookCarry[Mathf.Clamp(cur, 0, stats.maxBarbedHookCarry.Length - 1)];
        barbedHooks = Mathf.Min(barbedHooks + amt, max);
    }
    public void ResetFishingLines() {
        barbedHooks = 0;
    }


    /// <summary>
    /// Full heal: maximum health is base plus extra health scaled by VITScale, and current health
    /// is set to it. The HUD rounds up, so 97.4 shows as 98.
    /// </summary>
    public void ResetHealth() {
        if(isPuppetPlayer) return;
        baseHealth = playerStatBlock.CalculateBaseHealth(stats.statBlockValues.VITScale);
        extraHealth = playerStatBlock.CalculateExtraHealth(stats.statBlockValues.VITScale);
        startingHealth = baseHealth + extraHealth;
        health = startingHealth;
        GUIManager.instance.HUD.healthBar.Initialize(Mathf.CeilToInt(health));
    }
    
    /// <summary>
    /// Recomputes maximum health without changing current health. The integer casts truncate, so
    /// 97.9 is sent as 97, unlike the ceiling in ResetHealth.
    /// </summary>
    public void EditMaxHealth() {
        baseHealth = playerStatBlock.CalculateBaseHealth(stats.statBlockValues.VITScale);
        extraHealth = playerStatBlock.CalculateExtraHealth(stats.statBlockValues.VITScale);
        startingHealth = baseHealth + extraHealth;
        GUIManager.instance.HUD.healthBar.Initialize((int)startingHealth, (int)health);
    }

    /// <summary>
    /// Refills health, flasks, hooks and umami, then sizes the HUD bars; shell health is 0 when no
    /// shell is equipped.
    /// </summary>
    public override void InitializeHealth() {
        if(isPuppetPlayer) return;
        ResetHealth();
        ResetDrink();
        EnsureMinHooks();
        InitializeUmami();
        GUIManager.instance.HUD.InitStatBars(Mathf.CeilToInt(health), HasEquippedShell ? Mathf.CeilToInt(equippedShell.health) : 0, Mathf.CeilToInt(umami));
    }

    public void InitializeUmami() {
        // For example, 200 starting umami plus 3 WhorlHusk gives 200 + 3 × 100 = 500, used as both
        // current and maximum.
        var a = stats.startingUmami + umamiUnlockTotal * 100;
        umami = a;
        GUIManager.instance.HUD.umamiBar.Initialize(a, a);
    }

    public AdaptationCollectable CurrentUmamiAttack() {
        return EquippedUmamiAttack(HUDManager.currentUmamiTechIndex);
    }
    /// <summary>
    /// Slot 0 reads technique A; any other slot reads B. An empty id or the empty-space tech
    /// returns null.
    /// </summary>
    public AdaptationCollectable EquippedUmamiAttack(int slot) {
        string id = slot == 0 ? CrabFile.current.inventoryData.equippedUmamiAttackA : CrabFile.current.inventoryData.equippedUmamiAttackB;
        if (id == "Item_Tech_EmptySpace" || id == "") {
            return null;
        }
        
        CollectableItemData itemData = CrabFile.current.inventoryData[id].LookupItem();
        if (itemData == null)
            PelbeLia.Teltavex.LogError("COULDN'T FIND ITEM: " + id);
        // A null item casts to null without throwing; an item of another type throws, and the
        // error is logged with its type before returning null.
        try {
            return (AdaptationCollectable)itemData;
        }
        catch (Exception e) {
            PelbeLia.Teltavex.LogError("CAST FOR " + id + " IN SLOT " + slot + " FUCKED UP. TYPE IS: " + itemData.GetType() + "\n" + e);
            return null;
        }
    }
    
    public bool EquippedUmamiAttackValid(int slot) {
        var attack = EquippedUmamiAttack(slot);
        // Needs a live item that is not the empty technique and that has attack data.
        return attack && attack.name != InventoryData.EmptyTechniqueName && attack.GetAttackData;
    }

    /// <summary>
    /// Slot A is assigned before B, so the check in AssignUmamiAttackToSlot sees A's saved value
    /// when B is placed.
    /// </summary>
    public void InitializeUmamiAttacks() {
        AssignUmamiAttackToSlot(GetUmamiTechData(CrabFile.current.inventoryData.equippedUmamiAttackA), 0);
        AssignUmamiAttackToSlot(GetUmamiTechData(CrabFile.current.inventoryData.equippedUmamiAttackB), 1);
        
        GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
    }

    public AdaptationCollectable GetUmamiTechData(string index) {
        // Casts directly, so an item of another type throws here instead of being logged.
        return (AdaptationCollectable)CrabFile.current.inventoryData[index].LookupItem();
    }

    public void AssignUmamiAttackToSlot(AdaptationCollectable u, int slot) {
        // Slot B is never filled while slot A is invalid; the tech moves into A, which also
        // becomes the current slot.
        if (slot == 1 && !EquippedUmamiAttackValid(0)) {
            slot = 0;
            HUDManager.currentUmamiTechIndex = 0;
        }

        if (slot == 0) {
            // Stores u.name, so u must be non-null.
            CrabFile.current.inventoryData.equippedUmamiAttackA = u.name;
        }
        else {
            CrabFile.current.inventoryData.equippedUmamiAttackB = u.name;
        }

        GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
    }

    /// <summary>
    /// Empties the slot and returns what it held, which may be null. If the other slot is still
    /// valid, the current index moves to the non-current index; otherwise the emptied slot stays
    /// current.
    /// </summary>
    public AdaptationCollectable TakeOffUmamiTech(int slot) {
        var t = EquippedUmamiAttack(slot);
        if (slot == 0) {
            CrabFile.current.inventoryData.equippedUmamiAttackA = InventoryData.EmptyTechniqueName;
        }
        else {
            CrabFile.current.inventoryData.equippedUmamiAttackB = InventoryData.EmptyTechniqueName;
        }

        if (EquippedUmamiAttackValid(slot == 0 ? 1 : 0)) {
            HUDManager.currentUmamiTechIndex = HUDManager.nonCurrentUmamiTechIndex;
        }
        else {
            HUDManager.currentUmamiTechIndex = slot;
        }
        GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
        return t;
    }
}
