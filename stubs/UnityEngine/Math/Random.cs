// Stand-in for UnityEngine.Random: a seedable random source with Unity's ranges, no engine here.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws Unity-style random values from one shared System.Random, which InitState replaces with
    /// a seeded one. A seed therefore yields a different sequence from Unity's own generator, so
    /// seeded results here will not match those of a Unity build.
    /// </summary>
    public static class Random
    {
        private static System.Random source = new System.Random();

        public static void InitState(int seed) { source = new System.Random(seed); }

        public static float value => (float)source.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
                return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(source.NextDouble() * ((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(source.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        [Obsolete("Use Random.Range instead")]
        public static float RandomRange(float min, float max) => Range(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = source.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(source.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = source.NextDouble() * 2.0 - 1.0;
                double angle = source.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(source.NextDouble(), 1.0 / 3.0);

        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = source.NextDouble();
                double u2 = source.NextDouble() * Math.PI * 2.0;
                double u3 = source.NextDouble() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1);
                double b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
