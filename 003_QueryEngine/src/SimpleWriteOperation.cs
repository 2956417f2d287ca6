/*
 * Keyed-write variant for DELETE. Its UsesKeyedWrite means a DELETE with a WHERE. Key lookup and
 * both SQL builders return null, so keyQuery is never set. Prepare also skips the SET-column
 * read-only check.
 */
namespace QueryEngine {
internal sealed class SimpleWriteOperation : KeyedWriteOperation {
	protected internal override void Prepare() {
		RecordParameters();
		if (RefreshQuery()) {
			resolvedTable = ResolveCurrentTable();
		}

		RefreshKeyCache();
	}

	protected internal override bool UsesKeyedWrite() {
		bool result = query != null && query.GetDelete() != null && query.GetDelete().GetWhere() != null;
		return result;
	}

	protected internal override CacheQuery BuildKeyLookupQuery() {
		CacheQuery result = null;
		return result;
	}

	protected internal override string BuildUpdateFromTempSql(ExpressionList<NamedExpression> keyColumns, ColumnInfo[] columns) {
		string sql = null;
		return sql;
	}

	protected internal override string BuildKeyFilterSql(ExpressionList<NamedExpression> columns) {
		string sql = null;
		return sql;
	}
}

} // namespace QueryEngine
