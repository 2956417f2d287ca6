using System;
using CS;

namespace QueryEngine {
	/// <summary>
	/// Implements virtual row_number() function.
	/// </summary>
	internal sealed class RowNumberWindow : WindowFunction {

		/// <summary>
		/// Initializes a function aggregator.
		/// </summary>
		/// <param name="a">The function expression</param>
		/// <param name="b">The name</param>
		public RowNumberWindow(AggregateTerm a, IExpression b) : base(a, "_ROW_NUMBER_", b) {
			// The argument slot is filled with an evaluator producing the running row number.
			this.Swap(null, new RowNumberEvaluator((IExpression)this));
		}

		// The index of a window to be sliced from
		private int startOffset = Int32.MaxValue;

		/// <summary>
		/// Returns a function definition related to this window function.
		/// </summary>
		/// <param name="a">The execution context.</param>
        protected override IColumnInfo CreateColumn(IQueryContext a) {
			// The result column is an integer column with a display size of 11.
			IColumnInfo b = new ColumnDefinition3(-1, "", "", "", "", this.GetName(), GetTitle(), 11, 0,
				11, 0, 0, false, false, false, true, true, false, false, null, null,
				null);
			return b;
		}

		/// <summary>
		/// The argument value substitutes the window function value.
		/// </summary>
		/// <param name="a">The the function result value columns.</param>
		/// <param name="b">The the function argument value.</param>
		/// <returns>The new function value.</returns>
		protected override IValueNode ReduceValues(ItemList<IValueNode> a, Object b) {
			// The row number comes from the single argument, so the value passes through
			// unchanged.
			return a.GetAt(0);
		}

		/// <summary>
		/// Returns the first argument value.
		/// </summary>
		/// <param name="a">The function arguments</param>
		/// <returns>the first argument value</returns>
		protected override IValueNode FinalizeValues(ItemList<IValueNode> a) {
			return a.GetAt(0);
		}

		/// <summary>
		/// Sets the initial preferred function slicing offset.
		/// </summary>
		/// <param name="a">The preferred offset index.</param>
		public override void SetWeight(int a) {
			// Only a top-level function takes the offset; nested ones keep the default.
			if (this.GetParent() == null)
				startOffset = a;
		}

		/// <summary>
		/// Returns the initial preferred function slicing offset.
		/// </summary>
		public override int GetWeight() {
			return startOffset;
		}

		/// <summary>
		/// Provides a row number aggregate expression with the column alias.
		/// </summary>
		public sealed class RowNumberEvaluator : TableRef {

			// The processing row details
			private IQueryContext context;

			/// <summary>
			/// Initializes a row number aggregate context.
			/// </summary>
			/// <param name="a">The parent context.</param>
			public RowNumberEvaluator(IExpression a) : base(new BoolConstant(DataKind.Integer, (string)null), a, (string)null) {
			}

			/// <summary>
			/// Returns a private copy of aggregated function instance.
			/// </summary>
			private RowNumberEvaluator(RowNumberEvaluator a) : base((TableRef)a) {
			}

			/// <summary>
			/// Sets the running row index.
			/// </summary>
			/// <param name="a">The row index in the running window.</param>
			public override void SetContext(IQueryContext a) {
				base.SetContext(a);
				context = a;
			}

			/// <summary>
			/// Returns the running row number.
			/// </summary>
			/// <param name="a">The execution context.</param>
			/// <returns>the row number.</returns>
			public override IValueNode Resolve(IRow a) {
				// The row number is the row's running total, so it depends on the row passed in.
				IValueNode b = new IntegerConstant(a.GetTotal(), 11, context.IsCancelled());
				return b;
			}

			/// <summary>
			/// Optimises the aggregate expression execution for a standard window.
			/// </summary>
			/// <returns>an optimised aggregator.</returns>
			protected override OperandBase CreateCopy() {
				// Each copy gets its own evaluator; the context is set again on the copy.
				OperandBase a = new RowNumberEvaluator(this);
				return a;
			}

		}

	}

}
