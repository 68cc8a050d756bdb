// Stand-in for Cinemachine 2's CinemachineExtension and CinemachineCollider: behaviours on a vcam called after each pipeline stage.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected abstract void PostPipelineStageCallback(
            CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);

        internal void InvokeCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
        }
    }

    /// Keeps its settings; walls are not resolved here.
    public class CinemachineCollider : CinemachineExtension
    {
        public LayerMask m_CollideAgainst = 1;
        public LayerMask m_TransparentLayers = 0;
        public float m_CameraRadius = 0.1f;

        protected override void PostPipelineStageCallback(
            CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
        }
    }
}
