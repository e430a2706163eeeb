// Stand-in for UnityEngine.Random (Unity cannot be had here): the members the game calls, backed by one System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// A seed gives System.Random's sequence here, not the one Unity's own generator gives for
        /// that seed.
        /// </summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return (int)(minInclusive - rng.NextInt64((long)minInclusive - maxExclusive));
            return minInclusive;
        }
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Inclusive of both 0 and 1, like Unity.
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        public static Vector3 insideUnitSphere
        {
            get { while (true) { Vector3 v = new Vector3(Signed(), Signed(), Signed()); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector2 insideUnitCircle
        {
            get { while (true) { Vector2 v = new Vector2(Signed(), Signed()); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 onUnitSphere
        {
            get { while (true) { Vector3 v = new Vector3(Signed(), Signed(), Signed()); float sq = v.sqrMagnitude; if (sq <= 1f && sq > 1e-6f) return v / (float)Math.Sqrt(sq); } }
        }
        public static Quaternion rotation
        {
            get
            {
                double u1 = rng.NextDouble(), u2 = rng.NextDouble() * 2.0 * Math.PI, u3 = rng.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
        public static Quaternion rotationUniform => rotation;

        static float Signed() => (float)(rng.NextDouble() * 2.0 - 1.0);
    }
}
