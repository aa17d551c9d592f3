// Stand-in for the Unity engine: UnityEngine.Random, a shared generator (System.Random inside).
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        /// <summary>An int in [minInclusive, maxExclusive); minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;
    }
}
