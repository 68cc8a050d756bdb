/*
 * Stores camera tuning values in one asset, grouped in the Inspector by NaughtyAttributes BoxGroup
 * into tracking, focus, grappling, screenshake and cutscene sections. Most values are public
 * fields, while the auto-properties serialize their backing fields so other code can read them but
 * only the asset sets them. The two focus weights are derived from one slider so that they sum to
 * one. Fields marked ReadOnly or HideInInspector keep their serialized values but cannot be
 * edited, or seen, in the Inspector.
 */
using UnityEngine;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine.Serialization;
using System;

[CreateAssetMenu(menuName = "Game Data/Settings Files/Camera Settings")]
public class CameraSettings : ScriptableObject
{
    public enum NudgeOffsetCompensation { None, ScaleDown, RotateAway }
    /// <summary>
    /// Shared message for the Obsolete attribute on the yaw and pitch gains, so any code still
    /// reading them gets a warning with this text.
    /// </summary>
    private const string ObsoleteTooltip = "Field is obsolete and no longer used in code.";

    private const string BasicTrackingGroup = "Basic Tracking";

    /// <summary>
    /// Range, Min and similar attributes only limit what the Inspector accepts; code that assigns
    /// these public fields is not clamped.
    /// </summary>
    [BoxGroup(BasicTrackingGroup), Range(-3, 3)] public float trackingVerticalOffset = 1;
    [BoxGroup(BasicTrackingGroup), Tooltip("Whether to force the tracked player position to snap to the current ground height. Ensures tracked position never embeds in level geometry, but might be causing jitter on slopes...")]
    public bool snapToGroundHeight = true;
    /// <summary>
    /// Assets saved under the maxYAngle name still load their value into this field.
    /// </summary>
    [BoxGroup(BasicTrackingGroup), FormerlySerializedAs("maxYAngle")] public float maxLookUpAngle = 70;
    [BoxGroup(BasicTrackingGroup), Tooltip("Whether to bump the camera to the side slightly when player pushes camera into ground (for more attractive framing of Kril against the environment)")]
    public bool applyAestheticOffset = true;
    [BoxGroup(BasicTrackingGroup)] public float aestheticOffsetStartAngle = 20;
    [BoxGroup(BasicTrackingGroup)] public float aestheticOffsetEndAngle = 33;
    [BoxGroup(BasicTrackingGroup)] public Vector3 aestheticOffset = Vector3.right * 3;
    [BoxGroup(BasicTrackingGroup)] public float maxLookDownAngle = 80;
    /// <summary>
    /// ReadOnly shows the value but blocks Inspector edits; the field is still public, so code can
    /// change it at runtime.
    /// </summary>
    [BoxGroup(BasicTrackingGroup)] [ReadOnly] public float autoRotateIncreaseRateClimbing = 4;
    
    /// <summary>
    /// Reads the camera system's desired ease duration for moving extra dolly offsets on the Z axis.
    /// </summary>
    [field:SerializeField, BoxGroup(BasicTrackingGroup), Range(.01f, 1), Tooltip("How quickly extra zoom offset is applied to cameras when the value changes.")]
    public float DollyInOutAccelerationTime { get; private set; } = .1f;
    [field: SerializeField, BoxGroup(BasicTrackingGroup), Range(1, 30)]
    public float DollyInOutMaxSpeed { get; private set; } = 10f;


    /// <summary>
    /// Hidden and obsolete but still serialized, so an existing asset keeps whatever value it
    /// stored.
    /// </summary>
    [field: SerializeField, BoxGroup(BasicTrackingGroup), HideInInspector, Obsolete(ObsoleteTooltip), Tooltip("Base scaling factor applied to all camera yaw inputs, before player sensitivity is added.")]
    public float BaseYawGain { get; private set; } = 6;
    [field: SerializeField, BoxGroup(BasicTrackingGroup), HideInInspector, Obsolete(ObsoleteTooltip), Tooltip("Base scaling factor applied to all camera yaw inputs, before player sensitivity is added.")]
    public float BasePitchGain { get; private set; } = 4;

    /// <summary>
    /// Assets saved with the reCenteringTime name still load into this field, and Range caps the
    /// Inspector value at 0 to 1.
    /// </summary>
    [FormerlySerializedAs("reCenteringTime"), BoxGroup(BasicTrackingGroup), Range(0, 1), Tooltip("Time in seconds it takes the player follow camera to snap behind the player when focus button is pressed.")]
    public float manualReCenterTime = .15f;

    [BoxGroup(BasicTrackingGroup)]
    public Ease manualRecenterEase = Ease.InOutSine;

    [Tooltip("Time in seconds it takes the player follow camera to snap behind the player when requested in code.")]
    public float quickReCenterTime = .6f;

    [field: SerializeField, BoxGroup(BasicTrackingGroup), Min(0)]
    public float TrackingSmoothingTime { get; private set; } = .15f;

    [field: SerializeField, BoxGroup(BasicTrackingGroup), Min(.01f)]
    public float TrackingMaxRotationSpeed { get; private set; } = 720f;

    /// <summary>
    /// These three are both hidden and read-only, so they change only through code or by editing
    /// the serialized asset directly.
    /// </summary>
    [BoxGroup(BasicTrackingGroup), ReadOnly, HideInInspector] public float rotateLerpSpeed;
    [BoxGroup(BasicTrackingGroup), ReadOnly, HideInInspector] public float heightSnappingDistance;
    [BoxGroup(BasicTrackingGroup), ReadOnly, HideInInspector] public float negativeHeightSnappingDistance;
    /// <summary>
    /// Visible in the Inspector but locked by ReadOnly; the curve's keys come from the serialized
    /// asset.
    /// </summary>
    [BoxGroup(BasicTrackingGroup), ReadOnly] public AnimationCurve TrackingLerpSpeedJumpingCurve;
    [BoxGroup(BasicTrackingGroup), ReadOnly] public float autoRotateRate;
    [BoxGroup(BasicTrackingGroup), ReadOnly] public float autoRotateIncreaseRate;
    [BoxGroup(BasicTrackingGroup), ReadOnly] public float maxAutoTiltRate;
    [BoxGroup(BasicTrackingGroup), ReadOnly] public float autoTiltIncreaseRate;
    [BoxGroup(BasicTrackingGroup), ReadOnly] public float tiltGroundNormalMultiplier;
    [BoxGroup(BasicTrackingGroup), ReadOnly] public float terrainAvoidanceRadius;


    private const string FocusGroup = "Focus";

    [BoxGroup(FocusGroup)] public float maxFocusDistance = 200;
    [BoxGroup(FocusGroup)] public float maxFocusDistanceInitial;
    [FormerlySerializedAs("experimentalFocusAimCorrection"), BoxGroup(FocusGroup), Range(0, 1), Tooltip("Adjusts focus position by the weighted average between focus position and ground. A weight of 0 to use only the Focus Position. 1 always put the focus position on the ground.")]
    public float focusAimGroundWeight = .5f;
    [BoxGroup(FocusGroup)] public Vector3 focusAimTransformOffset;
    [BoxGroup(FocusGroup), Range(1, 500)] public float focusNewTargetPickingRadius = 20;
    /// <summary>
    /// Hidden from the Inspector, so the layer set stays whatever the asset already stores unless
    /// code assigns it.
    /// </summary>
    [BoxGroup(FocusGroup), HideInInspector] public LayerMask focusTargetLayers;
    [BoxGroup(FocusGroup), Range(0, 1), Tooltip("For assigning priority score to focus targets. Fully left only considers angle, fully right only considers distance.")]
    public float focusAngleDistanceWeighting = 0.5f;
    [BoxGroup(FocusGroup), Range(1, 30), Tooltip("Maximum number of times Focus camera is allowed to search for valid targets, per second.")]
    public int focusSearchFrequency = 5;
    [BoxGroup(FocusGroup), Range(0, 20), Tooltip("How many seconds we wait after a focus target goes invalid before dumping it.")]
    public float focusInvalidTimeCutoff = 1;
    [BoxGroup(FocusGroup), Range(0, 5), Tooltip("How many seconds do we let focus linger on a dead target before dumping it.")]
    public float focusDeadLingerTime = 1;
    [BoxGroup(FocusGroup)] public bool useFocusOverrides;
    [BoxGroup(FocusGroup)] public Vector2 focusTiltMinMax;
    [BoxGroup(FocusGroup), Tooltip("If a dispatch animation kills the Enemy, do we allow the camera to check for an auto-lock on a new target. Made toggleable because it makes the camera behave kind of goofy, imo.")]
    public bool allowAutoLockAfterDispatch;



    /// <summary>
    /// The two derived weights always sum to one: a slider value of 0.2 gives distance 0.2 and
    /// angle 0.8, and 0.5 splits them evenly.
    /// </summary>
    public float focusDistanceWeight => focusAngleDistanceWeighting;
    public float focusAngleWeight => 1f - focusAngleDistanceWeighting;

    private const string GrapplingGroup = "Grappling";

    [BoxGroup(GrapplingGroup), Tooltip("Whether we use the juicy grapple camera for grabbing boring stuff like shells and non-fishable enemies.")]
    public bool juiceItemYanks;
    [BoxGroup(GrapplingGroup), Range(-90, 90), Tooltip("How many degrees to tilt the camera down after grappling so the player can see where they're going.")]
    public float downTiltAfterGrapple = 15;
    [BoxGroup(GrapplingGroup), Range(.01f, 3), Tooltip("How long it takes to do the down-tilt once activated")]
    public float postGrappleAdjustmentTime = .5f;

    private const string ScreenshakeGroup = "Screenshake";

    [BoxGroup(ScreenshakeGroup)] public float shakeMultiplier = 1f;
    [BoxGroup(ScreenshakeGroup)] public AnimationCurve proximityShakeFalloff;
    /// <summary>
    /// Loads values saved under the impactZoomScale name.
    /// </summary>
    [BoxGroup(ScreenshakeGroup), FormerlySerializedAs("impactZoomScale")] public float impactShakePower = 8f;
    [BoxGroup(ScreenshakeGroup), SerializeField] public AnimationCurve impactShakeAttackCurve;
    [BoxGroup(ScreenshakeGroup), Tooltip("Base duration for impact shake to reach peak distance (scaled by zoom value)")] public float impactShakeAttack = .1f;
    [BoxGroup(ScreenshakeGroup), SerializeField, Range(0, 3)] public float impactShakeReleaseTime = 1;
    [BoxGroup(ScreenshakeGroup), SerializeField] public AnimationCurve impactShakeReleaseCurve;

    private const string CutscenesGroup = "Cutscenes";

    /// <summary>
    /// The field: target applies these attributes to the property's hidden backing field, which is
    /// what Unity serializes and the Inspector draws.
    /// </summary>
    [field: BoxGroup(CutscenesGroup), SerializeField, Range(.2f, 2),
        Tooltip("The damping value to use in cutscenes when SmoothFollow is true")]
    public float CutsceneSmoothFollowDamping { get; private set; } = .75f;
    
    [BoxGroup(CutscenesGroup), Range(0, 2), Tooltip("How long to linger once dispatch animation finishes.")]
    public float dispatchSleepTime = .5f;
    /// <summary>
    /// Field initializers like this only seed new assets; an existing asset uses its saved values
    /// instead.
    /// </summary>
    [BoxGroup(CutscenesGroup)] public Vector3 dispatchOffset = new Vector3(-4.75f, 0.75f, 3);
    [BoxGroup(CutscenesGroup)] public Vector3 defaultChatterOffsetPosition;

    [BoxGroup(CutscenesGroup)]
    public Vector3 defaultChatterOffsetEulerAngles;
}
