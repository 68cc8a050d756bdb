// Stand-in for Cinemachine 2's Cinemachine.Utility vector and quaternion extensions.
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
        {
            return vector - Vector3.Dot(vector, planeNormal) * planeNormal;
        }
    }

    public static class UnityQuaternionExtensions
    {
        /// Pitch (x, positive looks down) and yaw (y, about worldUp) that turn orient's forward onto lookAtDir.
        public static Vector2 GetCameraRotationToTarget(this Quaternion orient, Vector3 lookAtDir, Vector3 worldUp)
        {
            if (lookAtDir.sqrMagnitude < 1e-8f) return Vector2.zero;
            Vector3 up = worldUp.normalized;
            Vector3 forward = orient * Vector3.forward;

            float yaw = 0f;
            Vector3 fromFlat = forward.ProjectOntoPlane(up);
            Vector3 toFlat = lookAtDir.ProjectOntoPlane(up);
            if (fromFlat.sqrMagnitude > 1e-8f && toFlat.sqrMagnitude > 1e-8f)
            {
                yaw = Mathf.Atan2(Vector3.Dot(Vector3.Cross(fromFlat, toFlat), up), Vector3.Dot(fromFlat, toFlat)) * Mathf.Rad2Deg;
            }

            float pitch = Elevation(forward, up) - Elevation(lookAtDir, up);
            return new Vector2(pitch, yaw);
        }

        public static Quaternion ApplyCameraRotation(this Quaternion orient, Vector2 rot, Vector3 worldUp)
        {
            Quaternion q = Quaternion.AngleAxis(rot.y, worldUp.normalized) * orient;
            return Quaternion.AngleAxis(rot.x, q * Vector3.right) * q;
        }

        private static float Elevation(Vector3 direction, Vector3 up)
        {
            float sin = Vector3.Dot(direction.normalized, up);
            return Mathf.Asin(Mathf.Clamp(sin, -1f, 1f)) * Mathf.Rad2Deg;
        }
    }
}
