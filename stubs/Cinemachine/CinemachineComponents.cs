// Stand-in for Cinemachine 2's pipeline components (CinemachineComponentBase and the Body/Aim components the game uses).
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        internal abstract CinemachineCore.Stage Stage { get; }

        public virtual bool BodyAppliesAfterAim => false;

        internal CinemachineVirtualCameraBase VirtualCamera => GetComponent<CinemachineVirtualCameraBase>();

        internal Transform FollowTarget
        {
            get
            {
                CinemachineVirtualCameraBase vcam = VirtualCamera;
                return vcam != null ? vcam.Follow : null;
            }
        }

        internal abstract void MutateCameraState(ref CameraState state, float deltaTime);

        internal virtual void OnForceCameraPosition(Vector3 pos, Quaternion rot)
        {
        }

        /// The part of the change that damping lets through this step: all of it with no damping or no valid previous frame.
        internal static Vector3 Damp(Vector3 change, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f || deltaTime < 0f) return change;
            return change * (1f - Mathf.Exp(-4.6f * deltaTime / dampTime));
        }
    }

    public class CinemachineHardLockToTarget : CinemachineComponentBase
    {
        public float m_Damping;

        private Vector3 _previousPosition;
        private bool _hasPrevious;

        internal override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;

        internal override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            Transform target = FollowTarget;
            if (target == null) return;
            Vector3 position = target.position;
            if (_hasPrevious && deltaTime >= 0f)
                position = _previousPosition + Damp(position - _previousPosition, m_Damping, deltaTime);
            _previousPosition = position;
            _hasPrevious = true;
            state.RawPosition = position;
        }

        internal override void OnForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            _previousPosition = pos;
            _hasPrevious = true;
        }
    }

    /// <summary>
    /// No damping here: the camera snaps to the rotated offset every frame. Cinemachine's
    /// transposer damps each axis and offers several binding modes.
    /// </summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);

        internal override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;

        internal override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            Transform target = FollowTarget;
            if (target == null) return;
            state.RawPosition = target.position + Quaternion.Euler(0f, target.eulerAngles.y, 0f) * m_FollowOffset;
        }
    }

    /// <summary>
    /// No orbit axis or heading settings, so it places the camera exactly as the transposer does.
    /// </summary>
    public class CinemachineOrbitalTransposer : CinemachineTransposer
    {
    }

    /// <summary>
    /// Keeps only the distance behind the aimed orientation. Cinemachine's framing transposer also
    /// moves the camera to hold the target at a screen position, with dead zones and damping.
    /// </summary>
    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_CameraDistance = 10f;

        internal override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;

        public override bool BodyAppliesAfterAim => true;

        internal override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            Transform target = FollowTarget;
            if (target == null) return;
            state.RawPosition = target.position - state.RawOrientation * Vector3.forward * m_CameraDistance;
        }
    }

    /// <summary>
    /// No damping, camera side or obstacle avoidance, which Cinemachine's third-person follow
    /// provides.
    /// </summary>
    public class Cinemachine3rdPersonFollow : CinemachineComponentBase
    {
        public Vector3 ShoulderOffset = new Vector3(0.5f, -0.4f, 0f);
        public float VerticalArmLength = 0.4f;
        public float CameraDistance = 2f;

        internal override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;

        internal override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            Transform target = FollowTarget;
            if (target == null) return;
            Quaternion heading = target.rotation;
            Vector3 hand = target.position + heading * ShoulderOffset + heading * Vector3.up * VerticalArmLength;
            state.RawPosition = hand - heading * Vector3.forward * CameraDistance;
            state.RawOrientation = heading;
        }
    }

    public class CinemachineSameAsFollowTarget : CinemachineComponentBase
    {
        internal override CinemachineCore.Stage Stage => CinemachineCore.Stage.Aim;

        internal override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            Transform target = FollowTarget;
            if (target != null) state.RawOrientation = target.rotation;
        }
    }

    /// <summary>
    /// Only turns toward the look-at point. Cinemachine's group composer also frames the target
    /// group's bounds by dollying or zooming within these limits; the limits take no effect here.
    /// </summary>
    public class CinemachineGroupComposer : CinemachineComponentBase
    {
        public float m_MinimumDistance = 1f;
        public float m_MaximumDistance = 5000f;
        public float m_MaxDollyIn = 5000f;
        public float m_MaxDollyOut = 5000f;

        internal override CinemachineCore.Stage Stage => CinemachineCore.Stage.Aim;

        internal override void MutateCameraState(ref CameraState state, float deltaTime)
        {
            if (!state.HasLookAt) return;
            Vector3 toTarget = state.ReferenceLookAt - state.CorrectedPosition;
            if (toTarget.sqrMagnitude > 1e-8f) state.RawOrientation = Quaternion.LookRotation(toTarget, state.ReferenceUp);
        }
    }
}
