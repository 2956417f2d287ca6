using System;

namespace QueryEngine {

    /// <summary>
    /// Represents PERCENT_RANK function aggregate.
    /// </summary>
    internal sealed class VarianceAggregate : CounterValue {

		/// <summary>
		/// Initializes the aggregate with the specified initial value.
		/// </summary>
		/// <param name="a">The initial value.</param>
		public VarianceAggregate(double a) : base((Object)a) {
		}

        /// <summary>
		/// Resets the last calculated partial result.
		/// </summary>
        protected override void ResetValue() {
		}

        /// <summary>
        /// Returns a new instance of the function with a new state.
        /// </summary>
        /// <returns>a new instance of the function.</returns>
        public override CounterValue CloneCounter() {
			CounterValue a = new VarianceAggregate((double)this.GetValue());
			return a;
		}

		/// <summary>
		/// Updates the counter.
		/// </summary>
		/// <param name="a">the total row count</param>
		/// <param name="b">Set to true if this is the first row.</param>
		/// <param name="d">Set to true on the end of a partition.</param>
		public void Finish(int a, bool b, bool d) {

			// Init
			if (b) {
				// The first row of a partition restarts the count of rows seen.
				Reset();
			}

			// Calc each row
			if (d) {
				long e = GetCount();
				// The rank is rows before this one over total rows minus one; the fifth row of 11
				// gives 4 / 10 = 0.4. One row or fewer gives 0 to avoid dividing by zero.
				double f = a <= 1 ? 0d : (double)e / (a - 1);
				this.SetValue((Object)f);
			}

			// Cache the result
			Increment();
		}

	}
}
