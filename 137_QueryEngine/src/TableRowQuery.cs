/*
 * Delegate taking ItemsArgs of GridEntry and ValueBag.
 */
namespace QueryEngine {
	internal delegate void TableRowQuery(QueryEngine.ItemsArgs<QueryEngine.GridEntry, QueryEngine.ValueBag> e);
}
