/*
 * Base class for statements that can be answered from a table cache or from the live connection.
 * Execute picks one path: an empty schema-only result, a cached result, a one-row result for a
 * SELECT without a table, or the subclass's BuildResult. AttachCache wraps live rows in a proxy
 * that streams them into a cache table on the target connection. ApplyQueryModifiers expands
 * wildcards and binds unbound columns to schema metadata, and the empty results use it for their
 * columns.
 */
using System;

namespace QueryEngine {

internal abstract class CachedOperation : QueryStatement {
	protected internal abstract IRowSet BuildResult();

	public void SetCacheEnabled(bool enabled) {
		CacheEnabled = enabled;
	}

	/// <summary>
	/// Throws 240 when there is no context and 201 when the context is not connected.
	/// </summary>
	protected internal override void PrepareParameters() {
		if (context == null) {
			throw ErrorMessages.CreateException(240);
		}

		if (!context.IsConnected()) {
			throw ErrorMessages.CreateException(201);
		}
	}

	protected internal override IRowSet Execute() {
		CacheQuery statement;
		ResultList<IRequestParameters> rows;
		IRequestParameters row;
		IRowSet result;
		// With the flags bit set, an empty buffered result is returned unless
		// ExecuteSchemaOnlyQueries is enabled. Prepared statements take the same empty path.
		if (ModeBits.IsBit2Set(flags) && !ConnectorRegistry.Settings.GetBool(SettingKey.ExecuteSchemaOnlyQueries, false)) {
			statement = BuildDefaultQuery();
			result = new BufferedResultSet(new ResultList<IRequestParameters>(), statement.GetStatement(), context, this);
		} else if (isPrepared) {
			statement = BuildDefaultQuery();
			result = new BufferedResultSet(new ResultList<IRequestParameters>(), statement.GetStatement(), context, this);
		} else {
			// If the cache path throws, the error is traced at level 1 and execution falls through
			// to the live path.
			if (CacheEnabled && IsOfflineMode()) {
				try {
					return CreateProvider();
				} catch (Exception ex) {
					context.WriteTrace(MessageResources.Format("Cache failed: {0}", new object[] { MetadataHelper.GetMessage(ex) }), 1);
				}
			}

			// A SELECT whose table name is empty gets a single record with column X = "X" instead
			// of a round trip, unless PassThroughTablelessSelect is on.
			if (!ConnectorRegistry.Settings.GetBool(SettingKey.PassThroughTablelessSelect, false) && query.GetSelect() != null && query.GetSelect().GetTableName().Equals("")) {
				rows = new ResultList<IRequestParameters>();
				row = SysRecordFactory.CreateRecord();
				row.SetParameter("X", "X");
				rows.Add(row);
				statement = ApplyQueryModifiers("Disable");
				result = new BufferedResultSet(rows, statement.GetStatement(), context, this);
			} else {
				result = BuildResult();
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the rows unwrapped when there is no target connection, no SELECT, or no table name.
	/// </summary>
	protected internal IRowSet AttachCache(DatabaseConnection connection, IRowSet rows) {
		CacheCallbacks callbacks = new CacheCallbacks();
		callbacks.Target = connection;
		if (callbacks.Target == null || query.GetSelect() == null || MetadataHelper.IsNullOrEmpty(query.GetSelect().GetTableName())) {
			return rows;
		}

		string tableName = SchemaHelper.StripTableSuffix(query.GetSelect().GetTableName());
		CacheQuery cacheQuery = CacheQuery.Parse("SELECT * FROM [" + tableName + "]");
		// The expanded cache query is bound column by column to the result: select column i gets
		// result column i, so their positions must line up.
		cacheQuery = SelectExpander.ExpandQueryWithCache(cacheQuery, rows);
		ColumnInfo[] columns = rows.GetColumns();
		for (int i = 0; i < columns.Length; i++) {
			NamedExpression column = cacheQuery.GetSelect().GetColumns().GetItem(i);
			column.SetBinding(new ColumnBinding(columns[i]));
		}

		bool replaceExisting = callbacks.Target.GetOptions().ShouldReplace();
		bool indexKeys = callbacks.Target.GetOptions().ShouldIndex();
		bool persist = callbacks.Target.GetOptions().ShouldPersist();
		// When the target's options ask for replacement, the existing cache table is dropped
		// before BeginCache recreates it.
		if (replaceExisting) {
			callbacks.Target.DropTable(tableName);
		}

		callbacks.Target.BeginCache(tableName, cacheQuery.GetStatement(), rows.GetColumns(), persist, indexKeys, (IAggregateRegistry)null);
		try {
			// The proxy passes rows to Deliver and the final outcome to Report. If building it
			// throws, the cache is ended as failed and the raw rows are returned.
			return new ProxyResultSet(rows, callbacks.Deliver, callbacks.Report);
		} catch (Exception) {
			callbacks.Target.EndCache(false);
			return rows;
		}
	}

	protected internal IRowSet CreateProvider() {
		CacheManager cacheManager = context.GetSchemaCache();
		TableCache tableCache = cacheManager.QueryCache;
		IRowSet result = tableCache.Execute(this);
		return result;
	}

	protected internal CacheQuery BuildDefaultQuery() {
		CacheQuery result = ApplyQueryModifiers(null);
		return result;
	}

	/// <summary>
	/// When the query has a wildcard, the result may be an expanded copy, but the binding check
	/// below reads the original query's columns. Binding runs only when the first column has no
	/// binding, and a missing resolved table is replaced by one with an empty name.
	/// </summary>
	protected internal CacheQuery ApplyQueryModifiers(string alias) {
		GetColumnMap();
		CacheQuery result = query;
		ExpressionList<NamedExpression> columns = query.GetStatement().GetColumns();
		TableReference2 table;
		TableResolver resolver;
		SchemaColumnBuilder builder;
		if (query.GetSelect() != null && query.GetSelect().HasWildcard()) {
			result = SelectExpander.ExpandQuery(query, this);
		}

		if (columns.GetCount() > 0 && columns.GetItem(0).GetBinding() == null) {
			table = resolvedTable;
			if (table == null) {
				table = new TableReference2("");
			}

			if (table != null && table.GetTableName() != null) {
				resolver = new TableResolver(context);
				resolver.SetAlias(alias);
				resolver.BuildFromQuery(query, columnMapCache);
				builder = new SchemaColumnBuilder(context, resolver, table.GetCatalog(), table.GetSchema(), table.GetTableName(), columnMapCache);
				result.GetStatement().Accept(builder);
			}
		}

		return result;
	}

	/// <summary>
	/// True only when a query cache exists, the "offline" setting is false, the flags bit is clear,
	/// and the query is a SELECT without joins.
	/// </summary>
	protected internal bool IsOfflineMode() {
		bool offline = context.GetBoolSetting("offline", false);
		CacheManager cacheManager = context.GetSchemaCache();
		bool result = cacheManager.QueryCache != null && !offline && !ModeBits.IsBit2Set(flags) && query.GetSelect() != null && !(query.GetSelect().GetJoins().GetCount() > 0);
		return result;
	}

	/// <summary>
	/// Holds the target connection so that Deliver and Report can be passed to ProxyResultSet as
	/// delegates.
	/// </summary>
	private sealed class CacheCallbacks {
		public DatabaseConnection Target;

		public void Deliver(IRowSet rows) {
			Target.AddRows(rows);
		}

		public void Report(bool success) {
			Target.EndCache(success);
		}
	}

	/// <summary>
	/// Defaults to true. SetCacheEnabled changes it, and both Execute and
	/// AutoCacheOperation.PostProcess read it.
	/// </summary>
	protected internal bool CacheEnabled = true;
}

} // namespace QueryEngine
