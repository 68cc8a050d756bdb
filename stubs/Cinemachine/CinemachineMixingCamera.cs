// Stand-in for Cinemachine 2's CinemachineMixingCamera: its state is the weighted mix of its child vcams' states.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineMixingCamera : CinemachineVirtualCameraBase
    {
        public float m_Weight0 = 0.5f;
        public float m_Weight1 = 0.5f;
        public float m_Weight2 = 0.5f;
        public float m_Weight3 = 0.5f;
        public float m_Weight4 = 0.5f;
        public float m_Weight5 = 0.5f;
        public float m_Weight6 = 0.5f;
        public float m_Weight7 = 0.5f;

        private float GetWeight(int index)
        {
            switch (index)
            {
                case 0: return m_Weight0;
                case 1: return m_Weight1;
                case 2: return m_Weight2;
                case 3: return m_Weight3;
                case 4: return m_Weight4;
                case 5: return m_Weight5;
                case 6: return m_Weight6;
                case 7: return m_Weight7;
                default: return 0f;
            }
        }

        internal override void InternalUpdateCameraState(Vector3 worldUp, float deltaTime)
        {
            List<CinemachineVirtualCameraBase> children = new List<CinemachineVirtualCameraBase>();
            for (int c = 0; c < transform.childCount; c++)
            {
                CinemachineVirtualCameraBase vcam = transform.GetChild(c).GetComponent<CinemachineVirtualCameraBase>();
                if (vcam != null && vcam.isActiveAndEnabled) children.Add(vcam);
            }

            CameraState state = PullStateFromTransform(LensSettings.Default, worldUp);
            float total = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                float weight = GetWeight(i);
                children[i].InternalUpdateCameraState(worldUp, deltaTime);
                if (weight <= 0f) continue;
                state = total <= 0f ? children[i].State : CameraState.Lerp(state, children[i].State, weight / (total + weight));
                total += weight;
            }

            InvokePostPipelineStageCallback(CinemachineCore.Stage.Finalize, ref state, deltaTime);
            m_State = state;
            PreviousStateIsValid = true;
        }
    }
}
