using System;

namespace QueryEngine {
	
	/// <summary>
	/// Represents SUM_DISTRIBUTE function result.
	/// </summary>
	internal sealed class RankAggregate : CounterValue {

		/// <summary>
		/// Initializes an instance of SUM_DISTRIBUTE function result.
		/// </summary>
		/// <param name="a">The bucket count.</param>
		public RankAggregate(long a) : base((Object)a) {
		}

		/// <summary>
		/// Resets the last calculated partial result.
		/// </summary>
		protected override void ResetValue() {
			// A negative remainder marks that it must be recomputed from the next row count.
			remainder = -1;
			this.SetValue((Object)1L);
		}

        /// <summary>
        /// Returns a new instance of the function with a new state.
        /// </summary>
        /// <returns>a new instance of the function.</returns>
        public override CounterValue CloneCounter() {
			// The clone keeps the current bucket index and remainder.
			RankAggregate a = new RankAggregate((long)(this.GetValue()));
			a.remainder = remainder;
			CounterValue b = a;
			return b;
        }

        // For the boundary rows
        long remainder = -1;

		/// <summary>
		/// Updates the function result.
		/// </summary>
		/// <param name="a">The bucket count.</param>
		/// <param name="b">The rows count.</param>
		/// <param name="f">Set to true if this is the first row.</param>
		public void Accumulate(long a, int b, bool f) {

			// Init
			if (f) {
				// The first row of a partition restarts at bucket 1.
				Reset();
			}

			// How mutch each rows would get on avearage
			long h = b / a;

			// Excessive rows should be distribute to several first buckets
			if (remainder < 0) {
				// Computed only once per partition; with 10 rows over 3 buckets each bucket gets 3
				// rows and the remainder 1 gives the first bucket an extra row.
				remainder = b % a;
			}

			// Get the eumulated bucket index
			long i = (long)(this.GetValue());

			// Get the number of this row
			long k = GetCount();

			// Update the result
			bool m = (k > h);
			// At the boundary, a bucket still owed an extra row keeps this row and uses up one
			// remainder.
			if (k == h) {
				if (remainder > 0) {
					m = false;
					remainder--;
				}
				else {
					m = true;
				}
			}
			// Moving on to the next bucket restarts the row count for it.
			if (m) {
				this.SetValue((Object)(i + 1L));
				ClearCount();
			}

			// Cache the result
			Increment();

		}

	}

}
