// Stand-in for the Unity engine: UnityEngine.Random, a shared generator (System.Random inside).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>Reseeds the generator (repeatable runs).</summary>
        public static void InitState(int seed) => rng = new System.Random(seed);

        /// <summary>An int in [minInclusive, maxExclusive); minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);

        /// <summary>A float in [0, 1].</summary>
        public static float value => (float)rng.NextDouble();
    }
}
