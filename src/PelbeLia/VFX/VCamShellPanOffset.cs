/*
 * Shifts a virtual camera by the controller's active shell-pan offset, easing linearly over
 * tweenTime seconds after each change. In the Body stage the offset is converted from the
 * controller camera's local axes to world space and added as a position correction. OnEnable finds
 * the parent controller and resets to a settled zero offset.
 */
using Cinemachine;
using UnityEngine;

namespace PelbeLia.VFX
{
    [AddComponentMenu("")]
    public class VCamShellPanOffset : CinemachineExtension
    {
        [SerializeField] private float tweenTime = 0.30f;
        private CameraController _cc;
        
        private float _timeLastOffsetChanged;
        private float _t;

        private Vector3 _lastOffsetOrigin;
        private Vector3 _lastOffsetTargetted;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            _cc = GetComponentInParent<CameraController>();

            _lastOffsetOrigin = Vector3.zero;
            _lastOffsetTargetted = Vector3.zero;
            // A _t of 1 marks the tween as finished, so the first change starts at zero progress.
            _t = 1;
        }

        protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, 
            CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (stage != CinemachineCore.Stage.Body) return;

            if (!_lastOffsetTargetted.Equals(_cc.activeShellPanPositionOffset))
            {
                _lastOffsetOrigin = _lastOffsetTargetted;
                _lastOffsetTargetted = _cc.activeShellPanPositionOffset;
                _timeLastOffsetChanged = Time.time - tweenTime * Mathf.Clamp01(1f - _t);
            }

            _t = Mathf.Clamp01((Time.time - _timeLastOffsetChanged) / tweenTime);
            Vector3 activeOffset = Vector3.Lerp(_lastOffsetOrigin, _lastOffsetTargetted, _t);

            // TransformDirection applies only the controller camera's rotation, so the offset is
            // expressed in that camera's local axes.
            state.PositionCorrection += _cc.cam.transform.TransformDirection(activeOffset);
        }
    }
}
