/*
 * Small numeric helpers for median and integer-power checks.
 */
using System;

namespace SeoTools.Utils
{
    public static class MathUtils
    {
        /// <summary>
        /// Sorts a copy, leaving the input unchanged.
        /// </summary>
        public static long Median(long[] vector)
        {
            if (vector.Length == 0)
            {
                return 0;
            }

            var clone = (long[])vector.Clone();
            Array.Sort(clone);
            var size = clone.Length;
            if (size % 2 == 0)
            {
                int mid = size / 2;
                // Even counts average the two middle values with Math.Round's default to-even
                // rounding: {1,2,3,4} gives 2.5, which rounds to 2.
                return (long)Math.Round(((double)clone[mid] + (double)clone[mid - 1]) / 2.0);
            }
            else
            {
                return clone[size / 2];
            }
        }

        public static bool IsPowerOf(long n, int power)
        {
            while ((n % power == 0) && n > 0)
            {
                n /= power;
            }
            return n == 1;
        }
    }
}
