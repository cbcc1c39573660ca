// Stand-in for UnityEngine.Random (Unity engine random numbers): only the members the game and the stand-ins call.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int s_seed;

        public static void InitState(int seed) { s_seed = seed; rng = new System.Random(seed); }
        public static int seed { get => s_seed; set => InitState(value); }

        // In [0, 1], both ends included.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        // min included, max excluded (when max < min: in (max, min]); min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? (int)(min + (long)(rng.NextDouble() * ((long)max - min))) : (int)(max + 1 + (long)(rng.NextDouble() * ((long)min - max)));
        }
        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector2 insideUnitCircle
        {
            get { float a = (float)(rng.NextDouble() * 2.0 * Math.PI), r = (float)Math.Sqrt(value); return new Vector2(r * (float)Math.Cos(a), r * (float)Math.Sin(a)); }
        }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), a = (float)(rng.NextDouble() * 2.0 * Math.PI), r = (float)Math.Sqrt(1f - z * z); return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
