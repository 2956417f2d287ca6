/*
 * Delegate taking ItemsArgs of GridEntry and GridRow.
 */
namespace QueryEngine {
	internal delegate void TableColumnQuery(QueryEngine.ItemsArgs<QueryEngine.GridEntry, QueryEngine.GridRow> e);
}
