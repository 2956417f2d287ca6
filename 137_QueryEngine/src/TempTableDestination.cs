/*
 * Destination schema provider that adds temp-table support: it advertises the capability, keeps
 * renamed tables in their schema, and reads column metadata from the sys_tablecolumns view. It
 * also creates temp tables and merges their rows into the destination. A caller first creates and
 * fills a temp table through CreateTempTable, then calls UpdateSyncMarkers, which closes the
 * currently active destination rows for changed keys and then inserts the new rows. Table names
 * pass through NormalizeName before any SQL is built.
 */
using System;

namespace QueryEngine {
internal class TempTableDestination : SqlSchemaProvider
{
	public TempTableDestination(IResultSource source)
		: base(source)
	{
	}

	public override ConnectionContext GetCapabilities()
	{
		// The inherited capabilities field is overwritten on every call, so later reads of it see
		// the temp-table flag.
		capabilities = base.GetCapabilities();
		capabilities.SupportsTempTables = true;
		return capabilities;
	}

	public override string RewriteCommand(DbObject command)
	{
		if (command is ColumnAlteration)
		{
			ColumnAlteration alteration = (ColumnAlteration)command;
			// A rename target given without catalog and schema is qualified with the source
			// table's, so the table stays in its own schema. Example: renaming s.orders to
			// orders_old yields s.orders_old.
			if (alteration.GetSource().GetCategory() == ColumnCategory.Rename)
			{
				TableInfo table = alteration.GetTable();
				SourceExpression source = (SourceExpression)alteration.GetSource();
				TableInfo target = source.GetTable();
				if (StringUtil.IsNullOrEmpty(target.GetCatalog()) && StringUtil.IsNullOrEmpty(target.GetSchema()))
				{
					alteration.SetSource(new SourceExpression(new TableInfo(table.GetCatalog(), table.GetSchema(), target.GetName())));
				}
			}
			return base.RewriteCommand(alteration);
		}
		return base.RewriteCommand(command);
	}

	public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
	{
		CheckOpen();
		string template = "Invoking getColumns({0}, {1}, {2})";
		// Filters use only catalog, schema and table; the column argument is not applied.
		Log(StringUtil.FormatArgs(template, catalog, schema, table), DatabaseMetaDataBase.LogLevelDebug);
		SqlBuilder where = new SqlBuilder();
		ExecutionContext parameters = new ExecutionContext();
		// Null skips a filter, but an empty string still filters on equality. Example: catalog
		// null, schema "s", table "t" gives " WHERE  SchemaName = @schema AND  TableName =
		// @table".
		if (catalog != null)
		{
			if (where.Length() == 0)
			{
				where.Append(" WHERE ");
			}
			where.Append(" CatalogName = @catalog");
			parameters.Add(new IParameterItem("catalog", catalog));
		}
		if (schema != null)
		{
			if (where.Length() == 0)
			{
				where.Append(" WHERE ");
			}
			else
			{
				where.Append(" AND ");
			}
			where.Append(" SchemaName = @schema");
			parameters.Add(new IParameterItem("schema", schema));
		}
		if (table != null)
		{
			if (where.Length() == 0)
			{
				where.Append(" WHERE ");
			}
			else
			{
				where.Append(" AND ");
			}
			where.Append(" TableName = @table");
			parameters.Add(new IParameterItem("table", table));
		}
		IColumnInfo[] array = QueryColumns("SELECT * FROM sys_tablecolumns" + where.ToString(), parameters);
		return array;
	}

	private IColumnInfo[] QueryColumns(string sql, ExecutionContext parameters)
	{
		ResultRowReader rows = null;
		try
		{
			// The reader is assigned before ReadColumns runs, so the finally block resets it even
			// if reading throws.
			IColumnInfo[] array = ReadColumns(rows = ExecuteRowReader(sql, parameters));
			Log("Success getColumns. columnCount:" + array.Length, DatabaseMetaDataBase.LogLevelDebug);
			return array;
		}
		finally
		{
			if (rows != null)
			{
				rows.Reset();
			}
		}
	}

	private IColumnInfo[] ReadColumns(ResultRowReader rows)
	{
		ItemList<IColumnInfo> list = new ItemList<IColumnInfo>();
		while (rows.MoveNextRow())
		{
			string catalog = rows.GetString("CatalogName", "");
			string schema = rows.GetString("SchemaName", "");
			string tableName = rows.GetString("TableName", "");
			string columnName = rows.GetString("ColumnName", "");
			// Missing values fall back to defaults: -99 for the data type, -1 for the ordinal,
			// true for nullable.
			int dataType = rows.GetInt("DataType", -99);
			int length = rows.GetInt("Length", 0);
			int scale = rows.GetInt("NumericScale", 0);
			bool nullable = rows.GetBool("IsNullable", true);
			string description = rows.GetString("Description", "");
			int ordinal = rows.GetInt("Ordinal", -1);
			bool autoIncrement = rows.GetBool("IsAutoIncrement", false);
			bool generated = rows.GetBool("IsGeneratedColumn", false);
			bool readOnly = rows.GetBool("IsReadOnly", false);
			bool isKey = rows.GetBool("IsKey", false);
			int precision = rows.GetInt("NumericPrecision", 0);
			bool hidden = rows.GetBool("IsHidden", false);
			string internalType = rows.GetString("InternalType", "");
			// The extra list holds a key and value pair: SystemDataType followed by the internal
			// type name.
			ItemList<string> extra = new ItemList<string>();
			extra.Add("SystemDataType");
			extra.Add(internalType);
			list.Add(new IColumnInfo(ordinal, catalog, schema, tableName, columnName, dataType, 0, length, precision, scale, generated, true, hidden, nullable, readOnly, isKey, autoIncrement, description, null, extra));
		}
		return list.ToArrayOf(typeof(IColumnInfo));
	}

	public override string GetTempKeyword(bool temporary)
	{
		// The argument is ignored; servers from major version 21 get LOCAL TEMP, older ones TEMP.
		return (base.GetServerVersion().Major >= 21) ? "LOCAL TEMP" : "TEMP";
	}

	/// <summary>
	/// Creates the table from a query, then adds a primary key on keyColumns, a comma-separated
	/// column text inserted as is. With temporary false the table is a regular one. Each step's
	/// failure is rethrown as a CdcException naming the table.
	/// </summary>
	public override void CreateTempTable(TableInfo table, string query, string keyColumns, bool temporary)
	{
		TableInfo tempTable = new TableInfo(NormalizeName(table.GetCatalog()), NormalizeName(table.GetSchema()), NormalizeName(table.GetName()));
		string text = tempTable.GetQuotedName('"');
		string text2 = temporary ? GetTempKeyword(true) : "";
		string text3 = "CREATE " + text2 + " TABLE " + text + " AS (" + query + ")";
		try
		{
			Execute(new DbRequest(new CommandParameter(text3, null, OperationType.Ddl), 1), null, 0);
		}
		catch (Exception ex)
		{
			throw new CdcException("[CDC Destination]", "Failed to create the temp table, table: '" + text + "', error: " + StringUtil.GetErrorMessage(ex), ex);
		}
		text3 = "ALTER TABLE " + text + " ADD PRIMARY KEY(" + keyColumns + ")";
		try
		{
			Execute(new DbRequest(new CommandParameter(text3, null, OperationType.Ddl), 1), null, 0);
		}
		catch (Exception ex)
		{
			throw new CdcException("[CDC Destination]", "Failed to add primary key for the temp table, table: '" + text + "', error: " + StringUtil.GetErrorMessage(ex), ex);
		}
	}

	public override TableInfo CreateTempTable(TableInfo source, TableInfo temp, bool dropExisting, SyncOptions options)
	{
		TableInfo tempTable = new TableInfo(NormalizeName(temp.GetCatalog()), NormalizeName(temp.GetSchema()), NormalizeName(temp.GetName()));
		// A failed drop is only logged as a warning, so creation still goes ahead.
		if (dropExisting)
		{
			string text = tempTable.GetFullName();
			string sql = StringUtil.Format("DROP TABLE IF EXISTS {0}", text);
			CommandParameter command = new CommandParameter(sql, null, OperationType.Ddl);
			try
			{
				Execute(new DbRequest(command, 1), null, 0);
			}
			catch (Exception ex)
			{
				LogFormat(DatabaseMetaDataBase.LogLevelWarning, "Unable to drop the temp table[{0}], error: {1}", text, StringUtil.GetErrorMessage(ex));
			}
		}
		try
		{
			if (source == null || StringUtil.IsNullOrEmpty(source.GetName()) || tempTable == null || StringUtil.IsNullOrEmpty(tempTable.GetName()))
			{
				throw new Exception("Lack of the original table name or temp table name.");
			}
			// The temp table copies the source table's columns; finding no columns is an error.
			IColumnInfo[] array = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
			if (array == null || array.Length < 1)
			{
				throw new Exception("Lack of the column information.");
			}
			// Here older servers get no keyword at all, unlike GetTempKeyword, which returns TEMP.
			string keyword = (base.GetServerVersion().Major >= 21) ? "LOCAL TEMP" : null;
			BackupSqlHelper.CreateTableFromColumns(this, tempTable, array, keyword, null, options);
		}
		catch (Exception ex)
		{
			string providerName = GetProviderName();
			string format = "Failed to create the temp table '{0}'. Error message: [{1}].";
			object[] args = new object[2]
			{
				((tempTable == null) ? "" : tempTable.GetFullName()),
				StringUtil.GetErrorMessage(ex)
			};
			throw ExceptionFactory2.Create(providerName, format, args);
		}
		return tempTable;
	}

	public override void UpdateSyncMarkers(TableInfo temp, TableInfo destination, SyncOptions options)
	{
		TableInfo target = new TableInfo(NormalizeName(destination.GetCatalog()), NormalizeName(destination.GetSchema()), NormalizeName(destination.GetName()));
		TableInfo source = new TableInfo(NormalizeName(temp.GetCatalog()), NormalizeName(temp.GetSchema()), NormalizeName(temp.GetName()));
		string keyColumn = options.KeyColumn;
		string targetName = QualifyName(DatabaseMetaDataBase.FormatTableName(target, identifierQuote));
		string sourceName = QualifyName(DatabaseMetaDataBase.FormatTableName(source, identifierQuote));
		string sql = "";
		// Each branch runs the update before the insert. The update closes destination rows that
		// are active for a key present in the temp table; running it afterwards would also match
		// inserted rows whose active flag is 1. Mode 4 runs only the update.
		if (options.IsHistoryEnabled && options.IsCdcEnabled)
		{
			sql = BuildCdcStatement(target, source, keyColumn, false);
			Execute(new DbRequest(new CommandParameter(sql, null, OperationType.Ddl), 1), null, 0);
			sql = BuildCdcStatement(target, source, keyColumn, true);
			Execute(new DbRequest(new CommandParameter(sql, null, OperationType.Ddl), 1), null, 0);
		}
		else if (options.HasMode(4))
		{
			sql = BuildSyncStatement(targetName, sourceName, keyColumn, false);
			Execute(new DbRequest(new CommandParameter(sql, null, OperationType.Ddl), 1), null, 0);
		}
		else
		{
			sql = BuildSyncStatement(targetName, sourceName, keyColumn, false);
			Execute(new DbRequest(new CommandParameter(sql, null, OperationType.Ddl), 1), null, 0);
			sql = BuildSyncStatement(targetName, sourceName, keyColumn, true);
			Execute(new DbRequest(new CommandParameter(sql, null, OperationType.Ddl), 1), null, 0);
		}
	}

	/// <summary>
	/// The update sets _cdatasync_active to 0 and copies the source start time into _cdatasync_end
	/// for matching keys that are still active. The insert uses SELECT *, so the temp table's
	/// column order must match the destination's.
	/// </summary>
	protected internal string BuildSyncStatement(string target, string source, string keyColumn, bool insert)
	{
		string result;
		if (insert)
		{
			result = "INSERT INTO " + target + " SELECT * FROM " + source;
		}
		else
		{
			result = "UPDATE " + target + " SET _cdatasync_active = 0, _cdatasync_end = " + source
				+ "._cdatasync_start FROM " + source
				+ " WHERE " + target + "." + keyColumn + " = " + source + "." + keyColumn
				+ " AND " + target + "._cdatasync_active = 1;";
		}
		return result;
	}

	/// <summary>
	/// The column list comes from the destination table, so the temp table must hold every
	/// destination column by name.
	/// </summary>
	protected internal string BuildCdcStatement(TableInfo target, TableInfo source, string keyColumn, bool insert)
	{
		IColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
		string targetName = QualifyName(DatabaseMetaDataBase.FormatTableName(target, identifierQuote));
		string sourceName = QualifyName(DatabaseMetaDataBase.FormatTableName(source, identifierQuote));
		SqlBuilder builder = new SqlBuilder();
		if (insert)
		{
			builder.Append("INSERT INTO " + targetName + " (");
			for (int i = 0; i < columns.Length; i++)
			{
				builder.Append(QuoteIdentifier(columns[i].GetName()));
				if (i != columns.Length - 1)
				{
					builder.Append(", ");
				}
				else
				{
					builder.Append(")");
				}
			}
			builder.Append(" SELECT ");
			for (int i = 0; i < columns.Length; i++)
			{
				builder.Append("[A].");
				builder.Append(QuoteIdentifier(columns[i].GetName()));
				if (i != columns.Length - 1)
				{
					builder.Append(", ");
				}
			}
			builder.Append(" FROM " + sourceName + " AS [A] ");
			// Derived table B holds the latest start time per key; the join keeps only source rows
			// at that latest time, and only if they are active. Example: key 7 with an active row
			// at t1 and a delete at t2 has latest t2 with active 0, so nothing is inserted for it.
			string[] parts = new string[9]
			{
				"INNER JOIN (SELECT ",
				QuoteIdentifier(keyColumn),
				", max(",
				QuoteIdentifier("_cdatasync_start"),
				") AS [T] FROM ",
				sourceName,
				" GROUP BY ",
				QuoteIdentifier(keyColumn),
				") AS [B] "
			};
			builder.Append(string.Concat(parts));
			builder.Append("ON [A]." + QuoteIdentifier(keyColumn) + " = [B]." + QuoteIdentifier(keyColumn));
			parts = new string[5]
			{
				" WHERE [A].",
				QuoteIdentifier("_cdatasync_start"),
				" = [B].[T] AND [A].",
				QuoteIdentifier("_cdatasync_active"),
				" = 1;"
			};
			builder.Append(string.Concat(parts));
			return builder.ToString();
		}
		// The update closes active destination rows joined to the temp table on the key, using
		// quoted identifiers throughout.
		string[] updateParts = new string[25]
		{
			"UPDATE ",
			targetName,
			" SET ",
			QuoteIdentifier("_cdatasync_active"),
			" = 0, ",
			QuoteIdentifier("_cdatasync_end"),
			" = ",
			sourceName,
			".",
			QuoteIdentifier("_cdatasync_start"),
			" FROM ",
			sourceName,
			" WHERE ",
			targetName,
			".",
			QuoteIdentifier(keyColumn),
			" = ",
			sourceName,
			".",
			QuoteIdentifier(keyColumn),
			" AND ",
			targetName,
			".",
			QuoteIdentifier("_cdatasync_active"),
			" = 1;"
		};
		builder.Append(string.Concat(updateParts));
		return builder.ToString();
	}
}
} // namespace QueryEngine
