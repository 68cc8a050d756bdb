// Stand-in for the CameraShake package's Displacement: a position and euler-angle offset pair.
using UnityEngine;

namespace CameraShake
{
    public struct Displacement
    {
        public Vector3 position;
        public Vector3 eulerAngles;

        public Displacement(Vector3 position, Vector3 eulerAngles)
        {
            this.position = position;
            this.eulerAngles = eulerAngles;
        }

        public Displacement(Vector3 position)
        {
            this.position = position;
            eulerAngles = Vector3.zero;
        }

        public static Displacement Zero => new Displacement(Vector3.zero, Vector3.zero);

        public static Displacement operator +(Displacement a, Displacement b) =>
            new Displacement(a.position + b.position, a.eulerAngles + b.eulerAngles);

        public static Displacement operator -(Displacement a, Displacement b) =>
            new Displacement(a.position - b.position, a.eulerAngles - b.eulerAngles);

        public static Displacement operator *(Displacement a, float k) => new Displacement(a.position * k, a.eulerAngles * k);

        /// Component-wise product, for a strength or axis multiplier.
        public Displacement ScaledBy(Displacement scale) =>
            new Displacement(Scale(position, scale.position), Scale(eulerAngles, scale.eulerAngles));

        public Displacement ScaledBy(float positionScale, float rotationScale) =>
            new Displacement(position * positionScale, eulerAngles * rotationScale);

        /// Each part scaled to unit length (a zero part stays zero).
        public Displacement Normalized => new Displacement(Unit(position), Unit(eulerAngles));

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static Vector3 Unit(Vector3 v) => v.sqrMagnitude > 1e-12f ? v / v.magnitude : Vector3.zero;

        public static Displacement Lerp(Displacement a, Displacement b, float t) => a + (b - a) * t;
    }
}
