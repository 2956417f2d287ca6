/*
 * Turns a count into a percent of Total (50 of 200 gives 25), returning the last result, first -1,
 * when either is not positive.
 */
namespace ConnectionProperties
{
	internal class ProgressTracker
	{
		public void SetTotal(long total)
		{
			this.Total = total;
		}

		internal int GetPercent(long current)
		{
			bool flag = this.Total <= 0L || current <= 0L;
			if (!flag)
			{
				this.lastPercent = (int)(100 * current / this.Total);
			}
			return this.lastPercent;
		}

		internal long Total = 0L;

		private int lastPercent = -1;
	}
}
