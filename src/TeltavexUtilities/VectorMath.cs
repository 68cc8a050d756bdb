/*
 * Static helpers for angles between directions and for testing a point against frustum planes. On
 * NaN, yaw and pitch fall back to 0 and log only the first time for each, using two static flags
 * shared by all callers.
 */
using PelbeLia;
using Cinemachine.Utility;
using UnityEngine;

namespace TeltavexUtilities
{
    public static class VectorMath
    {
        private static bool hasWarnedYawNaN = false;
        private static bool hasWarnedPitchNaN = false;
        /// <summary>
        /// Gives the signed angle from forward to direction about normal after flattening both onto
        /// the plane; for example, forward (0,0,1), direction (1,0,0) and normal up give 90.
        /// </summary>
        public static float ComputeRotationAroundAxis(in Vector3 forward, in Vector3 direction, in Vector3 normal)
        {
            var temp1 = forward.ProjectOntoPlane(normal).normalized;
            var temp2 = direction.ProjectOntoPlane(normal).normalized;
            var temp3 = Vector3.SignedAngle(temp1, temp2, normal);
            while (temp3 > 180)
                temp3 -= 360;
            while (temp3 < -180)
                temp3 += 360;
            return temp3;
        }

        public static float ComputeYawDegrees(in Vector3 direction, bool checkNaN = true)
        {
            // Atan2(x, z) measures from +Z toward +X, so (1,0,0) gives 90 and (0,0,-1) gives 180.
            var temp = Mathf.Rad2Deg * Mathf.Atan2(direction.x, direction.z);
            if(checkNaN && float.IsNaN(temp))
            {
                if(!hasWarnedYawNaN)//warn once because this can be very spammy.
                {
                    Teltavex.LogError($"{nameof(ComputeYawDegrees)} returned a NaN! YUCK! Setting to 0.");
                    hasWarnedYawNaN = true;
                }
                temp = 0;
            }
            return temp;
        }
        
        public static float ComputePitchDegrees(in Vector3 direction, bool checkNaN = true)
        {
            // Takes the Asin of -y, so straight down (y = -1) gives 90 and straight up gives -90;
            // a y outside -1..1 gives NaN.
            var temp = Mathf.Rad2Deg * Mathf.Asin(-direction.y);
            if(checkNaN && float.IsNaN(temp))
            {
                if(!hasWarnedPitchNaN)//warn once because this can be very spammy.
                {
                    Teltavex.LogError($"{nameof(ComputePitchDegrees)} returned a NaN! YUCK! Setting to 0.");
                    hasWarnedPitchNaN = true;
                }
                temp = 0;
            }
            return temp;
        }

        /// <summary>
        /// True only when the point lies strictly on the normal side of every plane, so a point
        /// exactly on a plane fails.
        /// </summary>
        public static bool TestPointInFrustum(in Plane[] frustum, in Vector3 point)
        {
            // A wrong count is only logged; the test still runs over the given planes, and an
            // empty array yields true.
            if(frustum.Length != 6)
            {
                Teltavex.LogError("Frustum is a bad size! Test results will likely be wrong!");
            }

            var temp = true;
            foreach(var p in frustum)
            {
                // The offset from a plane to the point runs along the normal when the point is on
                // the plane's front side.
                var temp2 = AreSameHemisphere(p.normal, point - p.ClosestPointOnPlane(point));
                if(temp2 == false)
                {
                    temp = false;
                }
            }
            return temp;
        }

        /// <summary>
        /// The test is strictly greater than zero, so perpendicular or zero vectors count as not in
        /// the same hemisphere.
        /// </summary>
        public static bool AreSameHemisphere(Vector3 a, Vector3 b)
        {
            return(Vector3.Dot(a,b) > 0f);
        }
    }
}
