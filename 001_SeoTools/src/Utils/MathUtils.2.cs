using System;

namespace SeoTools.Utils
{
		public static class MathUtils
		{

				public static long Median(long[] vector)
				{
						if (vector.Length == 0) return 0;
						// Sorts a copy, so the caller's array keeps its order.
						var vector2 = (long[])vector.Clone();
						Array.Sort(vector2);

						var mid = vector2.Length;

						if (mid % 2 == 0)
						{
								var i = mid / 2;
								// Summing as double avoids long overflow; halves round to even, so
								// {2,3} gives 2.
								return (long)Math.Round((vector2[i] + ((double)vector2[i - 1])) / 2);
						}
						return vector2[mid / 2];
				}

				public static Boolean IsPowerOf(Int64 n, Int32 power)
				{
						if (n == 0) return false;
						while (n % power == 0) n /= power;
						return n == 1;

				}
		}
}
