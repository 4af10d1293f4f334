// Stand-in for Unity's Random (UnityEngine): a seedable System.Random, fixed seed 0 until InitState, so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Integer range: max is exclusive; returns min when min == max.
        public static int Range(int min, int max)
        {
            if (min < max) return min + rng.Next(max - min);
            if (min > max) return min - rng.Next(min - max);
            return min;
        }

        // Float range: both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
