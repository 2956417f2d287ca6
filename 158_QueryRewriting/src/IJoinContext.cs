/*
 * Join-stage contract. It is initialized from a plan, a level and columns, and may be chained to
 * an inner context. It executes with a fetch-all flag, turns row lists into join results, and
 * collects unmatched rows.
 */
namespace QueryRewriting {
	internal interface IJoinContext
	{
		void SetWindow(int start, int count, int pageSize, int limit);

		IRowBuffer AsSource();

		int GetCount();

		void Initialize(IQueryPlan plan, int level, ColumnDescriptor[] columns);

		void Reset(bool clear);

		void SetInnerJoin(IJoinContext inner);

		bool Execute(bool fetchAll);

		IJoinResult ProduceResults(ValueList<IRowList2> rows);

		ValueList<IRowList2> CollectUnmatched();

		int GetColumnCount();

		ErrorInfo[] GetColumnDefinitions();

		bool HasMore(bool wait);

		bool HasRemainingRows();

		bool RequiresSortedInput();

		void ApplyProjection(IHashSink sink);

		IRowList2 PadRow(IRowList2 row);

		void BuildJoinFilter(MappingSpec table);

		JoinKind GetMode();

		void SetJoinAlgorithm(IQueryPlan plan);
	}
}
