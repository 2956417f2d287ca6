namespace ExcelOnline.Settings
{
	/// <summary>
	/// Transform step that writes rows into a table.
	/// </summary>
	internal class TableTransformStep : TransformStepBase
	{
		/// <summary>
		/// The table the rows are written to.
		/// </summary>
		protected internal DataTable Table;
		/// <summary>
		/// The name of the target table.
		/// </summary>
		protected internal string TableName;
		/// <summary>
		/// Load the transform.
		/// </summary>
		/// <param name="context"></param>
		public override void Initialize(ConnectorContext context)
		{
			TableName = context.lY("transform:tableName");
			// The connection entry must be a DataProvider2, or the cast throws.
			Table = QueryRewriter.A((DataProvider2)context.lv("connection"), TableName);
		}
		/// <summary>
		/// Write the row to the table.
		/// </summary>
		/// <param name="row"></param>
		public override void Save(RowData row)
		{
			// Save sets Processed.
			QueryRewriter.X((ColumnNameGenerator)(object)row.aD(), Table, "other:internalname");
			Processed = true;
		}
		/// <summary>
		/// Whether the step still expects a row.
		/// </summary>
		/// <returns></returns>
		public override bool IsPending()
		{
			// Once set, the step reports pending on every call whether or not a row was saved.
			// Nothing shown here ever sets it.
			if (this.alwaysPending)
				return true;
			// With the flag off, the step stops expecting rows after the first Save.
			return !Processed;
		}
		protected internal bool Processed = false;
		private bool alwaysPending = false;
	}
}
