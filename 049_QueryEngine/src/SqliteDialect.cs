using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine {
	/// <summary>
	/// Connector dialect for a local SQLite file; reports one fixed catalog "EvdeFen" whose single
	/// schema is the provider name "SQLite".
	/// </summary>
	internal class SqliteDialect:  RealDbConnectionBase {
		/// <summary>
		/// Cached prefix for GetParameterName: null until the first call computes it, then the
		/// first character of the driver's parameter format or an empty string.
		/// </summary>
		private string parameterPrefix = null;


		public SqliteDialect(AdapterOptions  options): base(options) {
		}
		public override QueryOptions
			GetConnectionOptions(
		) {
			// parserOptions is created on the first call and the same instance is returned
			// afterwards, so changes a caller makes to it persist.
			if (parserOptions == null) {
				parserOptions = new QueryOptions();
				parserOptions.Enabled = false; parserOptions.Aliases = new String[] {"data source"}; parserOptions.Cached = true; parserOptions.Debug = true;
			}
			return parserOptions;
		}
		public override TypeNameKey[]
			GetCatalogs(
		) {
				this.EnsureOpened ();
				LogInfo ("Invoking getCatalogs()", RealDbConnectionBase.InfoLogLevel);
				
				LogInfo ("Single Catalog:EvdeFen", RealDbConnectionBase.InfoLogLevel);
				return new TypeNameKey[]{new TypeNameKey("EvdeFen", null)};
		}
		public override System.Data.Common.DbCommand
			PrepareUpsertCommand(
	 QueryField  table,  ColumnMetadata[]  columns,  int[]  columnMap,
	 out System.Data.DataTable  parameterTable) {
			ReplacementTemplate quoter = identifierCase;
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			for (int index = 0; index<columnMap.Length; index++) {
				
				if (columnMap[index] == -1) {
					continue;
				}
				ColumnMetadata column = columns[columnMap[index]];
				// Both lists get their comma at the same time, driven by the column list, so the
				// Nth name always lines up with the Nth placeholder.
				if (columnList.k() > 0) {
					columnList.NV(",");
					valueList.NV(",");
				}
				columnList.NV(quoter.n(column.GetDisplayName()));
				valueList.NV(new ColumnRef("@p"+(index+1)).k(quoter));
			}
			string tableName = GetTableQualifiedName(table);
			string sql = "REPLACE INTO " + tableName + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
			// Parameter names use a separate template from the SQL text. The second loop must skip
			// the same -1 entries and use the same index+1 numbering, or a parameter would miss
			// its placeholder.
			ReplacementTemplate parameterQuoter = CreateIdentifierCase();
			System.Data.Common.DbCommand command = GetDbConnection().CreateCommand();
			command.CommandText = sql;
			command.UpdatedRowSource = UpdateRowSource.None;
			parameterTable = new System.Data.DataTable();
			// This loop is bounded by columnMap.Length, as the first loop is.
			for (int index = 0; index<columnMap.Length; index++) {
				
				if (columnMap[index] == -1) {
					continue;
				}
				ColumnMetadata column = columns[columnMap[index]];
				System.Data.Common.DbParameter parameter = command.CreateParameter();
				// SourceColumn equals the name of the DataColumn added to parameterTable below, so
				// a data adapter can take each parameter's value from a row of that table.
				parameter.SourceColumn = column.GetDisplayName();
				parameter.ParameterName = new ColumnRef("@p"+(index+1)).k(parameterQuoter);
				command.Parameters.Add(parameter);
				parameterTable.Columns.Add(new DataColumn(column.GetDisplayName(), typeof (Object)));
			}
			return command;
		}
		public override void
			SetUpsertParameters(
	 System.Data.DataTable  table,  object[]  values) {
			table.Rows.Add(values);
		}
		public override NamedDescriptor[]
			GetSchemas(
	 string  catalog) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking getSchemas({0})",new string[]{catalog}), RealDbConnectionBase.InfoLogLevel);
				// A null catalog is accepted. Any catalog that StringUtil.Qn does not match to
				// EvdeFen gets an empty array rather than an error.
				if (catalog == null || StringUtil.Qn (catalog, "EvdeFen")) {
					
					LogInfo (StringUtil.mw ("Single Schema. Catalog:{0}, Schema:{1}",new string[]{"EvdeFen", GetProviderName()}), RealDbConnectionBase.InfoLogLevel);
					return new NamedDescriptor[]{new NamedDescriptor("EvdeFen", GetProviderName(), null)};
				}
				return new NamedDescriptor[0];
		}
		protected internal override CacheKey[]
			GetTablesByType(
	 string  catalog,  string  schema,  bool  tables) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking getTables({0}, {1})",new string[]{catalog, schema}), RealDbConnectionBase.InfoLogLevel);
				// The restriction array holds a single null entry. Filtering by catalog and schema
				// is left to ReadTables, which receives them along with the tables flag.
				DataReaderWrapper reader = new DataReaderWrapper(Connection.GetSchema(tables ? "Tables" : "Views", new string[1]));
				return ReadTables(reader, catalog, schema, tables);
		}
		public override ColumnMetadata[]
			GetColumns(
	 string  catalog,  string  schema,  string  table) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking getColumns({0}, {1}, {2})",new string[]{catalog, schema, table}), RealDbConnectionBase.InfoLogLevel);
				// Column metadata is requested with the table's qualified name as the first
				// restriction, and ReadColumns2 reads the resulting rows by field name.
				DataReaderWrapper reader = new DataReaderWrapper(Connection.GetSchema("Columns", new string[1]{GetTableQualifiedName(new QueryField(table))}));
				return ReadColumns2(reader, new TypedList<string>(), catalog, schema, table);
		}
		public override IndexDefinition[]
			GetPrimaryKeyInfos(
	 string  catalog,  string  schema,  string  table) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking GetPrimaryKeys({0}, {1}, {2})",new string[]{catalog, schema, table}), RealDbConnectionBase.InfoLogLevel);
				return GetSqlitePrimaryKeys(table);
		}
		public override FieldDefinition[]
			GetCrossReferences(
	 string  catalog,  string  schema,  string  table,  int  mode) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking GetForeignKeys({0}, {1}, {2})",new string[]{catalog, schema, table}), RealDbConnectionBase.InfoLogLevel);
				return this.GetSqliteForeignKeys(table, mode);
		}
		public override ModuleDescriptor[]
			GetProcedures(
	 string  catalog,  string  schema,  string  procedure) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking getProcedures({0}, {1})",new string[]{catalog, schema}), RealDbConnectionBase.InfoLogLevel);
				// Procedures are never reported, so this method and GetProcedureParameters return
				// empty arrays once the connection is open.
				return new ModuleDescriptor[0];
		}
		public override ScanSettings[]
			GetProcedureParameters(
	 string  catalog,  string  schema,  string  procedure) {
				this.EnsureOpened ();
				LogInfo (StringUtil.mw ("Invoking getProcedureParameters({0}, {1}, {2})",new string[]{catalog, schema, procedure}), RealDbConnectionBase.InfoLogLevel);
				return new ScanSettings[0];
		}
		public override AlterResult
			TransferRows(
	 DbConnection2  connection,  QueryField  table,  AlterOptions  options) {
			// These bits are examined only when effective.B(1) is true. In two's complement -33
			// equals ~32 and -17 equals ~16, so each mask clears just that bit in R and logs a
			// warning before the base transfer runs.
			AlterOptions effective = options.L();
			if (effective.B(1)) {
				if (effective.q(32)) {
					effective.R &= -33;
					WriteLog(RealDbConnectionBase.WarningLogLevel, "", "The column data type alteration is disabled.", (string[])null);
				}
				if (effective.q(16)) {
					effective.R &= -17;
					WriteLog(RealDbConnectionBase.WarningLogLevel, "", "The column size alteration is disabled.", (string[])null);
				}
			}
			return base.TransferRows(connection, table, effective);
	}
	protected internal override void
		OpenConnection(
 bool  reopen){
			base.OpenConnection(reopen);
    		ExecuteAndRelease(  new SessionContext(  new SqlText( "PRAGMA journal_mode = OFF;" ,  null ,  CommandKind.Pragma ), 1),  new DataValueCollection(),  0);
    		ExecuteAndRelease(  new SessionContext(  new SqlText( "PRAGMA synchronous = OFF;" ,  null ,  CommandKind.Pragma ), 1),  new DataValueCollection(),  0);
    		ExecuteAndRelease(  new SessionContext(  new SqlText( "PRAGMA auto_vacuum = 1;" ,  null ,  CommandKind.Pragma ), 1),  new DataValueCollection(),  0);
    		ExecuteAndRelease(  new SessionContext(  new SqlText( "PRAGMA count_changes = 0;" ,  null ,  CommandKind.Pragma ), 1),  new DataValueCollection(),  0);
	}
	protected internal override string
		GetProviderName(
) {
		return "SQLite";
	}
	protected internal override DataProviderBase
		CreateDriver(
 string  providerName,  string  connectionString,  SynchronizedTable<string, string>  properties) {
		// Every argument is ignored: the adapter is always looked up by the same type name that
		// IsSqliteConnection also accepts.
		DataProviderBase adapter = DataProviderBase.GetAdapterForProvider("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
		return adapter;
	}
	protected internal override DdlTypeRewriter
		CreateMetaDataFormat(
) {
		DdlTypeRewriter rewriter = new SqliteDialect.SqliteFunctionRewriter(this, false, false);
		return rewriter;
	}

	/// <summary>
	/// Rewrites INDEXOF calls as INSTR(...) - 1 and keeps the call's arguments, name flag and
	/// options. SQLite's INSTR returns a 1-based position, or 0 when there is no match, so a match
	/// at the second character gives 2 - 1 = 1 and no match gives -1.
	/// </summary>
	public sealed class SqliteFunctionRewriter :  DdlTypeRewriter {

		public SqliteFunctionRewriter (
RealDbConnectionBase  dialect, 
bool  firstOption, 
bool  secondOption)
: base (dialect, firstOption, secondOption) {
		}
		protected override ExpressionBase
			Rewrite(
	 ExpressionBase  expression) {
				if (expression is RoutineReference) {
					RoutineReference routine = (RoutineReference) expression;
					if (StringUtil.Qn (routine.h(), "INDEXOF")) {
						RoutineReference instr = new RoutineReference("INSTR", routine.n(), routine.GetArguments(), routine.HasExplicitName(), routine.GetOptions());
						return new BinaryExpression(BinaryOperator.Subtract, instr, new ColumnRef(ValueKind.Number, "1"));
					}
				}
				return base.Rewrite(expression);
		}
		/// <summary>
		/// The same INDEXOF rewrite for columns. The subtraction is wrapped in a SchemaNode because
		/// this overload must return a ColumnBase.
		/// </summary>
		protected override ColumnBase
			Rewrite(
	 ColumnBase  column) {
				if (column is RoutineReference) {
					RoutineReference routine = (RoutineReference) column;
					if (StringUtil.Qn (routine.h(), "INDEXOF")) {
						RoutineReference instr = new RoutineReference("INSTR", routine.n(), routine.GetArguments(), routine.HasExplicitName(), routine.GetOptions());
						return new SchemaNode(new BinaryExpression(BinaryOperator.Subtract, instr, new ColumnRef(ValueKind.Number, "1")));
					}
				}
				return base.Rewrite(column);
		}
		protected override ColumnDefinition2
			Rewrite(
	 ColumnDefinition2  definition) {
			// When DataAccess.storeValueAsCaseSensitive is false, the value returned comes from
			// definition.bm() rather than from the base result, and its L is set to NOCASE, the
			// name of SQLite's case-insensitive collation.
			ColumnDefinition2 result = base.Rewrite(definition);
			if (!DataAccess.storeValueAsCaseSensitive) {
				result = (ColumnDefinition2)definition.bm();
				result.L = "NOCASE";
			}
			return result;
	}
	}
	protected internal override TypedList<ExtendedDescriptor>
		GetSchemaColumns(
 IDataReader  reader,  IQueryNode  query) {
			// Builds one descriptor per result field and treats schema-table row i as the
			// description of field i. Names come from the select list when the entry at i exists
			// and is not a ColumnProjection. Otherwise, and for the table when GetTableAt finds
			// none, the schema table supplies them, and the alias falls back to the table name.
			DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			TypedList<ExtendedDescriptor> result = new TypedList<ExtendedDescriptor>();
			ColumnList<ColumnBase> selectColumns = null;
			if (query != null) {
				selectColumns = query.bF();
			}
			for (int index = 0; index<fieldCount; index++) {
				int ordinal = index;
				ColumnBase selectColumn = null;
				if (selectColumns != null && selectColumns.Count > index) {
					selectColumn = selectColumns.t(index);
				}
				DataRow row = schemaTable.Rows[ordinal];
				Type dataType = (System.Type) row["DataType"];
				string catalogName = row["BaseCatalogName"] as string;
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null, tableAlias = null;
				string columnName = row["ColumnName"] as string, displayName = columnName;
				if (selectColumn != null && !(selectColumn is ColumnProjection)) {
					displayName = selectColumn.n();
					columnName = selectColumn.h();
					QueryField field = RealDbConnectionBase.GetTableAt (query, index);
					if (field!=null) {
						tableName = field.GetColumnName();
						tableAlias = field.GetAlias();
					}
				}
				if (tableName == null) {
					tableName = row["TableName"] as string;
				}
				if (tableAlias == null) {
					tableAlias = tableName;
				}
				bool isKey = false;
				if (schemaTable.Columns.IndexOf("IsKey") > -1) {
					isKey = RealDbConnectionBase.ToBoolOrDefault (row["IsKey"], false);
				}
				var typeCode = GetTypeCodeOfType(dataType);
				string typeName = SchemaHelper.GetTypeName (typeCode);
				if (reader is ExtendedDataReader) {
					ExtendedDataReader extendedReader = (ExtendedDataReader)(Object)reader;
					string dataTypeName = extendedReader.GetDataTypeName(ordinal);
					// The size suffix is dropped before the lookup, so a declared type of
					// VARCHAR(50) is looked up as VARCHAR and replaces the type found from
					// DataType.
					if (dataTypeName.IndexOf("(") >= 0) {
						dataTypeName = dataTypeName.Substring(0, dataTypeName.IndexOf("("));
					}
					typeCode = RealDbConnectionBase.GetTypeCodeByName(dataTypeName);
					typeName = SchemaHelper.GetTypeName (typeCode);
				}
				TypedList<string> properties = new TypedList<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				// Optional schema-table columns are read only when they are present. Otherwise
				// Ordinal falls back to the field index, sizes to 0, read-only and auto-increment
				// to false, and nullability to !isKey.
				result.Add(new ExtendedDescriptor(schemaTable.Columns.IndexOf("Ordinal") >-1? RealDbConnectionBase.ToIntOrDefault(row["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableAlias, columnName, displayName, typeCode, 0, schemaTable.Columns.IndexOf("ColumnSize")>-1? RealDbConnectionBase.ToIntOrDefault(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision")>-1? RealDbConnectionBase.ToIntOrDefault(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale")>-1? RealDbConnectionBase.ToIntOrDefault(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable")>-1? RealDbConnectionBase.ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly")>-1? RealDbConnectionBase.ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement")>-1? RealDbConnectionBase.ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, properties));
			}
			TypedList<ExtendedDescriptor> columns = result;
			return columns;
	}
	public static bool
		IsSqliteConnection(
 string  providerName) {
		// Checks the name with StringUtil.yv, then with StringUtil.Ql against both "sqlite" and
		// the full connection type name that CreateDriver uses.
		return ! StringUtil.yv(providerName) && (StringUtil.Ql (providerName, "sqlite") || StringUtil.Ql (providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
	}
	protected internal override System.Data.DbType
		MapDbType(
 System.Data.DbType  type) {
			// Booleans are sent as Int32, in line with ConvertValue, which turns a bool into 1 or
			// 0 for type code 3.
			switch (type) {
				case System.Data.DbType.Boolean: 
							return System.Data.DbType.Int32;
						default :
						return type;
			}
	}
	protected internal override object
		ConvertValue(
 object  value,  int  typeCode,  int  storeType) {
			// The checks run in this order, so type code 17 wins over the bool check: true becomes
			// the string "True" under code 17 and becomes 1 under code 3.
			if (value == null) {
				return null;
			}
			if (value is DateTimeValue) {
				return RealDbConnectionBase.GetTimeSpanOrDate ((DateTimeValue)value, storeGmtDateTime);
			}
			if (typeCode == 17) {
				return value.ToString();
			}
			if (typeCode == 3 && value is bool) {
				return ((bool) value)? 1 : 0;
			}
			return value;
	}
	protected internal override object
		ReadValue(
 IDataReader  reader,  int  ordinal,  int  typeCode) {
			// Non-null values with type code 6 are read using the same storeGmtDateTime flag that
			// ConvertValue uses when writing. Nulls and all other codes go to the base reader.
			if (typeCode == 6 && ! reader.IsDBNull(ordinal)) {
				return ReadDateTimeValue(reader, ordinal, storeGmtDateTime);
			}
			return base.ReadValue(reader, ordinal, typeCode);
	}
	protected internal override string GetIdentityQuery (
string  column,
string  catalog,
string  schema,
string  table) {
			// The column name serves as both the argument and the alias, so for column id this
			// gives SELECT MAX(id) AS id FROM the qualified table.
			return StringUtil.mw ("SELECT MAX({0}) AS {1} FROM {2}",new string[]{column, column, GetTableQualifiedName(new QueryField(catalog, schema, table))});
	}
    protected internal override BulkOperationBase2 CreateLogger(
            ) {
            // Verbosity is parsed with StringUtil.Qj, with DefaultLogLevel as the fallback, and a
            // SinkException keeps that default. The object is disabled before it is returned.
            string verbosity = connectionInfo.Hb ("Verbosity");
            int level = RealDbConnectionBase.DefaultLogLevel;
            if (!StringUtil.yv ( verbosity)) {
                try {
                    level = StringUtil.Qj ( verbosity, level);
                } catch (SinkException) {
                }
            }
            BulkTransferOperation logger = new BulkTransferOperation((RealDbConnectionBase)this, connectionInfo.HQ(), level, 2);
        logger.SetEnabled(false);
        return logger;
    }
    protected internal override string GetParameterName(
string  name) {
			// Computed once: a driver format starting with @ makes GetParameterName("p1") return
			// "@p1". An empty format gives an empty prefix, so names pass through unchanged.
			if (parameterPrefix == null) {
				var format = driver.GetParameterFormat();
				if (! StringUtil.yv (format)) {
					parameterPrefix = format.Substring(0, 1);
				}
				else {
					parameterPrefix = "";
				}
			}
			var parameterName = parameterPrefix + name;
			return parameterName;
	}
	protected internal override string
		GetCatalogName(
 DataReaderWrapper  reader) {
			// Both names ignore the reader and repeat the fixed catalog and schema, so every
			// metadata row reports the same pair.
			var catalog = "EvdeFen";
			return catalog;
	}
	protected internal override string
		GetSchemaName(
 DataReaderWrapper  reader) {
			return GetProviderName ();
	}
	protected internal override string
		BuildConnectionString(
 SynchronizedTable<string, string>  properties) {
			// The database key wins over datasource, and an empty value counts as missing. A value
			// that passes the FileSource.O() check is appended unchanged, so app.db gives "Data
			// Source=app.db".
			var database = properties.GetItem ("database");
			if (database == null) {
				database = properties.GetItem ("datasource");
			}
			if (database == null || database.Length == 0) {
				throw new SinkException ("SQLite", "You must provide a value for the database to connect to.");
			}
			var file = new FileSource (database);
			if (! file.O ()) {
				throw new SinkException ("SQLite", "The specified database could not be found: " + database + ".");
			}
			var builder = new TextBuilder ();
			builder.NV ("Data Source=").NV (database);
			var connectionString = builder.ToString();
			return connectionString;
	}
	protected internal ColumnMetadata[]
		ReadColumns2(
 DataReaderWrapper  reader,
 TypedList<string>  columnNames,
 string  catalog,
 string  schema,
 string  table) {
			// Every column gets type code 16 and a maximum length of 4000 whatever its declared
			// type, and only cid, name, notnull and pk come from each row. A null reader gives an
			// empty array.
			TypedList<ColumnMetadata> columns = new TypedList<ColumnMetadata>();

				string catalogName;
				string schemaName, columnName;
			if (reader != null) {
				while (reader.Read()) {
					catalogName = GetCatalogName(reader);
					schemaName = GetSchemaName(reader);
					columnName = reader.GetString("name");
					int typeCode = 16, maxLength = 4000;
					TypedList<string> properties = new TypedList<string>();
						properties.Add("SystemDataType");
						properties.Add(RealDbConnectionBase.GetTypeNameForCode (typeCode));
					ColumnMetadata column = new ColumnMetadata(reader.GetInt("cid"), catalogName, schemaName, table, columnName, typeCode, 0, maxLength, 0, 0, false, true, false, reader.GetBoolean("notnull"), false, reader.GetBoolean("pk"), false, null, null, (System.Collections.Generic.IList<string>)properties);
					if (column != null) {
						LogInfo (StringUtil.mw ("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new String[]{column.GetDisplayName(), column.GetSystemType(), column.GetPrecision()+""}), RealDbConnectionBase.InfoLogLevel);
						columns.Add(column);
					}
				}
				// The reader is disposed only after its last row has been read.
				reader.Dispose();
			}
			LogInfo ("Success getColumns. columnCount:"+columns.CountItems(), RealDbConnectionBase.InfoLogLevel);
			return columns.ToTypedArray(typeof (ColumnMetadata));
	}
	protected internal override System.Data.Common.DbDataAdapter
		CreateDataAdapter(
) {
		System.Data.Common.DbDataAdapter adapter = ConnectionFactories.D.CreateDataAdapter();
		return adapter;
	}
	}
}
