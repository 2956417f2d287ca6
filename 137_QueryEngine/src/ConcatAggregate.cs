using System;

namespace QueryEngine {
	/// <summary>
	/// Represents LIST function result.
	/// </summary>
	internal sealed class ConcatAggregate : CounterValue {

		// Stored string builder for partial result calculation.
		private SqlBuilder builder;

		// True when the builder was emptied by a reset and no item has been written since.
		private bool emptied;

		/// <summary>
		/// Initializes an instance of LIST function result.
		/// </summary>
		public ConcatAggregate() : base((Object)null) {
		}

		/// <summary>
		/// Returns a string representation of the specified value.
		/// </summary>
		/// <param name="a">The parameter whose string representation is returned.</param>
		/// <param name="b">The context.</param>
		/// <returns>A string representation of the specified value.</returns>
		private String ToText(IValueNode a, IQueryContext b) {
			String d;
			// HasValue returning true means the value is null here, so a null argument contributes
			// no text.
			if (a.HasValue()) {
				d = null;
			}
			else {
				// Non-string values are converted through a cursor from the context; strings are
				// taken as they are.
				if (a.GetKind() != Defaults.DefaultRegistry.Y.g()) { // Not a STRING
					d = b.CreateCursor(true).CG(a.GetValue());
				}
				else {
					d = (String)a.GetValue();
				}
			}
			return d;
		}

		/// <summary>
		/// Updates the function result.
		/// </summary>
		/// <param name="a">The current values.</param>
		/// <param name="b">The previous values.</param>
		/// <param name="d">The types context.</param>
		public void Accumulate(IValueNode a, ItemList<IValueNode> b, IQueryContext d) {
			String e = ToText(a, d);
			// The first call creates the builder and writes no delimiter, so the separator only
			// goes between items.
			if (builder == null) {
				builder = new SqlBuilder();
			}
			else if (emptied) {
				emptied = false;
			}
			else {

				// Build the delimeter
				String f = null;
				// The first of the previous values, when present, supplies the delimiter; a
				// missing or null one falls back to a comma.
				if (b != null && b.CountItems() > 0) {
					IValueNode h = b.GetAt(0);
					f = ToText(h, d);
					if (f == null) {
						f = ",";
					}
				}
				builder.Py(f == null ? "," : f);

			}
			// A null item appends nothing, yet the delimiter before it is still written.
			builder.Py(e);
		}

        /// <summary>
        /// Returns a new instance of the function with a new state.
        /// </summary>
        /// <returns>a new instance of the function.</returns>
        public override CounterValue CloneCounter() {

			ConcatAggregate a = new ConcatAggregate();
			if (builder != null) {
				// The clone gets its own builder seeded with the current text, so later appends to
				// either copy stay separate.
				a.builder = new SqlBuilder();
				a.builder.Py(builder.ToString());
				a.emptied = emptied;
			}

			CounterValue b = a;
			return b;

        }

        /// <summary>
		/// Resets the last calculated partial result.
		/// </summary>
        protected override void ResetValue() {
			if (builder != null) {
				// The builder is emptied but kept, so after a reset HasValue stays false and
				// GetValue returns an empty string rather than null.
				builder.W(0);
				emptied = true;
			}
		}

        /// <summary>
        /// Returns true if the last calculated partial result is null.
        /// </summary>
        /// <returns>true if the last calculated partial result is null.</returns>
        public override bool HasValue() {
			// True means no item has been accumulated yet, so the result is null.
			bool a = builder == null;
			return a;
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
			Object a = this.HasValue() ? null : builder.ToString();
			return a;
		}

	}

}
