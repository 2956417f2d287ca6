using System;

namespace QueryEngine {
	/// <summary>
	/// Represents a window function aggregator.
	/// </summary>
	internal abstract class WindowFunction : ColumnSourceBase {

		// Function definition
		private AggregateTerm function;

        /// <summary>
        /// Creates a window function aggregator.
        /// </summary>
        /// <param name="a">The function expression</param>
        /// <param name="b">The parent function context.</param>
        public static ExpressionNode2 CreateWindow(AggregateTerm a, IExpression b) {

			// Sanity
			if (b != null && b.IsLeaf()) {
				// Climbs to the root expression to decide which clause holds the window function.
				while (b.GetParent() != null)
					b = b.GetParent();
				// A root that is not expanded means a WHERE or HAVING clause, where windows are
				// rejected.
				if (!b.IsExpanded()) {
					throw new Exception("Window function is not allowed in " + (b.HasChildren() ? "HAVING clause" : "WHERE clause"));
				}
			}

			ExpressionNode2 e;
			// Function names are matched through IdentifierUtil.NamesEqual; unknown names fail.
			if (IdentifierUtil.NamesEqual(a.e(), "TumblingWindow")) { // A fixed size sliding window
				e = new TumblingWindow(a, b);
			}
			else if (IdentifierUtil.NamesEqual(a.e(), "HoppingWindow")) { // A moving sliding window
				e = new HoppingWindow(a, b);
			}
			else if (IdentifierUtil.NamesEqual(a.e(), "_ROW_NUMBER_")) { // Virtual row number function
				e = new RowNumberWindow(a, b);
			}
			else {
				throw new Exception("Unsupported windowing function " + a.e());
			}
			return e;

		}

		/// <summary>
		/// Returns the window function definition.
		/// </summary>
		public AggregateTerm GetFunction() {
			AggregateTerm a = function;
			return a;
		}

		/// <summary>
		/// Initializes a window function aggregator.
		/// </summary>
		/// <param name="a">The function expression</param>
		/// <param name="b">The name</param>
		/// <param name="e">The parent function context.</param>
		protected WindowFunction(AggregateTerm a, string b, IExpression e) : base(a, b, e) {
			function = a;
		}

        /// <summary>
		/// Returns a function definition related to this window function.
		/// </summary>
		/// <param name="a">The execution context.</param>
        protected override IColumnInfo CreateColumn(IQueryContext a) {
			// Only passes the context to the arguments; the column definition is left to
			// subclasses.
			foreach (ExpressionNode2 b in GetSiblings().CreateEnumerator()) {
				b.SetContext(a);
			}
			IColumnInfo e = null;
			return e;
		}

		/// <summary>
		/// Calculates the window function value.
		/// </summary>
		/// <param name="a">The execution context.</param>
		protected override IValueNode CreateAggregate(IRow a) {

			// Get the argument values
			ItemList<IValueNode> b = new ItemList<IValueNode>();
			foreach (ExpressionNode2 e in GetSiblings().CreateEnumerator()) {
				IValueNode f = e.Resolve(a);
				b.Add(f);
			}
			// Resolved argument values are reduced with no extra state object.
			IValueNode h = ReduceValues(b, null);
			return h;

		}

		/// <summary>
		/// Returns a window function calculator for the corresponding window function based
		/// on select clause of the window function.
		/// </summary>
		/// <param name="a">The context.</param>
		/// <returns>a window function.</returns>
		protected override IValueNode CreateCountValue(IRow a) {

			// Get the argument values
			ItemList<IValueNode> b = new ItemList<IValueNode>();
			foreach (ExpressionNode2 e in GetSiblings().CreateEnumerator()) {
				IValueNode f = e.Evaluate(a);
				b.Add(f);
			}
			// Evaluated argument values, not resolved ones, are used for the final result.
			IValueNode h = FinalizeValues(b);
			return h;

		}


		/// <summary>
		/// Calculates a windowing function result for a row specified by the context.
		/// </summary>
		/// <param name="a">The the function result value columns.</param>
		/// <param name="b">The the function argument value.</param>
		/// <returns>The new function value.</returns>
		protected abstract IValueNode ReduceValues(ItemList<IValueNode> a, Object b);

		/// <summary>
		/// Returns the window function result calculator.
		/// </summary>
		/// <param name="a">The function arguments</param>
		/// <returns>The window function result calculator.</returns>
		protected abstract IValueNode FinalizeValues(ItemList<IValueNode> a);
	}
}
