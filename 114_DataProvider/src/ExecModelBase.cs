/*
 * Extends Database and IMetaDataListener with factories for join executors and query cursors, plus
 * access to the plan model.
 */
namespace DataProvider
{
	internal interface ExecModelBase : Database, IMetaDataListener
	{
		IJoinOperator CreateExecutor(CacheScope scope, TableRef table, JoinKind kind);
		/// <summary>
		/// Takes the same QueryParameters, ExpressionGroups and LockedQueryCache types that
		/// ITreeContext.Initialize receives.
		/// </summary>
		IRecordCursor ExecuteQuery(SourceNode2 source, QueryParameters parameters, int options, ExpressionGroups groups, LockedQueryCache cache);
		PlanModel GetModel();
	}
}
