using System;
using CS;

namespace QueryEngine {

	/// <summary>
	/// Implements mowing window functionality.
	/// </summary>
	internal class HoppingWindow : WindowFunction {

		/// <summary>
		/// Validates and updates the Hopping window function definition from the corresponding tumbling window function.
		/// </summary>
		/// <param name="a">The original window function definition.</param>
		/// <param name="b">The expected window parameters count.</param>
		/// <returns>the modified window function definition.</returns>
		private static AggregateTerm ValidateDefinition(AggregateTerm a, int b) {

			// Validate window funcrion definition
			NodeList<Expr> e = a.V();
			// Takes between one and the expected count of parameters.
			if (e == null || e.fv() > b || e.fv() < 1) {
				throw new Exception("Wrong parameters in function " + a.e());
			}

			Expr h = e.A(0);
			if (!(h is Expression)) {
				throw new Exception("Wrong parameters in function " + a.e());
			}
			String i = ((Expression)h).e();
			// A nested call is accepted only when it is Duration, and then the definition is kept
			// as is.
			if (h is AggregateTerm) {
				if (IdentifierUtil.NamesEqual(i, "Duration")) {
					return a;
				}
				else {
					throw new Exception("Wrong parameters in function " + a.e());
				}
			}
			else {
				// A plain first argument also needs the length parameter after it.
				if (e.fv() < 2) {
					throw new Exception("Wrong parameters in function " + a.e());
				}
			}

			// Update the window function definition
			NodeList<Expr> k = new NodeList<Expr>();
			// The first argument name becomes a Duration constant; parameters beyond the expected
			// count are dropped.
			k.Add(new BoolConstant(DataKind.Duration, i));
			for (int m = 1; m < b && m < e.fv(); ++m) {
				k.Add(e.A(m));
			}
			return new AggregateTerm(a.e(), k);

		}

		/// <summary>
		/// Initializes an aggerate window function.
		/// </summary>
		/// <param name="a">The function definition</param>
		/// <param name="b">The parent function context.</param>
		public HoppingWindow(AggregateTerm a, IExpression b) : this(a, b, 4, "HoppingWindow") {
		}

		// Window length
		private int windowLength = 1;

		// Window offset
		private int windowShift = 1;

		// Skipped count.
		private int skippedCount = 0;
		
		// The all aprameters count
		private int parameterCount = 4;

		/// <summary>
		/// Initializes an aggerate window function.
		/// </summary>
		/// <param name="a">The function definition</param>
		/// <param name="b">The parent function context.</param>
		/// <param name="e">The expected window parameters count.</param>
		/// <param name="h">The aggregator name</param>
		protected HoppingWindow(AggregateTerm a, IExpression b, int e, string h) : base(ValidateDefinition(a, e), h, b) {
			parameterCount = e;
		}

		/// <summary>
		/// Converts the window function definition loaded from the SQL definition
		/// to a particular window behaviour like a sliding window or tumbling window.
		/// </summary>
        protected override IColumnInfo CreateColumn(IQueryContext a) {

			// Read the window function definition
			IColumnInfo b = base.CreateColumn(a);

			// Validate column index
			ExpressionNode2 e = GetSiblings().GetAt(1);
			// Length and shift must be constant, non-null values.
			if (!e.IsRoot() || e.HasValue()) {
				throw new Exception("Wrong " + GetTitle() + " parameter value");
			}
			windowLength = (int)e.GetValue();

			// Validate value index
			if (GetSiblings().CountItems() == 2) {
				// With only a length the shift equals it, giving non-overlapping windows.
				windowShift = windowLength;
			}
			else {

				// Validate value index
				e = GetSiblings().GetAt(2);
				if (!e.IsRoot() || e.HasValue()) {
					throw new Exception("Wrong " + GetTitle() + " parameter value");
				}
				windowShift = (int)e.GetValue();

			}

			// Validate window definition
			if (windowLength <= 0 || windowShift > windowLength || windowShift < 1) {
				throw new Exception("Wrong " + GetTitle() + " parameter value");
			}

			IColumnInfo h = b;
			return h;

		}

		// Results list
		private HoppingWindowState state;

		/// <summary>
		/// Returns the argument values of a new row.
		/// </summary>
		/// <param name="a">The the function result value columns.</param>
		/// <param name="b">The the function argument value.</param>
		/// <returns>The sliding window result value for a new row.</returns>
		protected override IValueNode ReduceValues(ItemList<IValueNode> a, Object b) {

			// Start a new window if required
			if (state == null || state.Add(b)) {
				// A new window starts when the current one has moved by its shift; the old one is
				// chained on unless already finished.
				state = new HoppingWindowState(null, windowLength, windowShift, state);
			}

			// Return values
			IValueNode e = state;
			return e;

		}

		/// <summary>
		/// Returns a function results list instance.
		/// </summary>
		/// <param name="a">The function arguments</param>
		/// <returns>null.</returns>
		protected override IValueNode FinalizeValues(ItemList<IValueNode> a) {
			IValueNode b = null;
			return b;
		}

		/// <summary>
		/// Represents a sliding window results with cascading windows.
		/// </summary>
		public sealed class HoppingWindowState : WindowFrameNode {

			// A next function result cache
			private HoppingWindowState next;

			// The cached value
			private Object value;

			// The sliding window length
			private int length;

			// The sliding window shift
			private int shift;

			// True if the running window has been finished and should be passed upwards.
			private bool windowClosed;

			/// <summary>
			/// Initializes a sliding window instance.
			/// </summary>
			/// <param name="a">The stored value.</param>
			/// <param name="b">The window length.</param>
			/// <param name="e">The window shift.</param>
			/// <param name="i">The new window lazy provider.</param>
			public HoppingWindowState(Object a, int b, int e, HoppingWindowState i) {
				value = a;
				length = b;
				shift = e;
				// A finished window is not chained, so the chain holds only open windows.
				next = i == null || i.IsBounded() ? null : i;
			}

			// The global row index
			int rowIndex = 0;

			/// <summary>
			/// Returns true if the current value should be removed from the sliding
			/// window results list.
			/// </summary>
			/// <param name="a">The current value</param>
			private bool ExceedsLength(Object a) {
				bool b = rowIndex >= length;
				return b;
			}

			/// <summary>
			/// Returns true if the current window should be removed from the results list.
			/// </summary>
			/// <param name="a">The current value</param>
			private bool ShouldCloseWindow(Object a) {
				bool b = !windowClosed && rowIndex >= shift;
				if (b) {
					windowClosed = true;
				}
				return b;
			}

			/// <summary>
			/// Returns true if all current rows have been gone and the
			/// partiotion must start from the beginning.
			/// </summary>
			/// <param name="a">The current value</param>
			/// <returns>true if the chained window should be dropped.</returns>
			private bool ShouldDropNext(Object a) {
				bool b = rowIndex >= length - shift;
				return b;
			}

			/// <summary>
			/// Returns the running window depth.
			/// </summary>
			/// <returns>the running window depth.</returns>
			public override int GetMinimum() {
				// Depth counts this window plus each open window chained behind it.
				int a = next == null ? 1 : next.GetMinimum() + 1;
				return a;
			}

			/// <summary>
			/// Returns the running window of the particular depth or null if there's no window.
			/// </summary>
			/// <param name="a">The window depth.</param>
			/// <returns>the running window of the particular depth or null if there's no window.</returns>
			public override uhu GetRange(int a) {
				uhu b = a == 0 ? this : next == null ? null : next.GetRange(a - 1);
				return b;
			}

			/// <summary>
			/// Calculates the current row number in the window results.
			/// </summary>
			/// <param name="a">The value of the added record.</param>
			/// <returns>true if this is the last row.</returns>
			public bool Add(Object a) {

				// Calculate the row number
				rowIndex++;

				// Pass the values to the chaind object
				if (next != null) {
					// Older windows see the row first, keeping their counts in step with this one.
					next.Add(a);
				}

				// Remove a single value if required
				if (ExceedsLength(a)) {
					MarkFinished();
				}

				// Remove a partial window if required
				if (ShouldDropNext(a)) {
					next = null;
				}
				
				// Remove a whole window if required
				bool b = ShouldCloseWindow(a);
				return b;
 
			}

			/// <summary>
			/// Sets the running window to the end status.
			/// </summary>
			public override void MarkFinished() {
				base.MarkFinished();
				if (next != null) {
					next.MarkFinished();
				}
				// Unlinks the chain once finished so later rows are not passed on.
				next = null;
			}
		}
	}

}
