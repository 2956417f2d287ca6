/*
 * Prepares and runs a statement on the native connection and, when auto-caching is on, also copies
 * the returned rows into a cache table. Prepare rewrites the query with the culture and
 * pseudo-column rewriters. ValidateParameters blocks joins unless the connector allows them.
 * RefreshQuery normalizes the SELECT, folds a constant WHERE, applies driver rewrites and may
 * expand the column list, reporting whether the query changed. PostProcess attaches the cache and
 * records the rows on a shared ResultContext.
 */
using System;


namespace QueryEngine {

internal class AutoCacheOperation : CachedOperation {
	protected internal override void Prepare() {
		base.Prepare();
		IExecutionContext executionContext;
		ColumnInfo[] pseudoColumns;
		RsdSchemaProvider provider;
		TableReference2 source;
		// A query with none of these statement kinds skips both rewriters entirely.
		bool nothingToRewrite = query.GetSelect() == null && query.GetInsert() == null && query.GetUpdate() == null && query.GetDelete() == null && query.GetUpsert() == null && query.GetCreate() == null;
		if (!nothingToRewrite) {
			new CultureAwareRewriter(context).Evaluate(query);
			executionContext = context.GetNativeConnection();
			pseudoColumns = null;
			// Walks the context chain through Clone() until it finds an RsdSchemaProvider or
			// reaches null. Any failure while reading pseudo-columns is swallowed, and
			// pseudoColumns then stays null.
			while (executionContext != null) {
				if (executionContext is RsdSchemaProvider) {
					try {
						provider = new RsdSchemaProvider(null);
						provider.SetConnection(context);
						source = query.GetStatement().FirstSource();
						if (source != null) {
							pseudoColumns = provider.GetRows(source.GetCatalog(), source.GetSchema(), source.GetTableName());
						}
					} catch (Exception) {
					}

					break;
				}

				executionContext = executionContext.Clone();
			}

			// Runs even when no provider was found, so the rewriter must accept a null column
			// array.
			new PseudoColumnRewriter(pseudoColumns).Evaluate(query);
		}
	}

	protected internal override void ValidateParameters() {
		base.ValidateParameters();
		// Passes when there is no SELECT, the SELECT has no joins, or SupportsJoins is enabled.
		// Otherwise it throws error 402.
		bool allowed = query.GetSelect() == null || query.GetSelect().GetJoins().GetCount() <= 0 || ConnectorRegistry.Settings.IsEnabled(SettingKey.SupportsJoins);
		if (!allowed) {
			throw ErrorMessages.CreateException(402);
		}
	}

	protected internal override void StartTimer() {
		base.StartTimer();
	}

	protected internal override IRowSet PostProcess(IRowSet rows) {
		rows = base.PostProcess(rows);
		CacheManager cacheManager = context.GetSchemaCache();
		ResultContext resultContext;
		string tableName;
		// Caching happens only when the "autocache" setting is true (it defaults to false) and
		// CacheEnabled has not been cleared.
		if (context.GetBoolSetting("autocache", false) && CacheEnabled) {
			if (!(query.GetStatement() is SelectQuery) || !ParameterKind.IsCacheable((SelectQuery)query.GetSelect())) {
				rows = AttachCache(cacheManager.Connection, rows);
			}
		}

		// Reuses a handler already on the context. Otherwise it creates one from the resolved
		// table name (null when no table was resolved) and stores it, so later calls share it.
		resultContext = context.GetLifecycleHandler();
		if (resultContext == null) {
			tableName = resolvedTable == null ? null : resolvedTable.GetTableName();
			resultContext = new ResultContext(context, tableName, query);
			context.SetLifecycleHandler(resultContext);
		}

		resultContext.SetPrimaryCommand(rows);
		return rows;
	}

	protected internal override IRowSet BuildResult() {
		IExecutionContext executionContext = context.GetNativeConnection();
		ExpressionContext expressionContext = new ExpressionContext(query, GetTimeout());
		int mode = GetFlags();
		IRowSet result = executionContext.CreateWriter(expressionContext, parameters, mode);
		return result;
	}

	public override bool RefreshQuery() {
		base.RefreshQuery();
		bool changed = false;
		DataValue value;
		IDialect dialect;
		ISqlExpression before;
		CacheQuery expanded;
		if (query.GetSelect() != null) {
			QueryNormalizer.InitializeOptions(query.GetSelect());
		}

		if (query.GetSelect() != null) {
			QueryNormalizer.NameUnnamedColumns(query.GetSelect().GetColumns());
		}

		// Constant folding is on by default and only applies to a WHERE that resolves without row
		// data. A false boolean result sets flags to 2 and leaves the query alone. A true result,
		// for example WHERE 1=1, re-renders the SELECT without its WHERE and counts as a change.
		if (ConnectorRegistry.Settings.GetBool(SettingKey.EvaluateConstantConditions, true) && query.GetSelect() != null && query.GetSelect().GetWhereClause() != null && query.GetSelect().GetWhereClause().IsResolved()) {
			value = query.GetSelect().GetWhereClause().Evaluate();
			if (value.GetDataType() == ParameterDirection2.Boolean && !value.GetBool(true)) {
				flags = 2;
			} else if (value.Equals(true)) {
				dialect = IDialect.Create();
				dialect.SetStatement(query.GetSelect());
				dialect.SetWhere(null);
				SetQuery(CacheQuery.Parse(dialect.ToSql()));
				changed = true;
			}
		}

		var drivers = QueryStatement.GetSupportedDrivers();
		if (drivers != null) {
			before = query.GetStatement();
			try {
				// A failed driver rewrite is traced as a level-2 warning and the query is kept. A
				// change is detected only by the statement reference being replaced.
				query.Rewrite(drivers);
			} catch (Exception ex) {
				context.WriteTrace(MessageResources.Format("Warning: {0}", new object[] { MetadataHelper.GetMessage(ex) }), 2);
			}

			if (!ReferenceEquals(before, query.GetStatement())) {
				changed = true;
			}
		}

		// Column expansion is off by default and needs a resolved, non-empty table name. The query
		// is replaced only if the expanded query is not equal to it.
		if (ConnectorRegistry.Settings.GetBool(SettingKey.ExpandSelectColumns, false) && resolvedTable != null && !MetadataHelper.IsNullOrEmpty(resolvedTable.GetTableName())) {
			expanded = SelectExpander.ExpandQuery(query, this);
			if (!expanded.Equals(query)) {
				changed = true;
				SetQuery(expanded);
			}
		}

		return changed;
	}
}

} // namespace QueryEngine
