/*
 * Result of a request: its evaluation state, the request itself, flagged items, errors grouped by
 * execution level, and an annotation map.
 */
namespace QueryEngine {
	internal interface ITransactionState {
		QueryEngine.EvaluationMode GetState();
		QueryEngine.DbRequest GetRequest();
		QueryEngine.ItemList<object> GetFlaggedItems();
		SyncHashtable<QueryEngine.IExecutionLevel, QueryEngine.ItemList<object>> GetErrorsByCode();
		SyncHashtable<object, object> GetAnnotationMap();
	}

}
