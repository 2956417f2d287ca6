namespace QueryEngine {
	/// <summary>
	/// Implements tumbling window functionality.
	/// </summary>
	internal sealed class TumblingWindow : HoppingWindow {

		/// <summary>
		/// Initializes an aggerate window function.
		/// </summary>
		/// <param name="a">The function definition</param>
		/// <param name="b">The parent function context.</param>
		public TumblingWindow(AggregateTerm a, IExpression b) : base(a, b, 3, "TumblingWindow") {
		}

		/// <summary>
		/// Uses default sliding window lenght as a tumbling window.
		/// </summary>
		/// <param name="a">The execution context.</param>
        protected override IColumnInfo CreateColumn(IQueryContext a) {

			// Read the window function definition
			IColumnInfo b = base.CreateColumn(a);

			// Done
			return b;
		}
	}

}
