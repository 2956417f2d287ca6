namespace QueryEngine
{
	/// <exclude/>
	///<summary>
	///Collects the rows produced while loading an XML or JSON document.
	///</summary>
	internal sealed class RowCollector : TableSinkBase, ITableSink
	{
		private ConstraintStateList<IEntry> rows = new ConstraintStateList<IEntry>();

		public ConstraintStateList<IEntry> GetRows()
		{
			return rows;
		}

		/// <summary>
		/// Each node becomes one entry, with the node's attributes copied onto it.
		/// </summary>
		public void AddRow(IDocumentNode node)
		{
			IEntry entry = node.CreateEntry();
			StringHelper.CopyValues(node.GetAttributes(), entry, false);
			rows.Add((object)entry);
		}

		/// <summary>
		/// Bulk additions are ignored; only AddRow collects rows.
		/// </summary>
		public void AddRows(TypedList<IEntry> entries)
		{
		}
	}
}
