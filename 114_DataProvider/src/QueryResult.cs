namespace DataProvider
{
	/// <summary>
	/// Class for collecting column metadata.
	/// </summary>
	internal sealed class QueryResult
	{
		/// <summary>
		/// Column metadata in result order; the array is kept as given, not copied.
		/// </summary>
		public readonly ColumnInfo[] Items;
		/// <summary>
		/// Rows collected for these columns, filled after construction.
		/// </summary>
		public ItemList<IPropertyBag> Pending = new ItemList<IPropertyBag>();

		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal QueryResult(ColumnInfo[] columns)
		{
			this.Items = columns;
		}

	}


}
