namespace QueryEngine {
	/// <summary>
	/// Represents first_value window function aggregates.
	/// </summary>
	internal sealed class ForwardingCountAggregate : ChainedCountAggregate {

        /// <summary>
        /// Returns a new instance of the function with a new state.
        /// </summary>
        /// <returns>a new instance of the function.</returns>
        public override CounterValue CloneCounter() {
			CounterValue a = new ForwardingCountAggregate();
			return a;
        }

		/// <summary>
		/// Updates the window function state.
		/// </summary>
		/// <param name="a">The row number number in the running frame (starting from 1) or in the window partition (0).</param>
		/// <param name="b">Set to true if the row belongs to the running window frame. Always true for a standard window.</param>
		/// <param name="d">The context.</param>
		public override void Accumulate(int a, bool b, IQueryContext d) {
			// Every row is counted, whatever its frame position.
			Increment();
		}
	}
}
