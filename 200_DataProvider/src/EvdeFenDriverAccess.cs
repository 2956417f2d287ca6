/*
 * Adapts the shared data-access base to one driver: it answers metadata calls by querying the
 * driver's sys_ tables, and turns the driver's IDataReader schema table into column metadata. It
 * also builds the UPDATE, INSERT, MERGE and UPSERT statements that replication and merge work on.
 * Initialize first runs the base, then loads capabilities from SYS_SQLINFO into ave and caches
 * table and view type names from sys_tabletypes. GetTables reads that cache, so it depends on
 * Initialize having run. Close drops the cache, and later unfiltered table listings then return
 * every row until Initialize runs again.
 */
using System;
using System.Data;


using System.Text;


namespace DataProvider {
	// This is the driver methods override class.

	internal class EvdeFenDriverAccess : DataAccessBase, IPlanner {
		#region methods

		/// <summary>
		/// Adds no state of its own; the database is handed straight to the base, and the two
		/// cached type arrays start null.
		/// </summary>
		public EvdeFenDriverAccess(IDatabase database) : base(database) {
		}

		/// <summary>
		/// Order matters: the base is initialized before the two driver queries below run through
		/// the base's W helper, and capabilities are stored before the type names are loaded.
		/// </summary>
		protected internal override void Initialize(bool flag) {
			base.Initialize(flag);
			// CreateCapabilities supplies the starting values (base settings plus Quiet), and
			// LoadCapabilities overwrites whichever of them SYS_SQLINFO rows name before the
			// result is kept in ave.
			this.ave = LoadCapabilities(CreateCapabilities());
			// Failures here are logged and swallowed, so a driver without sys_tabletypes still
			// initializes and only loses type filtering in GetTables.
			LoadTableTypes();
		}

		/// <summary>
		/// The base is closed first, then both cached arrays are reset together so GetTables sees
		/// the same state as when LoadTableTypes found no types.
		/// </summary>
		public override void Close() {
			base.Close();
			this.viewTypeNames = null;
			this.tableTypeNames = null;
		}

		#region abstract methods

		/// <summary>
		/// Starts from the base capability object and only turns on Quiet; everything
		/// driver-specific is layered on later by LoadCapabilities.
		/// </summary>
		public override ExportSettings CreateCapabilities() {
			ExportSettings capability = base.CreateCapabilities();
			capability.Quiet = true;
			return capability;
		}

		/// <summary>
		/// Fixed identifier for this access class, independent of the connection's providername
		/// option.
		/// </summary>
		public override string GetDataAccessName() {
			string name = "EVDEFENDriverDataAccess";
			return name;
		}

		/// <summary>
		/// Retrieves all the catalog names.
		/// </summary>
		/// <returns>a list with all names of the catalog</returns>
		public override ProviderEntry[] GetDatabases() {
			DQ();

			// The alias TABLE_CATALOG renames the sys_catalogs column in the result that bq turns
			// into entries; no parameters are bound, so every catalog row is returned.
			ProviderEntry[] catalogs = bq(W("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
			return catalogs;
		}

		public override FieldGroup[] GetSchemas(string catalog) {
			DQ();

			// Logged at the aux level, the same level GetTables tests before formatting its own
			// message.
			this.x(StringUtil.rb("Invoking getSchemas({0})", catalog), DataAccessBase.aux);
			FieldGroup[] schemas = br(catalog);
			return schemas;
		}

		public override ConnectionSettings5[] GetColumns(string catalog, string schema, string tableName, string columnExpression) {
			DQ();

			// Unlike the other metadata calls this one logs at auw, and the lookup itself is
			// delegated to T with catalog, schema and table only.
			this.x(StringUtil.rb("Invoking getColumns({0}, {1}, {2})", catalog, schema, tableName), DataAccessBase.auw);
			ConnectionSettings5[] columns = T(catalog, schema, tableName);
			return columns;
		}

		public override ColumnKey[] GetTables(string catalog, string schema, string tableName, string[] tableTypes) {
			// The brace-wrapped type list is built only under this Verbosity check, so the string
			// work is skipped when the message would not be wanted. Example: tableTypes {"TABLE",
			// "VIEW"} becomes "{TABLE, VIEW}"; a null or empty array logs an empty string.
			if (StringUtil.tA(StringUtil.vx(DataAccessBase.aux), this.avf.GetConnectionOption("Verbosity"))) {
				SqlBuilder tempSb = new SqlBuilder();
				if (tableTypes != null && tableTypes.Length > 0) {
					tempSb.NM("{").NM(tableTypes[0]);
					for (int j = 1; j < tableTypes.Length; j++) {
						tempSb.NM(", ").NM(tableTypes[j]);
					}

					tempSb.NM("}");
				}
				this.x(StringUtil.rb("Invoking getTables({0}, {1}, {2})", catalog, schema, tempSb.ToString()), DataAccessBase.aux);
			}

			// The filter is assembled from whichever of catalog, schema and tableName are
			// non-null; a null argument means no restriction on that column.
			SqlBuilder filter = new SqlBuilder();
			TypedValueList properties = new TypedValueList();
			///////////////////////////////////////////////////////////////////
			if (catalog != null) {
				if (filter.I() == 0)
					filter.NM(" WHERE ");
				filter.NM(" CatalogName = @catalog");
				// Values are bound as named parameters (@catalog, @schema, @table) rather than
				// spliced into the SQL text; the names added to properties must match the
				// placeholders.
				properties.Add(new TypedValue("catalog", catalog));
			}

			if (schema != null) {
				if (filter.I() == 0)
					filter.NM(" WHERE ");
				else
					filter.NM(" AND ");

				filter.NM(" SchemaName = @schema");
				properties.Add(new TypedValue("schema", schema));
			}

			if (tableName != null) {
				if (filter.I() == 0)
					filter.NM(" WHERE ");
				else
					filter.NM(" AND ");

				filter.NM(" TableName = @table");
				properties.Add(new TypedValue("table", tableName));
			}

			// A null type list runs the query twice, once with the cached table names and once
			// with the view names, and joins the results. If LoadTableTypes found nothing, both
			// cached arrays stay null, the first query lists every row, and the view query is skipped.
			if (tableTypes == null) {
				// The same filtered SELECT is used for both halves; the type lists are not part of
				// the SQL and are applied row by row in ReadTables.
				ColumnKey[] tables = QueryTables("SELECT * FROM sys_tables " + filter, this.tableTypeNames, properties);
				ColumnKey[] views = (this.tableTypeNames == null && this.viewTypeNames == null)
					? new ColumnKey[0]
					: QueryTables("SELECT * FROM sys_tables " + filter, this.viewTypeNames, properties);

				// The table rows and view rows are handed to A to form the single array returned
				// to the caller.
				ColumnKey[] all = A(tables, views);

				return all;
			}

			// With an explicit list, only rows whose TableType matches one of its entries survive;
			// an empty array matches nothing and yields an empty result.
			return QueryTables("SELECT * FROM sys_tables " + filter, tableTypes, properties);
		}

		public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string tableName) {
			DQ();

			// The lookup is delegated to rQ with the three name parts; the log label is the only
			// text this method adds.
			this.x(StringUtil.rb("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, tableName), DataAccessBase.aux);
			ConnectionDescriptor[] pkList = rQ(catalog, schema, tableName);
			return pkList;
		}

		public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string tableName, int foreignKeyType) {
			DQ();

			// foreignKeyType is converted to text for the log and passed unchanged to B.
			this.x(StringUtil.rb("Invoking getForeignKeys({0}, {1}, {2}, {3})", catalog, schema, tableName, foreignKeyType.ToString()), DataAccessBase.aux);

			ColumnDescriptor3[] fko = B(catalog, schema, tableName, foreignKeyType);
			return fko;
		}

		public override string GetProviderName() {
			// avf may be null before a connection is set up, in which case no option is read.
			string providerName = (this.avf == null) ? null : this.avf.GetConnectionOption("providername");
			// The configured providername wins unless vO holds for it, in which case the fixed
			// driver name is returned.
			return StringUtil.vO(providerName) ? "EvdeFenDriver" : providerName;
		}

		protected internal override string GetDefaultSetting(ConnectionProperties<string, string> ps) {
			// This driver supplies no default setting; callers always receive null.
			string cs = null;
			return cs;
		}

		protected internal override ConnectionFactory CreateIdentifier(string connString, string dataSource, ConnectionProperties<string, string> additional) {
			// The whole connection string goes to ConnectionFactory.j; the data source and
			// additional properties play no part here.
			ConnectionFactory connString2 = ConnectionFactory.j(connString);
			return connString2;
		}

		protected internal override SchemaMappingRewriter CreateRowLoader() {
			// The rewriter is bound to this access object so it can call back into it.
			SchemaMappingRewriter rewriter = new SchemaMappingRewriter(this, true, true);
			return rewriter;
		}

		/// <summary>
		/// Gets the column metadata from the specified reader.
		/// </summary>
		/// <param name="rs">the reader</param>
		/// <param name="metadataInfo">the metadata info, may be null</param>
		/// <returns>a list of the column metadata</returns>
		protected internal override RecordList2<ExtendedSettings> ReadColumnSchema(IDataReader rs, ColumnSchemaRow metadataInfo) {
			// GetSchemaTable returns one row per result column, so row k describes field k; the
			// loop relies on the two counts agreeing.
			System.Data.DataTable schemaTable = rs.GetSchemaTable();
			int columnLength = rs.FieldCount;
			RecordList2<ExtendedSettings> columnList = new RecordList2<ExtendedSettings>();

			for (int i = 0; i < columnLength; i++) {
				int k = i;
				DataRow schema = schemaTable.Rows[k];

				string tableCatalog = null;
				try {
					// Reading a column that the schema table lacks throws, so BaseCatalogName is
					// optional and stays null when absent.
					tableCatalog = schema["BaseCatalogName"] as string;
				} catch (System.Exception) { }
				// BaseSchemaName has no such guard; a schema table without it makes this call
				// throw out of the method.
				string tableSchema = schema["BaseSchemaName"] as string;

				string tableName = null, originalTableName = null;

				/* Set the metadata info. */
				if (metadataInfo != null && metadataInfo.Ga() != null && metadataInfo.Ga ().E() == columnLength) {
					QualifiedName kpn = DataAccessBase.vC(metadataInfo, i);
					if (kpn != null) {
						tableName = kpn.GetName();
						originalTableName = kpn.GetAlias();
					}
				}

				// Fallback chain for the table name: caller metadata first, then BaseTableName,
				// then TableName, leaving null if none is available.
				if (tableName == null) {
					try {
						tableName = schema["BaseTableName"] as string;
					} catch {
						/* The DbDataReader impl does not provide the BaseTableName property. */
						try {
							tableName = schema["TableName"] as string;
						} catch { }
					}
					/* The EvdeFen driver doesnt provide the OTN. */
					originalTableName = tableName;
				}

				// ColumnName is fed to the ExtendedSettings constructor twice below, once in each
				// of two name slots.
				string columnName = schema["ColumnName"] as string;

				bool isKey = false;
				// IsKey is read only when the schema table has that column; otherwise every column
				// is treated as a non-key.
				if (schemaTable.Columns.IndexOf("IsKey") > -1) {
					isKey = DataAccessBase.vx(schema["IsKey"], false);
				}

				bool isUnsigned = false;
				int columnType;
				// Type code selection: with no DataType, DataTypeName decides (16 when it is also
				// null); with a DataType, CompactDataType is passed to tk with 16 as its fallback.
				if (DBNull.Value.Equals(schema["DataType"])) {
					if (DBNull.Value.Equals(schema["DataTypeName"])) {
						columnType = 16;
					} else {
						columnType = GetDbTypeCode((string)schema["DataTypeName"]);
					}
				} else {
					columnType = StringUtil.tk((string)schema["CompactDataType"], 16);
				}
				string columnTypeName = DataTypeNames.g(columnType);

				//Handle custom type alias
				if (columnType == 9) {
					columnTypeName = "UUID";
				}

				// additional holds alternating name and value strings, e.g. "SystemDataType",
				// "UUID", "RealDbExtendDataType", "<code>".
				RecordList2<string> additional = new RecordList2<string>();
				additional.Add("SystemDataType");
				additional.Add(columnTypeName);

				// IsDateTimeType always returns true here, so both IsLocalDateTime checks reduce
				// to columnType == 6, and such a column gets the pair both before and after
				// RealDbExtendDataType.
				if (columnType == 6 && IsDateTimeType(columnTypeName)) {
					additional.Add("IsLocalDateTime");
					additional.Add("true");
				}
				additional.Add("RealDbExtendDataType");
				additional.Add(this.GetExtendedTypeCode(columnTypeName, columnType) + "");
				if (columnType == 6 && IsDateTimeType(columnTypeName)) {
					additional.Add("IsLocalDateTime");
					additional.Add("true");
				}

				if (isUnsigned) {
					additional.Add("IsUnsigned");
					additional.Add("true");
				}

				// The Ordinal column, if present, overrides the loop index. Nullability defaults
				// to the opposite of isKey, and size, precision, scale, read-only and
				// auto-increment default to 0 or false when the schema table lacks them.
				columnList.Add(new ExtendedSettings(schemaTable.Columns.IndexOf("Ordinal") > -1 ? DataAccessBase.vv(schema["Ordinal"], k) : k,
						tableCatalog,
						tableSchema,
						tableName,
						originalTableName,
						columnName,
						columnName,
						columnType,
						0,
						schemaTable.Columns.IndexOf("ColumnSize") > -1 ? DataAccessBase.vv(schema["ColumnSize"], 0) : 0,
						schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? DataAccessBase.vv(schema["NumericPrecision"], 0) : 0,
						schemaTable.Columns.IndexOf("NumericScale") > -1 ? DataAccessBase.vv(schema["NumericScale"], 0) : 0,
						false,
						false,
						false,
						schemaTable.Columns.IndexOf("IsNullable") > -1 ? DataAccessBase.vx(schema["IsNullable"], !isKey) : !isKey,
						schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? DataAccessBase.vx(schema["IsReadOnly"], false) : false,
						isKey,
						schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? DataAccessBase.vx(schema["IsAutoIncrement"], false) : false,
						null,
						null,
						additional));
			}

			RecordList2<ExtendedSettings> cols = columnList;
			return cols;
		}

		public override ResultBuffer Synchronize(ResultSet resultSet, QualifiedName targetTable, QueryOptions options) {
			// Every adjustment below is made on the clone, while the MaxRows branch reads the
			// value from the caller's original options.
			QueryOptions options2 = options.Clone();

			/* Note: all the DBs cant support to drop a table. */
			if (options2.HasStyleFlag(1)) {
				if (options2.HasWriteFlag(1)) {
					// With style flag 1 and write flag 1, a non-zero Level is kept only if A(6)
					// holds; otherwise Level drops to 0 and a notice is logged.
					if (options2.Level != 0 && !A(6)) {
						options2.Level = 0;
						this.x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(eP()), "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.");
					}
				}
			}

			// Write flag 32 is always stripped and logged, e.g. WriteFlags 33 becomes 1, so the
			// base never attempts column type changes for this driver.
			if (options2.HasWriteFlag(32)) {
				options2.WriteFlags &= ~32;
				this.x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(eP()), "The column data type alteration is disabled.");
			}

			/* This replication-related expr. begins. */
			if (options2.StyleFlags > 1) {
				if (options2.HasStyleFlag(2)) {
					if (options2.HasReadFlag(1)) {
						if (options2.Level != 0 && !A(7)) {
							options2.Level = 0;
							this.x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(eP()), "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.");
						}
					}
				}

				/* Note: In order to avoid handling the NULL value, the default value 0 is assigned. */
				if (this.CreateCapabilities().AutoCommit) {
					options2.MaxRows = options.MaxRows;
				} else {
					options2.MaxRows = 0;
				}
			}

			// The base performs the actual synchronization with the adjusted clone.
			ResultBuffer result = base.Synchronize(resultSet, targetTable, options2);
			return result;
		}

		public override void ResetReplicationState(QualifiedName sourceTable, QualifiedName tempTable, QueryOptions options) {
			// options.Columns supplies the key columns that match rows between the two tables; it
			// must not be null, because BuildDeactivateSql reads its Length.
			string[] uniqueKeys = options.Columns;

			// The names are crossed: sourceTableName quotes tempTable and tempTableName quotes
			// sourceTable, so the UPDATE and INSERT below write into tempTable and read from
			// sourceTable.
			string sourceTableName = QuoteName(DataAccessBase.vu(tempTable, this.avm));
			string tempTableName = QuoteName(DataAccessBase.vu(sourceTable, this.avm));

			// The deactivate statement always runs first; the copy of rows follows only when style
			// flag 4 is not set.
			string sql = this.BuildDeactivateSql(sourceTableName, tempTableName, uniqueKeys);
			this.v(new NamedItem(new ParsedStatement(sql, null, CommandKind.Other), 1), null, 0);

			bool attemptToReplicateDelete = options.HasStyleFlag(4);
			if (!attemptToReplicateDelete) {
				sql = this.BuildInsertSql(sourceTableName, tempTableName);
				this.v(new NamedItem(new ParsedStatement(sql, null, CommandKind.Other), 1), null, 0);
			}
		}

		/// <summary>
		/// Closes active rows that have a key match in the other table, copying that table's
		/// _cdatasync_start into _cdatasync_end. Example with source S, temp T and key id: UPDATE S
		/// SET _cdatasync_active = false, _cdatasync_end = ( SELECT _cdatasync_start FROM T WHERE
		/// T.id = S.id) WHERE S._cdatasync_active = true AND S.id = ( SELECT id FROM T WHERE T.id =
		/// S.id).
		/// </summary>
		private string BuildDeactivateSql(string sourceTableName, string tempTableName, string[] keys) {
			SqlBuilder sb = new SqlBuilder();
			sb.NM("UPDATE ").NM(sourceTableName).NM(" SET _cdatasync_active = false, _cdatasync_end = ( SELECT _cdatasync_start FROM ").NM(tempTableName).NM(" WHERE ");
			for (int i = 0; i < keys.Length; i++) {
				if (i != 0)
					sb.NM(" AND ");

				// Key names are appended as given, without quoting, and each key adds one equality
				// to the correlated subquery.
				sb.NM(tempTableName).NM(".").NM(keys[i]).NM(" = ").NM(sourceTableName).NM(".").NM(keys[i]);
			}

			sb.NM(") WHERE ").NM(sourceTableName).NM("._cdatasync_active = true AND ");

			for (int i = 0; i < keys.Length; i++) {
				if (i != 0)
					sb.NM(" AND ");

				// Each key must also match a row in the other table, so rows with no counterpart
				// stay active.
				sb.NM(sourceTableName).NM(".").NM(keys[i]).NM(" = ( SELECT ").NM(keys[i]).NM(" FROM ").NM(tempTableName).NM(" WHERE ").NM(tempTableName).NM(".").NM(keys[i]).NM(" = ").NM(sourceTableName).NM(".").NM(keys[i]).NM(")");
			}

			string sql = sb.ToString();
			return sql;
		}

		private string BuildInsertSql(string sourceTableName, string tempTableName) {
			// SELECT * maps columns by position, so both tables need the same columns in the same
			// order.
			string sql = "INSERT INTO " + sourceTableName + " SELECT * FROM " + tempTableName;
			return sql;
		}

		public override QualifiedName CreateTempTable(QualifiedName referencedTable, QualifiedName template, bool dropTemp, QueryOptions options) {
			// Each name part of the template passes through m before the temp table name is
			// assembled.
			string tableName = this.m(template.GetName());
			QualifiedName tempTable = QualifiedName.BeginWithParts(this.m(template.GetCatalog()), this.m(template.GetSchema()), tableName).GetAlias();

			if (dropTemp) {
				string tempTableName = tempTable.GetQualifiedName();
				// The temp table is dropped first when requested; IF EXISTS makes the first run
				// harmless.
				string sql = StringUtil.ro("DROP TABLE IF EXISTS {0}", this.bC(tempTableName));
				ParsedStatement stmt = new ParsedStatement(sql, null, CommandKind.Other);

				try {
					this.v(new NamedItem(stmt, 1), null, 0);
				} catch (System.Exception ex) {
					// A failed drop is only logged, so creation still proceeds and may fail later
					// with its own error.
					this.H(DataAccessBase.auw, "Unable to drop the temp table[{0}], error: {1}", tempTableName, StringUtil.xB(ex));
				}
			}

			try {
				// Both names are checked before any work; this exception, like any other in the
				// block, is rewrapped by the catch below.
				if (referencedTable == null || StringUtil.vO(referencedTable.GetName()) || tempTable == null || StringUtil.vO(tempTable.GetName())) {
					throw new System.Exception("Lack of the original table name or temp table name.");
				}

				// Columns come from the referenced table through this class's own GetColumns, so
				// the temp table copies its layout.
				ConnectionSettings5[] columns = this.GetColumns(referencedTable.GetCatalog(), referencedTable.GetSchema(), referencedTable.GetName(), null);
				if (columns == null || columns.Length < 1) {
					throw new System.Exception("Lack of the column information.");
				}

				SchemaUtilities.ExecuteBulkInsert(this, tempTable, columns, null, null, options);
			} catch (System.Exception ex) {
				// Every failure leaves as a provider exception naming the temp table, or an empty
				// name if none was built.
				throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", tempTable == null ? "" : tempTable.GetQualifiedName(), StringUtil.xB(ex));
			}
			return tempTable;
		}

		public override void MergeTempTable(QualifiedName tempTable, QualifiedName template, QueryOptions options) {
			// Both names are required up front; the message uses UNKNOWN because at least one name
			// may be missing.
			if (tempTable == null || StringUtil.vO(tempTable.GetName()) || template == null || StringUtil.vO(template.GetName())) {
				throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required.");
			}

			ConnectionSettings5[] columns = null;
			Exception e = null;
			string tableName = this.m(template.GetName());
			QualifiedName targetTable = QualifiedName.BeginWithParts(this.m(template.GetCatalog()), this.m(template.GetSchema()), tableName).GetAlias();
			try {
				columns = this.GetColumns(tempTable.GetCatalog(), tempTable.GetSchema(), tempTable.GetName(), null);
			} catch (System.Exception ex) {
				e = ex;
			} finally {
				// Runs whether or not GetColumns threw: an empty or null result raises the merge
				// exception, carrying the caught error's text if there was one and a generic
				// message otherwise.
				if (columns == null || columns.Length == 0) {
					string e2 = "Failed to retrieve the source table schema";
					throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", tempTable.GetQualifiedName(), QuoteName(targetTable), e != null ? StringUtil.xB(e) : e2);
				}
			}
			try {
				// The merge SQL is built and run by SchemaUtilities from the temp table's columns
				// into the target derived from the template.
				SchemaUtilities.BuildMergeStatement(this, tempTable, columns, targetTable, options);
			} catch (System.Exception ex) {
				throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", tempTable.GetQualifiedName(), QuoteName(targetTable), StringUtil.xB(ex));
			}
		}

		public override void MergeIntoTable(QualifiedName sourceTable, QualifiedName targetTable, ConnectionSettings5[] tableColumns, ConnectionSettings5[] uniqueKeys, QueryOptions options) {
			// Both lists must be non-empty: keys form the ON clause and columns form the INSERT
			// list.
			if (tableColumns == null || tableColumns.Length == 0) {
				throw new System.Exception("Columns of merge statement cannot be null or empty.");
			}

			if (uniqueKeys == null || uniqueKeys.Length == 0) {
				throw new System.Exception("Column criteria of merge statement cannot be null or empty");
			}

			///////////////////////////////////////////////////////////////////
			EvdeFenDriverAccess connect = this;
			///////////////////////////////////////////////////////////////////
			string sourceTableName = connect.QuoteName(sourceTable);
			// Fixed aliases: S for the source rows and D for the target table in every generated
			// clause.
			string sourceTableAlias = "S";
			string targetTableName = connect.QuoteName(targetTable);
			string targetTableAlias = "D";

			SqlBuilder uniqueKeyStmt = new SqlBuilder();
			SqlBuilder updateColumns = new SqlBuilder();
			SqlBuilder insertColumns = new SqlBuilder();
			SqlBuilder insertValues = new SqlBuilder();

			for (int i = 0; i < uniqueKeys.Length; i++) {
				ConnectionSettings5 uniqueKey = uniqueKeys[i];
				// Both references point at the same array element, so each key compares a column
				// to the same-named column on the other side.
				ConnectionSettings5 targetColumn = uniqueKeys[i];

				string uniqueKeyName = connect.bC(uniqueKey.GetPassword());
				string targetColumnName = connect.bC(targetColumn.GetPassword());

				// Keys join with AND, e.g. keys id and region give D.id=S.id AND
				// D.region=S.region, each name passed through bC.
				if (uniqueKeyStmt.I() > 0) uniqueKeyStmt.NM(" AND ");
				uniqueKeyStmt.NM(targetTableAlias).NM(".").NM(targetColumnName);
				uniqueKeyStmt.NM("=");
				uniqueKeyStmt.NM(sourceTableAlias).NM(".").NM(uniqueKeyName);

			}

			for (int i = 0; i < tableColumns.Length; i++) {
				ConnectionSettings5 tableColumn = tableColumns[i];
				ConnectionSettings5 targetColumn = tableColumns[i];

				string tableColumnName = connect.bC(tableColumn.GetPassword());
				string targetColumnName = connect.bC(targetColumn.GetPassword());

				// Only non-key columns are updated on a match; every column, keys included, goes
				// into the INSERT list.
				if (!this.ContainsColumn(uniqueKeys, tableColumn)) {
					if (updateColumns.I() > 0) updateColumns.NM(", ");
					updateColumns.NM(targetTableAlias).NM(".").NM(targetColumnName);
					updateColumns.NM("=");
					updateColumns.NM(sourceTableAlias).NM(".").NM(tableColumnName);
				}

				if (insertColumns.I() > 0) insertColumns.NM(", ");
				insertColumns.NM(targetColumnName);

				if (insertValues.I() > 0) insertValues.NM(", ");
				insertValues.NM(sourceTableAlias).NM(".").NM(tableColumnName);
			}

			SqlBuilder tmp = new SqlBuilder();
			tmp.NM("MERGE INTO ").NM(targetTableName).NM(" AS ").NM(targetTableAlias);
			tmp.NM(" USING ").NM(sourceTableName).NM(" AS ").NM(sourceTableAlias);
			tmp.NM(" ON (").NM(uniqueKeyStmt).NM(")");
			// If every column is a key, updateColumns stays empty and the WHEN MATCHED branch is
			// left out. Example with columns id and name and key id: MERGE INTO tgt AS D USING src
			// AS S ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET D.name=S.name WHEN NOT MATCHED THEN
			// INSERT (id, name) VALUES (S.id, S.name);
			tmp.NM(updateColumns.I() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateColumns : "");
			tmp.NM(" WHEN NOT MATCHED THEN");
			tmp.NM(" INSERT (").NM(insertColumns).NM(")");
			tmp.NM(" VALUES (").NM(insertValues).NM(");");

			string sql = tmp.ToString();
			NamedItem k = new NamedItem(ParsedStatement.ParseSingle(sql), 1);
			EvdeFenStatement sqlResultSet = null;
			ResultSet st = null;
			try {
				// The statement is prepared as a handle and then executed through CreateTable with
				// no parameters.
				sqlResultSet = connect.CreateTableHandle(k);
				st = connect.CreateTable(sqlResultSet, new TypedValueList(), 0);
			} finally {
				// Release the statement objects.
				if (st != null) {
					// Release errors are swallowed, so cleanup never hides an exception from
					// execution; the result set is released before its statement.
					try {
						st.RP();
					} catch (System.Exception) {
						;
					}
				}
				if (sqlResultSet != null) {
					try {
						sqlResultSet.wh();
					} catch (System.Exception) {
						;
					}
				}
			}
		}

		/// <summary>
		/// Membership is decided by comparing the GetPassword values through tA; the first match
		/// returns true, and an empty key array returns false.
		/// </summary>
		public bool ContainsColumn(ConnectionSettings5[] keys, ConnectionSettings5 columnInstance) {
			string columnName = columnInstance.GetPassword();
			foreach (ConnectionSettings5 key in keys) {
				if (StringUtil.tA(columnName, key.GetPassword())) {
					return true;
				}
			}
			return false;
		}

		protected internal override TypeMappingList GetDataTypes() {
			// A fixed list of fourteen types is always returned; UUID is appended only if the
			// driver reports it.
			TypeMappingList dataTypes = new TypeMappingList();

			var varcharType = new ColumnSpec();
			varcharType.ColumnName = "VARCHAR";
			varcharType.DefaultSize = 16;
			varcharType.Scale = int.MaxValue;
			// The placeholders in Alias line up with the names in DefaultValue, e.g. VARCHAR({0})
			// with length and DECIMAL({0},{1}) with precision, scale.
			varcharType.Alias = "VARCHAR({0})";
			varcharType.DefaultValue = "length";
			varcharType.TypeName = "VARCHAR";
			varcharType.AllowNull = false;
			varcharType.Searchable = true;
			varcharType.Tag = null;
			varcharType.Source = null;
			dataTypes.Add(varcharType);

			var charType = new ColumnSpec();
			charType.ColumnName = "CHAR";
			charType.DefaultSize = 23;
			charType.Scale = int.MaxValue;
			charType.Alias = "CHAR({0})";
			charType.DefaultValue = "length";
			charType.TypeName = "CHAR";
			charType.AllowNull = false;
			charType.Searchable = true;
			charType.Tag = null;
			charType.Source = null;
			dataTypes.Add(charType);

			var bitType = new ColumnSpec();
			bitType.ColumnName = "BIT";
			bitType.DefaultSize = 3;
			bitType.Scale = 1;
			bitType.Alias = "BIT";
			bitType.DefaultValue = null;
			bitType.TypeName = "BIT";
			bitType.AllowNull = true;
			bitType.Searchable = true;
			bitType.Tag = null;
			bitType.Source = null;
			dataTypes.Add(bitType);

			var binaryType = new ColumnSpec();
			binaryType.ColumnName = "BINARY";
			binaryType.DefaultSize = 1;
			binaryType.Scale = int.MaxValue;
			binaryType.Alias = "BINARY({0})";
			binaryType.DefaultValue = "length";
			binaryType.TypeName = "BINARY";
			binaryType.AllowNull = false;
			binaryType.Searchable = true;
			binaryType.Tag = null;
			binaryType.Source = null;
			dataTypes.Add(binaryType);

			var varbinaryType = new ColumnSpec();
			varbinaryType.ColumnName = "VARBINARY";
			varbinaryType.DefaultSize = 1;
			varbinaryType.Scale = int.MaxValue;
			varbinaryType.Alias = "VARBINARY({0})";
			varbinaryType.DefaultValue = "length";
			varbinaryType.TypeName = "VARBINARY";
			varbinaryType.AllowNull = false;
			varbinaryType.Searchable = true;
			varbinaryType.Tag = null;
			varbinaryType.Source = null;
			dataTypes.Add(varbinaryType);

			var bigintType = new ColumnSpec();
			bigintType.ColumnName = "BIGINT";
			bigintType.DefaultSize = 12;
			bigintType.Scale = 19;
			bigintType.Alias = "BIGINT";
			bigintType.DefaultValue = null;
			bigintType.TypeName = "BIGINT";
			bigintType.AllowNull = true;
			bigintType.Searchable = true;
			bigintType.Tag = null;
			bigintType.Source = null;
			dataTypes.Add(bigintType);

			var integerType = new ColumnSpec();
			integerType.ColumnName = "INTEGER";
			integerType.DefaultSize = 11;
			integerType.Scale = 10;
			integerType.Alias = "INTEGER";
			integerType.DefaultValue = null;
			integerType.TypeName = "INTEGER";
			integerType.AllowNull = true;
			integerType.Searchable = true;
			integerType.Tag = null;
			integerType.Source = null;
			dataTypes.Add(integerType);

			var smallintType = new ColumnSpec();
			smallintType.ColumnName = "SMALLINT";
			smallintType.DefaultSize = 10;
			smallintType.Scale = 5;
			smallintType.Alias = "SMALLINT";
			smallintType.DefaultValue = null;
			smallintType.TypeName = "SMALLINT";
			smallintType.AllowNull = true;
			smallintType.Searchable = true;
			smallintType.Tag = null;
			smallintType.Source = null;
			dataTypes.Add(smallintType);

			var floatType = new ColumnSpec();
			floatType.ColumnName = "FLOAT";
			floatType.DefaultSize = 15;
			floatType.Scale = 24;
			floatType.Alias = "FLOAT";
			floatType.DefaultValue = null;
			floatType.TypeName = "FLOAT";
			floatType.AllowNull = true;
			floatType.Searchable = true;
			floatType.Tag = null;
			floatType.Source = null;
			dataTypes.Add(floatType);

			var doubleType = new ColumnSpec();
			doubleType.ColumnName = "DOUBLE";
			doubleType.DefaultSize = 8;
			doubleType.Scale = 53;
			doubleType.Alias = "DOUBLE";
			doubleType.DefaultValue = null;
			doubleType.TypeName = "DOUBLE";
			doubleType.AllowNull = true;
			doubleType.Searchable = true;
			doubleType.Tag = null;
			doubleType.Source = null;
			dataTypes.Add(doubleType);

			var decimalType = new ColumnSpec();
			decimalType.ColumnName = "DECIMAL";
			decimalType.DefaultSize = 7;
			decimalType.Scale = 38;
			decimalType.Alias = "DECIMAL({0},{1})";
			decimalType.DefaultValue = "precision, scale";
			decimalType.TypeName = "DECIMAL";
			decimalType.AllowNull = true;
			decimalType.Searchable = false;
			decimalType.Tag = "38";
			decimalType.Source = "0";
			dataTypes.Add(decimalType);

			var dateType = new ColumnSpec();
			dateType.ColumnName = "DATE";
			dateType.DefaultSize = 5;
			dateType.Scale = 3;
			dateType.Alias = "DATE";
			dateType.DefaultValue = null;
			dateType.TypeName = "DATE";
			dateType.AllowNull = true;
			dateType.Searchable = true;
			dateType.Tag = null;
			dateType.Source = null;
			dataTypes.Add(dateType);

			var timeType = new ColumnSpec();
			timeType.ColumnName = "TIME";
			timeType.DefaultSize = 17;
			timeType.Scale = 5;
			timeType.Alias = "TIME";
			timeType.DefaultValue = null;
			timeType.TypeName = "TIME";
			timeType.AllowNull = true;
			timeType.Searchable = true;
			timeType.Tag = null;
			timeType.Source = null;
			dataTypes.Add(timeType);

			var timestampType = new ColumnSpec();
			timestampType.ColumnName = "TIMESTAMP";
			timestampType.DefaultSize = 6;
			timestampType.Scale = 8;
			timestampType.Alias = "TIMESTAMP";
			timestampType.DefaultValue = null;
			timestampType.TypeName = "TIMESTAMP";
			timestampType.AllowNull = true;
			timestampType.Searchable = true;
			timestampType.Tag = null;
			timestampType.Source = null;
			dataTypes.Add(timestampType);

			System.Data.DataTable rs;
			try {
				// If the driver cannot list its types, the fixed list is returned as is, without
				// UUID.
				rs = this.awi.GetSchema("DATATYPES");
			} catch (System.Exception) {
				return dataTypes;
			}
			RecordList2<string> definedTypeNames = new RecordList2<string>();

			if (rs != null) {
				for (int i = 0; i < rs.Rows.Count; i++) {
					// The first item of each row is taken as the type name and uppercased, so the
					// UUID test below matches regardless of the driver's casing.
					definedTypeNames.Add(((string)rs.Rows[i].ItemArray[0]).ToUpper());
				}
			}

			if (definedTypeNames.Contains("UUID")) {
				var uuidType = new ColumnSpec();
				uuidType.ColumnName = "UUID";
				uuidType.DefaultSize = 9;
				uuidType.Scale = 16;
				uuidType.Alias = "UUID";
				uuidType.DefaultValue = null;
				uuidType.TypeName = "UUID";
				uuidType.AllowNull = false;
				uuidType.Searchable = false;
				uuidType.Tag = null;
				uuidType.Source = null;
				dataTypes.Add(uuidType);
			}

			return dataTypes;
		}

		protected internal override bool IsDateTimeType(string typeName) {
			// The type name is not inspected; every name counts as a date-time type, which
			// ReadColumnSchema relies on for type code 6.
			bool isDateTime = true;
			return isDateTime;
		}

		/// <summary>
		/// Creates the upsert command for the target table.
		/// </summary>
		/// <param name="targetTable">the target table</param>
		/// <param name="tableColumns">the table columns</param>
		/// <param name="mapping">the column mapping, -1 skips a column</param>
		/// <param name="columns">the table that holds the parameter columns</param>
		public override System.Data.Common.DbCommand CreateUpsertCommand(QualifiedName targetTable, ConnectionSettings5[] tableColumns, int[] mapping, out System.Data.DataTable columns) {
			// Name casing options are used both to quote column names and to quote the parameter
			// placeholders.
			NameCaseOptions nameOptions = this.awf;

			/* Create the insert SQL command */
			SqlBuilder cols = new SqlBuilder();
			SqlBuilder vals = new SqlBuilder();

			for (int i = 0; i < tableColumns.Length; i++) {
				// mapping must have at least as many entries as tableColumns; entry i picks the
				// column for slot i and -1 leaves the slot out.
				if (mapping[i] == -1) {
					continue;
				}

				// Parameter numbers follow the slot index, not the count of mapped columns, so
				// skipped slots leave gaps. Example: mapping [0, -1, 2] yields columns c0,c2 and
				// values @p1,@p3.
				ConnectionSettings5 column = tableColumns[mapping[i]];

				if (cols.I() > 0) {
					cols.NM(",");
					vals.NM(",");
				}

				cols.NM(nameOptions.I(column.GetPassword()));
				vals.NM(new ValueExpression("@p" + (i + 1)).QuoteName(nameOptions));
			}

			string tableName = this.QuoteName(targetTable);
			// The driver's UPSERT statement lists only the mapped columns, in slot order.
			string sql = "UPSERT INTO " + tableName + " (" + cols.ToString() + ") VALUES (" + vals.ToString() + ")";

			this.GetNameOptions();

			System.Data.Common.DbCommand ps = this.v().CreateCommand();
			ps.CommandText = sql;
			ps.UpdatedRowSource = System.Data.UpdateRowSource.None;

			columns = new System.Data.DataTable();
			// This second pass must skip exactly the same slots as the first, so parameters and
			// DataTable columns stay aligned with the SQL placeholders.
			for (int i = 0; i < tableColumns.Length; i++) {
				if (mapping[i] == -1) {
					continue;
				}
				ConnectionSettings5 column = tableColumns[mapping[i]];

				System.Data.Common.DbParameter p = ps.CreateParameter();
				p.SourceColumn = column.GetPassword();
				// The DbType is taken directly from the column's GetPort value by casting.
				p.DbType = (DbType)column.GetPort();
				p.ParameterName = "p" + (i + 1);
				ps.Parameters.Add(p);
				// Every DataTable column is typed object, so AddRow accepts any values in the same
				// order as the mapped columns.
				columns.Columns.Add(new DataColumn(column.GetPassword(), typeof(object)));
			}

			return ps;
		}

		public override void AddRow(System.Data.DataTable columns, object[] values) {
			// values must follow the column order that CreateUpsertCommand gave the table.
			columns.Rows.Add(values);
		}

		protected internal override IPlanner CreateLogger() {
			// Verbosity, if set, goes through tk with auv as the fallback; a DetailedException
			// keeps auv.
			string verbosity = this.avf.GetConnectionOption("Verbosity");
			int logType = DataAccessBase.auv;
			if (!StringUtil.vO(verbosity)) {
				try {
					logType = StringUtil.tk(verbosity, logType);
				} catch (DetailedException) {
				}
			}
			// The writer receives the event log, the chosen level and the capability code from
			// GetRequiredCapability.
			IPlanner tlb = new TableWriter(this, this.avf.GetEventLog(), logType, this.GetRequiredCapability());
			return tlb;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Get tabletypes
		/// </summary>
		private void LoadTableTypes() {
			ResultSetReader rs = null;
			try {
				// Rows whose TYPE is neither TABLE nor VIEW are ignored; the NAME values become
				// the type filters GetTables uses.
				rs = W("SELECT * FROM sys_tabletypes", new TypedValueList());
				TypeMappingList tables = new TypeMappingList();
				TypeMappingList views = new TypeMappingList();
				while (rs.Read()) {
					string value = rs.GetString("NAME");
					string type = rs.GetString("TYPE");
					if (StringUtil.tA("TABLE", type)) {
						tables.Add(value);
					} else if (StringUtil.tA("VIEW", type)) {
						views.Add(value);
					}
				}
				// The fields are set only when U() is positive for either list; otherwise both
				// keep their previous values, which are null after construction or Close.
				if (tables.U() > 0 || views.U() > 0) {
					this.tableTypeNames = (string[])tables.ToArray(typeof(string));
					this.viewTypeNames = (string[])views.ToArray(typeof(string));
				}
			} catch (System.Exception e) {
				// A failed query is only logged, leaving type filtering off rather than failing
				// initialization.
				this.H(DataAccessBase.auw, "Unable to get the tabletypes from the evdefen driver. Error: {0}", e.Message);
			} finally {
				try {
					// The reader is always closed, and errors from closing are ignored.
					if (rs != null)
						rs.Close();
				} catch (System.Exception) { }
			}
		}

		// Return the required capability.
		private int GetRequiredCapability() {
			// Defaults to 3; r(16) is tested first and gives 1, otherwise r(8) gives 2.
			int rt = 3;
			if (this.r(16)) {
				rt = 1;
			} else if (this.r(8)) {
				rt = 2;
			}
			return rt;
		}

		private ExportSettings LoadCapabilities(ExportSettings t) {
			ResultSetReader rs = null;
			// Stays empty unless a key_properties row is found, so ParseKeyProperties always gets
			// a string.
			string keyProperties = "";
			try {
				rs = W("SELECT * FROM SYS_SQLINFO", new TypedValueList());
				while (rs.Read()) {
					string nm = rs.GetString("NAME");
					string value = rs.GetString("VALUE");
					// Rows with a null VALUE are skipped; names not listed below are ignored, and
					// a repeated name lets the later row win.
					if (value != null) {
						if (StringUtil.tA("support_transaction", nm)) {
							// YES/true texts set the flags; any other value sets them false.
							t.AutoCommit = StringUtil.tA(value, "YES");
						} else if (StringUtil.tA("sql_cap", nm)) {
							// List-valued settings are passed to tQ with a comma separator.
							t.Excludes = StringUtil.tQ(value, true, ',');
						} else if (StringUtil.tA("merge_always", nm)) {
							t.Append = StringUtil.tA(value, "true");
						} else if (StringUtil.tA("supports_multiple_catalogs", nm)) {
							t.Debug = StringUtil.tA(value, "YES");
						} else if (StringUtil.tA("supports_multiple_schemas", nm)) {
							t.Flatten = StringUtil.tA(value, "YES");
						} else if (StringUtil.tA("replication_skip_tables", nm)) {
							t.SkippedTables = StringUtil.tQ(value, true, ',');
						} else if (StringUtil.tA("replication_min_date_query", nm)) {
							t.OutputPath = value;
						} else if (StringUtil.tA("replication_min_function", nm)) {
							t.Header = value;
						} else if (StringUtil.tA("replication_start_date", nm)) {
							t.Separator = value;
						} else if (StringUtil.tA("replication_max_date_query", nm)) {
							t.InputPath = value;
						} else if (StringUtil.tA("replication_max_function", nm)) {
							t.Footer = value;
						} else if (StringUtil.tA("ignore_intervals_on_initial_replicate", nm)) {
							t.Columns = StringUtil.tQ(value, true, ',');
						} else if (StringUtil.tA("checkcache_use_parentid", nm)) {
							t.Trimmed = StringUtil.tA(value, "true");
						} else if (StringUtil.tA("replication_timecheck_columns", nm)) {
							t.Filters = StringUtil.tQ(value, true, ',');
						} else if (StringUtil.tA("key_properties", nm)) {
							keyProperties = value;
						} else if (StringUtil.tA("realdb", nm)) {
							t.Validate = StringUtil.tA(value, "true");
						}
					}
				}
			} catch (System.Exception e) {
				// On failure the values already read stay in t, and the remaining fields keep
				// their starting values.
				this.H(DataAccessBase.auw, "Unable to get the capabilities from the evdefen driver. Error: {0}", e.Message);
			} finally {
				try {
					if (rs != null)
						rs.Close();
				} catch (System.Exception) { }
			}

			// These two steps run even when the query failed, so Includes is always set and
			// Recursive is always true.
			t.Includes = ParseKeyProperties(keyProperties);
			t.Recursive = true;
			return t;
		}

		private string[] ParseKeyProperties(string keyProperties) {
			string[] keys = StringUtil.ti(StringUtil.SZ(keyProperties), true, ",");
			string[] newKeys;
			// Includes is never null: a null or empty result becomes a zero-length array.
			if (keys == null || keys.Length == 0) {
				newKeys = new string[0];
			} else {
				newKeys = keys;
			}
			return newKeys;
		}

		private ColumnKey[] QueryTables(string sqlString, string[] tableTypes, TypedValueList properties) {
			ResultSetReader rs = null;
			try {
				// The reader is closed in finally even if ReadTables throws, and the count is
				// logged only on success.
				rs = W(sqlString, properties);
				ColumnKey[] tables = this.ReadTables(rs, tableTypes);
				this.x("Success getTables. tableCount:" + tables.Length, DataAccessBase.aux);
				return tables;
			} finally {
				if (rs != null)
					rs.Close();
			}
		}

		private ColumnKey[] ReadTables(ResultSetReader rs, string[] tableTypes) {
			RecordList2<ColumnKey> tables = new RecordList2<ColumnKey>();
			// A null reader yields an empty array rather than an error.
			if (rs != null) {
				RecordList2<string> columns = rs.GetColumnNames();
				RecordList2<string> columns2 = new RecordList2<string>();
				if (columns != null) {
					for (int i = 0; i < columns.Length(); i++) {
						string columnName = columns.GetAt(i);
						// The five standard columns are read by name below; every other column is
						// kept so its value can travel with each row.
						if (StringUtil.tA("CatalogName", columnName)
							  || StringUtil.tA("SchemaName", columnName)
							  || StringUtil.tA("TableName", columnName)
							  || StringUtil.tA("TableType", columnName)
							  || StringUtil.tA("Description", columnName)) {
							continue;
						}

						columns2.Add(columnName);
					}
				}

				while (rs.Read()) {
					// Missing standard values default to an empty string, so a ColumnKey never
					// receives a null for these parts.
					string catalogName = rs.GetStringOr("CatalogName", "");
					string schemaName = rs.GetStringOr("SchemaName", "");
					string tableName = rs.GetStringOr("TableName", "");
					string tableType = rs.GetStringOr("TableType", "");
					string remarks = rs.GetStringOr("Description", "");

					// A null filter keeps every row; otherwise the row's TableType must match one
					// of the given types through tA.
					if (tableTypes != null) {
						bool matched = false;
						for (int i = 0; i < tableTypes.Length; i++) {
							if (StringUtil.tA(tableType, tableTypes[i])) {
								matched = true;
								break;
							}
						}
						if (!matched) {
							continue;
						}
					}

					RecordList2<string> additional = null;
					// Extra values are stored as alternating column name and value; additional
					// stays null when the table has no extra columns.
					if (columns2.Length() > 0) {
						additional = new RecordList2<string>();
						for (int i = 0; i < columns2.Length(); i++) {
							additional.Add(columns2.GetAt(i));
							additional.Add(rs.GetString(columns2.GetAt(i)));
						}
					}

					tables.Add(new ColumnKey(catalogName, schemaName, tableName, tableType, null, remarks, false, additional));
				}
			}
			ColumnKey[] tableArray = tables.ToTypedArray(typeof(ColumnKey));
			return tableArray;
		}

		#endregion

		#region internal variants

		/// <summary>
		/// Set only by LoadTableTypes and cleared only by Close, always together with
		/// viewTypeNames; GetTables passes it as the filter for the table half of an unfiltered
		/// listing.
		/// </summary>
		private string[] tableTypeNames;
		/// <summary>
		/// View type names from sys_tabletypes; GetTables runs a second query with this filter and
		/// skips that query when both arrays are null.
		/// </summary>
		private string[] viewTypeNames;

		#endregion
		#endregion
	}
}
