using System;


namespace QueryEngine {

internal sealed class ExternalSourceOperation : AutoCacheOperation {
	private TableReference2 sourceTable;
	private string aliasName;
	private string scheme;
	private string connectionString;
	protected internal override void Prepare() {
		// Prepare fills sourceTable, scheme and connectionString, which Execute reads, so Prepare
		// must run first.
		AliasedSelectQuery selectInto = query.GetSelectInto();
		sourceTable = selectInto.GetSources();
		aliasName = selectInto.GetAliasName();
		string location = aliasName;
		TableReference2 table = sourceTable;
		string[] parts;
		IDialect dialect;
		if (MetadataHelper.IsNullOrEmpty(location)) {
			location = table.GetCatalog();
		}

		if (MetadataHelper.IsNullOrEmpty(location)) {
			location = table.GetSchema();
		}

		if (MetadataHelper.IsNullOrEmpty(location)) {
			location = table.GetTableName();
		}

		parts = SplitUrl(location);
		if (parts != null && parts.Length == 2) {
			scheme = parts[0];
			connectionString = parts[1];
		}

		if (MetadataHelper.IsNullOrEmpty(scheme)) {
			if (!ConnectorRegistry.Settings.IsEnabled(SettingKey.AllowLocalSelectInto)) {
				throw new MetadataException("", ErrorFactory.FormatMessage("Invalid database URL: '{0}'", new object[] { location }));
			}
		} else {
			dialect = IDialect.CreateForDialect(ConnectorRegistry.Settings.GetString(SettingKey.SqlDialect));
			query = CacheQuery.Parse(dialect.Render(selectInto.ToSelectQuery()));
		}

		base.Prepare();
	}

	protected internal override IRowSet Execute() {
		IRowSet rows = base.Execute();
		IExecutionContext target;
		ColumnInfo[] columns;
		CacheQuery createQuery, insertQuery;
		ExpressionContext insertContext;
		ResultList<QueryParameter> values;
		int affected;
		IRowSet inserted, result;
		if (MetadataHelper.IsNullOrEmpty(scheme)) {
			result = rows;
		} else {
			target = CreateTarget(scheme, connectionString);
			target.Close();
			columns = rows.GetColumns();
			createQuery = CacheQuery.Parse(BuildCreateTableSql(sourceTable, columns));
			target.CreateWriter(new ExpressionContext(createQuery, 1), null, 0);
			insertQuery = CacheQuery.Parse(BuildInsertSql(sourceTable, columns));
			insertContext = new ExpressionContext(insertQuery, 1);
			target.CreateReader(insertContext);
			values = CreateParameters(columns);
			affected = 0;
			// Each pass copies the current row's values, by position, into the reused parameter
			// list and runs the prepared INSERT. The count each insert reports through
			// GetColumnCount is added to affected.
			while (rows.IsAtEnd()) {
				for (int i = 0; i < values.GetCount(); i++) {
					values.GetAt(i).SetValue(rows.GetValue(i));
				}

				inserted = target.CreateWriter(insertContext, values, 0);
				affected += inserted.GetColumnCount();
			}

			target.Dispose2();
			result = new RowCursor(affected);
		}

		return result;
	}

	/// <summary>
	/// Builds one definition per result column. Length and default are turned into text with
	/// string.Concat, so nulls become "", and a missing SQL type also becomes "".
	/// </summary>
	private static string BuildCreateTableSql(TableReference2 table, ColumnInfo[] columns) {
		IDialect dialect = IDialect.Create();
		dialect.SetCreateTable(new CreateTableStatement((IQueryTranslator)null));
		dialect.SetTable(table);
		ExpressionList<ColumnDefinition> definitions = new ExpressionList<ColumnDefinition>();
		foreach (ColumnInfo column in columns) {
			ColumnDefinition definition = new ColumnDefinition();
			definition.name = column.GetName();
			definition.qualifier = string.Concat(column.GetLength());
			definition.defaultValue = string.Concat(column.GetDefaultValue());
			definition.sqlType = column.GetSqlType() ?? "";
			definition.isPrimaryKey = column.IsKey();
			definitions.Add(definition);
		}

		dialect.SetColumnDefinitions(definitions);
		return dialect.ToSql();
	}

	/// <summary>
	/// The same list serves as both the column list and the VALUES list, with one "?" placeholder
	/// per column. The placeholders match CreateParameters by position.
	/// </summary>
	private static string BuildInsertSql(TableReference2 table, ColumnInfo[] columns) {
		IDialect dialect = IDialect.Create();
		dialect.SetStatement(new InsertStatement((IQueryTranslator)null));
		dialect.SetTable(table);
		ExpressionList<NamedExpression> values = new ExpressionList<NamedExpression>();
		foreach (ColumnInfo column in columns) {
			values.Add(new CommandType(column.GetName(), new ColumnDefinition2("?")));
		}

		dialect.SetColumns(values);
		dialect.SetValues(values);
		return dialect.ToSql();
	}

	/// <summary>
	/// Creates one parameter per column with its name and data type and a null value. Execute fills
	/// the values for each row.
	/// </summary>
	private static ResultList<QueryParameter> CreateParameters(ColumnInfo[] columns) {
		ResultList<QueryParameter> values = new ResultList<QueryParameter>();
		foreach (ColumnInfo column in columns) {
			values.Add(new QueryParameter(column.GetName(), column.GetDataType(), (object)null));
		}

		return values;
	}

	/// <summary>
	/// Only the "csv" scheme is accepted, compared case-insensitively; any other scheme throws. The
	/// full connection string is stored under "_connection", then each parsed key/value pair is
	/// stored. Parsing stops at the end or at the first entry that throws.
	/// </summary>
	private static IExecutionContext CreateTarget(string targetScheme, string targetConnection) {
		IExecutionContext target;
		ConnectionBase settings;
		ConnectionStringParser parser;
		ConnectionStringEntry entry;
		if (StringUtil2.EqualsIgnoreCase(targetScheme, "csv")) {
			target = new CsvWriter(null);
		} else {
			throw new MetadataException("", ErrorFactory.FormatMessage("Invalid database URL: '{0}'", new object[] { targetScheme }));
		}

		settings = new DefaultCommandContext("Data Export Provider");
		settings.TrySetSetting("_connection", targetConnection);
		parser = new ConnectionStringParser(targetConnection);
		while (true) {
			try {
				entry = parser.NextEntry();
				if (entry == null) {
					break;
				}

				settings.TrySetSetting(entry.RawKey, entry.Value);
			} catch (Exception) {
				break;
			}
		}

		target.SetConnection(settings);
		return target;
	}

	/// <summary>
	/// Returns null for a null URL or one without "://". Otherwise it returns the text before the
	/// separator and the text after it, taken from the original casing.
	/// </summary>
	private static string[] SplitUrl(string url) {
		string lower;
		int index;
		if (url == null) {
			return null;
		}

		lower = url.ToLower();
		index = lower.IndexOf("://");
		if (index <= -1) {
			return null;
		}

		string[] parts = new string[2];
		parts[0] = StringUtil2.Substring(url, 0, index);
		parts[1] = StringUtil2.Substring(url, index + 3, url.Length);
		return parts;
	}
}

} // namespace QueryEngine
