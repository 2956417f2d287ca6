namespace QueryEngine {
	/// <summary>
	/// Represents last_value window function aggregates.
	/// </summary>
	internal class ChainedCountAggregate : CountAggregate {

        /// <summary>
        /// Returns a new instance of the function with a new state.
        /// </summary>
        /// <returns>a new instance of the function.</returns>
        public override CounterValue CloneCounter() {
			// No waiting count is copied, because this subclass never defers rows.
			ChainedCountAggregate a = new ChainedCountAggregate();
			CounterValue b = a;
			return b;
        }

        /// <summary>
		/// Resets the window function state.
		/// </summary>
		protected override void ResetValue() {
		}

		/// <summary>
		/// Updates the window function state.
		/// </summary>
		/// <param name="a">The row number number in the running frame (starting from 1) or in the window partition (0).</param>
		/// <param name="b">Set to true if the row belongs to the running window frame. Always true for a standard window.</param>
		/// <param name="d">The context.</param>
		public override void Accumulate(int a, bool b, IQueryContext d) {
			// Only rows inside the frame are counted; rows with index zero are ignored, not
			// deferred.
			if (a != 0) {
				Increment();
			}
		}
	}
}
