/*
 * Pushes a Cinemachine virtual camera back along its view direction by a global distance offset,
 * which comes from the camera controller in play mode and from a static fallback otherwise. Awake
 * inspects the body component: a framing transposer or a 3rd-person follow has a distance field,
 * and Update tweens that field with DOTween at the dolly speed whenever the offset changes. If the
 * body has no such field and the aim stage holds a group composer, Update shifts the composer's
 * distance limits by the offset. For any other camera, PostPipelineStageCallback moves the raw
 * position each frame through UpdateOffset, which limits velocity and acceleration and stops where
 * a sphere cast against the collider's layers hits. Quitting restores the base values captured in
 * Awake.
 */
using Cinemachine;
using Cinemachine.Utility;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace PelbeLia.VFX
{
    [AddComponentMenu("")]
    [SaveDuringPlay]
    public class VCamDampedCollidingOffset : CinemachineExtension
    {
        /// <summary>
        /// Records which body Awake found with a distance field. Unknown routes the offset to the
        /// group composer or to the pipeline callback.
        /// </summary>
        private enum BodyCameraType
        {
            Unknown,
            FramingTransposer,
            ThirdPersonFollow
        }

        /// <summary>
        /// PostPipelineStageCallback adds the manual offset only after this stage and ignores all
        /// others.
        /// </summary>
        [SerializeField, Tooltip("When to apply the offset")] 
        private CinemachineCore.Stage applyAfter = CinemachineCore.Stage.Aim;

        private BodyCameraType _bodyCameraType;
        private CinemachineFramingTransposer _bodyFramingTransposer;
        private Cinemachine3rdPersonFollow _bodyThirdPersonFollow;
        /// <summary>
        /// Holds the one running distance tween. Each new tween kills the previous one so that two
        /// never drive the distance at once.
        /// </summary>
        private Tween _bodyDistanceTween;

        /// <summary>
        /// Captured in Awake before any offset is applied. These values are the zero point for
        /// tweens and are written back on quit.
        /// </summary>
        private float _baseCameraDistance;
        private float _baseVerticalArmLength;
        private float _baseShoulderOffset;
        /// <summary>
        /// Copied from the body's BodyAppliesAfterAim. It decides which stage must be past before
        /// the look-at target is used in the pipeline callback.
        /// </summary>
        private bool _doesAimBeforeBody;
        /// <summary>
        /// How far the camera currently sits behind its base, in world units. The tween setters or
        /// UpdateOffset keep it updated.
        /// </summary>
        private float _currentLengthOffset;
        /// <summary>
        /// Signed rate of change of the offset per second, used only by UpdateOffset's damping. It
        /// is reset to zero on arrival.
        /// </summary>
        private float _currentLengthVelocity;
        /// <summary>
        /// Cap on the change in that velocity per second. It is float.MaxValue when the
        /// acceleration time is about zero, which removes the cap. For example, dolly speed 10 and
        /// acceleration time 0.5 give 20.
        /// </summary>
        private float _maxAcceleration;
        private RaycastHit _colliderCastHit;

        /// <summary>
        /// An offset difference at or below this counts as arrived.
        /// </summary>
        private const float FudgeFactor = 0.0001f;
        
        [SerializeField] private CameraSettings cameraSettings;
        
        private CinemachineCollider _collider;
        private bool _hasCollider;

        private bool _hasGroupComposer;
        private CinemachineGroupComposer _groupComposer;
        private GroupComposerParams _groupComposerParams;

        /// <summary>
        /// The offset Update saw last frame. Comparing against it means a tween or composer change
        /// happens only when the offset moves.
        /// </summary>
        private float _desiredLengthOffset;
        private static float s_distanceOffsetTestFallback;

        public float CurrentOffset => _currentLengthOffset;

        /// <summary>
        /// Outside play mode the offset comes from the private static fallback instead of the
        /// camera controller.
        /// </summary>
        public static float CameraDistanceOffset => Application.isPlaying ? 
            CameraController.totalCameraDistanceOffset : s_distanceOffsetTestFallback;

        private float DollySpeed => cameraSettings.DollyInOutMaxSpeed;

        private float AccelerationTime => cameraSettings.DollyInOutAccelerationTime;

        private bool CameraHasDistanceParameter => _bodyCameraType != BodyCameraType.Unknown;

        /// <summary>
        /// Group composer limits captured in Awake. Update adds the offset to each one, and
        /// ResetCameraDistance writes them back unchanged.
        /// </summary>
        private struct GroupComposerParams
        {
            public float maxDollyIn;
            public float maxDollyOut;
            public float minDistance;
            public float maxDistance;
        }

        protected override void Awake()
        {
            base.Awake();
            
            // In edit mode nothing is captured, so the body type stays Unknown, no composer is
            // recorded, and the offset goes through the pipeline callback.
            if (!Application.isPlaying) return;
            
            _maxAcceleration = Mathf.Approximately(0, AccelerationTime) ? float.MaxValue : DollySpeed / AccelerationTime;

            // Any other virtual camera type casts to null, which leaves the body type Unknown and
            // skips the collider and composer lookups.
            CinemachineVirtualCamera vCam = GetComponent<CinemachineVirtualCameraBase>() as CinemachineVirtualCamera;
            if (vCam is null) return;

            CinemachineComponentBase body = vCam.GetCinemachineComponent(CinemachineCore.Stage.Body);
            // Orbital and hard-lock bodies have no distance to tween, so only the aim-order flag
            // is recorded and their offset goes through the pipeline callback.
            switch (body)
            {
                case Cinemachine3rdPersonFollow component:
                    _baseCameraDistance = component.CameraDistance;
                    _baseVerticalArmLength = component.VerticalArmLength;
                    _baseShoulderOffset = component.ShoulderOffset.y;
                    _doesAimBeforeBody = body.BodyAppliesAfterAim;
                    _bodyThirdPersonFollow = component;
                    _bodyCameraType = BodyCameraType.ThirdPersonFollow;
                    break;
                
                case CinemachineFramingTransposer component:
                    _baseCameraDistance = component.m_CameraDistance;
                    _doesAimBeforeBody = body.BodyAppliesAfterAim;
                    _bodyFramingTransposer = component;
                    _bodyCameraType = BodyCameraType.FramingTransposer;
                    break;
                
                case CinemachineOrbitalTransposer _:
                    _doesAimBeforeBody = body.BodyAppliesAfterAim;
                    break;
                
                case CinemachineHardLockToTarget _:
                    _doesAimBeforeBody = body.BodyAppliesAfterAim;
                    break;
            }
            
            _hasCollider = TryGetComponent(out _collider);
            // A 3rd-person follow body is exempt from this warning. The negation uses Unity's
            // object truthiness, which is true when no such body was found.
            if (!_hasCollider && !_bodyThirdPersonFollow) Teltavex.LogWarning(LoggerType.Camera,
                $"No CMCollider attached to {name}. This camera could end up embedded in a wall.", this);

            // The composer limits are shifted only when the body has no distance field, because
            // Update checks for that case first.
            CinemachineGroupComposer groupComposer = vCam.GetCinemachineComponent(CinemachineCore.Stage.Aim)
                as CinemachineGroupComposer;
            if (!(groupComposer is null))
            {
                _hasGroupComposer = true;
                _groupComposer = groupComposer;
                _groupComposerParams = new GroupComposerParams
                {
                    maxDistance = groupComposer.m_MaximumDistance,
                    minDistance = groupComposer.m_MinimumDistance,
                    maxDollyIn = groupComposer.m_MaxDollyIn,
                    maxDollyOut = groupComposer.m_MaxDollyOut
                };
            }
        }

        /// <summary>
        /// Kills any running tween and writes the captured base values back, undoing what Update
        /// changed during play.
        /// </summary>
        private void OnApplicationQuit()
        {
            ResetCameraDistance();
        }

        private void OnValidate()
        {
            if (!Application.isPlaying) return;
            
            if (cameraSettings == null)
            {
                Teltavex.LogWarning(LoggerType.Camera,
                    $"{name} is missing a camerasettings reference", this);
                return;
            }
            
            // Recomputed here so that edits to the speed or acceleration time take effect while
            // playing. The formula is the same as in Awake.
            _maxAcceleration = Mathf.Approximately(0, AccelerationTime) ? float.MaxValue : DollySpeed / AccelerationTime;
        }

        private void Update()
        {
            // The new offset is stored before the early return, so each change is acted on only
            // once.
            bool changed = !Mathf.Approximately(_desiredLengthOffset, CameraDistanceOffset);
            _desiredLengthOffset = CameraDistanceOffset;
            
            if (!changed) return;

            // A distance field takes precedence over a group composer. For example, offset 2 with
            // a composer minimum of 5 gives a minimum of 7.
            if (CameraHasDistanceParameter)
            {
                using var _ = TeltavexUtilities.ProfilerMarkers.CinemachineProfiler.TweenCameraDistance.Auto();
                TweenCameraDistance();
            }
            else if (_hasGroupComposer)
            {
                _groupComposer.m_MinimumDistance = _groupComposerParams.minDistance + _desiredLengthOffset;
                _groupComposer.m_MaximumDistance = _groupComposerParams.maxDistance + _desiredLengthOffset;
                _groupComposer.m_MaxDollyOut = _groupComposerParams.maxDollyOut + _desiredLengthOffset;
                _groupComposer.m_MaxDollyIn = _groupComposerParams.maxDollyIn + _desiredLengthOffset;
            }
        }

        private void ResetCameraDistance()
        {
            if (CameraHasDistanceParameter)
            {
                // active is false once a tween has finished or been killed, so Kill runs only on a
                // live tween.
                if (_bodyDistanceTween?.active ?? false)
                {
                    _bodyDistanceTween.Kill();
                }
                
                switch (_bodyCameraType)
                {
                    case BodyCameraType.FramingTransposer:
                        _bodyFramingTransposer.m_CameraDistance = _baseCameraDistance;
                        break;
                    case BodyCameraType.ThirdPersonFollow:
                        _bodyThirdPersonFollow.CameraDistance = _baseCameraDistance;
                        _bodyThirdPersonFollow.VerticalArmLength = _baseVerticalArmLength;
                        _bodyThirdPersonFollow.ShoulderOffset.y = _baseShoulderOffset;
                        break;
                    default:
                        Teltavex.LogError(LoggerType.Camera,
                            $"Can't set camera distance when body camera is {_bodyCameraType}", this);
                        break;
                }
            }
            else if (_hasGroupComposer)
            {
                _groupComposer.m_MinimumDistance = _groupComposerParams.minDistance;
                _groupComposer.m_MaximumDistance = _groupComposerParams.maxDistance;
                _groupComposer.m_MaxDollyOut = _groupComposerParams.maxDollyOut;
                _groupComposer.m_MaxDollyIn = _groupComposerParams.maxDollyIn;
            }
        }

        internal void TweenCameraDistance()
        {
            if (_bodyDistanceTween?.active ?? false)
            {
                _bodyDistanceTween.Kill();
            }
            
            // Each tween starts from the current distance rather than the base, so a change
            // mid-tween continues from where the camera is.
            switch (_bodyCameraType)
            {
                case BodyCameraType.FramingTransposer:
                    _bodyDistanceTween = ConstructCameraDistanceTween(
                        () => _bodyFramingTransposer.m_CameraDistance,
                        d =>
                        {
                            _bodyFramingTransposer.m_CameraDistance = d;
                            _currentLengthOffset = d - _baseCameraDistance;
                        });
                    break;
                
                case BodyCameraType.ThirdPersonFollow:
                    // Keeps the vertical arm proportional to the distance. Base distance 4 and arm
                    // 1 give a ratio of 0.25, so distance 6 sets the arm to 1.5 and raises the
                    // shoulder y by the same 0.5 above its base.
                    float verticalToLengthRatio = _baseVerticalArmLength / _baseCameraDistance;
                    _bodyDistanceTween = ConstructCameraDistanceTween(
                        () => _bodyThirdPersonFollow.CameraDistance,
                        d =>
                        {
                            _bodyThirdPersonFollow.CameraDistance = d;
                            _currentLengthOffset = d - _baseCameraDistance;
                            _bodyThirdPersonFollow.VerticalArmLength = d * verticalToLengthRatio;
                            _bodyThirdPersonFollow.ShoulderOffset.y = _bodyThirdPersonFollow.VerticalArmLength
                                                                      - _baseVerticalArmLength + _baseShoulderOffset;
                        });
                    break;
                default:
                    Teltavex.LogError(LoggerType.Camera,
                        $"Can't set camera distance when body camera is {_bodyCameraType}", this);
                    break;
            }
        }

        /// <summary>
        /// The duration is the distance to cover divided by the dolly speed, so the speed stays
        /// constant whatever the jump. Going from 4 to a target of 6 at speed 10 takes 0.2 s.
        /// </summary>
        private Tween ConstructCameraDistanceTween(DOGetter<float> getter, DOSetter<float> setter)
        {
            float origin = getter.Invoke();
            float travelTime = Mathf.Abs(_baseCameraDistance + _desiredLengthOffset - origin) / DollySpeed;

            return DOTween.To(getter, setter, 
                _baseCameraDistance + _desiredLengthOffset, travelTime);
        }

        protected override void PostPipelineStageCallback(
            CinemachineVirtualCameraBase vcam, 
            CinemachineCore.Stage stage,
            ref CameraState state,
            float deltaTime)
        {
            // Runs only for cameras with neither a distance field nor a group composer, and only
            // at the configured stage.
            if (CameraHasDistanceParameter || _hasGroupComposer || stage != applyAfter) return;
            
            using var _ = TeltavexUtilities.ProfilerMarkers.CinemachineProfiler.OffsetPipelineCallback.Auto();

            // The look-at target counts only when the current stage is past Aim (flag set) or past
            // Body (flag clear).
            bool cameraHasLookAt = state.HasLookAt && stage > (_doesAimBeforeBody ? CinemachineCore.Stage.Aim 
                                                                   : CinemachineCore.Stage.Body);
      
            // The target's angular offset from the view is measured before the camera moves and
            // reapplied afterwards, so the target keeps its place in the frame after the
            // push-back.
            Vector2 lookAtOffset =             
                cameraHasLookAt? state.RawOrientation.GetCameraRotationToTarget(
                    state.ReferenceLookAt - state.CorrectedPosition,
                    state.ReferenceUp) : Vector2.zero;

            // The offset is taken along the corrected orientation's backward direction and added
            // to the raw position.
            state.RawPosition += UpdateOffset(state.CorrectedPosition, state.CorrectedOrientation, deltaTime);
            
            if (!cameraHasLookAt) return;
            
            Quaternion offsetOrientation = Quaternion.LookRotation(
                state.ReferenceLookAt - state.CorrectedPosition, 
                    state.ReferenceUp)
                .ApplyCameraRotation(-lookAtOffset, state.ReferenceUp);
            state.RawOrientation = offsetOrientation;
        }

        /// <summary>
        /// Arriving also zeroes the velocity, so the next approach starts from rest.
        /// </summary>
        private bool CloseEnough(float deltaPosition)
        {
            if (Mathf.Abs(deltaPosition) > FudgeFactor) return false;
            _currentLengthVelocity = 0;
            return true;
        }

        private Vector3 UpdateOffset(Vector3 position, Quaternion orientation, float deltaTime)
        {
            Vector3 backwards = orientation * Vector3.back;
            // While time is paused the offset holds still and is reapplied unchanged.
            if (Mathf.Approximately(0, Time.deltaTime)) return _currentLengthOffset * backwards;

            float delta = CameraDistanceOffset - _currentLengthOffset;
            if (CloseEnough(delta))
            {
                _currentLengthOffset = CameraDistanceOffset;
                return _currentLengthOffset * backwards;
            }

            // A sphere of the camera radius is cast backwards as far as the full desired offset,
            // against the collide-against layers minus the transparent ones. A hit makes the hit
            // distance the new target.
            if (_hasCollider) 
            {
                LayerMask rayLayerMask = (int)_collider.m_CollideAgainst & ~(int)_collider.m_TransparentLayers;
                if (Physics.SphereCast(position, 
                        _collider.m_CameraRadius, 
                        backwards, 
                        out _colliderCastHit, 
                        CameraDistanceOffset, 
                        rayLayerMask,
                        QueryTriggerInteraction.Ignore))
                {
                    delta = _colliderCastHit.distance - _currentLengthOffset;
                    if (CloseEnough(delta))
                    {
                        _currentLengthOffset = _colliderCastHit.distance;
                        return _currentLengthOffset * backwards;
                    }
                }
            }

            // dampedDelta is 1/dt. The desired velocity is delta per frame, clamped to ±dolly
            // speed, and the acceleration reaches it within one frame, clamped to ±max
            // acceleration. For example, with dt 0.02, delta 1, speed 10, cap 20 and velocity 0:
            // 50 clamps to 10, 500 clamps to 20, dv is 0.4 and dx is 0.004.
            float dampedDelta = 1 / Time.deltaTime;
            float accel = Mathf.Clamp(
                (Mathf.Clamp(delta * dampedDelta, -DollySpeed, DollySpeed) - _currentLengthVelocity)
                * dampedDelta, -_maxAcceleration, _maxAcceleration);
            float dv = Time.deltaTime * accel;
            float dx = Time.deltaTime * (_currentLengthVelocity + 0.5f * dv);
            float deltaDirection = Mathf.Sign(dx);
            float targetOffset = _currentLengthOffset + delta;

            // If this step would reach or pass the target in its direction of travel, the offset
            // snaps to the target and stops, which prevents overshoot.
            if (deltaDirection * (_currentLengthOffset + dx) >= deltaDirection * targetOffset)
            {
                _currentLengthOffset = targetOffset;
                _currentLengthVelocity = 0;
            }
            else
            {
                _currentLengthVelocity += dv;
                _currentLengthOffset += dx;
            }
            
            return _currentLengthOffset * backwards;
        }
    }
}
