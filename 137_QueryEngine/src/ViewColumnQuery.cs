/*
 * Delegate taking ItemsArgs of EntryGroup and GridRow.
 */
namespace QueryEngine {
	internal delegate void ViewColumnQuery(QueryEngine.ItemsArgs<QueryEngine.EntryGroup, QueryEngine.GridRow> e);
}
