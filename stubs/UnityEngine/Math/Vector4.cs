// Stand-in for UnityEngine.Vector4: real vector maths, no engine here.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's tolerant ==, exact Equals, hash and F2 text. JsonIgnore, which Unity's Vector4
    /// lacks, stops Newtonsoft from writing the computed magnitudes.
    /// </summary>
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public const float kEpsilon = 1E-05f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public Vector4(float x, float y, float z) { this.x = x; this.y = y; this.z = z; w = 0f; }

        [JsonIgnore] public float sqrMagnitude => x * x + y * y + z * z + w * w;
        [JsonIgnore] public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static Vector4 operator /(Vector4 a, float d) => new Vector4(a.x / d, a.y / d, a.z / d, a.w / d);

        public static bool operator ==(Vector4 lhs, Vector4 rhs) => (lhs - rhs).sqrMagnitude < kEpsilon * kEpsilon;
        public static bool operator !=(Vector4 lhs, Vector4 rhs) => !(lhs == rhs);

        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);
        public static implicit operator Vector2(Vector4 v) => new Vector2(v.x, v.y);

        public bool Equals(Vector4 other) => x == other.x && y == other.y && z == other.z && w == other.w;

        public override bool Equals(object other) => other is Vector4 v && Equals(v);

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString()
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            return "(" + x.ToString("F2", culture) + ", " + y.ToString("F2", culture) + ", " + z.ToString("F2", culture) + ", " + w.ToString("F2", culture) + ")";
        }
    }
}
