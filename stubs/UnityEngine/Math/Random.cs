// Stand-in for UnityEngine.Random (Unity engine random numbers): only the members the game and the stand-ins call.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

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
    }
}
