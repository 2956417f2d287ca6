using System;
using System.Data.Common;
using System.Text;
using System.Data;

namespace DataProvider
{
	/// <summary>Database adapter for SQLite.</summary>
	internal class SqliteProvider : DataAccessBase
	{
		/// <summary>
		/// Filled on the first QualifyName call, then reused; an empty string means it was computed
		/// and found blank.
		/// </summary>
		private string namePrefix = null;

		public SqliteProvider(IDatabase driverProxy) : base(driverProxy)
		{
		}
		public override ExportSettings CreateCapabilities()
		{
			// Built once per instance and cached in the inherited field, so every caller receives
			// the same settings object.
			if (_verifierOptions == null)
			{
				this._verifierOptions = new ExportSettings();
				this._verifierOptions.Verify = false;
				this._verifierOptions.Includes = new string[] { "data source" };
				this._verifierOptions.AutoCommit = true;
				this._verifierOptions.Validate = true;
			}
			return this._verifierOptions;
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getCatalogs/*'/>
		public override ProviderEntry[] GetDatabases()
		{
			onSchemaRetrievalBegin();
			this.debugOut("Invoking getCatalogs()", verbosityLevelSchemaDebug);

			this.debugOut("Single Catalog:EvdeFen", verbosityLevelSchemaDebug);
			// Only one catalog is ever reported, matching the constant returned by GetDatabaseName
			// and accepted by GetSchemas.
			return new ProviderEntry[] { new ProviderEntry("EvdeFen",null) };
		}

		protected internal override bool IsDateTimeType(string originalReplaceString)
		{
			bool retVal = false;
			return retVal;
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getTableCopyQuery/*'/>
		public override QualifiedName CreateTempTable(QualifiedName sourceTable, QualifiedName destinationTable, bool overwrite, QueryOptions op)
		{
			// Each part of the destination name goes through fixIllegalAliasNames before quoting.
			// The adjusted name is what the method returns, so callers must use the return value
			// rather than the name they passed in.
			QualifiedName fullDestiTable = QualifiedName.BeginWithParts(fixIllegalAliasNames(destinationTable.GetCatalog()), fixIllegalAliasNames(destinationTable.GetSchema()), fixIllegalAliasNames(destinationTable.GetName())).GetAlias();
			string destinationTableString = QuoteName(fullDestiTable);
			string sourceTableString = QuoteName(sourceTable);

			if (overwrite)
			{
				// With overwrite set, an existing destination is dropped first. Without it, the
				// CREATE below is run against whatever table may already exist.
				string sql = string.Format("DROP TABLE IF EXISTS {0};\n", destinationTableString);
				throughDal(new NamedItem(new ParsedStatement(sql, null, CommandKind.DropTable), 1), null, 0);
			}

			// In SQLite, CREATE TABLE ... AS SELECT with a false WHERE clause copies the source's
			// column list without copying any rows.
			string sql1 = string.Format("CREATE TABLE {0} AS SELECT * FROM {1} WHERE 1=0;", destinationTableString, sourceTableString);
			throughDal(new NamedItem(new ParsedStatement(sql1, null, CommandKind.CreateTable), 1), null, 0);

			return fullDestiTable;
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getInsertCommand/*'/>
		public override DbCommand CreateUpsertCommand(QualifiedName destiTable, ConnectionSettings5[] colInfos, int[] ordinals, out DataTable resultDataTableFormat)
		{
			NameCaseOptions escapedCols = nameCaseOptions;
			StringBuilder cols = new StringBuilder();
			StringBuilder paras = new StringBuilder();
			// Entries of -1 in ordinals are skipped. The parameter number is taken from the loop
			// position, not from a count of kept columns. For example, ordinals {3, -1, 0} produce
			// columns colInfos[3] and colInfos[0] with parameters @p1 and @p3.
			for (int i = 0; i < ordinals.Length; i++)
			{
				if (ordinals[i] != -1)
				{
					ConnectionSettings5 colInfo = colInfos[ordinals[i]];
					if (cols.Length > 0)
					{
						cols.Append(",");
						paras.Append(",");
					}
					cols.Append(escapedCols.Quote(colInfo.GetPassword()));
					paras.Append(new ValueExpression("@p" + (i + 1)).QuoteName(escapedCols));
				}
			}

			string desti = QuoteName(destiTable);

			// In SQLite, REPLACE INTO deletes any existing row that conflicts on a unique or
			// primary key and then inserts the new row, so this single command acts as an upsert.
			string insertQuery = "REPLACE INTO " + desti + " (" + cols.ToString() + ") VALUES (" + paras.ToString() + ")";

			// Parameter names are quoted with GetNameOptions here, while the SQL text above used
			// nameCaseOptions. Both loops skip the same ordinals, so each placeholder meets a
			// parameter with the same @p number.
			NameCaseOptions escapedParams = GetNameOptions();
			DbCommand stmt = GetConnection().CreateCommand();
			stmt.CommandText = insertQuery;
			stmt.UpdatedRowSource = UpdateRowSource.None;

			resultDataTableFormat = new DataTable();
			for (int i = 0; i < ordinals.Length; i++)
			{
				if (ordinals[i] != -1)
				{
					ConnectionSettings5 colInfo = colInfos[ordinals[i]];
					DbParameter insertColParam = stmt.CreateParameter();
					insertColParam.SourceColumn = colInfo.GetPassword();
					// The column's type code, read through GetPort, is cast straight to DbType.
					insertColParam.DbType = (DbType)colInfo.GetPort();
					insertColParam.ParameterName = new ValueExpression("@p" + (i + 1)).QuoteName(escapedParams);
					stmt.Parameters.Add(insertColParam);

					// The DataTable's columns are added in parameter order and typed as object, so
					// rows added with AddRow must list their values in that same order.
					resultDataTableFormat.Columns.Add(new DataColumn(colInfo.GetPassword(), typeof(object)));
				}
			}
			return stmt;
		}

		/// <include file='dal.xml' path='/DbDataAdapter/addDataTableRecord/*'/>
		public override void AddRow(DataTable dt, object[] record)
		{
			dt.Rows.Add(record);
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getSchemas/*'/>
		public override FieldGroup[] GetSchemas(string catalog)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking getSchemas({0})", catalog), verbosityLevelSchemaDebug);

			// A null catalog matches, as does "EvdeFen" in any letter case. Any other catalog
			// gets an empty array.
			if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, "EvdeFen"))
			{
				return new FieldGroup[0];
			}

			debugOut(string.Format("Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", GetProviderName()), verbosityLevelSchemaDebug);
			return new FieldGroup[] { new FieldGroup("EvdeFen", GetProviderName(), null) };

		}

		/// <include file='dal.xml' path='/DbDataAdapter/getTables/*'/>
		protected internal override ColumnKey[] GetTableInfoList(string catalog, string schemaPattern, string tableNamePattern, bool tablesOnly)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking getTables({0}, {1}, {2})", catalog, schemaPattern, tableNamePattern), verbosityLevelSchemaDebug);

			// The collection chosen depends on tablesOnly: "Tables" or "Views". The table name
			// pattern is the only restriction passed.
			ResultSetReader metaData = new ResultSetReader(_connection.GetSchema(tablesOnly ? "Tables" : "Views", new string[] { tableNamePattern }));

			return ProcessTablesOrViews(metaData, catalog, schemaPattern, tablesOnly);
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getColumns/*'/>
		public override ConnectionSettings5[] GetColumns(string catalog, string schemaPattern, string tableNamePattern, string colNamePattern)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schemaPattern, tableNamePattern), verbosityLevelSchemaResultSetDebug);

			// The table name is quoted and used as the collection restriction; colNamePattern is
			// not passed on.
			ResultSetReader metaData = new ResultSetReader(_connection.GetSchema("Columns", new string[] { QuoteName(QualifiedName.Begin(tableNamePattern).GetAlias()) }));

			return ReadColumns(metaData, new RecordList2<string>(), catalog, schemaPattern, tableNamePattern);
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getPrimaryKeys/*'/>
		public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking GetPrimaryKeys({0}, {1}, {2})", catalog, schema, table), verbosityLevelSchemaDebug);

			// Catalog and schema are only logged; the lookup uses the table name alone.
			return getPrimaryKeys(table);
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getForeignKeys/*'/>
		public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string table, int exportedKeyDirection)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking GetForeignKeys({0}, {1}, {2})", catalog, schema, table), verbosityLevelSchemaDebug);

			return getForeignKeys(table, exportedKeyDirection);
		}

		/// <summary>Get the procedures from the specific catalog and schema.</summary>
		/// <param name="catalog">The catalog name of the procedures</param>
		/// <param name="schemaPattern">The schema name of the procedures</param>
		/// <param name="procNamePattern">The procedure name</param>
		public override SchemaEntry[] GetSequences(string catalog, string schemaPattern, string procNamePattern)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking getProcedures({0}, {1})", catalog, schemaPattern), verbosityLevelSchemaDebug);

			// Always empty: no sequences are read from the connection.
			return new SchemaEntry[0];
		}

		/// <summary>Get the procedure parameters from the specific catalog, schema, and procedure.</summary>
		/// <param name="catalog">The catalog name of the procedures</param>
		/// <param name="schemaPattern">The schema name of the procedures</param>
		/// <param name="procNamePattern">The procedure name</param>
		public override ColumnInfo2[] GetConstraints(string catalog, string schemaPattern, string procNamePattern)
		{
			onSchemaRetrievalBegin();

			debugOut(string.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schemaPattern, procNamePattern), verbosityLevelSchemaDebug);

			// Always empty, whatever the arguments.
			return new ColumnInfo2[0];
		}

		/// <include file='dal.xml' path='/DbDataAdapter/altUpdTbl/*'/>
		public override ResultBuffer Synchronize(ResultSet conn, QualifiedName table, QueryOptions vbsity)
		{
			// The options are cloned so that clearing flags does not change the caller's object.
			QueryOptions ol = vbsity.Clone();
			// When style flag 1 is set, write flags 32 and 16 are cleared before the base class
			// runs. According to the log messages, these flags control changes to a column's data
			// type and to its size.
			if (ol.HasStyleFlag(1))
			{
				if(ol.HasWriteFlag(32))
				{
					ol.WriteFlags &= ~32;
					debugOut(verbosityLevelSchemaResultSetDebug, LogEntry.CoreLog, "The column data type alteration is disabled.", new object[0]);
				}
				if(ol.HasWriteFlag(16))
				{
					ol.WriteFlags &= ~16;
					debugOut(verbosityLevelSchemaResultSetDebug, LogEntry.CoreLog, "The column size alteration is disabled.", new object[0]);
				}
			}

			return base.Synchronize(conn, table, ol);
		}

		/// <include file='dal.xml' path='/DbDataAdapter/openConnection/*'/>
		protected internal override void Initialize(bool firstOpen)
		{
			base.Initialize(firstOpen);

			throughDal(new NamedItem(new ParsedStatement("PRAGMA journal_mode = OFF;", null, CommandKind.Pragma), 1), new TypedValueList(), 0);
			throughDal(new NamedItem(new ParsedStatement("PRAGMA synchronous = OFF;", null, CommandKind.Pragma), 1), new TypedValueList(), 0);
			throughDal(new NamedItem(new ParsedStatement("PRAGMA auto_vacuum = 1;", null, CommandKind.Pragma), 1), new TypedValueList(), 0);
			throughDal(new NamedItem(new ParsedStatement("PRAGMA count_changes = 0;", null, CommandKind.Pragma), 1), new TypedValueList(), 0);
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getSchemaName/*'/>
		public override string GetProviderName()
		{
			return "SQLite";
		}

		/// <include file='dal.xml' path='/DbDataAdapter/newConnection/*'/>
		protected internal override ConnectionFactory CreateIdentifier(string connectionString, string typeName, ConnectionProperties<string, string> connProps)
		{
			return ConnectionFactory.ForTypeName("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
		}
		protected internal override SchemaMappingRewriter CreateRowLoader()
		{
			return new SqliteTranslator(this, false, false);
		}
		protected internal override string GetDatabaseName(ResultSetReader metaData)
		{
			return "EvdeFen";
		}
		protected internal override string ReadSchemaName(ResultSetReader metaData)
		{
			return GetProviderName();
		}
		protected internal override string GetDefaultSetting(ConnectionProperties<string, string> connectionStringProps)
		{
			// The value of "database" is used first, and "datasource" only when "database" is
			// missing.
			string database = connectionStringProps.Get("database");
			if (database == null)
			{
				database = connectionStringProps.Get("datasource");
			}
			// A missing or empty value throws, and so does a path that does not exist. On success
			// the result is just "Data Source=" followed by the path, for example "Data
			// Source=c:\data\app.db".
			if (database == null || database.Length == 0)
			{
				throw new DetailedException("SQLite", "You must provide a value for the database to connect to.");
			}

			PathSeparators dbFile = new PathSeparators(database);
			if (!dbFile.Exists())
			{
				throw new DetailedException("SQLite", "The specified database could not be found: " + database + ".");
			}

			SqlBuilder connectionString = new SqlBuilder();
			connectionString.Append("Data Source=").Append(database);

			return connectionString.ToString();
		}

		/// <include file='install.xml' path='/ODBC43Advanced/DbDataAdapter/getColumns/*'/>
		protected internal ConnectionSettings5[] ReadColumns(ResultSetReader reader, RecordList2<string> patternResByOrdinal, string catalog, string schemaPattern, string namePattern)
		{
			RecordList2<ConnectionSettings5> columns = new RecordList2<ConnectionSettings5>();
			if (reader != null)
			{
				while (reader.Read())
				{
					string tCatalog = GetDatabaseName(reader);
					string tSchema = ReadSchemaName(reader);
					string cName = reader.GetString("name");
					int colType = (int)DbType.String;
					int maxSize = 4000;
					// Every column is reported as DbType.String with a maximum size of 4000,
					// whatever its declared type. The ordinal comes from cid, and the nullability
					// and key flags come from notnull and pk. The namePattern argument fills the
					// table-name position.
					ConnectionSettings5 currentColumn = new ConnectionSettings5(reader.GetInt("cid"), tCatalog, tSchema, namePattern, cName, colType, 0, maxSize, 0, 0, false, true, false, reader.GetBool("notnull"), false, reader.GetBool("pk"), false, null, null, new RecordList2<string>() { "SystemDataType", DataAccessBase.GetTypeName(colType) });
					if (currentColumn != null)
					{
						debugOut(string.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", currentColumn.GetPassword(), currentColumn.GetDataTypeName(), currentColumn.GetPort()), verbosityLevelSchemaDebug);
						columns.Add(currentColumn);
					}
				}
				// The reader is closed here once all its rows are read; a null reader yields an
				// empty array.
				reader.Close();
			}
			debugOut("Success getColumns. columnCount:" + columns.Length(), verbosityLevelSchemaDebug);
			ConnectionSettings5[] columnsArray = (ConnectionSettings5[])columns.ToTypedArray(typeof(ConnectionSettings5));
			return columnsArray;
		}
		protected internal override DbType NormalizeDbType(DbType typeFromMetaData)
		{
			switch (typeFromMetaData)
			{
				case DbType.Boolean:
					// Boolean columns are treated as Int32, which agrees with ConvertValue writing
					// booleans as 1 or 0.
					return DbType.Int32;
			}
			return typeFromMetaData;
		}
		/// <include file='install.xml' path='/ODBC43Advanced/DbDataAdapter/columnValueToNative/*'/>
		public override object ConvertValue(object originalValue, int originalType, int targetType)
		{
			if (originalValue == null)
			{
				return null;
			}
			else if (originalValue is DateTimeParser)
			{
				// For Date and Time columns, the local-time conversion argument is always false.
				// Other column types follow isLocalTimeConversionEnabled.
				if(originalType == (int)DbType.Date || originalType == (int)DbType.Time)
				{
					return convertGmtToLocalTime((DateTimeParser)originalValue, false);
				}
				else
				{
					return convertGmtToLocalTime((DateTimeParser)originalValue, isLocalTimeConversionEnabled);
				}
			}
			else if (originalType == (int)DbType.Time)
			{
				// A Time value that is not a DateTimeParser is stored as its string form.
				return originalValue.ToString();
			}
			else if (originalType == (int)DbType.Boolean && (originalValue is Boolean))
			{
				// Boolean values become integers, for example true becomes 1; any other value is
				// returned unchanged.
				return ((Boolean)originalValue) ? 1 : 0;
			}
			return originalValue;
		}
		/// <include file='install.xml' path='/ODBC43Advanced/DbDataAdapter/columnResultToNative/*'/>
		protected internal override object ReadValue(IDataReader reader, int colIndex, int colType)
		{
			// Only non-null DateTime columns take this path; nulls and other types use the base
			// reader.
			if(colType == (int)DbType.DateTime && !reader.IsDBNull(colIndex))	//SQLite3 stores date/time values as a formatted string.
			{
				return readLocalDateTime(reader, colIndex, isLocalTimeConversionEnabled);
			}
			else
			{
				return base.ReadValue(reader, colIndex, colType);
			}
		}
		protected internal override string BuildMaxValueQuery(string columnName, string catalog, string schema, string tableName)
		{
			// The column name is placed unquoted in both MAX() and the alias, and the table name
			// is quoted. For example, column "id" gives SELECT MAX(id) AS id FROM the quoted
			// table.
			return string.Format("SELECT MAX({0}) AS {1} FROM {2}", columnName, columnName, QuoteName(QualifiedName.BeginWithParts(catalog, schema, tableName).GetAlias()));
		}

		protected internal override IPlanner CreateLogger()
		{
			// The "Verbosity" connection option overrides the default level only when it is not
			// blank and parses. A DetailedException thrown while parsing is caught, so the default
			// level stays in force.
			string verbosityStr = driver.GetConnectionOption("Verbosity");
			int verbosity = verbosityLevelDataAdapter;
			if (!StringUtil.IsNullOrWhiteSpace(verbosityStr))
			{
				try
				{
					verbosity = StringUtil.ParseInt(verbosityStr, verbosity);
				}
				catch (DetailedException)
				{
				}
			}

			TableWriter writer = new TableWriter(this, driver.GetEventLog(), verbosity, 2);
			// Progress reporting is switched off for this writer.
			writer.SetProgress(false);
			return writer;
		}
		protected internal override string QualifyName(string extension)
		{
			if (null == this.namePrefix)
			{
				string name = this.identityEncoder.GetName();
				if (!StringUtil.IsNullOrWhiteSpace(name))
				{
					// Only the first character of the encoder's name is kept. For example, the
					// name "Main" and the extension "_x" give "M_x".
					this.namePrefix = name.Substring(0, 1);
				}
				else
				{
					this.namePrefix = "";
				}
			}
			return this.namePrefix + extension;
		}
		protected internal override RecordList2<ExtendedSettings> ReadColumnSchema(IDataReader reader, ColumnSchemaRow tableRefList)
		{
			var schemaTable = reader.GetSchemaTable();
			var fieldCount = reader.FieldCount;
			RecordList2<ExtendedSettings> vect = new RecordList2<ExtendedSettings>();
			ItemList2<SqlNode> th = null;
			if (tableRefList != null)
			{
				th = tableRefList.GetExpressions();
			}
			for (var i = 0; i < fieldCount; i++)
			{
				var ordinal = i;
				SqlNode expression = null;
				// Parsed select expressions are matched to result fields by position; fields
				// beyond the expression list use the driver's schema row alone.
				if (th != null && th.Count > i)
				{
					expression = th.GetAt(i);
				}
				var dataRow = schemaTable.Rows[ordinal];
				var type = (Type)dataRow["DataType"];
				string schemaName = dataRow["BaseCatalogName"] as string;
				string tableSchema = dataRow["BaseSchemaName"] as string;
				string tableCatalog = null;
				string tableName = null;
				string origName = dataRow["ColumnName"] as string;
				string alias = origName;
				// A wildcard expression gives no name of its own, so the field keeps its column
				// name from the schema row.
				if (expression != null && !(expression is WildcardSource))
				{
					alias = expression.GetAlias();
					origName = expression.GetName();
					var tableRef = GetTableReference(tableRefList, i);
					if (tableRef != null)
					{
						tableCatalog = tableRef.GetName();
						tableName = tableRef.GetAlias();
					}
				}
				// When no table reference is found, tableCatalog falls back to the row's
				// TableName, and tableName then falls back to tableCatalog.
				if (tableCatalog == null)
				{
					tableCatalog = dataRow["TableName"] as string;
				}
				if (tableName == null)
				{
					tableName = tableCatalog;
				}
				var isKey = false;
				// Optional schema-table columns are read only when present, and each has its own
				// default. Nullability defaults to the opposite of isKey.
				isKey = ((schemaTable.Columns.IndexOf("IsKey") > -1) ? ToBool(dataRow["IsKey"], false) : false);
				var dataTypeInt = GetSqlDbType(type);
				var typeName = DataTypeNames.GetName(dataTypeInt);
				if (reader is ProviderTypeInfo)
				{
					var typedReader = (ProviderTypeInfo)reader;
					var dataTypeName = typedReader.GetDataTypeName(ordinal);
					// A declared type with a size is cut at the parenthesis before the lookup, for
					// example "VARCHAR(20)" becomes "VARCHAR".
					if (dataTypeName.IndexOf("(") >= 0)
					{
						dataTypeName = dataTypeName.Substring(0, dataTypeName.IndexOf("("));
					}
					dataTypeInt = DataAccessBase.GetTypeCodeByName(dataTypeName);
					typeName = DataTypeNames.GetName(dataTypeInt);
				}
				RecordList2<string> extraSchemaCol = new RecordList2<string>();
				extraSchemaCol.Add("SystemDataType");
				extraSchemaCol.Add(typeName);
				vect.Add(new ExtendedSettings((schemaTable.Columns.IndexOf("Ordinal") > -1) ? ToInt(dataRow["Ordinal"], ordinal) : ordinal, schemaName, tableSchema, tableCatalog, tableName, origName, alias, dataTypeInt, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? ToInt(dataRow["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? ToInt(dataRow["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? ToInt(dataRow["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? ToBool(dataRow["IsNullable"], !isKey) : (!isKey), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? ToBool(dataRow["IsReadOnly"], false) : false, isKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? ToBool(dataRow["IsAutoIncrement"], false) : false, null, null, extraSchemaCol));
			}
			return vect;
		}
		protected internal override DbDataAdapter CreateDataAdapter()
		{
			return SQLiteClientFactory.Instance.CreateDataAdapter();
		}
		public static bool IsSqliteName(string dalPropsClassName)
		{
			// Matches any non-blank name that contains "sqlite" in any letter case.
			return !StringUtil.IsNullOrWhiteSpace(dalPropsClassName) &&
				(StringUtil.ContainsIgnoreCase(dalPropsClassName, "sqlite") || 
				StringUtil.ContainsIgnoreCase(dalPropsClassName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
		}

		public sealed class SqliteTranslator : SchemaMappingRewriter
		{
			public SqliteTranslator(DataAccessBase dbDataAdapter, bool singleCatIsTable2, bool singleScheIsTable2) : base(dbDataAdapter, singleCatIsTable2, singleScheIsTable2)
			{

			}
			protected override Expression RewriteValueExpression(Expression tnode)
			{
				if (tnode is FunctionCall)
				{
					FunctionCall fn = (FunctionCall)tnode;
					if (StringUtil.EqualsIgnoreCase(fn.GetName(), "INDEXOF"))
					{
						// SQLite's INSTR returns a 1-based position, or 0 when nothing is found.
						// Subtracting 1 gives a 0-based index with -1 for no match, for example
						// INSTR('abc','b') = 2, which becomes 1.
						FunctionCall bxn = new FunctionCall("INSTR", fn.GetAlias(), fn.GetArguments(), fn.IsDistinct(), fn.GetOver());
						return new BinaryExpression(OperatorKind.Subtract, bxn, new ValueExpression(LiteralKind.Number, "1"));
					}
				}
				return base.RewriteValueExpression(tnode);
			}

			protected override SqlNode RewriteSelectItem(SqlNode tv)
			{
				if (tv is FunctionCall)
				{
					FunctionCall ft = (FunctionCall)tv;
					if (StringUtil.EqualsIgnoreCase(ft.GetName(), "INDEXOF"))
					{
						FunctionCall fn = new FunctionCall("INSTR", ft.GetAlias(), ft.GetArguments(), ft.IsDistinct(), ft.GetOver());
						// In a select list, the same rewrite is wrapped in an ExpressionWrapper so
						// that it can stand as a select item.
						return new ExpressionWrapper(new BinaryExpression(OperatorKind.Subtract, fn, new ValueExpression(LiteralKind.Number, "1")));
					}
				}
				return base.RewriteSelectItem(tv);
			}

			protected override ColumnSpec3 RewriteSource(ColumnSpec3 tc)
			{
				ColumnSpec3 tc2 = base.RewriteSource(tc);
				// When ProductInfo2.CaseSensitive is false, the method returns a clone of the
				// incoming spec with PrimaryKeyName set to "NOCASE", in place of the base rewrite.
				if (!ProductInfo2.CaseSensitive)
				{
					tc2 = (ColumnSpec3)tc.Clone2();
					tc2.PrimaryKeyName = "NOCASE";
				}
				return tc2;
			}
		}
	}
}
