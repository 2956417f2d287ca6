/*
 * Query-plan contract organised by level. Tables are read and set per level, and filters,
 * projections, groupings and orderings are exposed as field lists. Limits, offsets, ranges,
 * aliases, subqueries and logs are configured on it, and it hands out its execution context and
 * builds join strategies.
 */
namespace QueryRewriting {
	internal interface IQueryPlan
	{
		bool IsOptimized();

		ValueList<MappingSpec> GetTables(int level);

		ValueList<IFieldSet> GetFilters();

		ValueList<IFieldSet> GetProjections();

		ValueList<IFieldSet> GetGroupings();

		ValueList<IFieldSet> GetOrderings();

		/// <summary>
		/// Filter groups are a list of field lists, unlike the single flat list from GetFilters.
		/// </summary>
		ValueList<ValueList<IFieldSet> > GetFilterGroups();

		int GetLevelCount();

		IExecutionContext GetContext();

		ValueList<ITableRow> GetRows(string alias);

		void SetRange(int start, int count);

		ConditionGroup GetConditions(MappingSpec table, int level);

		IColumnInfo GetColumnInfo(bool includeHidden, bool resolve, MappingSpec table);

		SourceItem Rewrite(SourceItem source, MappingSpec table, string[] columns);

		void SetTables(int level, ValueList<MappingSpec> tables);

		void SetDistinct(bool distinct);

		void SetLogs(KeyMapBase<string, ITransactionLog> logs, bool merge);

		/// <summary>
		/// Takes the root table, its table list, per-name column lists and the result columns for
		/// one level.
		/// </summary>
		void Initialize(MappingSpec table, ValueList<MappingSpec> tables, LookupTable<string, ValueList<ColumnDescriptor> > columns, ColumnDescriptor[] results, int level);

		void SetLimit(int limit);

		int GetLimit();

		void SetOffset(int offset);

		int GetOffset();

		void AddTable(MappingSpec table);

		bool ContainsTable(MappingSpec table);

		void SetSubQuery(SourceItem source, SubQueryHolder subQuery);

		SubQueryHolder GetSubQuery(SourceItem source);

		void SetAlias(MappingSpec table, string alias);

		bool IsJoined(MappingSpec table);

		void SetColumns(ColumnCollection<NamedReference> columns);

		void SetFileEntries(ValueList<IFileEntry> entries);

		void Prepare();

		int CountJoins(JoinKind joinKind);

		void Reset();

		IJoinStrategy CreateJoinStrategy(MappingSpec table, IJoinOperator joinOperator);
	}
}
