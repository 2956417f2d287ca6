using System;

namespace QueryRewriting
{
	/// <summary>
	/// ROW_NUMBER analytic function implementation.
	/// </summary>
	internal sealed class RowNumberWindow : WindowFunction
	{

		/// <summary>
		/// New instance of row number analytic function
		/// </summary>
		public RowNumberWindow(FunctionCall call, hVS window) : base(call, "_ROW_NUMBER_", window)
		{
			// Registers the state object that produces the row numbers.
			oC(null, new RowNumberState(this));
		} //--- RowNumberWindow()

		#region initialization
		/// <summary>
		/// Returns description of the result column
		/// </summary>
		/// <param name="row">row of the underlying result set; not used in this function, could be null</param>
		protected override ProcedureInfo InitializeWindows(hcq row)
		{
			// Describes the result column with type code 11, the same code the row number values
			// are created with.
			return new ColumnSpec(-1, "", "", "", "", az(), xN(), 11, 0, 11, 0, 0, false, false, false, true, true, false, false, null, null, null);
		} //--- InitializeWindows()
		#endregion //--- initialization region


		/// <summary>
		/// Returns the first argument value
		/// </summary>
		/// <param name="state">state object</param>
		protected override hVN CombineResults(ItemList<hVN> values, object state)
		{
			return values.tk(0);
		} //--- CombineResults()

		/// <summary>
		/// Returns the first argument value
		/// </summary>
		protected override hVN ReduceResults(ItemList<hVN> values)
		{
			return values.tk(0);
		} //--- ReduceResults()


		public override void SetRowLimit(int limit)
		{
			// Only a window without a parent stores the limit; nested windows keep Int32.MaxValue,
			// meaning unlimited.
			if(xu() == null)
			{
				//--- the whole filtering window; OK
				this.rowLimit = limit;
			}
		}

		public override int GetRowLimit()
		{
			return rowLimit;
		}


		private int rowLimit = Int32.MaxValue;

		#region RowNumberState
		public sealed class RowNumberState  : hym
		{
			/// <summary>
			/// new instance
			/// </summary>
			/// <param name="window">window definition</param>
			public RowNumberState(hVS window)
				: base(new Literal(ParameterKind.C, (string)null), window, (string)null)
			{
			} //--- RowNumberState()

			/// <summary>
			/// Copy constructor
			/// </summary>
			/// <param name="other">instance to copy</param>
			private RowNumberState(RowNumberState other) : base(other)
			{
			} //--- RowNumberState()

			/// <summary>
			/// Loads row
			/// </summary>
			/// <param name="row">current row</param>
			public override void Nz(hcq row)
			{
				base.Nz(row);
				this.row = row;
			} //--- Nz()
			
			/// <summary>
			/// Returns value
			/// </summary>
			public override hVN ComputeRowNumber(hVy value)
			{
				// The number comes from the row loaded in Nz, so Nz must run before this.
				return new hVu(value.Gf(), 11, row.WJ());
			} //--- ComputeRowNumber()

			protected override hlK Clone()
			{
				return new RowNumberState(this);
			} //--- Clone()

			private hcq row = null;
		} //--- RowNumberState
		#endregion
	} //--- RowNumberWindow
}
