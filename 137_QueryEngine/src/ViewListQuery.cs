/*
 * Delegate taking ItemsArgs of TextHolder and EntryGroup.
 */
namespace QueryEngine {
	internal delegate void ViewListQuery(QueryEngine.ItemsArgs<QueryEngine.TextHolder, QueryEngine.EntryGroup> e);
}
