// Stand-in for Cinemachine 2's ICinemachineCamera and CinemachineVirtualCameraBase: priority, targets, the computed state and the extension pipeline.
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        public int m_Priority = 10;

        [SerializeField] private Transform m_Follow;
        [SerializeField] private Transform m_LookAt;

        protected CameraState m_State = CameraState.Default;
        internal int activationSerial;

        public string Name => name;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        public virtual Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }

        public virtual Transform LookAt
        {
            get => m_LookAt;
            set => m_LookAt = value;
        }

        public CameraState State => m_State;

        public bool PreviousStateIsValid { get; set; }

        internal CinemachineVirtualCameraBase ParentCamera =>
            transform.parent != null ? transform.parent.GetComponent<CinemachineVirtualCameraBase>() : null;

        protected virtual void OnEnable()
        {
            activationSerial = CinemachineCore.AddVirtualCamera(this);
        }

        protected virtual void OnDisable()
        {
            CinemachineCore.RemoveVirtualCamera(this);
        }

        protected virtual void OnDestroy()
        {
            CinemachineCore.RemoveVirtualCamera(this);
        }

        public virtual void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            transform.SetPositionAndRotation(pos, rot);
            m_State.RawPosition = pos;
            m_State.RawOrientation = rot;
            m_State.PositionCorrection = Vector3.zero;
            m_State.OrientationCorrection = Quaternion.identity;
        }

        internal abstract void InternalUpdateCameraState(Vector3 worldUp, float deltaTime);

        /// A fresh state at the vcam's own pose, with its lens and look-at target.
        internal CameraState PullStateFromTransform(LensSettings lens, Vector3 worldUp)
        {
            CameraState state = CameraState.Default;
            state.Lens = lens;
            state.ReferenceUp = worldUp;
            state.RawPosition = transform.position;
            state.RawOrientation = transform.rotation;
            if (LookAt != null) state.ReferenceLookAt = LookAt.position;
            return state;
        }

        /// <summary>
        /// Runs only this vcam's own extensions. Cinemachine also passes the state up to each
        /// parent vcam's extensions.
        /// </summary>
        internal void InvokePostPipelineStageCallback(CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            foreach (CinemachineExtension extension in GetComponents<CinemachineExtension>())
            {
                if (extension != null && extension.enabled)
                    extension.InvokeCallback(this, stage, ref state, deltaTime);
            }
        }

        /// Keeps the state and moves the vcam's transform to its raw pose, as Cinemachine does.
        internal void CommitState(CameraState state)
        {
            m_State = state;
            transform.SetPositionAndRotation(state.RawPosition, state.RawOrientation);
            PreviousStateIsValid = true;
        }
    }
}
