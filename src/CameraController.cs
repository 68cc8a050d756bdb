/*
 * Runs the gameplay camera by choosing which of a fixed set of Cinemachine virtual cameras is
 * live, and by moving the helper transforms those cameras follow and look at. Each LateUpdate
 * first makes the CameraState agree with the player's focus, then maps state and player flags to a
 * TrackingMode and a camera, then runs DoCameraUpdate (from FixedUpdate instead when the brain
 * updates there) to smooth the follow position and heading, auto-rotate the aim and refresh focus
 * targets. Cutscenes and takeovers move the state away from player tracking, so the mode becomes
 * DoNothing and the live camera stays as those routines set it; StopCutscene and StopTakeover hand
 * control back. Cameras are switched by priority: the live camera gets priorityActiveCamera and
 * the one it replaces gets priorityDisabledCamera. Shake, rumble, depth of field, vignette and
 * zoom offsets also hang off this one object, which other code reaches through the static
 * instance.
 */
using PelbeLia;
using PelbeLia.TeltavexCamera;
using PelbeLia.Player;
using PelbeLia.VFX;
using TeltavexUtilities;
using CameraShake;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Cinemachine.Utility;
using JetBrains.Annotations;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.Events;
using Unity.Profiling;

// this is a grab bag cam for all kinds of configuration 
// feel free to parse apart for better control and make it your own

// TL;DR: Does a LOT. Should probably be split into smaller pieces of responsibility,
// or have individual components added which persist transform state and so on.
public class CameraController : MonoBehaviour
{

    /// <summary>
    /// Flipped by the O dev key in LateUpdate. While it is true, UpdateDebug flies the cutscene
    /// camera's follow transform by hand and UpdatePostProcess holds the blocking vignette at zero.
    /// </summary>
    public static bool debugLockCamera = false;
    /// <summary>
    /// Units per second that the debug flight moves the cutscene follow transform along its own
    /// axes.
    /// </summary>
    private const float debugCameraPanSpeed = 5f;
    /// <summary>
    /// Degrees per second of the debug flight rotation; UpdateCinemachineTransforms also uses it as
    /// the pitch-jump size that triggers a warning.
    /// </summary>
    private const float debugCameraRotationSpeed = 30f;


    #region Private Member Variables
    /// <summary>
    /// Sticky flags. Once set they stay true across frames until IsPlatforming or IsClimbing sees a
    /// clearing condition such as being grounded, so the platforming or climbing camera doesn't
    /// drop out in the middle of a jump.
    /// </summary>
    private bool _playerWasPlatforming;
    private bool _playerWasClimbing;

    /// <summary>
    /// Time.time of the last update in which the focused enemy passed every validity check;
    /// UpdateFocusTargets measures its grace periods from this value.
    /// </summary>
    private float _timeFocusLastValid;

    private HashSet<CinemachineFreeLook> _camerasBeingCentered;
    /// <summary>
    /// Built in Start from settings. Every target search, validity test and swap passes it the
    /// frustum planes freshly written into _frustumCache.
    /// </summary>
    private FocusTargetDetector<Enemy> _focusTargetDetector;

    #endregion

    #region Serialized Variables
    /// <summary>
    /// Tuning asset read throughout: smoothing times, snapping distances, auto-rotate rates,
    /// recenter times, shake multipliers and focus options.
    /// </summary>
    public CameraSettings settings;

    /// <summary>
    /// False from Awake until the end of Start; IsInitialized exposes it so callers can tell
    /// whether the camera sets and priorities exist yet.
    /// </summary>
    private bool _isInitialized;
    private bool _hasDebugSettings;
    #endregion

    #region State (Serialized State, Mutable Public State)

    /// <summary>
    /// Backing field of state. Assign through the state property instead, so the timestamps,
    /// previousState and the immediate camera switch all happen.
    /// </summary>
    [ReadOnly, SerializeField] private CameraState _state;
    private TrackingMode _mode;
    #endregion

    #region Exposed State
    /// <summary>
    /// Updated only by a real change of state; redundant assignments leave it alone.
    /// </summary>
    public CameraState previousState { get; private set; }
    /// <summary>
    /// Overwritten on every Mode assignment, even one that repeats the current mode. After
    /// UpdateForMode is called with an unchanged mode (StartTakeover does this), previousMode
    /// equals Mode.
    /// </summary>
    public TrackingMode previousMode { get; private set; }

    /// <summary>
    /// Counts consecutive assignments of the state it already had, and goes back to 0 on the next
    /// real change.
    /// </summary>
    public float numRedundantSets { get; private set; }

    /// <summary>
    /// Stamped on every assignment, redundant or not.
    /// </summary>
    public float timeLastStateSet { get; private set; }

    /// <summary>
    /// Stamped by real changes of either state or Mode. The state setter compares against it to
    /// detect a second change in the same frame.
    /// </summary>
    public float timeLastStateChange { get; private set; }

    public bool inCutscene => state == CameraState.Cutscene;

    private bool focusing => state == CameraState.Focusing;

    /// <summary>
    /// Read from the user settings store on each access, so a change in the options menu applies to
    /// the next kill without a restart.
    /// </summary>
    private bool shouldPickNewFocusOnDeath => UserSettings.GetBool("focusNewAfterKill");
    
    public CameraState state {
        get {
            return _state;
        }
        set {
            // Stamped before the redundancy test, so a repeated assignment still counts as a
            // recent set.
            timeLastStateSet = Time.time;
            if (_state == value)
            {
                numRedundantSets += 1;
                return;
            }

            numRedundantSets = 0;
            previousState = _state;

            // Kept before timeLastStateChange is overwritten, so the check below can tell whether
            // another change already happened in this frame.
            float lastUpdateTime = timeLastStateChange;

            timeLastStateChange = Time.time;
            
            _state = value;
            // Not very sure about this yet.
            // However, it prevents some edge cases, like when we go from
            // one active takeover to another in quick synchronization,
            // which doesn't change the state.
            // And since updates don't occur as often as you think, this could cause a whole lot of visual mess.
            if (!hasCameraControl)
            {
                // In Cutscene or Takeover no camera is picked here; StartTakeover and
                // CutsceneTween set the live camera themselves through UpdateForMode.
                return;
            }

            // Transition is resolved at once. EnsureInternalStateMatchesPlayer may re-enter this
            // setter through SetFocused(true) and go to Focusing; otherwise the nested set below
            // goes to TrackingPlayer. A nested set lands in the same frame, so the same-frame
            // check makes it return before switching cameras, and the next LateUpdate brings the
            // live camera in line.
            if (value == CameraState.Transition)
            {
                EnsureInternalStateMatchesPlayer();
                
                // if this is still true it means we couldn't get a better answer from the player
                if (_state == CameraState.Transition)
                {
                    // going to default... may as well just go
                    state = CameraState.TrackingPlayer;
                }

                return;
            }

            // Time.time is constant within a frame, so equal stamps mean another state or Mode
            // change already happened this frame. For example, Focusing then TrackingPlayer in one
            // frame: the second change skips the immediate switch and update, and LateUpdate's
            // EnsureActiveCameraMatchesState catches up.
            if (Mathf.Approximately(lastUpdateTime, timeLastStateChange))
            {
                return;
            }
            
            // Switch first, so that DoCameraUpdate moves the transforms for the newly chosen mode.
            EnsureActiveCameraMatchesState();
            
            DoCameraUpdate();
        }
    }

    public TrackingMode Mode
    {
        get
        {
            return _mode;
        }
        private set
        {
            // Only a real change of mode is stamped, which also feeds the same-frame check in the
            // state setter.
            if (_mode != value)
            {
                timeLastStateChange = Time.time;
            }
            
            previousMode = _mode;
            _mode = value;
        }
    }

    /// <summary>
    /// Lazily recomputed. If the cached target is gone or can no longer be focused,
    /// UpdateFocusTargets runs a new search first; the result can still be null when nothing
    /// qualifies or the player is already focusing.
    /// </summary>
    public Enemy potentialFocusTarget
    {
        get
        {
            if (!_potentialFocusTarget || !_potentialFocusTarget.canBeFocused)
            {
                UpdateFocusTargets(); 
            }
            return _potentialFocusTarget;
        }
    }

    private Enemy _potentialFocusTarget;
    private Enemy _lastFocusTarget;

    #region Zoom Distance

    /// <summary>
    /// Nonzero only while the player is focusing and has an enemy; that enemy's extraFocusZoom is
    /// added to the camera distance.
    /// </summary>
    private static float ExtraFocusZoom {
        get
        {
            if (Player.singlePlayer && Player.singlePlayer.focusing && Player.singlePlayer.focusedEnemy)
            {
                return Player.singlePlayer.focusedEnemy.extraFocusZoom;
            }

            return 0;
        }
    }
    public float extraZoomDistance { get; set; }

    /// <summary>
    /// Sum of four distance offsets. For example, boss extra 2 + slow zoom 1 + extraZoomDistance
    /// 0.5 + focus zoom 1.5 = 5 extra units. It reads instance, so it needs a live controller.
    /// </summary>
    public static float totalCameraDistanceOffset => Boss.currentExtraDistance + instance.currentSlowZoom + instance.extraZoomDistance + ExtraFocusZoom;
    #endregion

    public Transform targetTransform
    {
        get
        {
            // targetOverride takes precedence; otherwise this falls back to the player, so
            // Player.singlePlayer must exist when there is no override.
            if (targetOverride != null)
            {
                return targetOverride;
            }

            return Player.singlePlayer.transform;
        }
    }

    #endregion
#region Publically exposed variables
    /// <summary>
    /// Set by the first Awake that finds it empty and cleared by that same object's OnDestroy.
    /// </summary>
    private static CameraController _i;
    public static CameraController instance {
        get
        {
            // `is null` compares the C# reference only, so the search below runs only when no
            // controller has been registered.
            if (_i is null)
            {
                // Ensure we only check our scenes once (because FindObjectOfType is actually super slow!)
                bool allScenesChecked = true;
                // Each loaded scene handle is recorded once. With two scenes loaded, the first
                // call records both and searches. Later calls with no new scene skip
                // FindObjectOfType and return null until another scene loads.
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    if (!s_scenesChecked.Contains(SceneManager.GetSceneAt(i).handle))
                    {
                        allScenesChecked = false;
                        s_scenesChecked.Add(SceneManager.GetSceneAt(i).handle);
                    }
                }

                if (!allScenesChecked)
                {
                    _i = FindObjectOfType<CameraController>();
                }
            }

            return _i;
        }
    }
    #region Cameras and Brain
    private Camera _cam;
    public Camera cam
    {
        get
        {
            // A reference check only, so a camera found once stays cached; the child search runs
            // only when none was ever assigned.
            if (_cam is null)
            {
                Teltavex.LogWarning(LoggerType.Camera, "_cam field was null. Finding camera now.");
                _cam = GetComponentInChildren<Camera>();
            }
            
            return _cam;
        }
    }

    /// <summary>
    /// Set by CutsceneTween when the cutscene destination carries its own CinemachineBrain and
    /// Camera. CameraUpdate_impl then copies that camera's field of view into the cutscene vCam
    /// every frame.
    /// </summary>
    private bool _cutsceneHasBrain;
    private Camera _timelineCamera;

    private CinemachineBrain _brain;
    public CinemachineBrain mainBrain {
        get
        {
            // Cached after the first successful lookup. When the camera has no CinemachineBrain it
            // logs and returns null, and the next call tries again.
            if (_brain is null)
            {
                if (cam is null)
                {
                    Teltavex.LogError(LoggerType.Camera, "No _cam found!");
                }

                if (!cam.TryGetComponent(out CinemachineBrain b))
                {
                    Teltavex.LogError(LoggerType.Camera, $"No CinemachineBrain found on {cam.name}!");
                    return null;
                }

                _brain = b;
            }

            return _brain;
        }
    }
    #endregion
    #region PostProcessing
    /// <summary>
    /// Taken from the camera in Awake; CutsceneTween resets its history after a cutscene that did
    /// not use smooth follow.
    /// </summary>
    [NonSerialized] public PostProcessLayer layer;
    public PostProcessVolume globalPostProcessing;
    public PostProcessVolume optionalPostProcessing;
    public PostProcessVolume drunkPostProcessing;
    private DepthOfField dof;
    #endregion
    /// <summary>
    /// Offset the cameras are panned by while shield-blocking in focus mode; it only takes effect
    /// through activeShellPanPositionOffset and VectorToPlayer.
    /// </summary>
    private Vector3 _shellTrackingOffset;
    public Vector3 shellPanPositionOffset {
        get { return _shellTrackingOffset; }
        set
        {
            _shellTrackingOffset = value;
        }
    }

    public Vector3 activeShellPanPositionOffset
    {
        get
        {
            // Zero unless ShouldApplyShellPanOffset holds, so callers can add it at all times.
            if (!ShouldApplyShellPanOffset)
            {
                return Vector3.zero;
            }
            return shellPanPositionOffset;
        }
    }

    private bool ShouldApplyShellPanOffset
    {
        get
        {
            // Reads the singleton's Mode rather than this object's own field, and requires the
            // player to be blocking while the mode is Focusing.
            return instance.Mode == TrackingMode.Focusing && Player.singlePlayer.blocking;
        }
    }

    /// <summary>
    /// Invoked once at the end of every camera update path except the early return taken while
    /// DEBUG_disableCameraControl is set.
    /// </summary>
    public UnityEvent UpdateApplied;

    #region Cinemachine
    /// <summary>
    /// One-shot blend request; OnBlend hands it to Cinemachine on the next blend and then clears
    /// it.
    /// </summary>
    public CinemachineBlendOverride blendOverride => _blendOverride;

    public CinemachineVirtualCameraBase activeCamera => _activeCamera;
    
    public static int ActiveCameraPriority => instance.priorityActiveCamera;
    public static CinemachineVirtualCameraBase DefaultCamera => instance.defaultCamera;
    
    /// <summary>
    /// Yields the eleven camera fields in a fixed order, including nulls for unassigned slots,
    /// which Start reports. It is re-enumerated every time, so Start's sets and
    /// ResetCinemachineTransforms each see the same order.
    /// </summary>
    private IEnumerable<CinemachineVirtualCameraBase> allVCams
    {
        get
        {
            yield return defaultCamera;
            yield return focusCamera;
            yield return aimCamera;
            yield return cutsceneCamera;
            yield return climbCamera;
            yield return platformingCamera;
            yield return grappleCamera;
            yield return fishingCamera;
            yield return juicedThrowCamera;
            yield return deathpitCamera;
            yield return dispatchCamera;
        }
    }
    
    private const string CinemachineGroup = "Cinemachine";
    
    /// <summary>
    /// These eleven vCams are the only cameras this class swaps by priority. Start casts
    /// cutsceneCamera to CinemachineVirtualCamera to copy its lens, so that slot must hold that
    /// type.
    /// </summary>
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("The default third person follow camera")]
    private CinemachineVirtualCameraBase defaultCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("The player follow camera to use when the player is doing a platforming section")]
    private CinemachineVirtualCameraBase platformingCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Fixed follow camera for when the player falls in a pit.")]
    private CinemachineVirtualCamera deathpitCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when focused on a target")]
    private CinemachineVirtualCameraBase focusCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when throw cam is active and player is not in focus mode")]
    private CinemachineVirtualCameraBase aimCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when Kril is climbing on something")]
    private CinemachineVirtualCameraBase climbCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when Kril is mid-swing with the grappling hook")]
    private CinemachineVirtualCameraBase grappleCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when Kril is doing a spear-throwing animation that we want to juice up")]
    private CinemachineVirtualCameraBase juicedThrowCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when Kril is spear-fishing.")]
    private CinemachineVirtualCameraBase fishingCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use for Kril's dispatch move.")]
    private CinemachineVirtualCameraBase dispatchCamera;
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Camera to use when no custom Cutscene camera is detected on target")]
    private CinemachineVirtualCameraBase cutsceneCamera;
    
    private const string CinemachineTransformsGroup = "Cinemachine Transforms";
    #region Transforms
    /// <summary>
    /// FormerlySerializedAs maps older serialized field names onto these fields so existing scenes
    /// keep their references. followLockedHeading gets the smoothed player position and heading,
    /// and followControlledHeading gets that position with a rotation built from the aim angles.
    /// </summary>
    [FormerlySerializedAs("playerFollowInferredHeadingTransform")]
    [FormerlySerializedAs("playerFollowTransform"), BoxGroup(CinemachineTransformsGroup), SerializeField, Tooltip("Transform which tracks player's position and locks the orientation to the player.view")]
    private Transform followLockedHeading;
    [FormerlySerializedAs("playerFollowControlledHeadingTransform"), BoxGroup(CinemachineTransformsGroup), SerializeField, Tooltip("Transform which tracks player's position with heading determined by player's aim values")]
    private Transform followControlledHeading;
    [FormerlySerializedAs("playerFocusFollowTransform"), BoxGroup(CinemachineTransformsGroup), SerializeField, Tooltip("Transform which tracks the player, but facing the direction of their focus target.")]
    private Transform followFocusHeading;
    [FormerlySerializedAs("playerLookAtTransform"), BoxGroup(CinemachineTransformsGroup), SerializeField, Tooltip("Transform representing what the player is looking at/focusing on.)")]
    private Transform lookAtFocus;
    [FormerlySerializedAs("playerGrappleTarget"), BoxGroup(CinemachineTransformsGroup), SerializeField, Tooltip("Transform for the current grapple target.)")]
    private Transform lookAtGrapple;
    #endregion

    /// <summary>
    /// Virtual-transform version of Cinemachine.ICinemachineCamera.
    /// Do not use for any data actually related to the camera lens or state... this only exists for iteration purposes.
    /// </summary>
    private HashSet<ICinemachineCamera> _freeLookCams;
    /// <summary>
    /// Built in Start. _ownedVCams holds all eleven cameras, and _thirdPersonFollowCams holds those
    /// whose Body stage is Cinemachine3rdPersonFollow. _nonOwnedFixedVCams starts empty and gathers
    /// outside vCams that EnsureVCamShakerAttached has given a shaker.
    /// </summary>
    private HashSet<ICinemachineCamera> _thirdPersonFollowCams;
    private HashSet<ICinemachineCamera> _ownedVCams;
    private HashSet<ICinemachineCamera> _nonOwnedFixedVCams;
#endregion

    private static readonly string s_CameraProfilerGroup = "CameraController";

    #region CutscenePersistance
    /// <summary>
    /// The cutscene camera's own Follow transform, saved in Start. CutsceneTween reattaches it to
    /// tween from the current view, then hands Follow to the destination.
    /// </summary>
    private Transform _defaultCutsceneFollow = null;
    /// <summary>
    /// Lens copied from the cutscene camera in Start and restored every cutscene frame when the
    /// destination has no camera of its own to copy from.
    /// </summary>
    private LensSettings _cutsceneFallbackLensSettings;
    #endregion

    #region Identification
    
    private Transform chatterCutsceneTransform {
        get
        {
            // Created on first use as a new, unparented scene object and then reused;
            // SetChatterCamera repositions it for each conversation shot.
            if (_cct is null)
            {
                _cct = new GameObject("Chatter Cutscene Transform").transform;
            }

            return _cct;
        }
    }
    private Transform _cct { get; set; }
    
    /// <summary>
    /// The vCam that currently holds priorityActiveCamera. Start and UpdateForMode are the places
    /// that change it, so it stays paired with the priorities.
    /// </summary>
    private CinemachineVirtualCameraBase _activeCamera;
    /// <summary>
    /// The last takeover passed to StartTakeover; StopTakeover checks its Owner against the
    /// requester.
    /// </summary>
    private CameraTakeover _activeTakeover;

    private CinemachineBlendOverride _blendOverride;

    /// <summary>
    /// Priority given to whichever vCam should be live. It must beat any cutscene camera's priority
    /// so the brain picks the camera chosen here.
    /// </summary>
    [BoxGroup(CinemachineGroup), SerializeField, Tooltip("Needs to be higher than the highest cutscene camera value."), UsedImplicitly]
    private int priorityActiveCamera = 1;

    /// <summary>
    /// Priority parked on every vCam that is not live; Start assigns it to all of them.
    /// </summary>
    [BoxGroup(CinemachineGroup), SerializeField, UsedImplicitly]
    private int priorityDisabledCamera = -1;

    /// <summary>
    /// Smoothed follow anchor: x and z snap to the player, and y lags as set by
    /// UpdateTrackedPlayerPosition.
    /// </summary>
    private Vector3 _lastTrackedPosition = Vector3.zero;

    // Euler angles, in degrees.
    private Vector2 _followPitchYaw = Vector2.zero;
    /// <summary>
    /// SmoothDampAngle velocities for _followPitchYaw, stored as (pitch, yaw) and carried between
    /// frames.
    /// </summary>
    private Vector2 _followEulerVelocities = Vector2.zero;
    /// <summary>
    /// Current, target and velocity (pitch, yaw) of the focus heading; Transforms exposes the
    /// current and target pairs to other code.
    /// </summary>
    private Vector2 _focusPitchYaw = Vector2.zero;
    private Vector2 _focusPitchYawTargets = Vector2.zero;
    private Vector2 _focusEulerVelocities = Vector2.zero;

    /// <summary>
    /// Player position plus settings.focusAimTransformOffset turned to face the focus point.
    /// </summary>
    private Vector3 _focusOffsetPoint = Vector3.zero;

    /// <summary>
    /// Vector from the tracked player position to the adjusted focus point, refreshed by
    /// UpdateFocusTransformsFor.
    /// </summary>
    private Vector3 _fromPlayerToTarget = Vector3.zero;

    /// <summary>
    /// Assigned the same vector as _fromPlayerToTarget in UpdateFocusTransformsFor.
    /// </summary>
    private Vector3 _fromFocusOffsetToTarget = Vector3.zero;
    #endregion


    /// <summary>
    /// Static read-only views of the singleton's helper transforms and focus values, so other
    /// classes need no controller reference. Each getter reads instance at call time; pitch is the
    /// x and yaw the y of the pairs.
    /// </summary>
    public static class Transforms
    {
        public static Transform FollowLockedHeading => instance.followLockedHeading;
        public static Transform FollowControlledHeading => instance.followControlledHeading;
        public static Transform FollowFocusFollow => instance.followFocusHeading;
        public static Transform FocusLookAt => instance.lookAtFocus;
        public static Vector3 OffsetFocusPoint => instance._focusOffsetPoint;
        public static Vector3 FromPlayerToTarget => instance._fromPlayerToTarget;
        public static Vector3 FromFocusOffsetToLookAt => instance._fromFocusOffsetToTarget;
        public static float FocusPitchTarget => instance._focusPitchYawTargets.x;
        public static float FocusYawTarget => instance._focusPitchYawTargets.y;
        public static float FocusPitch => instance._focusPitchYaw.x;
        public static float FocusYaw => instance._focusPitchYaw.y;
    }
#endregion

    private void Awake()
    {
        // The first controller to wake keeps the static slot; a later one still configures itself
        // but does not replace _i.
        if (_i == null)
        {
            _i = this;
        }

        _isInitialized = false;
        _hasDebugSettings = DebugSettings.settings != null;
        _camerasBeingCentered = new HashSet<CinemachineFreeLook>();
        // OnCameraActivated will now run whenever the brain makes a different vCam live.
        mainBrain.m_CameraActivatedEvent.AddListener(OnCameraActivated);

        shaker = cam.GetComponent<CameraShaker>();
        layer = cam.GetComponent<PostProcessLayer>();
        cam.enabled = true;
        // Saved so TurnPlayerInvisible(false) can restore the original mask.
        cameraDefaultLayers = cam.cullingMask;
    }

    private void OnDestroy()
    {
        // Only the registered controller clears the slot, so a duplicate being destroyed doesn't
        // unregister the real one.
        if (_i == this)
        {
            _i = null;
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(cam.transform.position, 1);
    }

    /// <summary>
    /// Static, so scene handles stay recorded across scene loads and each is searched at most once
    /// for the whole session.
    /// </summary>
    private static readonly HashSet<int> s_scenesChecked = new HashSet<int>();
    /// <summary>
    /// Makes the NaN fallback error in UpdateDampedHeading log only once.
    /// </summary>
    private static bool _hasWarnedNaN = false;

    private void Start()
    {
        // A debug flag serialized as true is forced off at startup, so disabling camera control
        // only works when toggled during play.
        if (DEBUG_disableCameraControl)
        {
            Teltavex.LogWarning(LoggerType.Camera, "Camera control started disabled! We don't allow this because it would suck if it happened in a build.");
            DEBUG_disableCameraControl = false;
        }
        
        // Gameplay starts with the cursor locked and hidden.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Set priority on start so we can use disabled _Priority as an analog for disabled cameras
        foreach (var vCam in allVCams)
        {
            if (vCam == null)
            {
                Teltavex.LogError(LoggerType.Camera, "CameraController has a missing vCam reference.", this);
            }
            else
            {
                // Every vCam starts at the disabled priority so that priority alone shows which
                // one is active; the default camera is raised right after.
                vCam.Priority = priorityDisabledCamera;
            }
        }

        // Hard cast: a cutsceneCamera of another vCam type throws here.
        _cutsceneFallbackLensSettings = ((CinemachineVirtualCamera)cutsceneCamera).m_Lens;


        _ownedVCams = new HashSet<ICinemachineCamera>(allVCams);

        // FreeLook cameras are only reported. They stay in the owned set and are excluded from the
        // third-person set.
        _freeLookCams = new HashSet<ICinemachineCamera>(allVCams.Where(iCam => iCam is CinemachineFreeLook));

        if (_freeLookCams.Any())
        {
            var names = _freeLookCams.Select(freeLook => freeLook.Name);
            string joinedNames = string.Join(", ", names);
            Teltavex.LogError(LoggerType.Camera, $"FreeLook cameras detected: {joinedNames}. These are not supported!!");
        }

        // Only vCams whose Body stage is 3rd-person-follow go here; UpdatePositionTrackPlayer and
        // SnapCamera use this set to choose invalidation or aim snapping over a forced jump cut.
        _thirdPersonFollowCams = new HashSet<ICinemachineCamera>(
            (allVCams.Except(_freeLookCams))
            .Where(iCam => iCam is CinemachineVirtualCamera vCam && vCam.GetCinemachineComponent(CinemachineCore.Stage.Body) is Cinemachine3rdPersonFollow)
        );
        _nonOwnedFixedVCams = new HashSet<ICinemachineCamera>();
        
        // Cache or save initial state of Cinemachine camera
        _defaultCutsceneFollow = cutsceneCamera.Follow;

        // use priority to switch between cameras
        defaultCamera.Priority = priorityActiveCamera;
        // The default camera is the live one after Start, matching the priority just set.
        _activeCamera = defaultCamera;

        // Static Cinemachine hook, so every blend anywhere asks OnBlend whether a one-shot
        // override is waiting.
        CinemachineCore.GetBlendOverride = OnBlend;


        _focusTargetDetector = new FocusTargetDetector<Enemy>(settings);

        // Six planes reused by each CalculateFrustumPlanes call so that no array is allocated per
        // query.
        _frustumCache = new Plane[6];

        // Enables the camera again after a tenth of a second, on top of the enable in Awake.
        StartCoroutine(EnableCamAfter(.1f));

        _isInitialized = true;
    }

    /// <summary>
    /// Static, so it is safe to call before any controller exists; false until Start has finished.
    /// </summary>
    public static bool IsInitialized => (_i != null) && _i._isInitialized;
    
    #region Debug
    /// <summary>
    /// When set in DebugSettings, the actual follow and focus headings are copied into the DEBUG_
    /// properties during each update.
    /// </summary>
    private static bool DEBUG_ShouldStoreHeadings => DebugSettings.settings.drawHeadingTransforms;

    public Vector3 DEBUG_FollowPositionActual { get; private set; }

    public Quaternion DEBUG_FollowHeadingActual { get; private set; }

    public Vector3 DEBUG_FocusFollowPositionActual { get; private set; }

    public Quaternion DEBUG_FocusHeadingActual { get; private set; }

    #endregion
    private void LateUpdate()
    {
        // Debug flight runs first so the follow transform it moves is current before the rest of
        // this frame's update.
        if (debugLockCamera)
        {
            UpdateDebug();
        }
        // Turning the debug lock on starts an instant cutscene at the camera's own transform
        // without blocking controls; turning it off blends back over 0.6 seconds.
        if (GameManager.DevKeyDown(KeyCode.O))
        {
            debugLockCamera = !debugLockCamera;

            if (debugLockCamera)
            {
                StartCutscene(cam.transform, 0, false, Ease.InOutCubic, false);
            } else
            {
                StopCutscene(0.6f);
            }
        }
        
        // This is all basically a set of adjustments to make sure internal state is still valid
        // (especially when the player does things that might not trigger state changes, but
        // that internal state should still recognize - focusing on an enemy by blocking):
        EnsureInternalStateMatchesPlayer();
        // After ensuring our internal state is correct, make sure the active camera matches too.
        EnsureActiveCameraMatchesState();
        

        // This code is here because I don't trust the player to have updated
        if (Player.singlePlayer != null)
        {
            // The player's low-health check is run from here every frame as well.
            Player.singlePlayer.CheckLowHealth(Player.singlePlayer.health);
        }

        // Blocking vignette, then depth of field (only in player-tracking states), then
        // transforms: postprocess settles before the update.
        UpdatePostProcess();

        if (shouldUpdateDepthOfField)
        {
            UpdateDepthOfField();
        }

        // Exactly one of LateUpdate and FixedUpdate runs DoCameraUpdate, matching the brain's
        // update method, so helper transforms move in the same loop in which the brain reads them.
        if (mainBrain.m_UpdateMethod != CinemachineBrain.UpdateMethod.FixedUpdate)
        {
            DoCameraUpdate();
        }
    }

    private void FixedUpdate()
    {
        if (mainBrain.m_UpdateMethod == CinemachineBrain.UpdateMethod.FixedUpdate)
        {
            DoCameraUpdate();
        }
    }

    public void StartConversation()
    {
        // Keeps the view's yaw and tilts down by downTiltAfterGrapple, then recenters the default
        // camera on both axes over manualReCenterTime.
        Quaternion desiredOrientation = Quaternion.Euler(settings.downTiltAfterGrapple,  Player.singlePlayer.view.transform.eulerAngles.y, 0f);
        CenterCamera(defaultCamera, desiredOrientation, true, true, settings.manualReCenterTime);
    }

    internal void DoCameraUpdate()
    {
        // Profiler scope around the whole update; disposing it ends the sample.
        var marker = TeltavexUtilities.ProfilerMarkers.CameraProfiler.CameraUpdate.Auto();
        CameraUpdate_impl();
        marker.Dispose();
    }
    
    private void CameraUpdate_impl()
    {
        // The debug flag stops all camera work, including the UpdateApplied event.
        if (DEBUG_disableCameraControl)
        {
            return;
        }

        // Yaw is normalized into [-180, 180] every update so the aim angle never drifts to large
        // values.
        Player.singlePlayer.aimAngleX = FixWrapAround(Player.singlePlayer.aimAngleX);
        
        if (inCutscene)
        {
            // During cutscenes only the controlled heading's position keeps up with the player, so
            // the gameplay cameras resume from the player's current spot.
            followControlledHeading.position = Player.singlePlayer.transform.position;

            var cutsceneVCam = cutsceneCamera as CinemachineVirtualCamera;
            if (_cutsceneHasBrain)
            {
                // A destination with its own brain drives the field of view; otherwise the lens
                // saved in Start is restored every frame.
                cutsceneVCam.m_Lens.FieldOfView = _timelineCamera.fieldOfView;
            }
            else
            {
                cutsceneVCam.m_Lens = _cutsceneFallbackLensSettings;
            }

            UpdateApplied.Invoke();
            return;
        }

        // Special treatment for death cams.
        bool skipRegularUpdate = (!Player.singlePlayer.dead && !Player.singlePlayer.isActiveAndEnabled) ||
                                 (Player.singlePlayer.dead &&
                                  (Player.singlePlayer.view is null || Player.singlePlayer.view.ragdoll == null));

        // Skips when the player is alive but inactive, or dead without a view or ragdoll to
        // follow. It also marks the player as disabled, so the next usable frame resets all
        // transforms instead of smoothing from stale values.
        if (skipRegularUpdate)
        {
            _playerWasDisabled = true;
            UpdateApplied.Invoke();
            return;
        }

        // That first usable frame only resets and returns; normal tracking starts on the frame
        // after.
        if (_playerWasDisabled)
        {
            ResetCinemachineTransforms(Player.singlePlayer);
            _playerWasDisabled = false;
            UpdateApplied.Invoke();
            return;
        }

        // Runs only while tracking or focusing and when the detector allows a collider refresh.
        if (shouldUpdateFocusTargets)
        {
            UpdateFocusTargets();
        }

        var currentState = state;
        var playerState = Player.singlePlayer;
        // Snapshots of the state and player are passed in, so the transform update reads one
        // consistent state.
        UpdateCinemachineTransforms(currentState, playerState);
        
        UpdateApplied.Invoke();
    }


    /// <summary>
    /// Converts angles to be between -180 and 180 degrees
    /// </summary>
    /// <param name="yaw"></param>
    static float FixWrapAround(float yaw)
    {
        // Steps of 360 until the value lies in range. For example, 370 becomes 10 and -190 becomes
        // 170; exactly 180 or -180 are left as they are.
        for (; yaw > 180; yaw -= 360) ;
        for (; yaw < -180; yaw += 360) ;

        return yaw;
    }

    private static Quaternion GetRotationToTrack(in Player playerState)
    {
        // Without a view the player's root rotation is used; alive, the view's rotation; dead, the
        // ragdoll centre's.
        if (!playerState.hasView)
        {
            return playerState.transform.rotation;
        }

        if (!playerState.dead)
        {
            return playerState.view.transform.rotation;
        }

        // if we're dead use the rotation of the center of the ragdoll
        return playerState.view.ragdoll.center.rotation;
    }

    private IEnumerator EnableCamAfter(float duration)
    {
        // Logged start and end, for the single-entry CoroutineLog.
        coroutineLog.MarkStarted(nameof(EnableCamAfter));
        yield return new WaitForSeconds(duration);
        cam.enabled = true;
        coroutineLog.MarkEnded(nameof(EnableCamAfter));
    }

    public static Vector3 FromRawToGlobal(in Vector2 moveInputRaw)
    {
        // The camera's forward is flattened onto the ground plane and used as the basis for the
        // input. Stick right moves along the camera's flat right, stick up along its flat forward.
        Quaternion ret = Quaternion.LookRotation(Vector3.ProjectOnPlane(instance.cam.transform.forward, Vector3.up).normalized);
        Vector3 retn = new Vector3(moveInputRaw.x, 0f, moveInputRaw.y);
        retn = (ret * retn);
        
        // Diagonal input (1, 1) has length about 1.41 and is scaled back to 1; shorter inputs keep
        // their analog length.
        if (retn.sqrMagnitude > 1)
        {
            retn.Normalize();
        }
        
        return retn;
    }
    
    #region Focus Zoom
    private Plane[] _frustumCache;
    
    public Enemy GetNewEnemyIfAllowed(Vector3 searchPosition)
    {
        // Returns null at once when the user turned off retargeting after a kill.
        if (!shouldPickNewFocusOnDeath)
        {
            return null;
        }

        // Current frustum planes limit the search to enemies the camera can see.
        GeometryUtility.CalculateFrustumPlanes(cam, _frustumCache);
        
        return instance._focusTargetDetector.
            PickNewFocusTarget(_frustumCache, cam.transform.position, searchPosition, settings.focusNewTargetPickingRadius, focusBlockMask);
    }
    #endregion

    #region Camera Static Methods
    public void CenterDefaultCamera(bool centerX, bool centerY, float duration)
    {
        // Recenters toward cameraForwardRotationTarget, the player's view yaw at the auto-tilt
        // pitch.
        CenterCamera(defaultCamera, cameraForwardRotationTarget, centerX, centerY, duration);
    }

    public void CenterCameraBehindPlayer(CinemachineVirtualCameraBase vCam, bool centerYaw, bool centerPitch, float duration)
    {
        CenterCamera(vCam, cameraForwardRotationTarget, centerYaw, centerPitch, duration);
    }

    /// <summary>
    /// Required: vCam is using followControlledHeading as its follow
    /// </summary>
    /// <param name="vCam"></param>
    /// <param name="desiredOrientation"></param>
    /// <param name="centerYaw"></param>
    /// <param name="centerPitch"></param>
    /// <param name="duration"></param>
    private void CenterCamera(
        CinemachineVirtualCameraBase vCam, 
        Quaternion desiredOrientation,
        bool centerYaw,
        bool centerPitch,
        float duration)
    {

        // Nothing to do when neither axis is requested.
        if (!(centerYaw || centerPitch))
        {
            return;
        }

        // The tween rotates followControlledHeading, so a camera following another transform is
        // only warned about; the tween still runs.
        if (vCam.Follow != followControlledHeading)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Trying to center {vCam.name} which doesn't follow {followControlledHeading.name}. This probably won't work correctly...",
                vCam);
        }

        // A second centering cancels the first tween and coroutine, then writes the heading
        // reached so far into the aim so there is no jump.
        if (_isCenteringAim)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Aborting previous re-centering routine!");
            _centeringTween?.Kill();
            StopCoroutine(_centeringRoutine);
            RotateAimToOrientation(this, followControlledHeading.rotation, Player.singlePlayer);
        }
        
        _isCenteringAim = true;
        // The flag stays set until RotateAimToOrientation runs at the end of the routine;
        // meanwhile UpdateCinemachineTransforms and DoRotationCorrection leave the heading alone.
        _centeringRoutine = StartCoroutine(RotateTransformToOrientationRoutine(this, settings.manualRecenterEase, followControlledHeading, desiredOrientation, Player.singlePlayer, centerYaw, centerPitch, duration));
    }

    /// <summary>
    /// True while a centering tween owns followControlledHeading's rotation.
    /// </summary>
    private bool _isCenteringAim;
    private Coroutine _centeringRoutine;
    private Tween _centeringTween;

    internal static IEnumerator RotateTransformToOrientationRoutine(
        CameraController controller,
        Ease ease, 
        Transform tf, 
        Quaternion destination, 
        Player playerState, 
        bool resetYaw,
        bool resetPitch,
        float duration)
    {
        // Each axis takes either the destination's angle or the player's current aim angle.
        // Recentering only the yaw of a (20, 90) aim toward (10, 0) tweens to (20, 0), keeping the
        // existing roll.
        var targetOrientation = new Vector3(resetPitch ? destination.eulerAngles.x : playerState.aimAngleY,  resetYaw ? destination.eulerAngles.y : playerState.aimAngleX, tf.eulerAngles.z);  
        
        // Stored on the controller so a later CenterCamera can kill it.
        controller._centeringTween = tf.DORotate(targetOrientation, duration).SetEase(ease); 
        
        yield return controller._centeringTween.WaitForCompletion();
        
        // After the tween, the final rotation becomes the aim so the player's look matches the
        // camera.
        RotateAimToOrientation(controller, tf.rotation, playerState);
    }

    internal static void RotateAimToOrientation(CameraController controller, in Quaternion finalOrientation, Player playerState)
    {
        // Yaw is wrapped into [-180, 180]; pitch is wrapped and clamped by SetAimAngleY. Clearing
        // the flag hands the heading back to the normal update.
        playerState.aimAngleX = FixWrapAround(finalOrientation.eulerAngles.y);
        SetAimAngleY(finalOrientation.eulerAngles.x);
        controller._isCenteringAim = false;
    }
    
    #endregion

    private void EnsureInternalStateMatchesPlayer()
    {
        // Does nothing without a player or while a cutscene or takeover holds the camera.
        if (!Player.singlePlayer)
        {
            return;
        }

        if (!hasCameraControl)
        {
            return;
        }
        
        // Make sure this state is always accurate
        if (!focusing && Player.singlePlayer.focusing && Player.singlePlayer.focusedEnemy)
        {
            // The player focuses an enemy (for example by blocking) but the camera isn't in
            // Focusing, so the state switches; SetFocused stamps the focus time.
            SetFocused(true);
            return;
        }
        // Camera in Focusing with no enemy left: back to TrackingPlayer.
        if (focusing && Player.singlePlayer.focusedEnemy == null)
        {
            SetFocused(false);
        }
    }
    
    private void EnsureActiveCameraMatchesState()
    {
        // picks focusing/climbing/lazer eyes etc
        var incomingMode = DetermineMode(state);
        // DetermineMode also updates the sticky platforming and climbing flags, so it runs on
        // every call even when nothing changes.
        var cameraToUse = PickCameraFor(incomingMode);

        // Switches only when the camera or the mode differ, so repeated calls each frame cost no
        // priority writes.
        if (_activeCamera == cameraToUse && incomingMode == Mode)
        {
            return;
        }

        UpdateForMode(cameraToUse, incomingMode);
    }

    
    /// <summary>
    /// Playmode tools to disable camera control and adjust cameras in runtime.
    /// Also useful for Cutscenes which have their own cameras.
    /// </summary>
    [SerializeField, UsedImplicitly, Tooltip("Stop updating camera state and transforms (useful for testing/adjusting cameras in PlayMode)")]
    private bool DEBUG_disableCameraControl;

    private int cameraDefaultLayers;
    private bool _playerWasDisabled;

    #region Vcam Enforcement
    
    /// <summary>
    /// True for a non-null vCam that is neither one of the eleven owned cameras nor already given a
    /// shaker by EnsureVCamShakerAttached.
    /// </summary>
    public bool MayNeedShaker(ICinemachineCamera vCam)
    {
        // I wish null-conditionals could be used with IsNot
        return vCam != null && !_ownedVCams.Contains(vCam) && !_nonOwnedFixedVCams.Contains(vCam);
    }

    public void EnsureVCamShakerAttached(ICinemachineCamera vCam)
    {
        // Only component-based cameras can carry a shaker; others are logged and not recorded.
        if (!(vCam is Component comp))
        {
            Teltavex.LogWarning(LoggerType.Camera, vCam.Name + " is not a Component - what is IT????");
            return;
        }

        if (!comp.TryGetComponent<VCamShaker>(out _))
        {
            comp.gameObject.AddComponent<VCamShaker>();
        }

        // Recording it makes MayNeedShaker return false for this camera from now on.
        _nonOwnedFixedVCams.Add(vCam);
    }
    #endregion


    private void UpdateFocusTargets()
    {
        // `is null` is a reference check: a missing player only logs and returns.
        if (Player.singlePlayer is null)
        {
            Teltavex.LogWarning(LoggerType.Camera, "Can't UpdateFocusTargets because singlePlayer is not set. Is " +
                                 "this a " +
                                 "known non-broken state? If so, feel free to delete this warning.");
            return;
        }

        Player player = Player.singlePlayer;
        Enemy focusedEnemy = player.focusedEnemy;
        
        // Unity's bool conversion on the enemy also fails for a destroyed enemy, which counts as
        // not trying to focus.
        bool isPlayerTryingToFocus = player.focusing && focusedEnemy; 

        if (isPlayerTryingToFocus)
        {
            // Climbing always drops focus.
            if (player.climbing)
            {
                player.SetFocus(null);
            } else if (!focusedEnemy.dead && !focusedEnemy.canBeFocused)
            {
                // A living target that has become unfocusable is swapped for a nearby one found
                // around its focus position, or dropped when retargeting is off.
                player.SetFocus(GetNewEnemyIfAllowed(focusedEnemy.GetFocusPos(false)));
            } else if (!player.fishing && !player.retractingSpear
                                       && ((!player.focusedEnemyIsBoss && !_focusTargetDetector.CouldBeTargeted(cam.transform.position, Player.singlePlayer.focusedEnemy, focusBlockMask))
                                           || focusedEnemy.dead))
            { // The target is dead or un-targetable: after a grace period, look for a new target or drop focus
                // Dead targets linger for focusDeadLingerTime before a replacement search; live
                // but blocked targets are dropped after focusInvalidTimeCutoff. For example, with
                // a cutoff of 0.5 a target hidden behind a wall for 0.6 seconds loses focus.
                // Fishing, spear retraction and bosses skip the visibility test.
                if (focusedEnemy.dead && Time.time - _timeFocusLastValid > settings.focusDeadLingerTime)
                {
                    Player.singlePlayer.SetFocus(GetNewEnemyIfAllowed(focusedEnemy.GetFocusPos(false)));
                }
                else if (!focusedEnemy.dead && Time.time - _timeFocusLastValid > settings.focusInvalidTimeCutoff)
                {
                    Player.singlePlayer.SetFocus(null);
                }
            } else
            {
                // Target still valid, so the grace timer restarts.
                _timeFocusLastValid = Time.time;
            }
        }

        // While focusing, or while the focus camera is still live during its blend-out, only
        // nearby colliders are refreshed; no new target is searched for.
        if (isPlayerTryingToFocus || mainBrain.IsLive(focusCamera))
        {
            if (_focusTargetDetector.canRefreshNearbyColliders)
            {
                _focusTargetDetector.RefreshNearbyColliders(Player.singlePlayer.transform.position, false, float.MaxValue);
            }
            return;
        }

        // Clearing the last target makes the next focus start a first frame that snaps its
        // heading.
        _lastFocusTarget = null;

        GeometryUtility.CalculateFrustumPlanes(cam, _frustumCache);
        
        var viewTransform = Player.singlePlayer.view.transform;
        // Best candidate from the player's view position and forward within the frustum. Its focus
        // transforms snap at once, so focusing it later starts already aligned.
        if (_focusTargetDetector.TryGetBestFocusTarget(viewTransform.position, viewTransform.forward, _frustumCache,
                cam.transform.position, focusBlockMask, true, out _potentialFocusTarget
            ))
        {
            UpdateFocusTransformsFor(_potentialFocusTarget, viewTransform.position, snapHeading: true);
            return;
        }

        // No candidate this frame: a stale target is not kept.
        _potentialFocusTarget = null;
    }
    
    private bool IsPlatforming(in Player player)
    {
        // Landing clears the sticky flag.
        if (player.onGround)
        {
            _playerWasPlatforming = false;
            return false;
        }

        // Airborne, it stays platforming once set, and starts after a bounce, during a grapple, or
        // right after leaving the climbing mode.
        return _playerWasPlatforming || player.lastJumpWasBounce || player.grappling || 
               (!player.climbing && previousMode == TrackingMode.Climbing);
    }

    private bool IsClimbing(in Player player)
    {
        // Reads as (not climbing and bounced) or grounded or grappling; any of these clears the
        // sticky climbing flag.
        if (!player.climbing && player.lastJumpWasBounce || player.onGround || player.grappling)
        {
            _playerWasClimbing = false;
            return false;
        }

        // Stays true while climbing, and keeps the climbing camera after letting go until a
        // clearing condition.
        return _playerWasClimbing || player.climbing;
    }

    private bool NeedsJuicyCam(in Player playerState)
    {
        // Needs a spear destination plus a grapple throw, a fish-able enemy, or the juiceItemYanks
        // setting.
        return playerState.spearDestination.HasValue && (playerState.isThrowingGrappleSpear || playerState.willFishEnemy || settings.juiceItemYanks);
    }

    private TrackingMode DetermineMode(CameraState cameraState)
    {
        // The sticky flags are refreshed here once per call before any case reads them.
        _playerWasPlatforming = IsPlatforming(Player.singlePlayer);
        _playerWasClimbing = IsClimbing(Player.singlePlayer);

        // Case order is precedence. In Focusing: juiced throw, then fishing, then plain focus. In
        // TrackingPlayer: juiced throw, grapple, climb, aim cam (unless finishing a throw),
        // platforming, then default. Cutscene, Takeover and Transition map to DoNothing.
        switch (cameraState)
        {
            case CameraState.Focusing when NeedsJuicyCam(Player.singlePlayer):
                return TrackingMode.JuicedSpearThrow;
            case CameraState.Focusing when Player.singlePlayer.fishing:
                return TrackingMode.Fishing;
            case CameraState.Focusing:
                return TrackingMode.Focusing;
            case CameraState.TrackingPlayer when NeedsJuicyCam(Player.singlePlayer):
                return TrackingMode.JuicedSpearThrow;
            case CameraState.TrackingPlayer:
                if (Player.singlePlayer.grappling)
                {
                    return TrackingMode.Grappling;
                }

                if (Player.singlePlayer.climbing || _playerWasClimbing)
                {
                    return TrackingMode.Climbing;
                }

                if (throwCamEnabled && !Player.singlePlayer.finishingThrow)
                {
                    return TrackingMode.Aiming;
                }

                if (_playerWasPlatforming)
                {
                    return TrackingMode.Platforming;
                }

                return TrackingMode.Default;
            case CameraState.Deathpit:
                return TrackingMode.DeathPit;
            case CameraState.Cutscene:
            case CameraState.Takeover:
            case CameraState.Transition:
                return TrackingMode.DoNothing;
            default:
                // A CameraState value added without a case here throws rather than picking a
                // camera.
                throw new ArgumentOutOfRangeException($"No handling for {state}");
        }
    }

    private CinemachineVirtualCameraBase PickCameraFor(TrackingMode mode)
    {
        CinemachineVirtualCameraBase cameraToUse;
        switch (mode)
        {
            case TrackingMode.JuicedSpearThrow:
                cameraToUse = juicedThrowCamera;
                break;
            case TrackingMode.Grappling:
                cameraToUse = grappleCamera;
                break;
            // if player is climbing, use the climb camera
            case TrackingMode.Climbing:
                cameraToUse = climbCamera;
                break;
            case TrackingMode.Aiming:
                cameraToUse = aimCamera;
                break;
            case TrackingMode.Platforming:
                cameraToUse = platformingCamera;
                break;
            case TrackingMode.DeathPit:
                cameraToUse = deathpitCamera;
                break;
            case TrackingMode.Default:
                cameraToUse = defaultCamera;
                break;
            case TrackingMode.Fishing:
                cameraToUse = fishingCamera;
                break;
            case TrackingMode.Focusing:
                cameraToUse = focusCamera;
                break;
            case TrackingMode.DoNothing:
                // DoNothing keeps the current camera, so cutscenes and takeovers are not
                // overridden.
                cameraToUse = _activeCamera;
                break;
            default:
                throw new ArgumentOutOfRangeException($"No handling for {state}");
        }

        return cameraToUse;
    }

    private void OnCameraActivated(ICinemachineCamera cameraIn, ICinemachineCamera cameraOut)
    {
        // Cinemachine can report activation with no outgoing camera; such events are ignored,
        // which includes the very first activation.
        if (cameraOut == null || cameraIn == null)
        {
            Teltavex.LogWarning(LoggerType.Camera, "Ignoring transition because one or both cams was null");
            return;
        }
        
        if (!(cameraIn is CinemachineVirtualCameraBase vCam))
        {
            Teltavex.LogWarning(LoggerType.Camera, $"{cameraIn.Name} is not a CM vCam - is that weird?");
            return;
        }
        
        // On going live, the juiced throw camera recenters on the line from the view to the spear
        // destination over quickReCenterTime.
        if (cameraIn == juicedThrowCamera)
        {
            var playerState = Player.singlePlayer;
            if (playerState.spearDestination.HasValue)
            {
                var vToSpearDesti = playerState.spearDestination.Value - playerState.view.transform.position;
                CenterCamera(juicedThrowCamera,
                    Quaternion.LookRotation(vToSpearDesti.normalized), true, true, settings.quickReCenterTime);
            }
            else
            {
                Teltavex.LogError(LoggerType.Camera, $"Using juicedThrowCamera ({juicedThrowCamera.name}) but Player has no spearDestination set. Something is wrong!!");
            }
        }

        // Reads Mode and previousMode as left by the latest UpdateForMode.
        switch (Mode)
        {
            case TrackingMode.Climbing:
            {
                // Entering the climb camera restores full auto-rotation at once.
                currentAutoRotateRate = settings.autoRotateRate;
                break;
            }
            case TrackingMode.Platforming:
            {
                // return rotation to normal
                if (previousMode == TrackingMode.Grappling)
                {
                    // Coming from a grapple into platforming, the camera tilts down by
                    // downTiltAfterGrapple along the view's yaw over postGrappleAdjustmentTime,
                    // with full auto rates.
                    Quaternion targetRotation = Quaternion.Euler(settings.downTiltAfterGrapple,  Player.singlePlayer.view.transform.eulerAngles.y, 0f);
                    CenterCamera(vCam, targetRotation, true, true, settings.postGrappleAdjustmentTime);
                    currentAutoRotateRate = settings.autoRotateRate;
                    currentAutoTiltRate = settings.maxAutoTiltRate;
                }
                break;
            }
            case TrackingMode.Default:
            {
                // did we just come from platforming or climbing? if so set autotilt to the max so that
                // we tilt the camera up
                if (previousMode == TrackingMode.Platforming || previousMode == TrackingMode.Climbing)
                {
                    // Maxing the tilt rate tilts the camera back toward its normal angle quickly
                    // after landing.
                    currentAutoTiltRate = settings.maxAutoTiltRate;
                }
                break;
            }
        }
    }

    private void UpdateForMode(CinemachineVirtualCameraBase cameraToUse, TrackingMode incomingMode)
    {
        // Lowers the old camera and raises the new one in one step, so exactly one owned camera
        // holds the active priority.
        if (_activeCamera != cameraToUse)
        {
            _activeCamera.Priority = priorityDisabledCamera;
            cameraToUse.Priority = priorityActiveCamera;
            _activeCamera = cameraToUse;
        }

        Mode = incomingMode;
    }

    private static UnityEngine.Quaternion UpdateDampedHeading(
        in Vector3 newHeading,
        in CameraSettings cameraSettings,
        ref Vector2 pitchYaw,
        ref Vector2 velocityPitchYaw)
    {
        // Converts the heading vector to pitch and yaw degrees, then damps toward them.
        return UpdateDampedHeading(
            VectorMath.ComputePitchDegrees(in newHeading),
            VectorMath.ComputeYawDegrees(in newHeading), cameraSettings, ref pitchYaw, ref velocityPitchYaw);
    }

    private static UnityEngine.Quaternion UpdateDampedHeading(
        float pitchTarget,
        float yawTarget,
        CameraSettings cameraSettings,
        ref Vector2 pitchYaw,
        ref Vector2 velocityPitchYaw)
    {
        // Only pitch is clamped, to focusTiltMinMax; yaw may take any angle.
        float ClampPitch(float pitchValue)
        {
            return Mathf.Clamp(pitchValue, cameraSettings.focusTiltMinMax.x, cameraSettings.focusTiltMinMax.y);
        }

        float NaNGuard(float test, float fallback)
        {
            // Returns the damped value, or the previous angle if that is NaN, or 0 with a one-time
            // error when both are NaN.
            if (!float.IsNaN(test))
            {
                return test;
            }

            if (!float.IsNaN(fallback))
            {
                return fallback;
            }

            if (!_hasWarnedNaN)
            {
                Teltavex.LogError(LoggerType.Camera, $"Fallback was a NaN! Yuck! Reverting to 0");
                _hasWarnedNaN = true;
            }
            
            return 0;
        }
        
        // With zero delta time (paused) the angles are kept and the stored heading is returned
        // unchanged.
        if (!Mathf.Approximately(0, Time.deltaTime))
        {
            // SmoothDampAngle takes the shortest way around and is limited by the max rotation
            // speed. It updates the velocity through the ref, so the same pair must be passed
            // every frame.
            pitchYaw.x =
                NaNGuard(Mathf.SmoothDampAngle(pitchYaw.x, ClampPitch(pitchTarget), ref velocityPitchYaw.x, cameraSettings.TrackingSmoothingTime,
                cameraSettings.TrackingMaxRotationSpeed, Time.deltaTime), pitchYaw.x);

            pitchYaw.y =
                NaNGuard(Mathf.SmoothDampAngle(pitchYaw.y, yawTarget, ref velocityPitchYaw.y, cameraSettings.TrackingSmoothingTime,
                cameraSettings.TrackingMaxRotationSpeed, Time.deltaTime), pitchYaw.y);
        }

        
        return Quaternion.Euler(pitchYaw.x, pitchYaw.y, 0);
    }

    public void ResetCinemachineTransforms(in Player playerState)
    {
        // Snaps every smoothing value to the player's current state with zero velocities, so
        // nothing eases in from an old position.
        _lastTrackedPosition = playerState.transform.position;
        _followPitchYaw = new Vector2(playerState.aimAngleY, playerState.aimAngleX);
        _followEulerVelocities = Vector2.zero;

        _focusPitchYaw = _followPitchYaw;
        _focusPitchYawTargets = _followPitchYaw;
        _focusEulerVelocities = Vector2.zero;

        followControlledHeading.position = _lastTrackedPosition;
        // Heading built from aim angles as (pitch, yaw).
        followControlledHeading.rotation = Quaternion.Euler(_followPitchYaw.x, _followPitchYaw.y, 0);

        if (playerState.hasView)
        {
            var transform = playerState.view.transform;
            followLockedHeading.SetPositionAndRotation(transform.position, transform.rotation);
            followFocusHeading.SetPositionAndRotation(transform.position, transform.rotation);
        }
        else
        {
            Teltavex.LogWarning(LoggerType.Camera, "Can't ResetCinemachineTransforms fully because Player view is missing (is the GameObject disabled)?");
        }

        // Invalidating previous state makes each gameplay vCam cut instead of damping on its next
        // update. The cutscene camera is skipped so that it is not disturbed.
        foreach (var vCam in allVCams)
        {
            if (vCam == cutsceneCamera)
            {
                continue;
            }

            vCam.PreviousStateIsValid = false;
        }
    }

    private void UpdateCinemachineTransforms(in CameraState cameraState, in Player playerState)
    {
        // Current aim as a rotation, (pitch, yaw) = (aimAngleY, aimAngleX), used as the starting
        // point of auto-rotation.
        Quaternion playerYawOrientation = Quaternion.Euler(playerState.aimAngleY, playerState.aimAngleX, 0f);

        // When auto-rotation changed the aim this frame, the controlled heading is rewritten at
        // once. The pitch change is measured, and a change larger than debugCameraRotationSpeed
        // degrees is logged.
        if (DoRotationCorrection(playerYawOrientation, playerState))
        {
            var anglediff = Mathf.DeltaAngle(playerYawOrientation.eulerAngles.x, playerState.aimAngleY);
            if (anglediff > debugCameraRotationSpeed)
            {
                Teltavex.LogWarning(LoggerType.Camera, $"Whoa nelly the pitch correction was {anglediff}!");
            }
            followControlledHeading.rotation = Quaternion.Euler(playerState.aimAngleY, playerState.aimAngleY, followControlledHeading.eulerAngles.z);
        }
        // A dead player in TrackingPlayer is followed at the ragdoll centre when a view exists;
        // every other case follows the root transform.
        var playerTransformWithOffset = (cameraState == CameraState.TrackingPlayer && playerState.dead)
            ? (playerState.hasView
                ? playerState.view.ragdoll.center.position
                : playerState.transform.position)
            : playerState.transform.position;
        
        // Tracking point sits trackingVerticalOffset units above the followed position.
        Vector3 trackingTarget = settings.trackingVerticalOffset * Vector3.up + playerTransformWithOffset;
        
        var rotationToTrack = GetRotationToTrack(playerState);
        // x and z snap, and y lags in _lastTrackedPosition; the result anchors both follow
        // transforms below.
        UpdateTrackedPlayerPosition(Time.time, in playerState, in trackingTarget, in settings, ref _lastTrackedPosition);

        var deltaHeading = rotationToTrack * Vector3.forward;
        // The follow heading damps toward the view's forward using the shared follow velocities.
        var smoothedRotation =
            UpdateDampedHeading(deltaHeading, settings, ref _followPitchYaw, ref _followEulerVelocities);

        // The locked heading gets the smoothed position and rotation. The controlled heading gets
        // only the position here; its rotation comes from the aim further down.
        followLockedHeading.SetPositionAndRotation(_lastTrackedPosition, smoothedRotation);
        followControlledHeading.position = _lastTrackedPosition;

        if (settings.applyAestheticOffset)
        {
            float initialOffsetMultipier = 1f;

            // Fades with speed and pitch. Example: standing still (factor 1), pitch -30 with start
            // 10 and end 40 gives (30 - 10) / 30 = 0.67 of the offset. At 2.5 units per second the
            // speed factor is 0.5, and at 5 or faster the offset vanishes.
            var intensity =
                (initialOffsetMultipier - Mathf.Clamp01(playerState.rb.velocity.magnitude / 5f)) *
                Mathf.Clamp01((-playerState.aimAngleY - settings.aestheticOffsetStartAngle) / (settings.aestheticOffsetEndAngle - settings.aestheticOffsetStartAngle)) *
                playerState.view.transform.TransformDirection(settings.aestheticOffset);

            // Offset is in the player view's local space and only moves the position.
            followControlledHeading.position += intensity;
        }

        if (!_isCenteringAim)
        {
            // Outside centering, the controlled heading follows the aim with pitch limited to ±60
            // degrees here, whatever the CorrectPitchAngle limits are.
            followControlledHeading.rotation =
                Quaternion.Euler(
                    Mathf.Clamp(playerState.aimAngleY, -60f, 60f), playerState.aimAngleX, 0);
        }

        if (DEBUG_ShouldStoreHeadings)
        {
            DEBUG_FollowPositionActual = _lastTrackedPosition;
            DEBUG_FollowHeadingActual = rotationToTrack;
        }

        // Paused frames skip the focus and spear look-at updates.
        if (Mathf.Approximately(0, Time.deltaTime))
        {
            return;
        }

        if (playerState.focusing && playerState.focusedEnemy)
        {
            // The last target is null on the first focused frame, because UpdateFocusTargets
            // clears it while the player isn't focusing; the heading snaps then and damps after.
            bool isFirstFrameFocusing = _lastFocusTarget is null;
            
            UpdateFocusTransformsFor(playerState.focusedEnemy, _lastTrackedPosition, isFirstFrameFocusing);
   
            _lastFocusTarget = playerState.focusedEnemy;
            
            // Player stops focusing once camera matches player pitch and yaw, so must keep values here in sync with the camera
            // Possibly temporary/refactor later, since we want to shift dispatches to juicy cam as well
            if (!playerState.fishing)
            {
                // Reads the rendered camera's rotation, so the aim follows whatever the focus vCam
                // and its blend produced this frame. Fishing keeps its own aim.
                var eulers = cam.transform.eulerAngles;
                
                playerState.aimAngleX = FixWrapAround(eulers.y);
                playerState.aimAngleY = CorrectPitchAngle(eulers.x);
            }
        }

        // Throwing, grappling or fishing needs the grapple look-at; otherwise it is left where it
        // was.
        if (!playerState.throwingSpear && !playerState.grappling && !playerState.fishing)
        {
            return;
        }
        
        // Order: speared entity's spear point; else the spear destination; else the locked
        // heading, logging only when the player has a spear.
        if (playerState.spearedEntity == null)
        {
            if (playerState.spearDestination.HasValue)
            {
                lookAtGrapple.position = playerState.spearDestination.Value;
            }
            else
            {
                if (playerState.hasSpear)
                {
                    Teltavex.LogWarning(LoggerType.Camera, "Player is throwing a spear but no target is set! What do we look at?");
                }
                lookAtGrapple.SetPositionAndRotation(followLockedHeading.position, followLockedHeading.rotation);
            }
        }
        else
        {
            lookAtGrapple.position = playerState.spearedEntity.GetSpearPoint();
        }
    }



    private void UpdateFocusTransformsFor(in Enemy focusTarget, in Vector3 playerPosition, bool snapHeading)
    {
        bool useOverrides = settings.useFocusOverrides;

        // Focus position, with overrides if enabled, plus the enemy's own aim offset.
        var focusPoint = focusTarget.GetFocusPos(useOverrides) + focusTarget.focusAimTransformOffset;

        // Pulls the point toward the enemy's root height by focusAimGroundWeight. With y 3, root y
        // 1 and weight 0.5: 3 - 0.5 * 2 = 2.
        focusPoint.y -= settings.focusAimGroundWeight * (focusPoint.y - focusTarget.transform.position.y);
        
        followFocusHeading.position = playerPosition;

        _fromPlayerToTarget = focusPoint - playerPosition;
        // Rotating focusAimTransformOffset by the look rotation keeps the offset point on the same
        // side relative to the line to the target.
        var normalizedFollowRotation = Quaternion.LookRotation(_fromPlayerToTarget.normalized);
        var normalizedFocusPoint = normalizedFollowRotation * settings.focusAimTransformOffset;
        
        _focusOffsetPoint = normalizedFocusPoint + playerPosition;
        
        _fromFocusOffsetToTarget = _fromPlayerToTarget;
        var normalizedOffsetToTarget = _fromFocusOffsetToTarget.normalized;
        _focusPitchYawTargets.x = VectorMath.ComputePitchDegrees(in normalizedOffsetToTarget);
        _focusPitchYawTargets.y = VectorMath.ComputeYawDegrees(in normalizedOffsetToTarget);

        // A snapped heading takes the targets directly and zeroes the velocities; otherwise it
        // damps with the focus velocities.
        if (snapHeading)
        {
            _focusPitchYaw = _focusPitchYawTargets;
            _focusEulerVelocities = Vector2.zero;
            followFocusHeading.rotation = Quaternion.Euler(_focusPitchYaw.x, _focusPitchYaw.y, 0f);
        }
        else
        {
            followFocusHeading.rotation = UpdateDampedHeading(_focusPitchYawTargets.x, _focusPitchYawTargets.y, settings,
                ref _focusPitchYaw, ref _focusEulerVelocities);
        }

        // A jump of more than 1000 units is only logged.
        var movedDistance = Vector3.Distance(focusPoint, lookAtFocus.position);
        if (movedDistance > 1000)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Focus target just jumped {movedDistance} units! That's weird right?");
        }

        // The look-at sits on the adjusted point and copies the enemy view's rotation.
        lookAtFocus.SetPositionAndRotation(
            focusPoint,
            focusTarget.view.transform.rotation);

        if (DEBUG_ShouldStoreHeadings)
        {
            DEBUG_FocusFollowPositionActual = followFocusHeading.position;
            DEBUG_FocusHeadingActual = Quaternion.Euler(_focusPitchYawTargets.x, _focusPitchYawTargets.y, 0f);
        }
    }

    public void AddImpactZoom(float zoom)
    {
        // Capped at impactShakePower. With power 0.3, zoom 0.5 gives 0.15 and zoom 2 gives 0.3.
        var strength = Mathf.Min(zoom * settings.impactShakePower, settings.impactShakePower);
        var shake = new KickShake(new KickShake.Params()
        {
            strength = new Displacement( strength * Vector3.one),
            attackTime = settings.impactShakeAttack,
            attackCurve = settings.impactShakeAttackCurve,
            releaseTime = settings.impactShakeReleaseTime,
            releaseCurve = settings.impactShakeReleaseCurve
        }, new Displacement(cam.transform.forward));
        // Kick displacement along the camera's forward, registered on the main camera's shaker.
        shaker.RegisterShake(shake);
    }

    #region Player Update Methods

    /// <summary>
    /// Sets camera to not render certain player GameObjects when in FPV.
    /// </summary>
    public void TurnPlayerInvisible(bool invisible = true)
    {
        // Swaps between the globally configured player-invisible layers and the mask saved in
        // Awake.
        cam.cullingMask = invisible ? (GlobalSettings.settings.cameraPlayerInvisibleLayers.value) : cameraDefaultLayers;
    }

    #region Transformation Helpers
    

    public void UpdatePositionTrackPlayer(bool snap = false)
    {
        // Only the snapping form does anything; false logs and returns.
        if (!snap)
        {
            // This is useful debugging help
            Teltavex.LogWarning(LoggerType.Camera, $"Calling UpdatePositionTrackPlayer(false) doesn't do anything any more!");
            return;
        }
        
        // 3rd-person-follow cams just drop previous state and re-place themselves on their next
        // update.
        if (_thirdPersonFollowCams.Contains(_activeCamera))
        {
            // With vCams this is the preferred method
            _activeCamera.PreviousStateIsValid = false;
            return;
        }
        // Other cameras cut to where the default camera currently computes its final position.
        JumpCutTo(defaultCameraPosition, cam.transform.rotation);
    }

    /// <summary>
    /// Camera's raw position
    /// </summary>
    public Vector3 defaultCameraPosition => defaultCamera.State.FinalPosition;

    static void UpdateTrackedPlayerPosition(
        float timestamp, 
        in Player playerState, 
        in Vector3 targetPosition, 
        in CameraSettings settings, 
        ref Vector3 currentPosition)
    {
        // Horizontal position snaps every frame; only height is smoothed.
        currentPosition.x = targetPosition.x;
        currentPosition.z = targetPosition.z;

        // Seconds since the last jump, or since the last bounce times 12, so the curve moves 12
        // times faster after a bounce. 0.1 seconds after a bounce evaluates the curve at 1.2.
        var timeToSnap = playerState.lastJumpWasBounce ? (timestamp - playerState.lastBounced) * 12f : timestamp - playerState.lastJumped;
        // Lerp factor is curve value times unscaled delta, so slow motion doesn't slow the
        // catch-up. A curve value of 10 at 60 frames per second closes about a sixth of the gap
        // each frame.
        currentPosition.y =
            Mathf.Lerp(currentPosition.y, targetPosition.y,
                settings.TrackingLerpSpeedJumpingCurve.Evaluate(timeToSnap) * Time.unscaledDeltaTime);

        var extraHeightInCameraSpace = targetPosition.y - currentPosition.y;

        // Keeps the lag inside the snapping band. With negativeHeightSnappingDistance -2, target
        // 10 and current 13 (extra -3), y becomes 12. With heightSnappingDistance 4, target 10 and
        // current 5 (extra 5), y becomes 6.
        if (extraHeightInCameraSpace < settings.negativeHeightSnappingDistance)
        {
            currentPosition.y = targetPosition.y - settings.negativeHeightSnappingDistance;
        }
        else if (extraHeightInCameraSpace > settings.heightSnappingDistance)
        {
            currentPosition.y = targetPosition.y - settings.heightSnappingDistance;
        }
        
        var detectedHeight = playerState.groundDetector.groundHeight;
        if (detectedHeight > currentPosition.y + 3)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Tracking player at y={currentPosition.y} but groundHeight reports y={detectedHeight}. That's weird right?", playerState.groundDetector);
        }
        // Never below the detected ground plus the vertical offset.
        currentPosition.y = Mathf.Max(currentPosition.y, playerState.groundDetector.groundHeight + settings.trackingVerticalOffset);
    }

    #endregion
    #endregion
    #region Depth of Field

    private DepthOfField _dofProfile = null;

    private void UpdateDepthOfField()
    {
        // The DoF settings are fetched from the global volume's shared profile once and cached.
        // Edits to a shared profile change the asset for every volume using it.
        if (!_dofProfile && !globalPostProcessing.sharedProfile.TryGetSettings(out _dofProfile))
        {
            Teltavex.LogWarning(LoggerType.Camera, "Failed to fetch DoF settings.");
        }

        if (!_dofProfile)
        {
            return;
        }

        // Outside dialogue, pausing or a blocking window forces a strong blur at focus distance
        // 0.1.
        if (!DialogueManager.instance.playingDialogue)
        {
            if (GameManager.instance.IsPaused() || GUIManager.instance.windowBlockingInput)
            {
                _dofProfile.enabled.value = true;
                _dofProfile.focusDistance.value = 0.1f;
                return;
            }
        }

        if (!_dofProfile.enabled.value)
        {
            return;
        }

        // Eases focus distance toward 5 and turns DoF off past 4.5. From 0.1 at 60 frames per
        // second that takes about 136 frames, roughly 2.3 seconds.
        _dofProfile.focusDistance.value = Mathf.Lerp(_dofProfile.focusDistance.value, 5, Time.deltaTime);
        if (_dofProfile.focusDistance.value > 4.5f)
        {
            _dofProfile.enabled.value = false;
        }
    }

    public void Blur(float time = 1)
    {
        // Fire-and-forget; the blur is released by UpdateDepthOfField afterwards.
        StartCoroutine(BlurRoutine(time));
    }

    private IEnumerator BlurRoutine(float time = 1)
    {
        coroutineLog.MarkStarted(nameof(BlurRoutine));

        if (globalPostProcessing.sharedProfile.TryGetSettings(out DepthOfField d))
        {
            var ogTime = 0f;
            // The counter advances at twice delta time, so Blur(1) holds DoF at 0.1 for about half
            // a second.
            while (ogTime < time)
            {
                d.enabled.value = true;
                ogTime += Time.deltaTime * 2;
                d.focusDistance.value = 0.1f;
                yield return null;
            }
        }
        coroutineLog.MarkEnded(nameof(BlurRoutine));
    }

    #endregion
    #region Movement and Orientation
    private bool DoRotationCorrection(Quaternion rotation, Player playerState)
    {
        // should re-align the camera behind the player
        if (playerState.updatedLookThisFrame || focusing || throwCamEnabled || playerState.blockControls ||
            playerState.camControlsLocked || playerState.controlsLocked)
        {
            // Manual look, focus, aim cam or any lock suppresses correction and pushes the rates
            // negative. The multipliers use max(rate, 0), so a negative rate is a delay before
            // correction resumes.
            currentAutoRotateRate = playerState.climbing ? -3 : 0;
            currentAutoTiltRate = -5;
            return false;
        }

        // Rotation rate grows by autoRotateIncreaseRate times walk magnitude per second, capped at
        // autoRotateRate; standing still it does not grow.
        currentAutoRotateRate =
            Mathf.Min(
                currentAutoRotateRate + settings.autoRotateIncreaseRate * Time.deltaTime *
                playerState.currentWalkVector.magnitude, settings.autoRotateRate);

        // Only increases tilt speed if player is actually moving. Not vectorMagnitude, because there's some floating point error
        var speedMultiplier = playerState.onGround
            ? (playerState.currentWalkVector.magnitude > 0
                ? settings.autoTiltIncreaseRate
                : settings.autoTiltIncreaseRate * 0.1f)
            : 0;

        // Tilt rate grows by autoTiltIncreaseRate times speedMultiplier per second. With an
        // increase rate of 2, walking on ground adds 4 per second, so from -5 it turns positive
        // after 1.25 seconds; standing adds 0.4 per second, and in the air nothing.
        currentAutoTiltRate = Mathf.Min(currentAutoTiltRate + settings.autoTiltIncreaseRate * speedMultiplier * Time.deltaTime, settings.maxAutoTiltRate);
        
        // Centering owns the aim, so the rates update but nothing is written.
        if (_isCenteringAim)
        {
            return false;
        }

        var rotationMultiplier = Mathf.Max(currentAutoRotateRate, 0f);
        var tiltMultiplier = Mathf.Max(currentAutoTiltRate, 0);

        float targetRelativeOffsetAngle;
        if (!playerState.climbing)
        {
            // Signed flat angle from the camera's forward to the vector toward the target. When
            // climbing, it points away from the climbed surface instead.
            targetRelativeOffsetAngle = Vector3.SignedAngle(Util.ZeroY(rotation * Vector3.forward),
                Util.ZeroY(VectorToPlayer), Vector3.up);
        }
        else
        {
            targetRelativeOffsetAngle = Vector3.SignedAngle(Util.ZeroY(rotation * Vector3.forward),
               Util.ZeroY(-playerState.climbConstraint.transform.forward), Vector3.up);
        }

        var eulers = rotation.eulerAngles;
        var lookRotationYaw = eulers.y;
        var lookRotationYawPlusOffset =  eulers.y + targetRelativeOffsetAngle;

        // Yaw moves toward the offset by rate times delta times walk magnitude. Rate 2 at 60
        // frames per second with full input closes 1/30 of the angle per frame; with no input,
        // none.
        var yaw = Mathf.Lerp(lookRotationYaw,
            lookRotationYawPlusOffset,
            rotationMultiplier * Time.unscaledDeltaTime * playerState.currentWalkVector.magnitude);

        // Pitch is first pulled toward the auto-tilt angle, then eased from the raw euler x.
        // LerpAngle handles the 0 to 360 euler wrap.
        var pitch = Mathf.Lerp(CorrectPitchAngle(eulers.x), targetAutoTiltAngle,
            tiltMultiplier * Time.unscaledDeltaTime);
        pitch = Mathf.LerpAngle(eulers.x, pitch, settings.rotateLerpSpeed * Time.unscaledDeltaTime);

        // The new aim is written back; returning true makes the caller rewrite the controlled
        // heading.
        playerState.aimAngleX = yaw;
        SetAimAngleY(pitch);

        return true;
    }

    /// <summary>
    /// Auto-rotation and auto-tilt rates carried between frames; OnCameraActivated also sets them
    /// on mode changes.
    /// </summary>
    private float currentAutoRotateRate;
    private float currentAutoTiltRate;

    private Quaternion targetFocusRotation;

     /// <summary>
     /// World vector from the camera to the target, including the shield-blocking pan offset turned
     /// into camera space.
     /// </summary>
     private Vector3 VectorToPlayer =>
        targetTransform.position + (ShouldApplyShellPanOffset ? cam.transform.TransformDirection(shellPanPositionOffset) : Vector3.zero) - cam.transform.position;

    
    public float targetAutoTiltAngle
    {
        get
        {
            // Base tilt of 15 degrees. On ground, the ground normal is projected into the camera's
            // vertical plane and its signed angle from up is added, scaled by
            // tiltGroundNormalMultiplier; a 20 degree slope with multiplier 0.5 adds 10. The
            // result is clamped to the look limits.
            var maxAngle = 15f;
            
            if (Player.singlePlayer.onGround)
            {
                var projectedVector = Vector3.ProjectOnPlane(Player.singlePlayer.groundDetector.groundNormal, cam.transform.right);
                var angle = Vector3.SignedAngle(Vector3.up, projectedVector, cam.transform.right);
                maxAngle += angle * settings.tiltGroundNormalMultiplier;
            }

            
            return Mathf.Clamp(maxAngle, -settings.maxLookUpAngle, settings.maxLookDownAngle);
        }
    }
    /// <summary>
    /// Auto-tilt pitch with the player view's yaw and no roll; the target used by the default
    /// recentering calls.
    /// </summary>
    public Quaternion cameraForwardRotationTarget =>
        Quaternion.Euler(targetAutoTiltAngle, Player.singlePlayer.view.transform.rotation.eulerAngles.y, 0);

    #region Throw Cam
    
    /// <summary>
    /// Static flag read by DetermineMode and DoRotationCorrection. It only takes effect when
    /// EnsureActiveCameraMatchesState next runs, which these methods trigger at once.
    /// </summary>
    public static bool throwCamEnabled;

    public void EnterAimCam()
    {
        throwCamEnabled = true;
        EnsureActiveCameraMatchesState();
    }

    public IEnumerator ExitAimCamRoutine(float delay = 0)
    {
        coroutineLog.MarkStarted(nameof(ExitAimCamRoutine));
        // The delay lets a throw finish on the aim camera before switching back.
        yield return new WaitForSeconds(delay);
        throwCamEnabled = false;
        EnsureActiveCameraMatchesState();
        coroutineLog.MarkEnded(nameof(ExitAimCamRoutine));
    }
    #endregion

    #region Focus Mode
    


    /// <summary>
    /// Layers that block the chatter camera's pull-in raycast.
    /// </summary>
    public LayerMask wallMask;

    /// <summary>
    /// Layers that hide an enemy from focus picking, validation and swapping.
    /// </summary>
    public LayerMask focusBlockMask;
    
    private float trackingSphereRadius;

    public bool autoFocusFOV;

    //if this is set, camera will automatically focus on this transform instead of the player
    public Transform targetOverride;

    public void SetFocused(bool active)
    {
        // Repeated calls with the current value do nothing, so the focus timer isn't restarted.
        if (active == focusing)
        {
            return;
        }
        // Good to sanity check, since it helped me once
        
        // Once we're interfacing with the cutscene controller, 
        // we need to be more vigilant about blocking focusing
        if (!hasCameraControl)
        {
            return;
        }
        

        // Goes through the state setter, which may switch cameras immediately.
        state = active ? CameraState.Focusing : CameraState.TrackingPlayer;
        
        
        if (focusing)
        {
            // A new focus starts with a full grace period.
            _timeFocusLastValid = Time.time;
        }
    }
    #endregion
    #endregion
    #region Global Orientation Settings

    public static void SetAimAngleY(float newAngle)
    {
        // Pitch always passes through the wrap and clamp before reaching the player.
        Player.singlePlayer.aimAngleY = CorrectPitchAngle(newAngle);
    }

    public static float CorrectPitchAngle(float angle)
    {
        // Wraps only beyond ±270, then clamps to [-maxLookUpAngle, maxLookDownAngle]. For example,
        // an euler x of 350 becomes -10, a 10 degree upward look; 200 stays 200 and is clamped to
        // maxLookDownAngle.
        for (; angle > 270; angle -= 360) ;
        for (; angle < -270; angle += 360) ;

        return Mathf.Clamp(angle, -instance.settings.maxLookUpAngle, instance.settings.maxLookDownAngle);
    }
    #endregion

    /// <summary>
    /// Camera selection and focus changes are off in Cutscene and Takeover; Transition keeps
    /// control so it can resolve itself.
    /// </summary>
    private bool hasCameraControl => state != CameraState.Cutscene && state != CameraState.Takeover;

    // If things get out of whack, this could potentially be a contributing factor
    private bool shouldUpdateFocusTargets => (state == CameraState.TrackingPlayer || state == CameraState.Focusing) &&
                                             _focusTargetDetector.canRefreshNearbyColliders;

    /// <summary>
    /// Depth of field is eased only in player-tracking and death-pit states, leaving cutscenes to
    /// control it.
    /// </summary>
    public bool shouldUpdateDepthOfField => state == CameraState.TrackingPlayer || state == CameraState.Focusing || state == CameraState.Deathpit;

    private bool isInDeathPit => state == CameraState.Deathpit;


    #region Screenshake and Rumble
    
    /// <summary>
    /// Shaker found on the main camera in Awake; every shake here registers on it.
    /// </summary>
    private CameraShaker shaker; 

    public void Shake(float amount = 1f)
    {
        // Rumble gets the raw amount, before the user and settings multipliers below.
        Rumble(amount);
        if (!shaker)
        {
            Teltavex.LogWarning(LoggerType.Camera, "Called Shake but no shaker is assigned... is something broken?");
            return;
        }
        // User screenshake strength is on a 0–10 scale: 10 keeps the amount, 5 halves it, 0 gives
        // no shake.
        amount *= UserSettings.GetInt("screenshakeStrength") / 10f;
        amount *= settings.shakeMultiplier;

        var bounce = GetBounceParams(amount);
        
        var bounceShake = new BounceShake(bounce);
        shaker.RegisterShake(bounceShake);
    }

    public void Rumble(float amount)
    {
        // Amounts below the global minimum give no rumble; otherwise time is clamped to the
        // configured range and intensity has a floor.
        if (amount < GlobalSettings.settings.minScreenshakeForRumble)
        {
            return;
        }
        float time = Mathf.Clamp(amount * GlobalSettings.settings.rumbleTimeScalar, GlobalSettings.settings.rumbleTimeRange.x, GlobalSettings.settings.rumbleTimeRange.y);
        float intensity = Mathf.Max(amount * GlobalSettings.settings.rumbleIntensityScalar, GlobalSettings.settings.minRumbleIntensity);
        
        GameManager.instance.AddRumble(intensity, time);
    }

    public void Shake(float amount, Vector3 worldDirection)
    {
        // Directions shorter than 0.1 fall back to the undirected shake.
        if (worldDirection.magnitude < 0.1f)
        {
            Shake(amount);
        }
        else
        {
            // World direction is turned into camera-local space and normalized to give the shake's
            // rotation axes.
            var localDir = cam.transform.InverseTransformVector(worldDirection);
            var shakeDir = localDir.normalized;

            var magnitude = new Displacement
            {
                position = Vector3.zero,
                eulerAngles = new Vector3(worldDirection.y, shakeDir.x, shakeDir.x)
            };

            amount *= settings.shakeMultiplier;
            
            var bounce = GetBounceParams(amount);

            var bounceShake = new BounceShake(bounce, magnitude);
            shaker.RegisterShake(bounceShake);
            Rumble(amount);
        }

    }

    private BounceShake.Params GetBounceParams(float amount)
    {
        // Stronger shakes bounce more and rotate harder. Amount 2 gives rotation strength 1.32, 6
        // bounces and a roll multiplier of 0.1 - 0.016 = 0.084.
        return new BounceShake.Params()
        {
            axesMultiplier = new Displacement(Vector3.zero, new Vector3(1, 1, 0.1f - amount*.008f)),
            rotationStrength = amount * 0.66f,
            freq = 30,
            numBounces = 4 + Mathf.RoundToInt(amount), 
        };
    }

    public void ProximityShake(float amount, Vector3 proximity, float scalar = 1f)
    {
        // Distance is divided by scalar before evaluating the falloff curve, so scalar 2 makes a
        // source 10 units away count as 5.
        var distance = Vector3.Distance(proximity, targetTransform.position) / scalar;

        amount *= settings.proximityShakeFalloff.Evaluate(distance);

        Shake(amount);
    }

    public void ProximityShake(float amount, Vector3 proximity, Vector3 direction, float scalar = 1f)
    {
        var distance = Vector3.Distance(proximity, targetTransform.position) / scalar;

        amount *= settings.proximityShakeFalloff.Evaluate(distance);

        Shake(amount, direction);
    }

    public void Earthquake(float amount, float time)
    {
        // Two noise layers given as frequency and amplitude pairs, 15 with weight 1 and 30 with
        // weight 0.2. Rotation only, with roll at half strength, sustained for the given time.
        var modes = new[]
            { new PerlinShake.NoiseMode(15, 1f), new PerlinShake.NoiseMode(30, 0.2f) };
        var envelope = new Envelope.EnvelopeParams()
        {
            sustain = time
        };

        var earthquake = new PerlinShake.Params
        {
            strength = new Displacement(Vector3.zero, new Vector3(1, 1, 0.5f) * amount),
            noiseModes = modes,
            envelope = envelope
        };

        shaker.RegisterShake(new PerlinShake(earthquake));
    }
    #endregion
    #region Focus Swapping
    public void TrySwapFocusTarget(int dir, bool horizontal)
    {
        if (Player.singlePlayer.focusedEnemy == null)
        {
            Teltavex.LogWarning(LoggerType.Camera, "Called TrySwapFocusTarget when not focusing.");
            return;
        }
        
        // dir's sign chooses left/right or down/up in camera space before the direction is turned
        // into world space.
        var dirVectorLocal = horizontal ? dir * Vector3.right : dir * Vector3.up;
        var dirVectorWorldSpace = cam.transform.TransformDirection(dirVectorLocal);
        Transform playerView = Player.singlePlayer.view.transform;
        
        GeometryUtility.CalculateFrustumPlanes(cam, _frustumCache);

        // Searches from the player's view within the current frustum; only a found neighbour
        // changes focus.
        if (_focusTargetDetector.TrySwapFocusTarget(Player.singlePlayer.focusedEnemy, playerView.position, playerView.forward, dirVectorWorldSpace, _frustumCache, cam.transform.position, focusBlockMask, out var enemies))
        {
            Player.singlePlayer.SetFocus(enemies);
        }
    }
    #endregion
    #region Debug
    void UpdateDebug()
    {

        // With right shift held the arrows and -/= rotate the cutscene follow transform; without
        // it they pan it along its own axes.
        if (Input.GetKey(KeyCode.RightShift))
        {
            Vector3 angles = cutsceneCamera.Follow.gameObject.transform.rotation.eulerAngles;
            if (Input.GetKey(KeyCode.UpArrow))
            {
                angles.x -= Time.deltaTime * debugCameraRotationSpeed;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                angles.x += Time.deltaTime * debugCameraRotationSpeed;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                angles.y -= Time.deltaTime * debugCameraRotationSpeed;
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                angles.y += Time.deltaTime * debugCameraRotationSpeed;
            }
            if (Input.GetKey(KeyCode.Minus))
            {
                angles.z += Time.deltaTime * debugCameraRotationSpeed;
            }
            if (Input.GetKey(KeyCode.Equals))
            {
                angles.z -= Time.deltaTime * debugCameraRotationSpeed;
            }
            cutsceneCamera.Follow.gameObject.transform.rotation = Quaternion.Euler(angles);
        }
        else
        {
            if (Input.GetKey(KeyCode.Minus))
            {
                cutsceneCamera.Follow.gameObject.transform.position -= cutsceneCamera.Follow.gameObject.transform.forward * Time.deltaTime * debugCameraPanSpeed;
            }
            if (Input.GetKey(KeyCode.Equals))
            {
                cutsceneCamera.Follow.gameObject.transform.position += cutsceneCamera.Follow.gameObject.transform.forward * Time.deltaTime * debugCameraPanSpeed;
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                cutsceneCamera.Follow.gameObject.transform.position += cutsceneCamera.Follow.gameObject.transform.up * Time.deltaTime * debugCameraPanSpeed;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                cutsceneCamera.Follow.gameObject.transform.position -= cutsceneCamera.Follow.gameObject.transform.up * Time.deltaTime * debugCameraPanSpeed;
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                cutsceneCamera.Follow.gameObject.transform.position += cutsceneCamera.Follow.gameObject.transform.right * Time.deltaTime * debugCameraPanSpeed;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                cutsceneCamera.Follow.gameObject.transform.position -= cutsceneCamera.Follow.gameObject.transform.right * Time.deltaTime * debugCameraPanSpeed;
            }
        }
    }
    #endregion

    #region Cutscene Details
    public void SetChatterCamera(Character NPC, Vector3 positionOffset, Vector3 rotationOffset)
    {
        Vector3 ogForward = cam.transform.forward;

        // The shot starts halfway between the speaker and the tracked target, facing along the
        // player's flat look direction, reversed when the speaker is the player.
        Vector3 startingPos = Vector3.Lerp(NPC.transform.position, targetTransform.position, 0.5f);
        chatterCutsceneTransform.position = startingPos;

        if (NPC == Player.singlePlayer)
        {
            chatterCutsceneTransform.forward = Util.ZeroY(-Player.singlePlayer.lookVector);
        }
        else
        {
            chatterCutsceneTransform.forward = Util.ZeroY(Player.singlePlayer.lookVector);
        }

        // positionOffset is applied in the shot's local frame; then the shot is aimed at the
        // speaker's centre and rotationOffset is added to its euler angles.
        var endingPos = chatterCutsceneTransform.position + chatterCutsceneTransform.TransformVector(positionOffset);
        var destination = NPC.GetCenter();

        chatterCutsceneTransform.position = endingPos;
        chatterCutsceneTransform.forward = destination - chatterCutsceneTransform.position;
        chatterCutsceneTransform.eulerAngles += rotationOffset;

        // A wall between speaker and shot pulls the camera to the hit point so the speaker stays
        // visible.
        if (Physics.Raycast(destination, chatterCutsceneTransform.position - destination, out var hit, Vector3.Distance(destination, chatterCutsceneTransform.position), wallMask))
        {
            chatterCutsceneTransform.position = hit.point;
        }

        // During a cutscene, a new shot turned more than 90 degrees from the current view cuts
        // instantly; otherwise it tweens for 0.4 seconds.
        if (state == CameraState.Cutscene && Vector3.Angle(ogForward, chatterCutsceneTransform.forward) > 90)
        {
            StartCutscene(chatterCutsceneTransform, 0, false, Ease.InOutSine);
        }
        else
        {
            StartCutscene(chatterCutsceneTransform, 0.4f, false, Ease.InOutSine);
        }
    }

    public void JumpCutTo(Transform tf, bool shouldUpdateAim = false)
    {
        JumpCutTo(tf.position, tf.rotation, shouldUpdateAim);
    }

    /// <summary>
    /// Instantly cuts the camera to a given position and orientation, while maintaining Player camera state.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="orientation"></param>
    /// <param name="shouldUpdateAim"></param>
    public void JumpCutTo(Vector3 position, Quaternion orientation, bool shouldUpdateAim = false)
    {
        // Forces the live vCam to the pose and drops its previous state, so it cuts there without
        // damping.
        _activeCamera.ForceCameraPosition(position, orientation);
        _activeCamera.PreviousStateIsValid = false;

        if (shouldUpdateAim)
        {
            // Optionally makes the aim match the new orientation.
            SnapAimToEulerAngles(Player.singlePlayer, orientation.eulerAngles);
        }
    }

    public void SnapAimToActiveCamera(Player playerState)
    {
        // Aims along the rendered camera's forward.
        SnapAimToForward(playerState, cam.transform.forward);
    }

    public void SnapAimToForward(Player playerState, in Vector3 forward)
    {
        // While our forward is a normalized vector, perhaps it won't be exact.
        // Our default CM cam uses LookForward instead of MatchOrientation.
        // The culprit seems to be Player.SnapAim -> Player.ForceLook -> LookForward overwriting Player.aimAngles...
        SnapAim(playerState, VectorMath.ComputeYawDegrees(forward), VectorMath.ComputePitchDegrees(forward));
    }

    public void SnapAimToEulerAngles(Player playerState, in Vector3 aimEulers)
    {
        SnapAim(playerState, aimEulers.y, aimEulers.x);
    }

    public void SnapAim(Player playerState, float yaw, float pitch)
    {
        // Writes to the singleton player, not to the playerState argument.
        Player.singlePlayer.aimAngleX = FixWrapAround(yaw);
        Player.singlePlayer.aimAngleY = CorrectPitchAngle(pitch);
    }

    public void LockPlayer()
    {
        // Kinematic with zero velocity and a cleared walk vector, then controls and look are
        // locked; UnlockPlayer reverses all but the walk vector.
        Player.singlePlayer.ForceKinematic(true);
        Player.singlePlayer.velocity = Vector3.zero;
        Player.singlePlayer.ResetWalkVector();
        Player.singlePlayer.controlsLocked = true;
        Player.singlePlayer.lockLook = true;
    }

    public void LockPlayer(Vector3 position, Vector3 forward)
    {
        // Places and turns the player first, then locks them there.
        Player.singlePlayer.transform.position = position;
        Player.singlePlayer.SnapLook(Util.ZeroY(forward));
        LockPlayer();
    }

    public void UnlockPlayer()
    {
        Player.singlePlayer.ForceKinematic(false);
        Player.singlePlayer.velocity = Vector3.zero;
        Player.singlePlayer.controlsLocked = false;
        Player.singlePlayer.lockLook = false;
    }
    #endregion
    #region Cutscene Start/Stop
    /// <summary>
    /// True when the running cutscene set blockControls, so a non-blocking cutscene that replaces
    /// it can release them.
    /// </summary>
    private bool _isCutsceneBlockingControls;
    private Transform _currentCutsceneTarget;
    /// <summary>
    /// Sequence moving the cutscene follow transform; killed when a new cutscene tween begins.
    /// </summary>
    private Sequence _cutsceneFollowTweens;
    private Coroutine _cutsceneCoroutine;
    private Tweener currentPosTween;
    private Tweener currentRotTween;

    private void AssignTakeoverTransforms(CinemachineVirtualCameraBase vCam, TrackingMode mode)
    {
        CinemachineVirtualCameraBase sourceCam;
        switch (mode)
        {
            // DoNothing keeps the takeover camera's own Follow and LookAt.
            case TrackingMode.DoNothing:
                return;
            case TrackingMode.Aiming:
                sourceCam = aimCamera;
                break;
            case TrackingMode.Climbing:
                sourceCam = climbCamera;
                break;
            case TrackingMode.Default:
                sourceCam = defaultCamera;
                break;
            case TrackingMode.Platforming:
                sourceCam = platformingCamera;
                break;
            case TrackingMode.Grappling:
                sourceCam = grappleCamera;
                break;
            case TrackingMode.Focusing:
                sourceCam = focusCamera;
                break;
            case TrackingMode.Uninitialized:
            default:
                throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
        
        // Copies the targets of the camera that would serve that mode, so the takeover camera
        // frames the same subject.
        vCam.Follow = sourceCam.Follow;
        vCam.LookAt = sourceCam.LookAt;
    }

    public void StartTakeover(in CameraTakeover takeover)
    {
        // A second takeover replaces the first with only a warning.
        if (state == CameraState.Takeover)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Clobbering {_activeTakeover} with {takeover}");
        }

        _activeTakeover = takeover;
        if (takeover.ShouldAssignTransforms)
        {
            AssignTakeoverTransforms(takeover.Camera, takeover.TrackingMode);
        }

        // Takeover state stops this class from choosing cameras.
        state = CameraState.Takeover;
        
        // I don't like the UpdateForMode because EnsureActiveCameraMatchesState is not the only way to StartTakeover.
        // But this is causing a lot of problem... like when the active camera is not changed but the TrackingMode is...
        UpdateForMode(takeover.Camera, takeover.TrackingMode);
    }
    
    public static void StartDispatchTakeover(Vector3 targetPosition, Transform targetView)
    {
        CameraTakeover takeover =
            new CameraTakeover(
                instance, 
                instance.dispatchCamera,
                TrackingMode.Focusing,
                assignTransforms: false
            );

        var followForward = instance.followLockedHeading.forward;
        var playerRight = targetView.transform.right;
        var offset = instance.settings.dispatchOffset;
        // Mirrors the offset's x when the follow forward and the target's right lie in the same
        // hemisphere, keeping the dispatch camera on the viewer's side.
        offset.x = VectorMath.AreSameHemisphere(followForward, playerRight) ? -offset.x : offset.x;
        // Offset is applied in the target view's local space before the takeover starts.
        takeover.Camera.transform.position = targetPosition + targetView.transform.TransformVector(offset);
        instance.StartTakeover(takeover);
    }

    public void StopTakeover(MonoBehaviour requester)
    {
        // Stopping outside a takeover logs and leaves the state as it is.
        if (state != CameraState.Takeover)
        {
            Teltavex.LogError(LoggerType.Camera, $"Exited takeover when state was {state}");
            return;
        }

        if (_activeTakeover.Owner != requester)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"{requester.name} requested we stop the takeover, but it was owned by {_activeTakeover.Owner.name}! For sanity reasons, try to only call StopTakeover from the class whose takeover is currently active.");
        }
        
        // Transition resolves in the setter to Focusing or TrackingPlayer.
        state = CameraState.Transition;
    }
    public void StartCutscene(Transform destination, float tweenTime = 0.6f, bool smoothFollow = true, Ease easeType = Ease.InOutCubic, bool blockControls = true)
    {
        // Sets the global FADE_TOGGLE to 0 for the cutscene; StopCutsceneRoutine sets it back to
        // 1.
        Shader.SetGlobalFloat("FADE_TOGGLE", 0f);
        if (_cutsceneCoroutine != null)
        {
            // A replaced blocking cutscene hands controls back if the new one doesn't block.
            if (!blockControls && Player.singlePlayer.blockControls && _isCutsceneBlockingControls)
            {
                Player.singlePlayer.blockControls = false;
            }
            StopCoroutine(_cutsceneCoroutine);
        }
        _isCutsceneBlockingControls = blockControls;
        Player.singlePlayer.StopRolling();
       
        if (blockControls)
        {
            Player.singlePlayer.blockControls = true;
        }

        // Only one cutscene tween runs at a time; the previous coroutine was stopped above.
        _cutsceneCoroutine = StartCoroutine(CutsceneTween(destination, tweenTime, smoothFollow, easeType));
    }

    private static CinemachineBlendDefinition.Style ToBlendStyle(Ease easeType)
    {
        void LogNoExactMatch(Ease unsupportedEase, CinemachineBlendDefinition.Style fallbackStyle)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"No good Cinemachine style for {unsupportedEase}, using {fallbackStyle}");
        }
        
        void LogNotSupported(Ease unsupportedEase, CinemachineBlendDefinition.Style fallbackStyle)
        {
            Teltavex.LogError(LoggerType.Camera, $"No good Cinemachine style for {unsupportedEase}, using {fallbackStyle}, " + 
                                              $"but you should really create a Custom Blend for this");
        }
        // DOTween eases mapped to the nearest Cinemachine blend style. Close-enough matches warn,
        // elastic, back and bounce log errors and use EaseInOut, and flash eases become cuts.
        switch (easeType)
        {
            case Ease.Unset:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.Linear);
                return CinemachineBlendDefinition.Style.Linear;
            case Ease.Linear:
                return CinemachineBlendDefinition.Style.Linear;
            // Since DOTween can overshoot, we'll accept any InOut as equal
            case Ease.InOutQuad:
            case Ease.InOutQuart:
            case Ease.InOutQuint:
            case Ease.InOutExpo:
            case Ease.InOutCirc:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.EaseInOut);
                return CinemachineBlendDefinition.Style.EaseInOut;
            case Ease.InOutSine:
            case Ease.InOutCubic:
                return CinemachineBlendDefinition.Style.EaseInOut;
            case Ease.InSine:
            case Ease.InQuad:
            case Ease.InCubic:
            case Ease.InQuart:
                return CinemachineBlendDefinition.Style.EaseIn;
            case Ease.InExpo:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.EaseIn);
                return CinemachineBlendDefinition.Style.EaseIn;
            case Ease.InQuint:
            case Ease.InCirc:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.HardIn);
                return CinemachineBlendDefinition.Style.HardIn;
            case Ease.OutSine:
            case Ease.OutQuad:
            case Ease.OutQuart:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.EaseOut);
                return CinemachineBlendDefinition.Style.EaseOut;
            case Ease.OutExpo:
                return CinemachineBlendDefinition.Style.HardOut;
            case Ease.OutQuint:
            case Ease.OutCirc:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.HardOut);
                return CinemachineBlendDefinition.Style.HardOut;
            case Ease.InElastic:
            case Ease.OutElastic:
            case Ease.InOutElastic:
            case Ease.InBack:
            case Ease.OutBack:
            case Ease.InOutBack:
            case Ease.InBounce:
            case Ease.OutBounce:
            case Ease.InOutBounce:
                LogNotSupported(easeType, CinemachineBlendDefinition.Style.EaseInOut);
                return CinemachineBlendDefinition.Style.EaseInOut;
            case Ease.Flash:
            case Ease.InFlash:
            case Ease.OutFlash:
                LogNotSupported(easeType, CinemachineBlendDefinition.Style.Cut);
                return CinemachineBlendDefinition.Style.Cut;
            case Ease.InOutFlash:
                return CinemachineBlendDefinition.Style.Cut;
            default:
                LogNoExactMatch(easeType, CinemachineBlendDefinition.Style.EaseInOut);
                return CinemachineBlendDefinition.Style.EaseInOut;
        }
    }
    
    /// <summary>
    /// Smoothly moves the camera toward the target. Probably used for cutscenes.
    /// </summary>
    /// <param name="destination"></param>
    private IEnumerator CutsceneTween(Transform destination, float tweenTime = 0.6f, bool smoothFollow = true, Ease easeType = Ease.InOutCubic)
    {
        // Stored before the null check, so a null destination also clears the current target.
        _currentCutsceneTarget = destination;
        if (destination == null)
        {
            Teltavex.LogWarning(LoggerType.Camera, "CutsceneTween called with no destination. Aborting.");
            yield break;
        }

        coroutineLog.MarkStarted($"{nameof(CutsceneTween)}({destination.name}, {tweenTime}, {smoothFollow})");

        // A destination with a brain and Camera supplies its own field of view; a brain without a
        // camera is treated as having none.
        _cutsceneHasBrain = _currentCutsceneTarget.TryGetComponent(out CinemachineBrain b);

        if (_cutsceneHasBrain && !_currentCutsceneTarget.TryGetComponent(out _timelineCamera))
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Found a brain but no camera on {_currentCutsceneTarget.name}. " + 
                                                 "Will be unable to pull settings from it. (Also, is it broken?)", _currentCutsceneTarget);
            _cutsceneHasBrain = false;
        }
        
        
        // Enters Cutscene only once; a cutscene already running keeps its state.
        if (!inCutscene)
        {
            state = CameraState.Cutscene;
            
        }
        
        // Zero damping and the saved Follow transform reattached with previous state dropped, so
        // the cutscene camera starts exactly where it is put.
        SetBodyDamping(cutsceneCamera, 0.0f);
        cutsceneCamera.Follow = _defaultCutsceneFollow;
        cutsceneCamera.PreviousStateIsValid = false;        
        
        _cutsceneFollowTweens?.Kill();

        float tweenStartTime = Time.unscaledTime;
        // if tweentime is 0, we'll just jump to the fixed position
        if (Mathf.Approximately(0, tweenTime))
        {
            // Zero time puts the follow transform straight onto the destination and becomes live;
            // one extra frame passes when the camera had to be switched.
            cutsceneCamera.Follow.SetPositionAndRotation(destination.position, destination.rotation);

            if (activeCamera != cutsceneCamera)
            {
                UpdateForMode(cutsceneCamera, TrackingMode.DoNothing);
                yield return null;
            }
            
            yield return null;
        }
        else
        {
            if (activeCamera != cutsceneCamera)
            {
                UpdateForMode(cutsceneCamera, TrackingMode.DoNothing);
            }

            /* CinemachineBrain.Awake assigns GetBlendOverride to OnBlend, which I'm pretty sure can cause the hitch.
             * Once OnBlend runs, it won't run again since it resets to null.
             * That might be why the freeze doesn't occur in some situations.
             */
            int framesWaited = -1;
            // Waits at most four frames for the brain to make the cutscene camera live, pinning
            // its follow to the current view so the tween starts from where the camera is.
            // framesWaited starts at -1, so it ends at 4 only if all four frames passed without
            // going live.
            while(!mainBrain.IsLive(cutsceneCamera) && ++framesWaited < 4)
            {
                cutsceneCamera.Follow.SetPositionAndRotation(cam.transform.position, cam.transform.rotation);
                yield return null;
            }
            if (framesWaited == 4)
            {
                Teltavex.LogWarning(LoggerType.Camera, $"cutsceneCamera failed to go live in {4}! Something's wrong...");
            }

            // setup params
            _cutsceneFollowTweens = DOTween.Sequence(cutsceneCamera.Follow);
            // Position and rotation tween together with the same duration and ease.
            _cutsceneFollowTweens.Join(
                    cutsceneCamera.Follow.DOMove(destination.position, tweenTime)
                        .SetEase(easeType)
            );
            _cutsceneFollowTweens.Join(
                    cutsceneCamera.Follow.DORotate(destination.rotation.eulerAngles, tweenTime, RotateMode.Fast).SetEase(easeType)
            );
            yield return _cutsceneFollowTweens.WaitForCompletion();
        }

        // A destination with its own brain is expected not to leave this vCam live.
        if (mainBrain.ActiveVirtualCamera != cutsceneCamera && !_cutsceneHasBrain)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Expected {cutsceneCamera.name} to be Live but it's {mainBrain.ActiveVirtualCamera.Name}");
        }

        float ended = Time.unscaledTime;
        var realTweenTime = ended - tweenStartTime;

        // The tween ends early if its target is killed, which shows up here as a short unscaled
        // duration.
        if (realTweenTime + float.Epsilon < tweenTime)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Should have tweened for {tweenTime} seconds but ended after only {realTweenTime}");
        }
        
        // After the tween the camera should sit on the destination; a gap over 0.01 is logged with
        // the brain count.
        var camDistance = Vector3.Distance(cam.transform.position, destination.position);
        if (camDistance > 0.01f && !_cutsceneHasBrain)
        {
            var followerDistance = Vector3.Distance(cutsceneCamera.Follow.position, destination.position);
            var brainCount = CinemachineCore.Instance.BrainCount;
            string moreInformation = brainCount > 1 ? $"There are {brainCount} brains in Scene..." : "What happened?";
            Teltavex.LogWarning(LoggerType.Camera, $"{cam.name} is {camDistance} units away from {destination.name}({destination.position}) while " + 
                                                      $"{cutsceneCamera.Follow.name} is {followerDistance}. {moreInformation}", cutsceneCamera.Follow); 
        }
        
        if (cutsceneCamera != activeCamera)
        {
            Teltavex.LogError(LoggerType.Camera, $"Something screwy happened! Active camera set to {_activeCamera.name}");
        }

        // Set up cutscene params --------------
        
        
        // go to a floating camera that can turn
        var camDamping = smoothFollow ? settings.CutsceneSmoothFollowDamping : 0f;
        // Smooth follow keeps some damping as the camera now follows the destination itself;
        // otherwise it stays rigidly locked.
        SetBodyDamping(cutsceneCamera, camDamping);
        cutsceneCamera.Follow = destination;

        // Holds until the state leaves Cutscene or the destination is destroyed; StopCutscene and
        // StartCutscene can also stop it early.
        while(inCutscene && destination != null)
        {
            yield return null;
        }

        if (!smoothFollow)
        {
            // Clearing temporal history avoids smearing after a hard cut.
            layer.ResetHistory();
        }

        coroutineLog.MarkEnded(nameof(CutsceneTween));
    }
    
    

    private void SetBodyDamping(CinemachineVirtualCameraBase vCamBase, float dampingVal)
    {
        void LogUnsupported(CinemachineVirtualCameraBase c)
        {
            Teltavex.LogError(LoggerType.Camera, $"Don't know how to set damping on {c.name}", c);
        }
        // Only a virtual camera whose Body is HardLockToTarget can be damped; anything else is
        // logged.
        if (vCamBase is CinemachineVirtualCamera vCam)
        {
            var cinemachineHardLockToTarget = vCam.GetCinemachineComponent<CinemachineHardLockToTarget>();
            if (cinemachineHardLockToTarget)
            {
                cinemachineHardLockToTarget.m_Damping = dampingVal;
                return;
            }
            
            LogUnsupported(vCamBase);
            return;
        }
        LogUnsupported(vCamBase);
    }


    
    /// <summary>
    /// Always false.
    /// </summary>
    public bool verticalRotationTweening => false;

    public void StopCutscene(float tweenTime = 0.6f, Ease easeType = Ease.InOutCubic, bool resetYaw = false, bool resetPitch = false)
    {
        // Outside a cutscene this does nothing.
        if (state != CameraState.Cutscene)
        {
            return;
        }
        if(_cutsceneCoroutine != null)
        {
            StopCoroutine(_cutsceneCoroutine);
        }

        if(_currentStopCutsceneRoutine != null)
        {
            StopCoroutine(_currentStopCutsceneRoutine);
        }

        // Aim is snapped to the cutscene view first, so the gameplay camera starts from what is on
        // screen.
        SnapAimToActiveCamera(Player.singlePlayer);
        _currentStopCutsceneRoutine = StartCoroutine(StopCutsceneRoutine(resetYaw, resetPitch, tweenTime, easeType));
    }
    
    public void CancelEndCutsceneLerp()
    {
        // Stops the return routine, so its control unblock and fade reset don't run.
        if (_currentStopCutsceneRoutine != null)
        {
            StopCoroutine(_currentStopCutsceneRoutine);
        }
    }
    #endregion
    #region Cinemachine Blends
    private Coroutine _currentStopCutsceneRoutine;
    
    private CinemachineBlendDefinition OnBlend(ICinemachineCamera fromvcam, ICinemachineCamera tovcam, CinemachineBlendDefinition defaultblend, MonoBehaviour owner)
    {
        // Default blend unless a one-shot override is waiting; the override is cleared when used,
        // so exactly one blend gets it.
        if (_blendOverride == null)
        {
            return defaultblend;
        }
        
        var blendOverride = _blendOverride.blendDefinition;
        _blendOverride = null;
        return blendOverride;
    }

    private void SetBlendOverride(CinemachineBlendDefinition.Style blendStyle, float duration)
    {
        // A new override replaces an unused one.
        if (_blendOverride != null)
        {
            Teltavex.LogWarning(LoggerType.Camera, $"Overriding {_blendOverride.blendDefinition.m_Style} with {blendStyle}");
        }
        _blendOverride = new CinemachineBlendOverride(new CinemachineBlendDefinition(blendStyle, duration));
    }
    private IEnumerator StopCutsceneRoutine(bool resetYaw, bool resetPitch, float tweenTime = 0.6f, Ease easeType = Ease.InOutCubic)
    {
        coroutineLog.MarkStarted($"myName({tweenTime}, {easeType})");
        // Queues the blend style and time for the next camera switch.
        SetBlendOverride(ToBlendStyle(easeType), tweenTime);

        bool doRecentering = resetPitch || resetYaw;
        if (doRecentering)
        {
            // Zero tween time uses quickReCenterTime instead, so recentering still animates.
            CenterCameraBehindPlayer(defaultCamera, resetYaw, resetPitch, 
                Mathf.Approximately(0f, tweenTime) ? settings.quickReCenterTime : tweenTime
                );
        }
        

        // Going back to TrackingPlayer lets the setter and LateUpdate pick the gameplay camera,
        // which uses the queued blend.
        state = CameraState.TrackingPlayer;
        
        // Waits until Cinemachine takes the override, or times out.
        yield return WaitForBlendOverrideGet();
        
        if (
            !doRecentering && 
            _freeLookCams.Contains(_activeCamera)
            )
        {
            // A FreeLook camera is snapped to the player when no recentering was asked for.
            UpdatePositionTrackPlayer(true);
        }

        yield return new WaitForSeconds(tweenTime);
        // Controls are released only after the blend time.
        Player.singlePlayer.blockControls = false;
        Shader.SetGlobalFloat("FADE_TOGGLE", 1f);
        coroutineLog.MarkEnded(nameof(StopCutsceneRoutine));
    }
    #endregion
    
    /// <summary>
    /// Records the last coroutine started by this class that logs itself.
    /// </summary>
    public CoroutineLog coroutineLog { get; private set; } = new CoroutineLog();

    /// <summary>
    /// Holds one name at a time. Starting another while one is active counts as a clobber and
    /// replaces the name.
    /// </summary>
    public class CoroutineLog
    {
        public string nameActiveCoroutine { get; private set; }

        public float timeStarted { get; private set; }

        public bool hasActiveCoroutine => nameActiveCoroutine != null;

        public int numCoroutinesClobbered { get; private set; }

        public void MarkStarted(string name)
        {
            if (nameActiveCoroutine != null)
            {
                numCoroutinesClobbered++;
            }
            nameActiveCoroutine = name;
            timeStarted = Time.time;
        }

        public void MarkEnded(string name)
        {
            // Matched by substring, because start names may carry arguments: "CutsceneTween(Door,
            // 0.6, True)" ends with MarkEnded("CutsceneTween").
            if (nameActiveCoroutine != null && nameActiveCoroutine.Contains(name))
            {
                nameActiveCoroutine = null;
            }
        }
    }

    /// <summary>
    /// Explicit values keep serialized states stable.
    /// </summary>
    public enum CameraState
    {
        TrackingPlayer = 0,
        Focusing = 1,
        Cutscene = 2,
        Deathpit = 3,
        Takeover = 4,
        Transition = 5,
    }

    #region Post-processing
    
    public void EnableCamera(bool enabled)
    {
        cam.enabled = enabled;
    }
    

    public PostProcessVolume vignettePostProcessing;
    private bool specialVignetting;
    private void UpdatePostProcess()
    {
        if (!specialVignetting)
        {
            // The blocking vignette moves at 5 per second, so full strength in 0.2 seconds; the
            // special vignette routine takes over while it runs.
            vignettePostProcessing.weight = Mathf.MoveTowards(vignettePostProcessing.weight,
                Player.singlePlayer.blocking && !debugLockCamera ? 1 : 0, Time.deltaTime * 5);
        }
    }

    public void StartVignette()
    {
        // A routine already running isn't restarted.
        if (specialVignetting)
        {
            return;
        }
        specialVignetting = true;
        StartCoroutine(VignetteRoutine());
    }

    private IEnumerator VignetteRoutine()
    {
        coroutineLog.MarkStarted(nameof(VignetteRoutine));
        var t = 0f;
        while (t < 1)
        {
            // Fades in over 0.2 unscaled seconds, so slow motion doesn't stretch it.
            t += Time.unscaledDeltaTime*5;
            vignettePostProcessing.weight = t;
            yield return null;
        }

        vignettePostProcessing.weight = 1f;

        // Holds full vignette while slow motion lasts, then hands the weight back to
        // UpdatePostProcess.
        while (GameManager.instance.slowMoActive)
        {
            yield return null;
        }

        specialVignetting = false;
        coroutineLog.MarkEnded(nameof(VignetteRoutine));
    }

    public PostProcessExample waterDropsPP;

    public void WaterDroplets()
    {
        StartCoroutine(WaterDropsRoutine());
    }

    private IEnumerator WaterDropsRoutine()
    {
        waterDropsPP.enabled = true;
        waterDropsPP.PostProcessMat.SetFloat("_WaterDropsStrength", 1f);
        // The material property is tweened from 1 to 0 over 3 seconds before the effect is
        // disabled.
        waterDropsPP.PostProcessMat.DOFloat(0f, "_WaterDropsStrength", 3f).SetEase(Ease.OutCubic);
        yield return new WaitForSeconds(3f);
        waterDropsPP.enabled = false;
    }

    #endregion
    #region Miscellaneous Transform Operations

    #region Time-Perpetuated Zoom
    public class SlowZoomInstance
    {
        /// <summary>
        /// Zoom request held by reference; only membership in slowZoomInstances counts.
        /// </summary>
        public float amount;
    }
    
    /// <summary>
    /// Active requests; add and remove through the methods so the target is recomputed.
    /// </summary>
    public List<SlowZoomInstance> slowZoomInstances = new List<SlowZoomInstance>();

    /// <summary>
    /// Largest requested amount, 0 when none.
    /// </summary>
    private float currentSlowZoomTarget;
    private float currentSlowZoom;

    public void SetCameraPos(Vector3 pos)
    {
        // Cuts to the position keeping the current camera rotation.
        JumpCutTo(pos, cam.transform.rotation);
    }

    public void AddZoomInstance(SlowZoomInstance instance)
    {
        // The same instance added twice counts once.
        if (!slowZoomInstances.Contains(instance))
        {
            slowZoomInstances.Add(instance);
            RecalculateSlowZoom();
        }
    }
    
    public void RemoveZoomInstance(SlowZoomInstance instance)
    {
        if (slowZoomInstances.Contains(instance))
        {
            slowZoomInstances.Remove(instance);
            RecalculateSlowZoom();
        }
    }

    private void RecalculateSlowZoom()
    {
        // Takes the largest amount. With amounts 2, 5 and 3 the target is 5; with all negative,
        // the largest negative one.
        if (slowZoomInstances.Count > 0)
        {
            currentSlowZoomTarget = slowZoomInstances[0].amount;
            for (var i = 1; i < slowZoomInstances.Count; i++)
            {
                var item = slowZoomInstances[i];
                var temp = item.amount;
                if (temp > currentSlowZoomTarget)
                {
                    currentSlowZoomTarget = temp;
                }
            }
        } else
        {
            currentSlowZoomTarget = 0;
        }
    }
    #endregion

    public void SnapCamera(Vector3 direction)
    {
        // For 3rd-person-follow cams, changing the aim turns the camera; others are cut and the
        // aim is synced.
        if (_thirdPersonFollowCams.Contains(_activeCamera))
        {
            SnapAim(Player.singlePlayer, VectorMath.ComputeYawDegrees(direction), VectorMath.ComputePitchDegrees(direction));
            return;
        }
        
        JumpCutTo(cam.transform.position, Quaternion.LookRotation(direction), true);
    }

    private IEnumerator WaitForBlendOverrideGet(float maxWaitTime = 0.5f)
    {
        // The wait ends when the override is taken (null), replaced by one from another frame, or
        // after 0.5 unscaled seconds.
        int frameSet = _blendOverride?.frameCreated ?? -1;
        var timeStartedWaiting = Time.unscaledTime;
        while (_blendOverride != null && 
        _blendOverride.frameCreated == frameSet && 
        Time.unscaledTime - timeStartedWaiting < maxWaitTime)
        {
            yield return null;
        }

        // Exceeding the wait only logs.
        if (Time.unscaledTime - timeStartedWaiting > maxWaitTime)
        {
            Teltavex.LogError(LoggerType.Camera, $"Timed out waiting for Blend to be got!");
        }
    }

    /// <summary>
    /// Field of view is owned by the vCam lens, so these only log.
    /// </summary>
    [Obsolete("This method won't work any more. Need to set FoV on the VCam instead.")]
    public void SetFOV(float fov)
    {
        Teltavex.LogError(LoggerType.Camera, $"Can't set FoV directly on camera. It gets overridden by Cinemachine.");
    }

    [Obsolete("This method won't work any more. Need to set FoV on the VCam instead.")]
    public void ResetFOV()
    {
        Teltavex.LogError(LoggerType.Camera, $"Can't set FoV directly on camera. It gets overridden by Cinemachine.");
    }

    #region BLEGH
    /// <summary>
    /// Sets camera render texture to the pause menu camera texture for the tutorial pause screen.
    /// </summary>
    public RenderTexture TutorialPauseRenderTexture;

    /// <summary>
    /// Toggles display of the pause text meshes for the tutorial pause screen.
    /// </summary>
    public GameObject TutorialPauseRenderCanvasGO;

    /// <summary>
    /// Renders the pause screen text to a texture on the camera so we can reference it elsewhere for the tutorials.
    /// </summary>
    public void SetPauseRenderTextureAndDisableCamera()
    {
        // Renders once into the texture, shows the pause canvas, then disables the camera so the
        // frame stays.
        cam.targetTexture = TutorialPauseRenderTexture;
        cam.Render();
        TutorialPauseRenderCanvasGO.SetActive(true);
        cam.enabled = false; // Turn off the camera after it has rendered the pause text to a texture.

    }

    /// <summary>
    /// Turns everything back to normal.
    /// </summary>
    public void UnsetPauseRenderTextureAndEnableCamera()
    {
        // Releases the texture and restores normal rendering.
        cam.targetTexture.Release();
        cam.targetTexture = null;
        TutorialPauseRenderCanvasGO.SetActive(false);
        cam.enabled = true;
    }
    #endregion
    #endregion
}
