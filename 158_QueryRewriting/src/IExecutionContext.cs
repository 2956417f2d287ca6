/*
 * Per-execution contract that many query interfaces here receive or return. It exposes the
 * statement, settings, parameters, session, caches and comparers, and tracks a running flag. It
 * also manages named dependencies through register, consume, release and satisfaction checks.
 */
namespace QueryRewriting {
	internal interface IExecutionContext
	{
		ISessionChannel GetStatement();

		ConfigSource GetSettings();

		CommandParameters GetParameters();

		int GetOptions();

		DatabaseSession GetContext();

		SubQueryHolder GetDataSource();

		DbParameter2 FindParameter(string name);

		MappingSpec GetRowSource();

		MemberResolver GetStatistics();

		PlannerOptions GetBufferPolicy();

		ValueParser2 GetCollection(bool create);

		ResultCache GetCache(bool create);

		bool IsEnabled();

		IRecordComparer GetEvaluator();

		bool IsCaseInsensitive();

		bool IsRunning();

		void SetRunning(bool running);

		LookupTable<string, object > GetAttributes();

		void RegisterDependency(string name, ColumnReference column, KeyListCriteria criteria);

		bool TryConsume(string name);

		void Release(string name);

		bool IsSatisfied(string name);

		int GetDegree(int level);

		void TouchClock();

		void RecordCost(int cost);

		bool AreEquivalent(ITableRow first, ITableRow second);

		/// <summary>
		/// Returns a keyed collection from value lists to rows, sized by a capacity and given a
		/// cancellation flag.
		/// </summary>
		IKeyedCollection<IValueList, IRowList2 > CreateBuffer(int capacity, CancellationFlag cancellation);

		IIdentitySet CreateBufferedRowSet();
	}
}
