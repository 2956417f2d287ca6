/*
 * Delegate taking ValueArgs of TextHolder and VisibilityFlag.
 */
namespace QueryEngine {
	internal delegate void ViewDefinitionService(QueryEngine.ValueArgs<QueryEngine.TextHolder, QueryEngine.VisibilityFlag> e);
}
