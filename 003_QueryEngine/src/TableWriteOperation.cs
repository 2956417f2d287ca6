namespace QueryEngine {
/// <summary>
/// Keyed-write variant for UPSERT. Its UsesKeyedWrite means an UPSERT with a source query. Key
/// lookup and both SQL builders return null, so keyQuery is never set, and Prepare skips the
/// SET-column read-only check.
/// </summary>
internal sealed class TableWriteOperation : KeyedWriteOperation {
	internal static char[] TrimChars;
	protected internal override void Prepare() {
		RecordParameters();
		if (RefreshQuery()) {
			resolvedTable = ResolveCurrentTable();
		}

		RefreshKeyCache();
	}

	protected internal override bool UsesKeyedWrite() {
		bool result = query != null && query.GetUpsert() != null && query.GetUpsert().GetSourceQuery() != null;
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
