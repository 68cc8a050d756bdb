/*
 * Widens a virtual camera's field of view while the player is speed-rolling and narrows it back
 * afterwards, easing linearly over transitionTime seconds between the lens's original FOV and
 * rollingFoV. Initialization needs the camera controller and reads the lens from either a FreeLook
 * or a regular virtual camera. If the controller is missing at Awake, the pipeline callback
 * retries initialization. When the rolling state toggles, the switch time is backdated from the
 * current FOV's progress, so reversing mid-transition continues from the current value. Later
 * Body-stage callbacks lerp the FOV and write it.
 */
using Cinemachine;
using UnityEngine;

namespace PelbeLia.VFX
{
    [DisallowMultipleComponent]
    public class VCamRollingPlayerFoVAdjuster : CinemachineExtension
    {
        private CameraSettings _settings;
        private CinemachineFreeLook _freeLook;
        private CinemachineVirtualCamera _vCam;

        private bool _isInitialized;
        private float _originalFov;
        private float _lastSetFov;
        /// <summary>
        /// The last rolling state acted on. Each Body-stage callback compares it with the player's
        /// state to detect a toggle.
        /// </summary>
        private bool _playerIsRollingHardcoreToTheMax;
        /// <summary>
        /// Start time of the current transition, which may be placed in the past by the toggle
        /// branch.
        /// </summary>
        private float _timeLastSwitched;
        
        [SerializeField, Range(0, 1)] private float transitionTime = 0.50f;
        [SerializeField, Range(90, 120)] private float rollingFoV;

        /// <summary>
        /// Measures how far the last written FOV already is toward the new state's end value. With
        /// original 60 and rolling 100, an FOV of 80 gives 0.5 either way, while an FOV of 60 gives
        /// 0 when rolling starts and 1 when it stops.
        /// </summary>
        private float ComputeTweenProgress()
        {
            float t = Mathf.InverseLerp(_originalFov, rollingFoV, _lastSetFov);
            return _playerIsRollingHardcoreToTheMax ? t : 1 - t;
        }

        protected override void Awake()
        {
            base.Awake();
            _isInitialized = TryInitialize();
        }

        private bool TryInitialize()
        {
            // Returns false without marking the component initialized when the controller or
            // virtual camera is missing, so the callback tries again later. An unrecognised camera
            // type still counts as initialized but disables the component.
            if (CameraController.instance == null || !TryGetComponent(out CinemachineVirtualCameraBase vCam)) return false;

            _settings = CameraController.instance.settings;
            
            _isInitialized = true;
            
            if (vCam is CinemachineFreeLook freeLook)
            {
                _freeLook = freeLook;
                // This extension writes only the shared lens, so it turns Common Lens on when it
                // is off.
                if (!_freeLook.m_CommonLens)
                {
                    Teltavex.LogWarning(LoggerType.Camera, 
                        $"{_freeLook.name} must have a Common Lens to use this extension. Setting now.", this);
                    _freeLook.m_CommonLens = true;
                }
                _originalFov = _freeLook.m_Lens.FieldOfView;
            }
            else if (vCam is CinemachineVirtualCamera virtualCamera)
            {
                _originalFov = virtualCamera.m_Lens.FieldOfView;
                _vCam = virtualCamera;
            }
            else
            {
                Teltavex.LogError(LoggerType.Camera, $"Can't find {vCam}'s lens. Disabling self.", this);
                enabled = false;
            }

            return true;
        }

        private void SetFieldOfView(float val)
        {
            if (_freeLook)
            {
                if (_freeLook.m_CommonLens)
                {
                    _freeLook.m_Lens.FieldOfView = val;
                }
                else
                {
                    Teltavex.LogError("Don't know which Lens to set!");
                    return;
                }
            }
            else if (_vCam)
            {
                _vCam.m_Lens.FieldOfView = val;
            }
            else
            {
                Teltavex.LogError(LoggerType.Camera, "No cameras set! Doing nothing.", this);
                return;
            }

            // Only writes that reach a lens update this value, and ComputeTweenProgress reads it.
            _lastSetFov = val;
        }

        protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, 
            CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (!Application.isPlaying) return;
            
            if (!_isInitialized && !TryInitialize()) return;
            
            if (stage != CinemachineCore.Stage.Body) return;

            if (!enabled)
            {
                Teltavex.LogError(LoggerType.Camera, "AHHH! Callback invoked even though I'm disabled", this);
                return;
            }

            // If the original FOV is already wider than the rolling FOV, the lens is left
            // untouched.
            if (_originalFov > rollingFoV) return;

            // A toggle only resets the timing and returns. The FOV is written starting from the
            // next callback.
            if (_playerIsRollingHardcoreToTheMax != global::Player.singlePlayer.isSpeedRolling)
            {
                _playerIsRollingHardcoreToTheMax = global::Player.singlePlayer.isSpeedRolling;
                float t = ComputeTweenProgress();
                // With transitionTime 0.5 and progress 0.5, the switch is placed 0.25 s in the
                // past, so the next callback resumes at the halfway value.
                _timeLastSwitched = Time.time - t * transitionTime;
                return;
            }

            // elapsed is clamped to 0..1, so after a transition finishes the end value is still
            // written on every callback.
            float elapsed = Mathf.Clamp01((Time.time - _timeLastSwitched) / transitionTime);
            float fovProgress = _playerIsRollingHardcoreToTheMax ? elapsed : 1 - elapsed;
            SetFieldOfView(Mathf.Lerp(_originalFov, rollingFoV, fovProgress));
        }
    }
}
