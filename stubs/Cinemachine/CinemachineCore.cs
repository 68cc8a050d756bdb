// Stand-in for Cinemachine 2's CinemachineCore: the registry of brains and virtual cameras, and the update that runs them.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public sealed class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }

        public delegate CinemachineBlendDefinition GetBlendOverrideDelegate(
            ICinemachineCamera fromVcam, ICinemachineCamera toVcam, CinemachineBlendDefinition defaultBlend, MonoBehaviour owner);

        public static GetBlendOverrideDelegate GetBlendOverride;

        private static CinemachineCore s_instance;
        public static CinemachineCore Instance => s_instance ?? (s_instance = new CinemachineCore());

        private static readonly List<CinemachineBrain> s_brains = new List<CinemachineBrain>();
        private static readonly List<CinemachineVirtualCameraBase> s_vcams = new List<CinemachineVirtualCameraBase>();
        private static int s_activationSerial;

        static CinemachineCore()
        {
            EngineLoop.onLateUpdate += () => UpdateBrains(false, Time.deltaTime);
            EngineLoop.onFixedStep += () => UpdateBrains(true, Time.fixedDeltaTime);
            EngineLoop.onReset += () =>
            {
                s_brains.Clear();
                s_vcams.Clear();
                GetBlendOverride = null;
            };
        }

        public int BrainCount => s_brains.Count;

        public CinemachineBrain GetActiveBrain(int index) => s_brains[index];

        public int VirtualCameraCount => s_vcams.Count;

        internal static void AddBrain(CinemachineBrain brain)
        {
            if (!s_brains.Contains(brain)) s_brains.Add(brain);
        }

        internal static void RemoveBrain(CinemachineBrain brain) => s_brains.Remove(brain);

        internal static int AddVirtualCamera(CinemachineVirtualCameraBase vcam)
        {
            if (!s_vcams.Contains(vcam)) s_vcams.Add(vcam);
            return ++s_activationSerial;
        }

        internal static void RemoveVirtualCamera(CinemachineVirtualCameraBase vcam) => s_vcams.Remove(vcam);

        /// The live candidate: the enabled top-level vcam with the highest priority, the most recently enabled on a tie.
        internal static CinemachineVirtualCameraBase TopCamera()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase vcam in s_vcams)
            {
                if (vcam == null || !vcam.isActiveAndEnabled || vcam.ParentCamera != null) continue;
                if (best == null || vcam.Priority > best.Priority
                    || (vcam.Priority == best.Priority && vcam.activationSerial > best.activationSerial))
                    best = vcam;
            }
            return best;
        }

        private static void UpdateBrains(bool fixedStep, float deltaTime)
        {
            List<CinemachineBrain> brains = new List<CinemachineBrain>();
            foreach (CinemachineBrain brain in s_brains)
            {
                if (brain == null || !brain.isActiveAndEnabled) continue;
                // A brain set to ManualUpdate is skipped, and nothing in this stub updates it.
                if (brain.m_UpdateMethod == CinemachineBrain.UpdateMethod.ManualUpdate) continue;
                // SmartUpdate brains run only in the late-update pass here. Cinemachine's
                // SmartUpdate chooses fixed or late update for each vcam from how its target
                // moves.
                if ((brain.m_UpdateMethod == CinemachineBrain.UpdateMethod.FixedUpdate) == fixedStep) brains.Add(brain);
            }
            if (brains.Count == 0) return;

            foreach (CinemachineBrain brain in brains) brain.ChooseActiveCamera();

            foreach (CinemachineVirtualCameraBase vcam in s_vcams.ToArray())
            {
                if (vcam == null || !vcam.isActiveAndEnabled || vcam.ParentCamera != null) continue;
                vcam.InternalUpdateCameraState(Vector3.up, deltaTime);
            }

            foreach (CinemachineBrain brain in brains) brain.ApplyOutput(deltaTime);
        }
    }
}
