/*
 * Delegate taking ItemsArgs of DualTextHolder and GridEntry.
 */
namespace QueryEngine {
	internal delegate void TableListQuery(QueryEngine.ItemsArgs<QueryEngine.DualTextHolder, QueryEngine.GridEntry> e);
}
