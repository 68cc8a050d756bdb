// Stand-in for Cinemachine 2's CinemachineVirtualCamera: a lens plus Body and Aim components run through the pipeline stages.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;

        /// <summary>
        /// Components sit on the vcam's own GameObject in this stub. Cinemachine keeps them on a
        /// hidden child object.
        /// </summary>
        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage)
        {
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
            {
                if (c != null && c.Stage == stage) return c;
            }
            return null;
        }

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
            {
                if (c is T t && c != null) return t;
            }
            return null;
        }

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T component = gameObject.AddComponent<T>();
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
            {
                if (c != component && c != null && c.Stage == component.Stage) DestroyImmediate(c);
            }
            return component;
        }

        public override void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            base.ForceCameraPosition(pos, rot);
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
            {
                if (c != null) c.OnForceCameraPosition(pos, rot);
            }
        }

        internal override void InternalUpdateCameraState(Vector3 worldUp, float deltaTime)
        {
            if (!PreviousStateIsValid) deltaTime = -1;
            CameraState state = PullStateFromTransform(m_Lens, worldUp);

            CinemachineComponentBase body = GetCinemachineComponent(CinemachineCore.Stage.Body);
            CinemachineComponentBase aim = GetCinemachineComponent(CinemachineCore.Stage.Aim);
            if (body != null && body.BodyAppliesAfterAim)
            {
                RunStage(CinemachineCore.Stage.Aim, aim, ref state, deltaTime);
                RunStage(CinemachineCore.Stage.Body, body, ref state, deltaTime);
            }
            else
            {
                RunStage(CinemachineCore.Stage.Body, body, ref state, deltaTime);
                RunStage(CinemachineCore.Stage.Aim, aim, ref state, deltaTime);
            }
            // No noise component is ever run, so the Noise stage only calls extensions.
            RunStage(CinemachineCore.Stage.Noise, null, ref state, deltaTime);
            RunStage(CinemachineCore.Stage.Finalize, null, ref state, deltaTime);

            CommitState(state);
        }

        private void RunStage(CinemachineCore.Stage stage, CinemachineComponentBase component, ref CameraState state, float deltaTime)
        {
            if (component != null && component.enabled) component.MutateCameraState(ref state, deltaTime);
            InvokePostPipelineStageCallback(stage, ref state, deltaTime);
        }
    }
}
