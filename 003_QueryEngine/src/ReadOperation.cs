/*
 * Runs a data-changing statement on the native connection and returns its output as a RowCursor of
 * text records plus a count. Afterwards it invalidates the table's query cache. Prepare and
 * RefreshQuery build the table's column map once and apply the culture rewriter. PostProcess may
 * swap the output for the LastResultInfo records and stores a ResultContext on the context.
 */
using System;

namespace QueryEngine {

internal class ReadOperation : QueryStatement {
	protected internal override IRowSet Execute() {
		IExecutionContext executionContext;
		IRowSet rows;
		ExpressionContext expressionContext;
		IRowSet result;
		// When the "readonly" setting is true, the statement is refused unless the context allows
		// passthrough queries.
		if (context.GetBoolSetting("readonly", false) && !context.AllowPassthroughQuery()) {
			throw ErrorFactory.Create("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
		}

		executionContext = context.GetNativeConnection();
		// A precomputed resultSetCache is used when set. Otherwise the table is resolved first,
		// and InvalidateCache later relies on that.
		if (resultSetCache != null) {
			rows = executionContext.CreateWriter(resultSetCache, parameters, flags);
		} else {
			resolvedTable = base.ResolveCurrentTable();
			expressionContext = new ExpressionContext(query, timeout);
			rows = executionContext.CreateWriter(expressionContext, parameters, flags);
		}

		rowCount = rows == null ? 0 : rows.GetColumnCount();
		// Clears the cached data for the resolved table, so later cached reads do not return rows
		// from before this write.
		InvalidateCache();
		try {
			result = new RowCursor(rows == null ? new ResultList<IRequestParameters>() : ToRecords(rows), rowCount);
		} finally {
			try {
				rows.Reset();
			} catch (Exception) {
			}
		}

		return result;
	}

	protected internal override void Prepare() {
		RecordParameters();
		if (RefreshQuery()) {
			resolvedTable = base.ResolveCurrentTable();
		}
	}

	protected internal override void ValidateParameters() {
		base.ValidateParameters();
	}

	protected internal override IRowSet PostProcess(IRowSet rows) {
		rows = base.PostProcess(rows);
		ResultContext resultContext = new ResultContext(context, resolvedTable.GetTableName(), query);
		BulkRowsTable metadata;
		ResultList<IRequestParameters> records;
		IRequestParameters[] lastResults;
		// For INSERT with a source query whose result is a RowCursor, the records come from the
		// LastResultInfo table, if it exists, while the original count is kept.
		if (UsesKeyedWrite() && rows is RowCursor) {
			metadata = context.GetMetadataReader();
			if (metadata.TableExists("LastResultInfo")) {
				records = new ResultList<IRequestParameters>();
				lastResults = context.GetMetadataReader().SelectAll("LastResultInfo");
				if (lastResults != null) {
					foreach (IRequestParameters record in lastResults) {
						records.Add(record);
					}
				}

				rows = new RowCursor(records, rows.GetColumnCount());
			}
		}

		if (rows is RowCursor) {
			resultContext.SetSecondaryCommand(new RowCursor((RowCursor)rows));
		}

		context.SetLifecycleHandler(resultContext);
		return rows;
	}

	public override bool RefreshQuery() {
		// The column map is built only on the first call and reused afterwards.
		if (null == columnMapCache) {
			columnMapCache = context.BuildTableMap(base.ResolveCurrentTable(), (ExpressionList<TableReference2>)null, (ExpressionList<AliasRef>)null);
		}

		bool rewritten = new CultureAwareRewriter(context).Evaluate(query);
		if (rewritten) {
			SetQuery(query);
		}

		return base.RefreshQuery();
	}

	protected internal virtual bool UsesKeyedWrite() {
		bool result = query != null && query.GetInsert() != null && query.GetInsert().GetSourceQuery() != null;
		return result;
	}

	/// <summary>
	/// A BufferedResultSet hands back its own rows. Other row sets are read row by row, with each
	/// value converted by ToString and null kept as null.
	/// </summary>
	private ResultList<IRequestParameters> ToRecords(IRowSet rows) {
		ResultList<IRequestParameters> records;
		IRequestParameters record;
		object value;
		string name, text;
		if (rows is BufferedResultSet) {
			return ((BufferedResultSet)rows).GetRows();
		}

		records = new ResultList<IRequestParameters>();
		while (rows.IsAtEnd()) {
			record = SysRecordFactory.CreateRecord();
			foreach (ColumnInfo column in rows.GetColumns()) {
				value = rows.GetValue(column.GetOrdinal());
				name = column.GetColumnName();
				text = null;
				if (value != null) {
					text = value.ToString();
				}

				record.SetParameter(name, text);
			}

			records.Add(record);
		}

		return records;
	}

	private void InvalidateCache() {
		CacheManager cacheManager = context.GetSchemaCache();
		if (cacheManager.QueryCache != null) {
			cacheManager.QueryCache.InvalidateTable(resolvedTable.GetTableName());
		}
	}

	private int rowCount = 0;
}

} // namespace QueryEngine
