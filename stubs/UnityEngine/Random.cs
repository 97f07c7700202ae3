// Stand-in for Unity's Random: one seeded generator; InitState seeds it again.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>0 to 1, both included.</summary>
        public static float value => (float)(generator.Next(0, 16777217) / 16777216.0);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? minInclusive + generator.Next(maxExclusive - minInclusive) : minInclusive;
        }

        /// <summary>Both bounds are included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
