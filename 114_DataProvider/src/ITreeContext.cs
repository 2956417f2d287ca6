/*
 * Planning context for a query tree: indexed table sets, conditions, schema access, range maps,
 * select building, index lookup, size limits and hints, and a LockedQueryCache.
 */
namespace DataProvider
{
	internal interface ITreeContext
	{
		bool IsFlagged();
		/// <summary>
		/// GetTableSet and SetTableSet address table lists by an int index.
		/// </summary>
		ItemList<TableRef> GetTableSet(int index);
		ItemList<INode> NormalizeConditions();
		ItemList<INode> GetLeftConditions();
		ItemList<INode> GetRightConditions();
		int GetConditionCount();
		ColumnList GetSchemaAccessor();
		void InitializePlanner(int depth, int options);
		/// <summary>
		/// GetRangeMap has the same signature as IPredicateCache.GetGroups.
		/// </summary>
		OrderedStore<IColumnPredicate, RowBucket> GetRangeMap(TableRef table, int level);
		CommandText BuildSelect(TableRef table, bool distinct, PlanModel model);
		QueryParameters GetIndexFor(TableRef table);
		void SetTableSet(int index, ItemList<TableRef> tables);
		void SetFlagged(bool flagged);
		/// <summary>
		/// Initialize takes the QueryParameters, ExpressionGroups and LockedQueryCache types that
		/// ExecModelBase.ExecuteQuery also receives, and GetContext returns that cache type.
		/// </summary>
		void Initialize(QueryParameters parameters, ExpressionGroups groups, LockedQueryCache cache);
		void SetSources(OrderedStore<string, IGroupNode> sources, bool replace);
		/// <summary>
		/// BindConditions takes the columns both as a name-keyed TypedHashtable and as an array.
		/// </summary>
		void BindConditions(bool outer, bool strict, ItemList<TableRef> tables, TypedHashtable<string, ColumnInfo> columnMap, ColumnInfo[] columns, int options);
		void SetSizeLimit(int limit);
		int GetSizeLimit();
		void SetSizeHint(int hint);
		int GetSizeHint();
		bool CanUseIndex(TableRef table);
		LockedQueryCache GetContext();
	}
}
