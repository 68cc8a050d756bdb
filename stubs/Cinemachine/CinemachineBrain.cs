// Stand-in for Cinemachine 2's CinemachineBrain: picks the live vcam by priority, blends to it and moves its own camera to the result.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        public enum UpdateMethod { FixedUpdate, LateUpdate, SmartUpdate, ManualUpdate }

        [Serializable]
        public class VcamActivatedEvent : UnityEventBase
        {
            public void AddListener(Action<ICinemachineCamera, ICinemachineCamera> call) { Add(call); }

            public void Invoke(ICinemachineCamera incoming, ICinemachineCamera outgoing)
            {
                foreach (Delegate d in Snapshot()) ((Action<ICinemachineCamera, ICinemachineCamera>)d)(incoming, outgoing);
            }
        }

        public UpdateMethod m_UpdateMethod = UpdateMethod.SmartUpdate;
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);
        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();

        private CinemachineVirtualCameraBase _activeCamera;
        private CinemachineVirtualCameraBase _blendFrom;
        private CameraState _blendFromState;
        private CinemachineBlendDefinition _blend;
        private float _blendElapsed;
        private CameraState _outputState = CameraState.Default;

        public ICinemachineCamera ActiveVirtualCamera => _activeCamera != null ? _activeCamera : null;

        public bool IsLive(ICinemachineCamera vcam)
        {
            if (vcam == null) return false;
            for (CinemachineVirtualCameraBase v = vcam as CinemachineVirtualCameraBase; v != null; v = v.ParentCamera)
            {
                if (v == _activeCamera || v == _blendFrom) return true;
            }
            return false;
        }

        private void OnEnable() => CinemachineCore.AddBrain(this);

        private void OnDisable() => CinemachineCore.RemoveBrain(this);

        internal void ChooseActiveCamera()
        {
            CinemachineVirtualCameraBase top = CinemachineCore.TopCamera();
            if (top == _activeCamera) return;

            CinemachineVirtualCameraBase outgoing = _activeCamera != null ? _activeCamera : null;
            _blendFrom = null;
            if (outgoing != null && top != null)
            {
                CinemachineBlendDefinition blend = m_DefaultBlend;
                if (CinemachineCore.GetBlendOverride != null)
                    blend = CinemachineCore.GetBlendOverride(outgoing, top, blend, this);
                if (blend.BlendTime > 0f)
                {
                    _blendFrom = outgoing;
                    _blendFromState = _outputState;
                    _blend = blend;
                    _blendElapsed = 0f;
                }
            }

            _activeCamera = top;
            m_CameraActivatedEvent.Invoke(top, outgoing);
        }

        internal void ApplyOutput(float deltaTime)
        {
            if (_activeCamera == null) return;

            CameraState state = _activeCamera.State;
            if (_blendFrom is object)
            {
                _blendElapsed += Mathf.Max(0f, deltaTime);
                if (_blendElapsed >= _blend.BlendTime)
                {
                    _blendFrom = null;
                }
                else
                {
                    CameraState from = _blendFrom != null && _blendFrom.isActiveAndEnabled ? _blendFrom.State : _blendFromState;
                    state = CameraState.Lerp(from, state, _blend.Evaluate(_blendElapsed / _blend.BlendTime));
                }
            }

            _outputState = state;
            transform.SetPositionAndRotation(state.FinalPosition, state.FinalOrientation);
            // Only the field of view reaches the Unity camera. Cinemachine's brain also copies the
            // clip planes and orthographic size from the lens.
            if (TryGetComponent(out Camera outputCamera)) outputCamera.fieldOfView = state.Lens.FieldOfView;
        }
    }
}
