// Stand-in for Cinemachine 2's CameraState and LensSettings: the pose and lens a virtual camera computes each frame.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;

        internal static LensSettings Default => new LensSettings { FieldOfView = 40f };
    }

    public struct CameraState
    {
        public LensSettings Lens;
        public Vector3 ReferenceUp;
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public Vector3 PositionCorrection;
        public Quaternion OrientationCorrection;

        private Vector3 _referenceLookAt;
        private bool _hasLookAt;

        public Vector3 ReferenceLookAt
        {
            get => _referenceLookAt;
            set { _referenceLookAt = value; _hasLookAt = true; }
        }

        public bool HasLookAt => _hasLookAt;

        public Vector3 CorrectedPosition => RawPosition + PositionCorrection;
        public Quaternion CorrectedOrientation => RawOrientation * OrientationCorrection;
        public Vector3 FinalPosition => CorrectedPosition;
        public Quaternion FinalOrientation => CorrectedOrientation;

        internal static CameraState Default => new CameraState
        {
            Lens = LensSettings.Default,
            ReferenceUp = Vector3.up,
            RawPosition = Vector3.zero,
            RawOrientation = Quaternion.identity,
            PositionCorrection = Vector3.zero,
            OrientationCorrection = Quaternion.identity
        };

        /// <summary>
        /// Only the position and lens field of view are interpolated and the orientation slerped,
        /// with the up vector and look-at point taken from b. Cinemachine's Lerp also blends the up
        /// vector and look-at points.
        /// </summary>
        internal static CameraState Lerp(CameraState a, CameraState b, float t)
        {
            CameraState s = Default;
            s.Lens.FieldOfView = Mathf.Lerp(a.Lens.FieldOfView, b.Lens.FieldOfView, t);
            s.ReferenceUp = b.ReferenceUp;
            s.RawPosition = Vector3.Lerp(a.FinalPosition, b.FinalPosition, t);
            s.RawOrientation = Quaternion.Slerp(a.FinalOrientation, b.FinalOrientation, t);
            if (b.HasLookAt) s.ReferenceLookAt = b.ReferenceLookAt;
            return s;
        }
    }
}
