/*
 * Implements the sync-destination side of SqlSyncSchemaDriver: connection options, statement
 * rewriting, column metadata and temp-table upserts. Column metadata comes from a parameterized
 * query on sys_tablecolumns, and each row becomes a ColumnMetadata. Temp tables are built either
 * from a SELECT plus a primary key, or from the source's columns. They are then merged into the
 * destination by closing matching active rows and inserting the new ones. Table names pass through
 * ChangeIdentifierCase before use, and the temp-table keyword depends on whether the server's
 * major version is at least 21.
 */
using System;

namespace QueryEngine {
	internal class OracleSyncDialect : SqlSyncSchemaDriver {
		public OracleSyncDialect(AdapterOptions options) : base(options) {
		}

		public override QueryOptions GetConnectionOptions() {
			// The result is also stored in the parserOptions field, so later reads of that field
			// see Logged set to true.
			parserOptions = base.GetConnectionOptions();
			parserOptions.Logged = true;
			return parserOptions;
		}

		public override string GetQueryString(IQueryNode node) {
			if (node is AlterTableStatement2) {
				AlterTableStatement2 statement = (AlterTableStatement2)node;
				// For ADD FOREIGN KEY with no referenced schema or table, the action is replaced
				// so the reference borrows both from the altered table and keeps its own last name
				// part; the statement is changed in place.
				if (statement.GetAction().GetKind() == ActionKind.AddForeignKey) {
					QueryField table = statement.GetTable();
					ColumnCondition condition = (ColumnCondition)statement.GetAction();
					QueryField referenced = condition.GetReferencedTable();
					if (StringUtil.IsNullOrEmpty(referenced.GetSchemaName()) && StringUtil.IsNullOrEmpty(referenced.GetTableName())) {
						statement.SetAction(new ColumnCondition(new QueryField(table.GetSchemaName(), table.GetTableName(), referenced.GetColumnName())));
					}
				}

				return base.GetQueryString(statement);
			}

			return base.GetQueryString(node);
		}

		public override ColumnMetadata[] GetColumns(string catalog, string schema, string table) {
			EnsureOpened();
			LogInfo(StringUtil.FormatMessage("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbConnectionBase.InfoLogLevel);
			TextBuilder where = new TextBuilder();
			DataValueCollection parameters = new DataValueCollection();
			// Only non-null filters are added, so an empty string still filters; schema HR and
			// table EMP give " WHERE  SchemaName = @schema AND  TableName = @table".
			if (catalog != null) {
				if (where.Length() == 0) {
					where.Append(" WHERE ");
				}

				where.Append(" CatalogName = @catalog");
				parameters.Add(new DataValue("catalog", (object)catalog));
			}

			if (schema != null) {
				if (where.Length() == 0) {
					where.Append(" WHERE ");
				} else {
					where.Append(" AND ");
				}

				where.Append(" SchemaName = @schema");
				parameters.Add(new DataValue("schema", (object)schema));
			}

			if (table != null) {
				if (where.Length() == 0) {
					where.Append(" WHERE ");
				} else {
					where.Append(" AND ");
				}

				where.Append(" TableName = @table");
				parameters.Add(new DataValue("table", (object)table));
			}

			// With all three filters null, the query returns every row of sys_tablecolumns.
			return QueryColumns("SELECT * FROM sys_tablecolumns" + where.ToString(), parameters);
		}

		private ColumnMetadata[] QueryColumns(string sql, DataValueCollection parameters) {
			DataReaderWrapper reader = null;
			try {
				// The reader is disposed in finally, so it is released even when reading rows
				// throws.
				reader = ExecuteSimpleQuery(sql, parameters);
				ColumnMetadata[] columns = ReadColumnRows(reader);
				LogInfo("Success getColumns. columnCount:" + columns.Length, RealDbConnectionBase.InfoLogLevel);
				return columns;
			} finally {
				if (reader != null) {
					reader.Dispose();
				}
			}
		}

		private ColumnMetadata[] ReadColumnRows(DataReaderWrapper reader) {
			TypedList<ColumnMetadata> columns = new TypedList<ColumnMetadata>();
			while (reader.Read()) {
				string catalogName = reader.GetStringOrDefault("CatalogName", "");
				string schemaName = reader.GetStringOrDefault("SchemaName", "");
				string tableName = reader.GetStringOrDefault("TableName", "");
				string columnName = reader.GetStringOrDefault("ColumnName", "");
				// Missing values fall back to defaults: DataType -99, Ordinal -1, IsNullable true,
				// and 0 or false for the rest.
				int dataType = reader.GetIntOrDefault("DataType", -99);
				int length = reader.GetIntOrDefault("Length", 0);
				int scale = reader.GetIntOrDefault("NumericScale", 0);
				bool isNullable = reader.GetBooleanOrDefault("IsNullable", true);
				string description = reader.GetStringOrDefault("Description", "");
				int ordinal = reader.GetIntOrDefault("Ordinal", -1);
				bool isAutoIncrement = reader.GetBooleanOrDefault("IsAutoIncrement", false);
				bool isGenerated = reader.GetBooleanOrDefault("IsGeneratedColumn", false);
				bool isReadOnly = reader.GetBooleanOrDefault("IsReadOnly", false);
				bool isKey = reader.GetBooleanOrDefault("IsKey", false);
				int precision = reader.GetIntOrDefault("NumericPrecision", 0);
				bool isHidden = reader.GetBooleanOrDefault("IsHidden", false);
				string internalType = reader.GetStringOrDefault("InternalType", "");
				// The type-name list always holds "SystemDataType" followed by the InternalType
				// text.
				TypedList<string> typeNames = new TypedList<string>();
				typeNames.Add("SystemDataType");
				typeNames.Add(internalType);
				columns.Add(new ColumnMetadata(ordinal, catalogName, schemaName, tableName, columnName, dataType, 0, length, precision, scale, isGenerated, true, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, null, typeNames));
			}

			return columns.ToTypedArray(typeof(ColumnMetadata));
		}

		public override string GetTempKeyword(bool local) {
			// The local argument is ignored; servers with major version 21 or above get "LOCAL
			// TEMP", and older ones get "TEMP".
			return GetServerVersion().Major >= 21 ? "LOCAL TEMP" : "TEMP";
		}

		public override void CreateTempTable(QueryField table, string selectSql, string keyColumns, bool temporary) {
			QueryField tempTable = new QueryField(ChangeIdentifierCase(table.GetSchemaName()), ChangeIdentifierCase(table.GetTableName()), ChangeIdentifierCase(table.GetColumnName()));
			string tableName = tempTable.QualifyWith('"');
			// With temporary false the keyword is empty, and the result is a regular table created
			// from the SELECT.
			string keyword = temporary ? GetTempKeyword(true) : "";
			string createSql = "CREATE " + keyword + " TABLE " + tableName + " AS (" + selectSql + ")";
			try {
				// A failed CREATE throws before the ALTER runs; each failure is wrapped with the
				// table name.
				ExecuteAndRelease(new SessionContext(new SqlText(createSql, null, CommandKind.Ddl), 1), null, 0);
			} catch (Exception ex) {
				throw new SinkException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil.GetErrorMessage(ex), ex);
			}

			// keyColumns is inserted as given, so it must already be a valid comma-separated
			// column list.
			string alterSql = "ALTER TABLE " + tableName + " ADD PRIMARY KEY(" + keyColumns + ")";
			try {
				ExecuteAndRelease(new SessionContext(new SqlText(alterSql, null, CommandKind.Ddl), 1), null, 0);
			} catch (Exception ex) {
				throw new SinkException("[CDC Destination]", "Failed to add primary key for the temp table, table: '" + tableName + "', error: " + StringUtil.GetErrorMessage(ex), ex);
			}
		}

		public override QueryField CreateTempTableFrom(QueryField source, QueryField tempTable, bool dropExisting, AlterOptions options) {
			QueryField target = new QueryField(ChangeIdentifierCase(tempTable.GetSchemaName()), ChangeIdentifierCase(tempTable.GetTableName()), ChangeIdentifierCase(tempTable.GetColumnName()));
			// A failed drop is only logged as a warning, and creation still proceeds.
			if (dropExisting) {
				string tableName = target.GetQualifiedName();
				string dropSql = StringUtil.Format("DROP TABLE IF EXISTS {0}", tableName);
				SqlText statement = new SqlText(dropSql, null, CommandKind.Ddl);
				try {
					ExecuteAndRelease(new SessionContext(statement, 1), null, 0);
				} catch (Exception ex) {
					LogFormatted(RealDbConnectionBase.WarningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] { tableName, StringUtil.GetErrorMessage(ex) });
				}
			}

			try {
				// Validation failures throw inside the try, so they are reported through the same
				// wrapped error as creation failures.
				if (source == null || StringUtil.IsNullOrEmpty(source.GetColumnName()) || target == null || StringUtil.IsNullOrEmpty(target.GetColumnName())) {
					throw new Exception("Lack of the original table name or temp table name.");
				}

				ColumnMetadata[] columns = GetColumns(source.GetSchemaName(), source.GetTableName(), source.GetColumnName());
				if (columns == null || columns.Length < 1) {
					throw new Exception("Lack of the column information.");
				}

				// Below major version 21 this passes null instead of "TEMP", as GetTempKeyword
				// would.
				string keyword = GetServerVersion().Major >= 21 ? "LOCAL TEMP" : null;
				SqlStatements.CreateTableWithColumns(this, target, columns, keyword, null, options);
			} catch (Exception ex) {
				throw ErrorMessages.CreateException(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { target == null ? "" : target.GetQualifiedName(), StringUtil.GetErrorMessage(ex) });
			}

			return target;
		}

		public override void ExecuteUpsert(QueryField tempTable, QueryField table, AlterOptions options) {
			QueryField destination = new QueryField(ChangeIdentifierCase(table.GetSchemaName()), ChangeIdentifierCase(table.GetTableName()), ChangeIdentifierCase(table.GetColumnName()));
			QueryField temp = new QueryField(ChangeIdentifierCase(tempTable.GetSchemaName()), ChangeIdentifierCase(tempTable.GetTableName()), ChangeIdentifierCase(tempTable.GetColumnName()));
			string keyColumn = options.KeyColumnName;
			string destinationName = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(destination, maxStringLength));
			string tempName = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(temp, maxStringLength));
			string sql = "";
			// In every branch that inserts, the UPDATE runs before the INSERT, so it closes only
			// older rows and not the rows just inserted.
			if (options.TrackHistory && options.HasActiveFlag) {
				sql = BuildCopyStatement(destination, temp, keyColumn, false);
				ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.Ddl), 1), null, 0);
				sql = BuildCopyStatement(destination, temp, keyColumn, true);
				ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.Ddl), 1), null, 0);
			} else if (options.HasOption(4)) {
				sql = BuildSwapStatement(destinationName, tempName, keyColumn, false);
				ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.Ddl), 1), null, 0);
			} else {
				sql = BuildSwapStatement(destinationName, tempName, keyColumn, false);
				ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.Ddl), 1), null, 0);
				sql = BuildSwapStatement(destinationName, tempName, keyColumn, true);
				ExecuteAndRelease(new SessionContext(new SqlText(sql, null, CommandKind.Ddl), 1), null, 0);
			}
		}

		protected internal string BuildSwapStatement(string tableName, string tempName, string keyColumn, bool insert) {
			if (insert) {
				// SELECT * depends on the temp table having the same column order as the
				// destination.
				return "INSERT INTO " + tableName + " SELECT * FROM " + tempName;
			}

			// Marks the matching active rows inactive and stamps their _cdatasync_end with the
			// temp row's _cdatasync_start; keyColumn is used unquoted.
			return "UPDATE " + tableName + " SET _cdatasync_active = 0, _cdatasync_end = " + tempName + "._cdatasync_start FROM " + tempName
				+ " WHERE " + tableName + "." + keyColumn + " = " + tempName + "." + keyColumn + " AND " + tableName + "._cdatasync_active = 1;";
		}

		protected internal string BuildCopyStatement(QueryField table, QueryField tempTable, string keyColumn, bool insert) {
			// Columns come from the destination, so temp-only columns are never copied;
			// destination columns ID and NAME give INSERT INTO t (ID, NAME) SELECT ID, NAME FROM
			// tmp WHERE _cdatasync_active = 1.
			ColumnMetadata[] columns = GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
			string tableName = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(table, maxStringLength));
			string tempName = GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(tempTable, maxStringLength));
			TextBuilder sql = new TextBuilder();
			if (insert) {
				sql.Append("INSERT INTO " + tableName + " (");
				for (int i = 0; i < columns.Length; i++) {
					sql.Append(QuoteIdentifier(columns[i].GetDisplayName()));
					if (i == columns.Length - 1) {
						sql.Append(")");
					} else {
						sql.Append(", ");
					}
				}

				sql.Append(" SELECT ");
				for (int i = 0; i < columns.Length; i++) {
					sql.Append(QuoteIdentifier(columns[i].GetDisplayName()));
					if (i != columns.Length - 1) {
						sql.Append(", ");
					}
				}

				// Only rows with _cdatasync_active = 1 are inserted, so delete versions only close
				// existing rows.
				sql.Append(" FROM " + tempName + " WHERE " + tempName + "." + QuoteIdentifier("_cdatasync_active") + " = 1;");
				return sql.ToString();
			}

			sql.Append("UPDATE " + tableName + " SET _cdatasync_active = 0, _cdatasync_end = " + tempName + "._cdatasync_start FROM " + tempName
				+ " WHERE " + tableName + "." + keyColumn + " = " + tempName + "." + keyColumn + " AND " + tableName + "._cdatasync_active = 1;");
			return sql.ToString();
		}
	}
}
