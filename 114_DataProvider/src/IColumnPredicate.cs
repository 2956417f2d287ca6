/*
 * Child node describing a column through its table definition, label, source and origin, ordinal
 * and depth. It also binds metadata, derives new predicates and writes SQL text.
 */
namespace DataProvider
{
	internal interface IColumnPredicate : ChildNode, INode, IObjectSink, IListItem
	{
		TableRef GetDefinition();
		void SetDefinition(TableRef definition);
		string GetLabel();
		TableSource GetSource();
		TableSource GetOrigin();
		bool IsSimple();
		void SetOrdinal(int ordinal);
		int GetOrdinal();
		void ApplyMetadata(int ordinal, ColumnInfo column);
		void SetParent(INode parent);
		void Assign(IColumnPredicate source);
		/// <summary>
		/// Derive builds another predicate from an ordinal and a ColumnEntry, the same entry type
		/// GetContext returns.
		/// </summary>
		IColumnPredicate Derive(int ordinal, SelectResolver.ColumnMap.ColumnEntry entry);
		int GetDepth();
		SelectResolver.ColumnMap.ColumnEntry GetContext();
		/// <summary>
		/// Returns a TextBuilder, so the caller can go on appending to the result.
		/// </summary>
		TextBuilder AppendSql(TextBuilder builder);
	}
}
