/*
 * Reads a data source's structure from its system tables (sys_catalogs, sys_schemas, sys_tables,
 * sys_tabletypes, SYS_SQLINFO) and performs the writes used to sync rows into it. OpenConnection
 * loads two pieces of connection-scoped state: the capability options filled by LoadCapabilities,
 * and the table and view type lists that LoadTableTypes stores and Close clears. GetTables uses
 * those type lists to split sys_tables rows into tables and views. TransferRows and the logger
 * setup adjust their behaviour to the driver's reported capabilities. CreateTempTableFrom builds a
 * table shaped like a source table, and ExecuteMerge or ExecuteUpsert fold a source table into a
 * destination; PrepareUpsertCommand and SetUpsertParameters offer a parameterized UPSERT fed from
 * a DataTable.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// 透過驅動程式的系統表格取得資料來源的結構，並執行同步用的資料寫入。
	/// </summary>
	internal class SqlSyncSchemaDriver : RealDbConnectionBase, BulkOperationBase2
	{
	    /// <summary>
	    /// 存資料來源的所有表格類型名稱陣列。
	    /// </summary>
	    private string[] tableTypes;

        /// <summary>
        /// 存資料來源的所有檢視類型名稱陣列。
        /// </summary>
        private string[] viewTypes;

		/// <summary>
		/// 建構子。
		/// </summary>
		/// <param name="options">配接器選項。</param>
		public SqlSyncSchemaDriver(AdapterOptions options)
			: base(options)
		{
        }

		/// <summary>
		/// 開啟資料庫連線，並讀取驅動程式的功能與表格類型。
		/// </summary>
		/// <param name="option">傳遞給基底類別的開啟選項。</param>
		protected internal override void OpenConnection(bool option)
		{
			// The base open must come first, because both loaders below run queries through
			// ExecuteSimpleQuery on this connection.
			base.OpenConnection(option);

			// GetConnectionOptions sets Ignored before LoadCapabilities fills the same object from
			// SYS_SQLINFO, so the stored parserOptions carry both. Capabilities are loaded before
			// the type lists, but each loader catches and logs its own errors, so a failure in one
			// does not stop the other.
			this.parserOptions = this.LoadCapabilities(this.GetConnectionOptions());
            this.LoadTableTypes();
        }

		/// <summary>
		/// 關閉連線並清除表格類型。
		/// </summary>
		public override void Close()
		{
			// The type lists are cleared after the base close. LoadTableTypes only assigns them
			// when it finds rows, so without this reset a reopened connection could keep the lists
			// from an earlier session.
			base.Close();

            this.viewTypes = null;
            this.tableTypes = null;
        }

		/// <summary>
		/// 取得驅動程式的功能。
		/// </summary>
		/// <returns>驅動程式的功能敘述集。</returns>
		public override QueryOptions GetConnectionOptions()
		{
            // Whatever the base returns is marked Ignored on every call, so callers of this
            // override never see Ignored as false.
            QueryOptions options = base.GetConnectionOptions();
            options.Ignored = true;

            return options;
        }

		/// <summary>
		/// 取得資料來源的所有 Catalog 的名稱。
		/// </summary>
		/// <returns>所有的 Catalog 集。</returns>
		public override TypeNameKey[] GetCatalogs()
		{
			this.EnsureOpened();

			// The alias renames CatalogName to TABLE_CATALOG, which is the column name handed to
			// ReadCatalogs.
			TypeNameKey[] catalogs = this.ReadCatalogs(this.ExecuteSimpleQuery("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
			return catalogs;
		}

		/// <summary>
		/// 取得資料來源的所有 Schema 的名稱。
		/// </summary>
		/// <param name="catalog">清單內只傳回指定 Catalog 的成員。</param>
		/// <returns>所有的 Schema 集。</returns>
		public override NamedDescriptor[] GetSchemas(string catalog)
		{
			this.EnsureOpened();

			// Every schema row is fetched without a WHERE clause. The catalog argument is passed
			// to ReadSchemas along with the reader, so any narrowing to one catalog happens there
			// and not in the SQL.
			NamedDescriptor[] result = base.ReadSchemas(this
				.ExecuteSimpleQuery("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas", null), catalog);
			 
		    return result;
		}

		/// <summary>
		/// 取得指定表格所有欄位的資訊。
		/// </summary>
		/// <param name="catalog">Catalog 名稱，沒有可填NULL。</param>
		/// <param name="schema">Schema 名稱，沒有可填NULL。</param>
		/// <param name="table">要列出欄位屬性的表格名稱，不可為NULL。</param>
		/// <returns>所有欄位屬性的敘述集。</returns>
		public override ColumnMetadata[] GetColumns(string catalog, string schema, string table)
		{
			this.EnsureOpened();

			// get all columns  
			LogInfo(StringUtil.FormatMessage("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbConnectionBase.InfoLogLevel);
			// The work is delegated to GetEvdeFenColumns with the same three arguments. This
			// method adds only the open check and the info log line.
			var result = GetEvdeFenColumns(catalog, schema, table);
			return result;
		}

		/// <summary>
		/// 取得資料來源裡的表格。
		/// </summary>
		/// <param name="catalog">Catalog 名稱，沒有可填NULL。</param>
		/// <param name="schema">Schema 名稱，沒有可填NULL。</param>
		/// <param name="table">表格名稱，沒有則填NULL。</param>
		/// <param name="types">傳回只含於所列之型式的表格，沒有則填NULL。</param>
		/// <returns>表格的敘述集。</returns>
		public override CacheKey[] GetTables(string catalog, string schema, string table, string[] types)
		{
			// The type list is built only when the Verbosity setting, compared case-insensitively,
			// equals the text form of InfoLogLevel. For example, types {"TABLE","VIEW"} logs as
			// "{TABLE, VIEW}", while null or empty types log as an empty string.
			bool z;
			if (z = StringUtil.EqualsIgnoreCase(StringUtil.IntToString(RealDbConnectionBase.InfoLogLevel), connectionInfo.GetValue("Verbosity")))
			{
				TextBuilder typeList = new TextBuilder();

				if (z = types != null && types.Length > 0)
				{
					typeList.Append("{").Append(types[0]);
					for (int a = 1; a < types.Length; a ++)
					{
						typeList.Append(", ").Append(types[a]);
					}
					typeList.Append("}");
				}
				LogInfo(StringUtil.FormatMessage("Invoking getTables({0}, {1}, {2})", new string[] { catalog, schema, typeList.ToString() }), RealDbConnectionBase.InfoLogLevel);
			}

			// The WHERE clause is built from whichever of catalog, schema and table are non-null,
			// and each one gets a matching named parameter. For example, catalog null, schema "s"
			// and table "t" give " WHERE  SchemaName = @schema AND  TableName = @table". When all
			// three are null the clause is empty and every row of sys_tables is read.
			TextBuilder where = new TextBuilder();
			DataValueCollection parameters = new DataValueCollection();

			// Catalog is the first condition, so the buffer is always empty here and no " AND "
			// branch is needed.
			if (z = catalog != null)
			{
				if (z = where.GetLength() == 0)
				{
					where.Append(" WHERE ");
				}

				where.Append(" CatalogName = @catalog");
				parameters.Add(new DataValue("catalog", catalog));
			}
			if (z = schema != null)
			{
				if (z = where.GetLength() == 0)
				{
					where.Append(" WHERE ");
				}
				else
				{
					where.Append(" AND ");
				}

				where.Append(" SchemaName = @schema");
				parameters.Add(new DataValue("schema", schema));
			}
			if (z = table != null)
			{
				if (z = where.GetLength() == 0)
				{
					where.Append(" WHERE ");
				}
				else
				{
					where.Append(" AND ");
				}

				where.Append(" TableName = @table");
				parameters.Add(new DataValue("table", table));
			}

			CacheKey[] tables;

			// get the tables  
			if (z = types == null)
			{
			    CacheKey[] tableRows = this.QueryTables("SELECT * FROM sys_tables " + where, this.tableTypes, parameters);
				var viewRows = (this.tableTypes == null && this.viewTypes == null)
					? new CacheKey[0]
					: this.QueryTables("SELECT * FROM sys_tables " + where, this.viewTypes, parameters);
				 
				tables = this.ConcatTables(tableRows, viewRows);
            }
			else
			{
				 
				// The caller's types are matched case-insensitively against each row's TableType.
				// An empty array matches no rows.
				tables = this.QueryTables("SELECT * FROM sys_tables " + where, types, parameters);
			}
			return tables;
		}

		/// <summary>
		/// 取得指定表格中的主鍵欄位敘述集。
		/// </summary>
		/// <param name="catalog">欲查詢的 Catalog 名稱，沒有則填NULL。</param>
		/// <param name="schema">欲查詢的 Schema 名稱，沒有則填NULL。</param>
		/// <param name="table">欲查詢的 Table 名稱。</param>
		/// <returns>主鍵欄位敘述集。</returns>
		public override IndexDefinition[] GetPrimaryKeyInfos(string catalog, string schema, string table)
		{
			this.EnsureOpened();

			// get the primary keys  
			LogInfo(StringUtil.FormatMessage("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbConnectionBase.InfoLogLevel);
			// Delegates to GetEvdeFenPrimaryKeys after the open check and an info log of the
			// arguments.
			var result = this.GetEvdeFenPrimaryKeys(catalog, schema, table);
			return result;
		}

		/// <summary>
		/// 取得所有指定表格中的被參考表格敘述集。
		/// </summary>
		/// <param name="catalog">欲查詢的 Catalog 名稱，沒有則填NULL。</param>
		/// <param name="schema">欲查詢的 Schema 名稱，沒有則填NULL。</param>
		/// <param name="table">欲查詢的 Table 名稱。</param>
		/// <param name="option">查詢選項。</param>
		/// <returns>被參考表格敘述集。</returns>
		public override FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int option)
		{
			this.EnsureOpened();

			// get the imported keys  
			LogInfo(StringUtil.FormatMessage("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { catalog, schema, table, option.ToString() }), RealDbConnectionBase.InfoLogLevel);
			// The integer option is converted to text only for the log line and is passed on
			// unchanged to GetEvdeFenForeignKeys.
			var result = this.GetEvdeFenForeignKeys(catalog, schema, table, option);
			return result;
		}

		/// <summary>
		/// 取得驅動程式的名稱。
		/// </summary>
		/// <returns>驅動程式的名字。</returns>
		protected internal override string GetProviderName()
		{
			// A non-empty "providername" entry in the connection info overrides the built-in
			// default name. A missing connectionInfo, a missing entry or an empty value all fall
			// through to the literal below.
			if (connectionInfo != null)
			{
				string providerName = connectionInfo.GetValue("providername");
				if (!StringUtil.IsNullOrEmpty(providerName))
				{
					return providerName;
				}
			}
			return "EvdeFenDriver";
		}

		/// <summary>
		/// 設定連線需要的屬性字串。
		/// </summary>
		/// <param name="parameters">連線參數物件實例。</param>
		/// <returns>連線的屬性字串。</returns>
		protected internal override string BuildConnectionString(SynchronizedTable<string, string> parameters)
		{
			// No connection string is built here; this override returns null for any parameters.
			return null;
		}

		/// <summary>
		/// 依提供者名稱取得資料提供者。
		/// </summary>
		/// <param name="providerName">提供者名稱。</param>
		/// <param name="format">格式。</param>
		/// <param name="parameters">相關的參數集。</param>
		/// <returns>資料提供者。</returns>
		protected internal override DataProviderBase CreateDriver(string providerName, string format, SynchronizedTable<string, string> parameters)
		{
			// Only providerName selects the adapter; format and parameters are not used.
			return DataProviderBase.GetAdapterForProvider(providerName);
		}

		/// <summary>
		/// 建立資料型別轉換器的實例。
		/// </summary>
		/// <returns>資料型別轉換器。</returns>
		protected internal override DdlTypeRewriter CreateMetaDataFormat()
		{
			return new DdlTypeRewriter(this, true, true);
		}

		/// <summary>
		/// 轉換欄位值；日期時間值依 GMT 設定轉換。
		/// </summary>
		/// <param name="value">欄位值。</param>
		/// <param name="sourceType">來源資料型態。</param>
		/// <param name="targetType">目標資料型態。</param>
		/// <returns>調整後的欄位值。</returns>
		protected internal override object ConvertValue(object value, int sourceType, int targetType)
		{
			// Date-time values bypass the base conversion entirely. They are converted by
			// GetTimeSpanOrDate according to the storeGmtDateTime setting, whatever the source and
			// target type codes are.
			if (value is DateTimeValue)
			{
				value = RealDbConnectionBase.GetTimeSpanOrDate((DateTimeValue)value, storeGmtDateTime);
		    }
		    else
		    {
				value = base.ConvertValue(value, sourceType, targetType);
			}
			return value;
		}

		/// <summary>
		/// 讀取結果集每一個欄位的結構資訊。
		/// </summary>
		/// <param name="reader">資料源。</param>
		/// <param name="query">查詢敘述。</param>
		/// <returns>所有欄位的敘述集。</returns>
		protected internal override TypedList<ExtendedDescriptor> GetSchemaColumns(System.Data.IDataReader reader, IQueryNode query)
		{
			// Each row of the reader's schema table describes the result column at the same
			// position. That is why the loop index is used both as the row index and as the
			// fallback ordinal.
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			TypedList<ExtendedDescriptor> columns = new TypedList<ExtendedDescriptor>();

			for (int index = 0; index < fieldCount; index ++)
			{
				int ordinal = index;
				System.Data.DataRow row = schemaTable.Rows[ordinal];
				string catalogName = null;
				// The DataRow indexer throws when the schema table has no BaseCatalogName column.
				// In that case the catalog stays null instead of failing the whole read;
				// BaseSchemaName below has no such guard.
				try
				{
					catalogName = row["BaseCatalogName"] as string;
				}
				catch (Exception)
				{
				}
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				// Table name and alias come from the parsed query only when its select list has
				// exactly as many items as the reader has fields. A mismatch, as from a select *
				// expansion, would pair fields with the wrong select items.
				if (query != null && query.GetSelectItems() != null && query.GetSelectItems().GetCount() == fieldCount)
				{
					QueryField field = RealDbConnectionBase.GetTableAt(query, index);
					if (field != null)
					{
						tableName = field.GetColumnName();
						tableAlias = field.GetAlias();
					}
				}

				if (tableName == null)
				{
					// Without a usable select item, BaseTableName is tried first and TableName
					// second; each read is guarded because either column may be absent. The alias
					// is then set to the same name, so a column read this way never carries a
					// separate alias.
					try
					{
						tableName = row["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tableName = row["TableName"] as string;
						}
						catch
                        {
						}
					}
					tableAlias = tableName;
				}

				string columnName = row["ColumnName"] as string;
				bool isKey = false;
				// IsKey is read only if the schema table has that column. The result also sets the
				// nullable default further down: a key column without an IsNullable value is
				// reported as not nullable.
				isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsKey"], false) : false;

				// Type code 16 is the fallback. When DataType is DBNull, the code comes from
				// DataTypeName via GetTypeCode, or stays 16 if that is DBNull too. Otherwise
				// CompactDataType is parsed as an integer, with 16 used when parsing fails.
				int typeCode = 16;
				if (System.DBNull.Value.Equals(row["DataType"]))
				{
					typeCode = System.DBNull.Value.Equals(row["DataTypeName"])
					               ? 16
					               : GetTypeCode((string) row["DataTypeName"]);
				}
				else
				{
					typeCode = StringUtil.ParseInt((string) row["CompactDataType"], 16);
				}
				string typeName = SchemaHelper.GetTypeName(typeCode);

				// Columns with type code 9 get the type name "UUID" in place of whatever
				// SchemaHelper returned.
				if (typeCode == 9)
				{
					typeName = "UUID";
				}

				// The attributes list holds a name/value pair: the key "SystemDataType" followed
				// by the resolved type name.
				TypedList<string> attributes = new TypedList<string>();
				attributes.Add("SystemDataType");
				attributes.Add(typeName);

				// Each optional schema-table column (Ordinal, ColumnSize, NumericPrecision,
				// NumericScale, IsNullable, IsReadOnly, IsAutoIncrement) is looked up by IndexOf
				// before it is read. Any that is missing falls back to the default shown, and the
				// column name is passed twice.
				columns.Add(new ExtendedDescriptor(
						schemaTable.Columns.IndexOf("Ordinal") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["Ordinal"], ordinal) : ordinal,
						catalogName,
						schemaName,
						tableName,
						tableAlias,
						columnName,
						columnName,
						typeCode,
						0,
						schemaTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["ColumnSize"], 0) : 0,
						schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericPrecision"], 0) : 0,
						schemaTable.Columns.IndexOf("NumericScale") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericScale"], 0) : 0,
						false,
						false,
						false,
						schemaTable.Columns.IndexOf("IsNullable") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey,
						schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsReadOnly"], false) : false,
						isKey,
						schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsAutoIncrement"], false) : false,
						null,
						null,
						attributes
					)
				);
			}

			TypedList<ExtendedDescriptor> result = columns;

			return result;
		}

		/// <summary>
		/// 依驅動程式的能力調整選項後傳輸表格紀錄。
		/// </summary>
		/// <param name="connection">連線。</param>
		/// <param name="sourceTable">來源數據表格。</param>
		/// <param name="options">變更選項。</param>
		public override AlterResult TransferRows(DbConnection2 connection, QueryField sourceTable, AlterOptions options)
		{
			// The options are cloned so that the capability-driven changes below affect only this
			// transfer and not the caller's object.
			AlterOptions adjusted = options.Clone();
            // With action flag 1 and table option 1, the backup-manager setting is turned off if
            // DDL capability 6 is missing. Table option 32 is cleared for every transfer with
            // action 1, whatever the capabilities; each change is logged as a warning.
            if (adjusted.HasAction(1))
            {
                if (adjusted.HasTableOption(1))
                {
                    if (adjusted.BackupManager != 0 && !this.HasDdlCapability(6))
                    {
                        adjusted.BackupManager = 0;

                        this.WriteLog(RealDbConnectionBase.WarningLogLevel,
                            "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ",
                            "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and" +
                            " rename table capabilities.", new string[0]);
                    }
                }

                if (adjusted.HasTableOption(32))
                {
                    // Bitwise AND with the complement clears bit 32 and leaves every other table
                    // option bit as it was. For example, 33 becomes 1.
                    adjusted.TableOptions = adjusted.TableOptions & ~32;

                    this.WriteLog(RealDbConnectionBase.WarningLogLevel,
                        "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", new string[0]);
                }
            }

            // Only transfers with Level above 1 reach the row-option check and the
            // transaction-level adjustment.
            if (adjusted.Level > 1)
            {
                if (adjusted.HasAction(2))
                {
                    if (adjusted.HasRowOption(1))
                    {
                        // For action 2 with row option 1, the row backup manager needs DDL
                        // capability 7. Without it the setting is reset to 0 and a warning is
                        // logged.
                        if (adjusted.BackupManager != 0 && !this.HasDdlCapability(7))
                        {
                            adjusted.BackupManager = 0;

                            this.WriteLog(RealDbConnectionBase.WarningLogLevel,
                                "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ",
                                "The 'ROWS BACKUP MANAGER' is disabled, because it requires create" +
                                " table, drop table and rename table capabilities.", new string[0]);
                        }
                    }
                }

                // The transaction level is copied from the caller's unmodified options only when
                // the connection options report Cached. Otherwise it is forced to 0, so the base
                // transfer runs with transaction level 0.
                if (this.GetConnectionOptions().Cached)
                {
                    adjusted.TransactionLevel = options.TransactionLevel;
                }
                else
                {
                    adjusted.TransactionLevel = 0;
                }
            }

            AlterResult result = base.TransferRows(connection, sourceTable, adjusted);
			return result;
		}

		/// <summary>
		/// 以同步欄位合併來源紀錄到目標表格。
		/// </summary>
		/// <param name="sourceTable">來源數據表格。</param>
		/// <param name="destTable">目標數據表格。</param>
		/// <param name="options">變更選項。</param>
		public override void ExecuteUpsert(QueryField sourceTable, QueryField destTable, AlterOptions options)
		{
			// Table names are shortened to maxStringLength before being qualified, so both SQL
			// statements use the same names the rest of the connection produces for these tables.
			ColumnMetadata[] columns = this.GetColumns(sourceTable.GetSchemaName(), sourceTable.GetTableName(), sourceTable.GetColumnName());
			string keyColumn = options.KeyColumn;
			string destName = this.GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(destTable, this.maxStringLength));
			string sourceName = this.GetTableQualifiedName(RealDbConnectionBase.ShortenTableNameOf(sourceTable, this.maxStringLength));
			string updateSql = this.BuildUpdateSql(destName, sourceName, keyColumn);
			// 更新指示更舊的紀錄。
			this.ExecuteAndRelease(new SessionContext(new SqlText(updateSql, null, CommandKind.NonQuery), 1), null, 0);

			// Unless action flag 4 is set, every source row is then appended. The update runs
			// first, so it closes only rows that already existed in the destination and never the
			// rows this insert adds.
			if (!options.HasAction(4))
			{				
				// insert 其他紀錄(Insert)
				string insertSql = this.BuildInsertSql(destName, sourceName);
				this.ExecuteAndRelease(new SessionContext(new SqlText(insertSql, null, CommandKind.NonQuery), 1), null, 0);
            }
        }

		private string BuildUpdateSql(string destName, string sourceName, string keyColumn)
		{
			// Closes each active destination row whose key value also appears in the source: its
			// active flag becomes false and its end is set to the source row's _cdatasync_start.
			// The subquery on the key makes the outer WHERE match only destination rows that have
			// a source counterpart. Key and table names are concatenated into the SQL as given.
			return "UPDATE " + destName + " SET _cdatasync_active = false, _cdatasync_end = ( SELECT _cdatasync_start FROM " +
			       sourceName + " WHERE " + sourceName + "." + keyColumn +
			       " = " + destName + "." + keyColumn + ") WHERE " + destName + "._cdatasync_active = true AND " + destName +
			       "." + keyColumn + " = ( SELECT " + keyColumn +
			       " FROM " + sourceName + " WHERE " +
			       sourceName + "." + keyColumn + " = " + destName + "." + keyColumn + ")";
		}

		private string BuildInsertSql(string destName, string sourceName)
		{
			// SELECT * with no column list relies on the source table having the destination's
			// columns in the same order.
			return "INSERT INTO " + destName + " SELECT * FROM " + sourceName;
		}

		/// <summary>
		/// 依照來源的數據表格新建一個臨時數據表格。
		/// </summary>
		/// <param name="sourceTable">來源數據表格。</param>
		/// <param name="tempTable">臨時數據表格。</param>
		/// <param name="dropFirst">是否在新建臨時數據表格前刪除。</param>
		/// <param name="options">變更選項。</param>
		/// <returns>臨時數據表格。</returns>
		public override QueryField CreateTempTableFrom(QueryField sourceTable, QueryField tempTable, bool dropFirst, AlterOptions options)
		{
			// Each name part of the temp table goes through ChangeIdentifierCase, and the returned
			// QueryField carries those adjusted names rather than the caller's.
			QueryField table = new QueryField(this.ChangeIdentifierCase(tempTable.GetSchemaName()), this.ChangeIdentifierCase(tempTable.GetTableName()), this.ChangeIdentifierCase(tempTable.GetColumnName()));
			if (dropFirst)
			{
				string qualifiedName = table.GetQualifiedName();
				string dropSql = StringUtil.Format("DROP TABLE IF EXISTS {0}", qualifiedName);
                SqlText statement = new SqlText(dropSql, null, CommandKind.NonQuery);

                // A failed drop is logged as a warning and not rethrown, so creation is still
                // attempted. If the old table does still exist, the CREATE below is where that
                // failure surfaces.
                try
				{
					this.ExecuteAndRelease(new SessionContext(statement, 1), null, 0);
				}
				catch (Exception ex)
				{
					this.LogFormatted(RealDbConnectionBase.WarningLogLevel,
					       "Unable to drop the temp table[{0}], error: {1}",
					       new string[] {qualifiedName, StringUtil.GetErrorMessage(ex)});
				}
			}
			try
			{
				// Validation runs inside the try block so that a missing name is reported through
				// the same wrapped exception as a failed column read or a failed create.
				if (sourceTable == null || StringUtil.IsNullOrEmpty(sourceTable.GetColumnName()) || table == null || StringUtil.IsNullOrEmpty(table.GetColumnName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}

				// get the column definition  
				ColumnMetadata[] columns = this.GetColumns(sourceTable.GetSchemaName(), sourceTable.GetTableName(), sourceTable.GetColumnName());
				// A source table that reports no columns is treated as an error, since a table
				// with no columns cannot be created.
				if (columns == null || columns.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}

				// 建立暫存表。
				SqlStatements.CreateTableWithColumns(this, table, columns, null, null, options);
			}
			catch (Exception ex)
			{
				string providerName = this.GetProviderName();
				// Any failure in validation, the column read or the create becomes one provider
				// exception carrying the temp table's qualified name and the original error
				// message.
				object[] args = new object[] {(table == null) ? "" : table.GetQualifiedName(), StringUtil.GetErrorMessage(ex)};

                throw ErrorMessages.CreateException(providerName, "Failed to create the temp table '{0}'. Error message: [{1}].", args);
			}
			return table;
		}

		/// <summary>
		/// 合併temp table 到真正的表格。
		/// </summary>
		/// <param name="sourceTable">來源數據表格。</param>
		/// <param name="destTable">目標數據表格。</param>
		/// <param name="options">變更選項。</param>
		public override void ExecuteMerge(QueryField sourceTable, QueryField destTable, AlterOptions options)
		{
			// A missing table object or name is rejected before any query runs. The message uses
			// "UNKNOWN" for both names because they may not exist.
			if (sourceTable == null || StringUtil.IsNullOrEmpty(sourceTable.GetColumnName()) || destTable == null || StringUtil.IsNullOrEmpty(destTable.GetColumnName()))
			{
				string providerName = GetProviderName();
                string message = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                object[] args = new object[3];
				args[0] = "UNKNOWN";
				args[1] = "UNKNOWN";
				args[2] = "Both the source table name and the temp table name are required.";

                throw ErrorMessages.CreateException(providerName,
                    message,
                    args);
			}
			ColumnMetadata[] columns = null;
			Exception error = null;
			// The destination name parts are case-adjusted the same way as in CreateTempTableFrom,
			// so a temp table created there and merged here resolve consistently.
			QueryField target = new QueryField(this.ChangeIdentifierCase(destTable.GetSchemaName()), this.ChangeIdentifierCase(destTable.GetTableName()), this.ChangeIdentifierCase(destTable.GetColumnName()));
			// An exception from the column read is captured instead of rethrown, so the finally
			// block can raise a single merge error. It reports the captured message when there is
			// one, or the generic reason when the read simply returned no columns.
			try
			{
				// get the column definition  
				columns = this.GetColumns(sourceTable.GetSchemaName(), sourceTable.GetTableName(), sourceTable.GetColumnName());
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				if (columns == null || columns.Length == 0)
				{
					string reason = "Failed to retrieve the source table schema";

					throw ErrorMessages.CreateException(this.GetProviderName(),
					            "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
					            new object[] {sourceTable.GetQualifiedName(), this.GetTableQualifiedName(target), (error != null) ? StringUtil.GetErrorMessage(error) : reason});
				}
			}

			try
			{
				// Any error from the merge itself is wrapped with both qualified names and the
				// original message.
				SqlStatements.ExecuteMerge(this, sourceTable, columns, target, options);
			}
			catch (Exception ex)
			{
				string providerName = GetProviderName();
                string message = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
                object[] args = new object[3];
				args[0] = sourceTable.GetQualifiedName();
				args[1] = this.GetTableQualifiedName(target);
				args[2] = StringUtil.GetErrorMessage(ex);
				throw ErrorMessages.CreateException(providerName,
				            message,
				            args);
			}
		}

		/// <summary>
		/// 取得資料型別資訊；資料來源支援 UUID 時加入 UUID 型別。
		/// </summary>
		/// <returns>資料型別資訊集。</returns>
		protected internal override CellBatch CreateDataTypeTable()
		{
			// The base data type table is the starting point. If the DATATYPES schema collection
			// cannot be read, that table is returned unchanged.
			CellBatch typeInfos = base.CreateDataTypeTable();

			System.Data.DataTable dataTypes;
			try
			{
				dataTypes = Connection.GetSchema("DATATYPES");
			}
			catch (Exception)
			{
				return typeInfos;
			}
			TypedList<string> typeNames = new TypedList<string>();
			if (dataTypes != null)
			{
				for (int i = 0; i < dataTypes.Rows.Count; i ++)
				{
					// The first item of each row is taken as the type name and upper-cased, so the
					// UUID check below is case-insensitive.
					string typeName = ((string) dataTypes.Rows[i].ItemArray[0]).ToUpper();
					typeNames.Add(typeName);
				}
			}
			// A UUID entry is appended only when the data source lists that type, and it is added
			// after the base entries.
			if (typeNames.Contains("UUID"))
			{
				ConnectionOptions info = new ConnectionOptions();
				info.Name = "UUID";
				info.Length = 9;
				info.Scale = 16;
				info.DefaultValue = "UUID";
				info.Caption = null;
				info.Description = "UUID";
				info.IsEnabled = false;
				info.IsVisible = false;
				info.Format = null;
				info.Category = null;

				typeInfos.Add(info);
			}

			return typeInfos;
		}

		/// <summary>
		/// Gets the command with parameterized.
		/// </summary>
		/// <param name="table">The dest table.</param>
		/// <param name="columns">The all columns.</param>
		/// <param name="index">The index sequences.</param>
		/// <param name="dataTable">The source data table.</param>
		/// <returns>The command with parameters.</returns>
		public override System.Data.Common.DbCommand PrepareUpsertCommand(QueryField table,
		                                                    ColumnMetadata[] columns,
		                                                    int[] index,
		                                                    out System.Data.DataTable dataTable)
		{
			ReplacementTemplate template = identifierCase;
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();

			// index maps each position to a column index, and -1 marks a position to skip. The
			// parameter number follows the position, not the count of kept columns. For example,
			// index {0, -1, 2} yields the column list for columns 0 and 2 with parameters p1 and
			// p3.
			for (int a = 0; a < columns.Length; a ++)
			{
				// 跳過指定的列。
				if (index[a] == -1)
				{
					continue;
				}

				ColumnMetadata column = columns[index[a]];
				if (columnList.GetLength() > 0)
				{
					columnList.Append(",");
					valueList.Append(",");
				}
				// Column names are quoted through the identifier-case template, and the same
				// template renders the parameter references.
				columnList.Append(template.Quote(column.GetDisplayName()));
				valueList.Append(new ColumnRef("@p" + (a + 1)).ToSql(template));
			}
			string tableName = this.GetTableQualifiedName(table);
			string sql = "UPSERT INTO " + tableName + " (" + columnList + ") VALUES (" + valueList + ")";

			ReplacementTemplate identifierTemplate = this.CreateIdentifierCase();
			System.Data.Common.DbCommand command = this.GetDbConnection().CreateCommand();
			command.CommandText = sql;
			// UpdatedRowSource None means no values are read back into the DataTable row after
			// each command runs.
			command.UpdatedRowSource = System.Data.UpdateRowSource.None;

			dataTable = new System.Data.DataTable();

			// This second loop must skip the same positions as the first one. That keeps each
			// parameter name lined up with its placeholder in the SQL and each DataTable column in
			// the same order.
			for (int a = 0; a < columns.Length; a ++)
			{
				// 跳過指定的列。
				if (index[a] == -1)
				{
					continue;
				}

				ColumnMetadata column = columns[index[a]];
				System.Data.Common.DbParameter parameter = command.CreateParameter();
				// SourceColumn links each parameter to the DataTable column of the same display
				// name; that is how row values reach the command. Every DataTable column is typed
				// as object, so no conversion happens when rows are added.
				parameter.SourceColumn = column.GetDisplayName();
				parameter.ParameterName = "p" + (a + 1);
				command.Parameters.Add(parameter);
				dataTable.Columns.Add(new System.Data.DataColumn(column.GetDisplayName(), typeof (object)));
			}

			System.Data.Common.DbCommand result = command;
			return result;
		}

		/// <summary>
		/// fills the values to the DataTable row.
		/// </summary>
		/// <param name="table">The DataTable.</param>
		/// <param name="values">The values for row.</param>
		public override void SetUpsertParameters(System.Data.DataTable table, object[] values)
		{
			// The values array must follow the order of the columns created by
			// PrepareUpsertCommand, meaning the positions whose index is not -1.
			table.Rows.Add(values);
		}

		/// <summary>
		/// 獲取一個 LOG 訊息處理器。
		/// </summary>
		/// <returns>實作了 BulkOperationBase2 的物件。</returns>
		protected internal override BulkOperationBase2 CreateLogger()
		{
			// The Verbosity setting is parsed as an integer log level. It falls back to
			// DefaultLogLevel when the setting is empty or cannot be parsed.
			string verbosity = connectionInfo.GetValue("Verbosity");
			int level = RealDbConnectionBase.DefaultLogLevel;

			if (!StringUtil.IsNullOrEmpty(verbosity))
			{
				try
				{
					level = StringUtil.ParseInt(verbosity, level);
				}
				catch (SinkException)
				{
					// Ignored.
				}
			}

			// The logger receives the connection's log sink, the resolved level and the mode
			// chosen from DML capabilities.
			return new BulkTransferOperation(this, connectionInfo.GetLogSink(), level, this.GetDisplayMode());
		}

		/// <summary>
		/// 讀取資料來源的表格與檢視類型名稱。
		/// </summary>
		private void LoadTableTypes()
		{
			// The reader is declared outside the try block so the finally block can dispose it
			// whether the query succeeds or not.
			DataReaderWrapper reader = null;

			try
			{
                reader = this.ExecuteSimpleQuery("SELECT * FROM sys_tabletypes", new DataValueCollection());

                CellBatch tableTypeNames = new CellBatch();
				CellBatch viewTypeNames = new CellBatch();
				while (reader.Read())
				{
					// name
					string name = reader.GetString("NAME");
					// type
					string type = reader.GetString("TYPE");
					// TYPE is compared case-insensitively. Rows whose type is neither TABLE nor
					// VIEW are ignored, so their names never enter either list.
					if (StringUtil.EqualsIgnoreCase("TABLE", type))
					{
						tableTypeNames.Add(name);
					}
					else if (StringUtil.EqualsIgnoreCase("VIEW", type))
					{
						viewTypeNames.Add(name);
					}
				}

				// Both lists are assigned together, and only when at least one row matched. This
				// is why GetTables treats a null table list as "no type filtering". If only tables
				// were found, the view list becomes an empty array rather than null.
				if (tableTypeNames.GetCount() > 0 || viewTypeNames.GetCount() > 0)
				{
					this.tableTypes = (string[]) tableTypeNames.ToArray(typeof (string));
					this.viewTypes = (string[]) viewTypeNames.ToArray(typeof (string));
				}
			}
			catch (Exception ex)
			{
				// A failed query is logged and not rethrown, so opening the connection still
				// succeeds; the lists then keep their earlier value, which is null after Close.
				this.LogFormatted(RealDbConnectionBase.WarningLogLevel,
				       "Unable to get the tabletypes from the evdefen driver. Error: {0}",
				       new string[] {ex.Message});
			}
			finally
			{
				// Errors from disposing the reader are swallowed so they cannot replace an
				// exception already in flight or fail the open.
				try
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// 依資料處理能力取得記錄器的模式。
		/// </summary>
		/// <returns>模式值。</returns>
		private int GetDisplayMode()
		{
			// Capability 16 takes precedence over 8. With neither capability, mode 3 is used.
			int mode = 3;
			if (this.HasDmlCapability(16))
			{
				mode = 1;
			}
			else if (this.HasDmlCapability(8))
			{
				mode = 2;
			}

			return mode;
		}

		/// <summary>
		/// 讀取驅動程式回報的功能設定。
		/// </summary>
		/// <param name="options">要填入的功能敘述集。</param>
		/// <returns>填入後的功能敘述集。</returns>
		private QueryOptions LoadCapabilities(QueryOptions options)
		{  
		    // 撈取此 data provider 的所有特別功能。
            DataReaderWrapper reader = null;
			// keyProperties starts empty so ParseKeyProperties receives a string even when
			// SYS_SQLINFO has no key_properties row or cannot be read.
			string keyProperties = "";

			try
			{
				// Each SYS_SQLINFO row is a NAME/VALUE pair, and names are matched
				// case-insensitively. Rows with a null value are skipped, and names not listed
				// below are ignored, so the matching options keep whatever value they had.
				reader = this.ExecuteSimpleQuery("SELECT * FROM SYS_SQLINFO", new DataValueCollection());
				while (reader.Read())
				{
					string name = reader.GetString("NAME");
					string value = reader.GetString("VALUE");

					if (value == null)	continue;

					if (StringUtil.EqualsIgnoreCase("support_transaction", name))
					{
						// Flags compared to "YES" or "true" become false for any other value. For
						// example, "Y" or "1" both yield false.
						options.Cached = StringUtil.EqualsIgnoreCase(value, "YES");
					}

					else if (StringUtil.EqualsIgnoreCase("sql_cap", name))
					{
						// Comma-separated values are split by SplitByChar and stored as arrays on
						// the options object.
						options.Keys = StringUtil.SplitByChar(value, true, ',');
					}

					else if (StringUtil.EqualsIgnoreCase("merge_always", name))
					{
						options.Quoted = StringUtil.EqualsIgnoreCase(value, "true");
					}

					else if (StringUtil.EqualsIgnoreCase("supports_multiple_catalogs", name))
					{
						options.Escaped = StringUtil.EqualsIgnoreCase(value, "YES");
					}

					else if (StringUtil.EqualsIgnoreCase("supports_multiple_schemas", name))
					{
						options.Trimmed = (StringUtil.EqualsIgnoreCase(value, "YES"));
					}

					else if (StringUtil.EqualsIgnoreCase("replication_skip_tables", name))
					{
						options.Filters = StringUtil.SplitByChar(value, true, ',');
					}

					else if (StringUtil.EqualsIgnoreCase("replication_min_date_query", name))
					{
						options.Prefix = value;
					}

					else if (StringUtil.EqualsIgnoreCase("replication_min_function", name))
					{
						options.Separator = value;
					}

					else if (StringUtil.EqualsIgnoreCase("replication_start_date", name))
					{
						options.Quote = value;
					}

					else if (StringUtil.EqualsIgnoreCase("replication_max_date_query", name))
					{
						options.Suffix = value;
					}

					else if (StringUtil.EqualsIgnoreCase("replication_max_function", name))
					{
						options.Terminator = value;
					}

					else if (StringUtil.EqualsIgnoreCase("ignore_intervals_on_initial_replicate", name))
					{
						options.Columns = StringUtil.SplitByChar(value, true, ',');
					}

					else if (StringUtil.EqualsIgnoreCase("checkcache_use_parentid", name))
					{
						options.Nullable = StringUtil.EqualsIgnoreCase(value, "true");
					}

					else if (StringUtil.EqualsIgnoreCase("replication_timecheck_columns", name))
					{
						options.Hints = StringUtil.SplitByChar(value, true, ',');
					}

					else if (StringUtil.EqualsIgnoreCase("key_properties", name))
					{
						keyProperties = value;
					}
				}
			}
			catch (Exception ex)
			{
				// A failed read is logged and the options filled so far are kept. The steps after
				// the finally block still set Aliases and Strict.
				this.LogFormatted(RealDbConnectionBase.WarningLogLevel,
				       "Unable to get the capabilities from the evdefen driver. Error: {0}",
				       new string[] {ex.Message});
			}
			finally
			{
				try
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}
				catch (Exception)
				{
				}
			}

			// Aliases and Strict are set after the read whether it succeeded or not, so both
			// always have a value when this method returns.
			options.Aliases = this.ParseKeyProperties(keyProperties);
			options.Strict = true;

			return options;
		}

		/// <summary>
		/// 將字串分析成字串陣列。
		/// </summary>
		/// <param name="keyProperties">需分析的字串。</param>
		/// <returns>分析出來的字串陣列。</returns>
		private string[] ParseKeyProperties(string keyProperties)
		{
			// The input is trimmed before being split on commas. A null or empty split result
			// becomes an empty array, so callers never receive null from this method.
			string[] values = StringUtil.SplitByString(StringUtil.Trim(keyProperties), true, ",");
			string[] result;
			if (values == null || values.Length == 0)
			{
				result = new string[] { };
			}
			else
			{
				result = values;
			}
			return result;
		}

		/// <summary>
		/// 執行 SQL 並轉換成表格敘述集。
		/// </summary>
		/// <param name="sql">SQL。</param>
		/// <param name="types">table type。</param>
		/// <param name="parameters">查詢參數。</param>
		/// <returns>回傳包含所有 Table 對象的陣列。</returns>
		private CacheKey[] QueryTables(string sql, string[] types, DataValueCollection parameters)
		{
			// Unlike the loaders, this method does not catch query errors; they reach the caller
			// of GetTables after the reader is disposed.
			DataReaderWrapper reader = null;
			try
			{
                // 使用 SQL 指令碼求得資料表格。
                reader = this.ExecuteSimpleQuery(sql, parameters);

                CacheKey[] tables = this.ReadTableRows(reader, types);

				// The logged count is the number of rows left after type filtering, not the number
				// of rows the query returned.
				LogInfo(string.Concat("Success getTables. tableCount:", tables.Length), RealDbConnectionBase.InfoLogLevel);

				return tables;
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
			}
		}

		/// <summary>
		/// 讀取資料表格的資訊。
		/// </summary>
		/// <param name="reader">資料源。</param>
		/// <param name="types">類型名稱清單。</param>
		/// <returns>表格資訊的敘述集。</returns>
		private CacheKey[] ReadTableRows(DataReaderWrapper reader, string[] types)
		{
			TypedList<CacheKey> tables = new TypedList<CacheKey>();
			if (reader != null)
			{
				// 所有欄位集。
				TypedList<string> columnNames = reader.GetColumnNames();

				// 表格非預設之列。
				TypedList<string> extraFields = new TypedList<string>();
				if (columnNames != null)
				{
					// Any column besides the five standard ones is collected once, before the rows
					// are read. Its name and value are then attached to each table as extra
					// properties.
					for (int a = 0; a < columnNames.CountItems(); a ++)
					{
						string columnName = columnNames.GetAt(a);
						if (StringUtil.EqualsIgnoreCase("CatalogName", columnName) || StringUtil.EqualsIgnoreCase("SchemaName", columnName) || StringUtil.EqualsIgnoreCase("TableName", columnName) ||
						    StringUtil.EqualsIgnoreCase("TableType", columnName) || StringUtil.EqualsIgnoreCase("Description", columnName))
						{
							continue;
						}
						extraFields.Add(columnName);
					}
				}

				while (reader.Read())
				{
					// Standard columns that are missing or null read as empty strings, so every
					// CacheKey receives non-null names and type.
					string catalogName = reader.GetStringOrDefault("CatalogName", "");
					string schemaName = reader.GetStringOrDefault("SchemaName", "");
					string tableName = reader.GetStringOrDefault("TableName", "");
					string tableType = reader.GetStringOrDefault("TableType", "");
					string description = reader.GetStringOrDefault("Description", "");
					 
					// A null types array means no filtering. Otherwise a row is kept only when its
					// TableType equals one of the listed types, ignoring case.
					if (types != null)
					{
						bool matched = false;
						for (int a = 0; a < types.Length; a ++)
						{
							if (StringUtil.EqualsIgnoreCase(tableType, types[a]))
							{
								matched = true;
								break;
							}
						}
						if (!matched)
						{
							continue;
						}
					}

					TypedList<string> properties = null;
					if (extraFields.CountItems() > 0)
					{
						// Properties alternate name and value, for example ["Owner", "x", "Rows",
						// "10"]. The list stays null when the query returned only the standard
						// columns.
						properties = new TypedList<string>();
						for (int a = 0; a < extraFields.CountItems(); a ++)
						{
							properties.Add(extraFields.GetAt(a));
							properties.Add(reader.GetString(extraFields.GetAt(a)));
						}
					}

					tables.Add(new CacheKey(catalogName, schemaName, tableName, tableType, null, description, false, properties));
				}
			}

			// Rows are returned in reader order.
			return tables.ToTypedArray(typeof (CacheKey));
		}
	}
}
