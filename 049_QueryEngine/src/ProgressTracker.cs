/*
 * Turns current out of total into a percent, so 50 of 200 gives 25; non-positive inputs return the
 * previous value, -1 at first.
 */
namespace QueryEngine {
	internal class ProgressTracker {
		internal int ComputePercent(long current) {
			if (total > 0 && current > 0) {
				percent = (int)(100 * current / total);
			}

			return percent;
		}

		public void SetTotal(long value) {
			total = value;
		}

		internal long total = 0;
		private int percent = -1;
	}
}
