// Stand-in for Cinemachine 2's CinemachineFreeLook: keeps its lens and targets; it holds its pose and turns to its look-at target (no orbits).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public bool m_CommonLens = true;
        public LensSettings m_Lens = LensSettings.Default;

        internal override void InternalUpdateCameraState(Vector3 worldUp, float deltaTime)
        {
            CameraState state = PullStateFromTransform(m_Lens, worldUp);
            InvokePostPipelineStageCallback(CinemachineCore.Stage.Body, ref state, deltaTime);
            Vector3 toTarget = state.ReferenceLookAt - state.CorrectedPosition;
            if (state.HasLookAt && toTarget.sqrMagnitude > 1e-8f)
                state.RawOrientation = Quaternion.LookRotation(toTarget, worldUp);
            InvokePostPipelineStageCallback(CinemachineCore.Stage.Aim, ref state, deltaTime);
            InvokePostPipelineStageCallback(CinemachineCore.Stage.Noise, ref state, deltaTime);
            InvokePostPipelineStageCallback(CinemachineCore.Stage.Finalize, ref state, deltaTime);
            CommitState(state);
        }
    }
}
