// Stand-in for UnityEngine.Random (Unity engine): seedable; int Range excludes max, float Range includes it.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// Seeds System.Random, so a seed's sequence differs from the one Unity gives.
        /// </summary>
        public static void InitState(int seed) => generator = new System.Random(seed);

        public static float value => (float)generator.Next(0, 16777217) / 16777216f;

        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive)
            : minInclusive > maxExclusive ? maxExclusive + 1 + generator.Next(0, minInclusive - maxExclusive)
            : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
