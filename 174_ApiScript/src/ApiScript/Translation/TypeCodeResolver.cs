/*
 * Settles a mixed type histogram on one type code. Decide returns 2 when index 2 has any count. It
 * also returns 2 when a number appears with boolean, binary, date or ObjectId counts, or when two
 * of boolean, binary and date appear together. Otherwise it prefers 19 over 1 among the
 * floating-point slots, then 18 among the integer slots, and else returns the dominant type it was
 * given.
 */
namespace ApiScript.Translation
{
	internal sealed class TypeCodeResolver
	{
		private readonly int[] counts;

		private readonly int fallbackType;

		public TypeCodeResolver(int[] counts, int fallbackType)
		{
			this.counts = counts;
			this.fallbackType = fallbackType;
		}

		private bool HasNumber(int[] d)
		{
			return this.HasFloatingPoint(d) || this.HasInteger(d);
		}

		private bool HasFloatingPoint(int[] d)
		{
			return d[1] > 0 || d[19] > 0;
		}

		private bool HasObjectId(int[] d)
		{
			return d[7] > 0;
		}

		private bool HasInteger(int[] d)
		{
			return d[18] > 0 || d[16] > 0;
		}

		private bool HasBoolean(int[] d)
		{
			return d[8] > 0;
		}

		private bool HasDate(int[] d)
		{
			return d[9] > 0 || d[17] > 0;
		}

		private bool HasString(int[] d)
		{
			return d[2] > 0;
		}

		private bool HasBinary(int[] d)
		{
			return d[5] > 0;
		}

		/// <summary>
		/// Example: counts at 16 and 8 give 2, counts at 16 and 18 give 18, and counts only at 16
		/// return the fallback.
		/// </summary>
		public int Decide()
		{
			if (this.HasString(this.counts))
			{
				return 2;
			}
			if (this.HasNumber(this.counts) && (this.HasBoolean(this.counts) || this.HasBinary(this.counts) || this.HasDate(this.counts) || this.HasObjectId(this.counts)))
			{
				return 2;
			}
			if (this.HasBoolean(this.counts) && this.HasBinary(this.counts))
			{
				return 2;
			}
			if (this.HasBoolean(this.counts) && this.HasDate(this.counts))
			{
				return 2;
			}
			if (this.HasBinary(this.counts) && this.HasDate(this.counts))
			{
				return 2;
			}
			if (this.HasFloatingPoint(this.counts))
			{
				if (this.counts[19] > 0)
				{
					return 19;
				}
				if (this.counts[1] > 0)
				{
					return 1;
				}
			}
			if (this.HasInteger(this.counts) && this.counts[18] > 0)
			{
				return 18;
			}
			return this.fallbackType;
		}
	}
}
