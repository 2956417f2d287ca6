using System;

namespace QueryEngine {
	/// <summary>
	/// Represents nth_value and last_value window function aggregates.
	/// </summary>
	internal class CountAggregate : CounterValue {

		/// <summary>
		/// Number of rows seen outside the running frame, waiting to be counted once a frame row
		/// arrives.
		/// </summary>
		private int pendingCount = 0;

		/// <summary>
		/// Initializes an instance of nth_value or last_value window function aggregator.
		/// </summary>
		public CountAggregate() : base((Object)0) {
		}

        /// <summary>
        /// Returns a new instance of the function with a new state.
        /// </summary>
        /// <returns>a new instance of the function.</returns>
        public override CounterValue CloneCounter() {

			CountAggregate a = new CountAggregate();
			a.pendingCount = pendingCount;
			CounterValue b = a;
			return b;

        }

		/// <summary>
		/// Resets the window function state.
		/// </summary>
		protected override void ResetValue() {
			pendingCount = 0;
		}

		/// <summary>
		/// Updates the window function state.
		/// </summary>
		/// <param name="a">The row number number in the running frame (starting from 1) or in the window partition (0).</param>
		/// <param name="b">Set to true if the row belongs to the running window frame. Always true for a standard window.</param>
		/// <param name="d">The context.</param>
		public virtual void Accumulate(int a, bool b, IQueryContext d) {

			// Reset	
			if (b) {
				// A row that starts a running frame discards any waiting rows.
				pendingCount = 0;
			}

			// Next values are remembered in the cache
			if (a != 0) {
				// A frame row counts itself and then every waiting row; with two waiting rows the
				// count grows by three.
				Increment();
				for (; pendingCount > 0; pendingCount--) {
					Increment();
				}
			}
			else {
				// A row outside the frame is only remembered, not counted yet.
				pendingCount++;
			}
		}

        /// <summary>
        /// Sets the last calculated partial result.
        /// </summary>
        /// <param name="a">The last calculated partial result.</param>
        public override void SetValue(Object a) {
		}

        /// <summary>
        /// Returns the last calculated partial result.
        /// </summary>
        /// <returns>the last calculated partial result</returns>
        public override Object GetValue() {
			Object a = GetCount();
			return a;
		}

	}

}
