// Stand-in for Unity's UnityEngine.Random, written for this project: System.Random underneath, seedable.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Inclusive of both ends (within float precision), as in Unity.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(rng.Next(0, 16777217) / 16777216.0);
        }

        // max exclusive; Range(n, n) returns n; with max < min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (max > min) return min + (int)(rng.NextDouble() * ((long)max - min));
            if (max < min) return min - (int)(rng.NextDouble() * ((long)min - max));
            return min;
        }
    }
}
