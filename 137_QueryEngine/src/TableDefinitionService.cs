/*
 * Delegate taking ValueArgs of DualTextHolder and VisibilityFlag.
 */
namespace QueryEngine {
	internal delegate void TableDefinitionService(QueryEngine.ValueArgs<QueryEngine.DualTextHolder, QueryEngine.VisibilityFlag> e);
}
