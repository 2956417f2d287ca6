/*
 * Runs UPDATE and DELETE statements. It either executes them directly or first selects the key
 * values of the target rows and then updates by key. Prepare refreshes the query, checks that SET
 * columns are writable, then calls RefreshKeyCache, which may build keyQuery from the table's key
 * columns. When keyQuery is set, Execute takes the keyed path. That path loads the keys into a
 * temp table and issues one UPDATE from it, or it issues one UPDATE per key row, depending on
 * UseTempTableUpdates. Otherwise the inherited ReadOperation.Execute runs the statement as
 * written.
 */
using System;


namespace QueryEngine {

internal class KeyedWriteOperation : ReadOperation {
	private CacheQuery keyQuery;
	protected internal override IRowSet Execute() {
		IRowSet result;
		if (keyQuery != null) {
			result = ExecuteKeyed();
		} else {
			result = base.Execute();
		}

		return result;
	}

	protected internal override void Prepare() {
		RecordParameters();
		if (RefreshQuery()) {
			resolvedTable = ResolveCurrentTable();
		}

		CheckUpdateColumns(context, query.GetUpdate(), columnMapCache);
		RefreshKeyCache();
	}

	/// <summary>
	/// True for an UPDATE with a source query. RefreshKeyCache skips key lookup in that case.
	/// </summary>
	protected internal override bool UsesKeyedWrite() {
		bool result = query != null && query.GetUpdate() != null && query.GetUpdate().GetSourceQuery() != null;
		return result;
	}

	/// <summary>
	/// Produces UPDATE &lt;table&gt; (&lt;list&gt;) (SELECT &lt;list&gt; FROM &lt;table
	/// name&gt;#TEMP). The list is the first argument's columns followed by each entry of columns
	/// in brackets. It reads from the temp table that UpdateViaTempTable fills.
	/// </summary>
	protected internal virtual string BuildUpdateFromTempSql(ExpressionList<NamedExpression> keyColumns, ColumnInfo[] columns) {
		IDialect dialect = IDialect.Create();
		string columnList = dialect.RenderColumnList(keyColumns);
		SqlBuilder builder = new SqlBuilder(columnList);
		string tableName;
		foreach (ColumnInfo column in columns) {
			builder.Append(", [").Append(column.GetColumnName()).Append("]");
		}

		columnList = builder.ToString();
		builder.SetLength(0);
		tableName = dialect.RenderTable(resolvedTable);
		builder.Append("UPDATE ").Append(tableName).Append(" (").Append(columnList).Append(") (SELECT ").Append(columnList).Append(" FROM ").Append(resolvedTable.GetTableName() + "#TEMP").Append(")");
		return builder.ToString();
	}

	/// <summary>
	/// Renders the current UPDATE with its assignments replaced and its WHERE removed.
	/// UpdateRowByRow then appends its own key filter.
	/// </summary>
	protected internal virtual string BuildKeyFilterSql(ExpressionList<NamedExpression> columns) {
		UpdateStatement update = GetQuery().GetUpdate();
		IDialect dialect = IDialect.Create();
		dialect.SetUpdate(update);
		dialect.SetAssignments(columns);
		dialect.SetWhere(null);
		string sql = dialect.ToSql();
		return sql;
	}

	/// <summary>
	/// Returns null when the table name is empty or no key column is present in the descriptor map.
	/// Descriptors are looked up by the lower-cased table name.
	/// </summary>
	protected internal virtual CacheQuery BuildKeyLookupQuery() {
		string tableName = resolvedTable.GetTableName();
		DescriptorCollection descriptors;
		ExpressionList<NamedExpression> keys;
		string name;
		if (MetadataHelper.IsNullOrEmpty(tableName)) {
			return null;
		}

		descriptors = columnMapCache.Get(tableName.ToLower());
		keys = new ExpressionList<NamedExpression>();
		for (int i = 0; i < descriptors.CountItems(); i++) {
			if (descriptors.IsKeyAt(i)) {
				name = descriptors.GetDescriptionAt(i);
				if (descriptors.ContainsKey(name)) {
					keys.Add(new CommandType(name, name));
				}
			}
		}

		if (keys.GetCount() == 0) {
			return null;
		}

		return BuildKeySelect(keys);
	}

	/// <summary>
	/// Lookup is skipped when UsesKeyedWrite is true or DisableKeyLookup is set. When no key query
	/// results, filter conditions are rewritten and the statement must pass ValidateKeyFilter.
	/// </summary>
	protected internal void RefreshKeyCache() {
		if (!UsesKeyedWrite() && !ConnectorRegistry.Settings.GetBool(SettingKey.DisableKeyLookup, false)) {
			keyQuery = BuildKeyLookupQuery();
			if (keyQuery == null) {
				if (new FilteredConditionRewriter(columnMapCache, ResolveCurrentTable(), true).Evaluate(query)) {
					SetQuery(query);
				}

				ValidateKeyFilter(query.GetUpdate(), columnMapCache);
			}
		}
	}

	/// <summary>
	/// The statement is rendered through the default dialect and parsed again before it is sent
	/// with the timeout and flags.
	/// </summary>
	private IRowSet ExecuteQuery(CacheQuery sql, ResultList<QueryParameter> values) {
		ISqlExpression statement = sql.GetStatement();
		sql = CacheQuery.Parse(IDialect.Create().Render(statement));
		IExecutionContext executionContext = context.GetNativeConnection();
		ExpressionContext expressionContext = new ExpressionContext(sql, GetTimeout());
		IRowSet result = executionContext.CreateWriter(expressionContext, values, GetFlags());
		return result;
	}

	/// <summary>
	/// Ignores UPDATE with a source query, DELETE with a WHERE, and any other statement kind. The
	/// remaining statements must have a WHERE clause, and the table must have at least one key that
	/// is present in its own descriptor map. Otherwise error 405 is thrown.
	/// </summary>
	private static void ValidateKeyFilter(ISqlExpression statement, TypedHashtable<string, DescriptorCollection> columnMaps) {
		bool updateWithSource, deleteWithWhere;
		DescriptorCollection descriptors;
		int keyCount;
		bool allKeysKnown;
		string name;
		if (statement == null || columnMaps == null) {
			return;
		}

		updateWithSource = statement is UpdateStatement && ((UpdateStatement)statement).GetSourceQuery() != null;
		deleteWithWhere = statement is DeleteStatement && ((DeleteStatement)statement).GetWhere() != null;
		if (updateWithSource || deleteWithWhere) {
			return;
		}

		if (!(statement is UpdateStatement) && !(statement is DeleteStatement)) {
			return;
		}

		descriptors = columnMaps.Get(statement.GetTableName().ToLower());
		if (statement.GetWhereClause() == null) {
			throw ErrorMessages.CreateException(405);
		}

		keyCount = 0;
		allKeysKnown = true;
		for (int i = 0; i < descriptors.CountItems(); i++) {
			if (descriptors.IsKeyAt(i)) {
				keyCount++;
				name = descriptors.GetDescriptionAt(i);
				if (!descriptors.ContainsKey(name)) {
					allKeysKnown = false;
					break;
				}
			}
		}

		if (keyCount == 0 || !allKeysKnown) {
			throw ErrorMessages.CreateException(405);
		}
	}

	/// <summary>
	/// Each SET column is checked with CheckReadOnly against the table's descriptors. The check is
	/// skipped for UPDATE with a source query and for tables that are not in the map.
	/// </summary>
	private static void CheckUpdateColumns(ConnectionBase connection, UpdateStatement update, TypedHashtable<string, DescriptorCollection> columnMaps) {
		DescriptorCollection descriptors;
		if (update == null || columnMaps == null) {
			return;
		}

		if (update.GetSourceQuery() != null) {
			return;
		}

		descriptors = columnMaps.Get(update.GetTableName().ToLower());
		if (descriptors != null) {
			using (ListEnumerator<NamedExpression> columns = update.GetColumns().GetListEnumerator()) {
				while (columns.MoveNext()) {
					QueryStatement.CheckReadOnly(connection, columns.Current, descriptors);
				}
			}
		}
	}

	/// <summary>
	/// If the WHERE already names exactly the key columns, no key query is needed and null is
	/// returned. Otherwise it builds SELECT &lt;keys&gt; FROM &lt;qualified table&gt;, adding the
	/// original WHERE when there is one.
	/// </summary>
	private CacheQuery BuildKeySelect(ExpressionList<NamedExpression> keys) {
		IDialect dialect;
		Condition where;
		string whereSql;
		SqlBuilder builder;
		if (keys.GetCount() == 0) {
			throw new Exception("There is no PK to use by update, delete or upsert operation");
		}

		dialect = IDialect.Create();
		where = GetQuery().GetStatement().GetWhereClause();
		whereSql = null;
		if (where != null) {
			if (ConditionCoversKeys(where, keys)) {
				return null;
			}

			whereSql = dialect.RenderCondition(where);
		}

		builder = new SqlBuilder();
		builder.Append("SELECT ").Append(dialect.RenderColumnList(keys)).Append(" FROM ").Append(resolvedTable.BuildQualifiedName('[', ']'));
		if (whereSql != null) {
			builder.Append(" WHERE ").Append(whereSql);
		}

		return CacheQuery.Parse(builder.ToString());
	}

	/// <summary>
	/// Names are compared lower-cased, and duplicates collapse. The condition covers the keys only
	/// when every key appears and there are no other names. For example, with key Id: if the walker
	/// yields Id and Name for "Id=1 AND Name='x'", that gives 2 names against 1 key, so the result
	/// is false.
	/// </summary>
	private bool ConditionCoversKeys(Condition condition, ExpressionList<NamedExpression> keys) {
		ResultList<NamedExpression> nodes = ExpressionWalker.CollectNodes(condition);
		TypedHashtable<string, NamedExpression> byName = new TypedHashtable<string, NamedExpression>();
		using (Cursor<NamedExpression> cursor = nodes.GetCursor()) {
			while (cursor.MoveNext()) {
				NamedExpression node = cursor.Current;
				byName.Set(node.Name().ToLower(), node);
			}
		}

		using (ListEnumerator<NamedExpression> keyList = keys.GetListEnumerator()) {
			while (keyList.MoveNext()) {
				if (!byName.ContainsKey(keyList.Current.Name().ToLower())) {
					return false;
				}
			}
		}

		return keys.GetCount() == byName.GetCount();
	}

	/// <summary>
	/// Keeps the table's columns that are keys or whose name matches an assignment column, ignoring
	/// case. They stay in table order.
	/// </summary>
	private ColumnInfo[] SelectTempColumns(ExpressionList<NamedExpression> keyColumns, ColumnInfo[] columns) {
		ResultList<ColumnInfo> selected = new ResultList<ColumnInfo>();
		foreach (ColumnInfo column in columns) {
			if (column.IsKey()) {
				selected.Add(column);
			} else if (keyColumns != null) {
				using (ListEnumerator<NamedExpression> keyList = keyColumns.GetListEnumerator()) {
					while (keyList.MoveNext()) {
						if (StringUtil2.EqualsIgnoreCase(keyList.Current.Name(), column.GetColumnName())) {
							selected.Add(column);
							break;
						}
					}
				}
			}
		}

		return selected.ToArray(typeof(ColumnInfo));
	}

	/// <summary>
	/// Each assignment is evaluated and converted to text with the context's format options. A null
	/// value or a null text is stored as the string "NULL".
	/// </summary>
	private IRequestParameters AddColumnValues(ExpressionList<NamedExpression> columns, IRequestParameters record) {
		ValueConverter converter;
		NamedExpression column;
		DataValue value;
		string text, name;
		if (columns != null) {
			converter = context.GetFormatOptions();
			using (ListEnumerator<NamedExpression> columnList = columns.GetListEnumerator()) {
				while (columnList.MoveNext()) {
					column = columnList.Current;
					value = column.EvaluateValue();
					text = value == null ? "NULL" : converter.ToText(value.GetRawValue());
					name = MetadataHelper.NormalizeName(column.Name());
					record.SetParameter(name, text == null ? "NULL" : text);
				}
			}
		}

		return record;
	}

	/// <summary>
	/// Drops the columns whose name matches any excluded column, ignoring case. For example, SET
	/// Id=1, Name='a' with key Id leaves only Name. Returns null for null input or when nothing
	/// remains.
	/// </summary>
	private ExpressionList<NamedExpression> ExcludeColumns(ExpressionList<NamedExpression> columns, ColumnInfo[] excluded) {
		ExpressionList<NamedExpression> remaining;
		NamedExpression column;
		string name;
		bool found;
		if (columns == null) {
			return null;
		}

		remaining = new ExpressionList<NamedExpression>();
		using (ListEnumerator<NamedExpression> columnList = columns.GetListEnumerator()) {
			while (columnList.MoveNext()) {
				column = columnList.Current;
				name = column.Name();
				found = false;
				foreach (ColumnInfo info in excluded) {
					found = StringUtil2.EqualsIgnoreCase(name, info.GetColumnName());
					if (found) {
						break;
					}
				}

				if (!found) {
					remaining.Add(column);
				}
			}
		}

		return remaining.GetCount() == 0 ? null : remaining;
	}

	/// <summary>
	/// After either path, the key rows are reset and keyQuery is cleared. A later Execute then
	/// takes the inherited path unless Prepare builds keyQuery again.
	/// </summary>
	private IRowSet ExecuteKeyed() {
		IRowSet keys = null;
		try {
			keys = ExecuteQuery(keyQuery, parameters);
			return ConnectorRegistry.Settings.IsEnabled(SettingKey.UseTempTableUpdates) ? UpdateViaTempTable(keys) : UpdateRowByRow(keys);
		} finally {
			if (keys != null) {
				keys.Reset();
			}

			keyQuery = null;
		}
	}

	/// <summary>
	/// Creates "&lt;table&gt;#TEMP" and prepares a template record with the assignment values. For
	/// each key row it inserts a copy of the template with the key values added as text. One UPDATE
	/// then reads from the temp table. The metadata table is closed even if a step throws.
	/// </summary>
	private IRowSet UpdateViaTempTable(IRowSet keys) {
		BulkRowsTable table = context.GetMetadataReader();
		ColumnInfo[] keyColumns;
		ExpressionList<NamedExpression> assignments;
		ColumnInfo[] tempColumns;
		string tempTable;
		ValueConverter converter;
		IRequestParameters template, record;
		string sql;
		IRowSet result;
		try {
			keyColumns = keys.GetColumns();
			assignments = ExcludeColumns(GetQuery().GetStatement().GetColumns(), keyColumns);
			tempColumns = SelectTempColumns(assignments, context.GetColumns(resolvedTable.GetCatalog(), resolvedTable.GetSchema(), resolvedTable.GetTableName()));
			tempTable = resolvedTable.GetTableName() + "#TEMP";
			table.CreateTable(tempTable, tempColumns);
			converter = context.GetFormatOptions();
			template = AddColumnValues(assignments, SysRecordFactory.CreateRecord());
			while (keys.IsAtEnd()) {
				record = SysRecordFactory.CreateRecordCopy(template);
				for (int i = 0; i < keys.GetRowCount(); i++) {
					object value = keys.GetValue(i);
					string text = converter.ToText(value);
					string name = MetadataHelper.NormalizeName(keyColumns[i].GetColumnName());
					record.SetParameter(name, text);
				}

				table.InsertRow(tempTable, record);
			}

			sql = BuildUpdateFromTempSql(assignments, keyColumns);
			result = ExecuteQuery(CacheQuery.Parse(sql), null);
		} finally {
			table.Close();
		}

		return result;
	}

	private IRowSet UpdateRowByRow(IRowSet keys) {
		ColumnInfo[] keyColumns = keys.GetColumns();
		ExpressionList<NamedExpression> assignments = ExcludeColumns(GetQuery().GetStatement().GetColumns(), keyColumns);
		string updateSql = BuildKeyFilterSql(assignments);
		int affected = 0;
		ResultList<QueryParameter> baseParameters = parameters;
		while (keys.IsAtEnd()) {
			SqlBuilder builder = new SqlBuilder(updateSql).Append(" WHERE ");
			ResultList<QueryParameter> values = new ResultList<QueryParameter>();
			int next = baseParameters.GetCount() + 1;
			using (Cursor<QueryParameter> cursor = baseParameters.GetCursor()) {
				while (cursor.MoveNext()) {
					values.Add(cursor.Current);
				}
			}

			for (int i = 0; i < keys.GetRowCount(); i++) {
				object value = keys.GetValue(i);
				if (i > 0) {
					builder.Append(" AND");
				}

				builder.Append("[").Append(keyColumns[i].GetColumnName()).Append("]");
				if (value == null) {
					builder.Append(" IS NULL");
				} else {
					string name = (next++).ToString();
					values.Add(new QueryParameter(name, keyColumns[i].GetDataType(), value));
					builder.Append("=").Append("@" + name);
				}
			}

			IRowSet result = ExecuteQuery(CacheQuery.Parse(builder.ToString()), values);
			affected += result.GetColumnCount();
		}

		return new RowCursor(affected);
	}
}

} // namespace QueryEngine
