/*
 * Counts the type codes seen for one key in a 256-slot histogram, then resolves them once to a
 * single type and caches that answer.
 */
namespace ApiScript.Translation
{
	internal sealed class BsonTypeStatistics
	{
		public string Label;

		public readonly string Key;

		public readonly bool IsFlag;

		public int Count = 0;

		public int[] Histogram = new int[256];

		public int[] Scores = new int[256];

		/// <summary>
		/// -1 marks an unresolved result, so after the first Resolve call later changes to
		/// Histogram are not reflected.
		/// </summary>
		private int resolvedType = -1;

		public BsonTypeStatistics(string key, bool isFlag)
		{
			this.Key = key;
			this.IsFlag = isFlag;
		}

		public int Resolve()
		{
			if (this.resolvedType != -1)
			{
				return this.resolvedType;
			}
			int dominantType = BsonTypeStatistics.FindDominantType(this.Histogram);
			int result = BsonTypeStatistics.ResolveType(this.Histogram, dominantType);
			this.resolvedType = result;
			return this.resolvedType;
		}

		/// <summary>
		/// Starts at index 2 and moves only on a strictly larger count, skipping index 10. Index 2
		/// therefore wins any tie with it, and an all-zero histogram gives 2; for example
		/// counts[16]=5 with counts[2]=5 gives 2.
		/// </summary>
		private static int FindDominantType(int[] counts)
		{
			int best = 2;
			for (int i = 0; i < counts.Length; i++)
			{
				if (10 == i)
				{
					continue;
				}
				if (counts[i] > counts[best])
				{
					best = i;
				}
			}
			return best;
		}

		/// <summary>
		/// Only these dominant types are decided again from the whole histogram by
		/// TypeCodeResolver; any other is returned unchanged.
		/// </summary>
		private static int ResolveType(int[] counts, int dominantType)
		{
			int result = dominantType;
			switch (dominantType)
			{
			case 1:
			case 5:
			case 8:
			case 9:
			case 10:
			case 16:
			case 18:
			case 19:
				result = new TypeCodeResolver(counts, dominantType).Decide();
				break;
			}
			return result;
		}
	}
}
