using System;

namespace App.Keyed {
	// QUERIES AVAILABLE ON BASE SCHEMAS WE PRESENT TO THE EXTERNAL WORLD, EI. SHEMA = INFORMATION_SCHEMA
	internal sealed class InformationSchemaConnection : DataSource {
		private IDataStream _pipeline;
		private InformationSchemaProvider _provider;	// Information schema specific executor
		
		/// <summary>
		/// The provider does the work, FilterStage wraps it and ResultStage is outermost, so
		/// queries pass through ResultStage first. Options are set on that outer stage.
		/// </summary>
		public InformationSchemaConnection() : base("mysql", "database=INFORMATION_SCHEMA") {
			_provider = new InformationSchemaProvider();
			_pipeline = new FilterStage(_provider);
			_pipeline = new ResultStage(_pipeline);
			_pipeline.SetOptions(new InformationSchemaDescriptor());
		}
		
		public void RegisterSession(DatabaseDefinition database, DataSource source) {
			_provider.AddSession(database, source);
		}
		
#region IDataProviderLite members
		public override void Close() {
		}
		
		public override void Initialize() {
		}
		
		public override void Refresh() {
			
		}
		
		public override ColumnInfo2[] GetTables(string catalog, string schema) {
			ColumnInfo2[] tables = new ColumnInfo2[0];
			return tables;
		}
		
		public override ColumnInfo2[] GetProcedures(string catalog, string schema) {
			ColumnInfo2[] procedures = new ColumnInfo2[0];
			return procedures;
		}
		
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			ColumnInfo[] columns = new ColumnInfo[0];
			return columns;	
		}
		
		/// <summary>
		/// Applies the connector defaults to the request before the pipeline runs it.
		/// </summary>
		public override IExecutionHandle ExecuteQuery(BatchRequest request, ParameterList<Parameter> parameters, int timeout) {
			PrepareRequest(request, parameters, timeout);
			IExecutionHandle handle = _pipeline.Execute(new Statement2(request, 0), parameters, timeout);
			return handle;
		}
		
		public override int ExecuteUpdate(BatchRequest request, ParameterList<Parameter> parameters) {
			int affected = 0;
			return affected;
		}
		
		public override IExecutionHandle ExecuteReader(BatchRequest request, ParameterList<Parameter> parameters) {
			IExecutionHandle handle = null;
			return handle;
		}
		
		// ------------------------------------------------------------
#endregion
		
		#region internal methods
		private void PrepareRequest(BatchRequest request, ParameterList<Parameter> parameters, int timeout) {
			if (request.R() != null) Tracer.n(request.R().Uf());
			// With no setting an empty list is passed. If no defaults result, or applying them
			// throws, the request runs unchanged.
			string[] infos = ConnectorRegistry.Settings.u(SettingKey.W, new string[0]);
			ConnectorDefaults defaults = ConnectorDefaults.D(infos);
			if (defaults != null) {
				try {
					request.A(defaults);
				} catch (System.Exception) {}
			}
		}
		#endregion
		
		#region Connection
		public sealed class InformationSchemaDescriptor : ConnectionInfo {
			public InformationSchemaDescriptor() : base("MySQL INFORMATION_SCHEMA Connection" ) {}
			public override IConnectionFactory2 CreateFactory() {
				IConnectionFactory2 factory = new BuilderFactory();
				return factory;
			}
		}
		#endregion
	}
	
	// Executes queries on the virtual information schema tables.
	internal sealed class InformationSchemaProvider : IDataStream, IInformationSchemaHandler {
		private ParameterList<SchemaEntry> _schemas;
		
		public InformationSchemaProvider() {
			_schemas = new ParameterList<SchemaEntry>();
		}
		
		public void AddSession(DatabaseDefinition database, DataSource source) {
			SchemaEntry entry = new SchemaEntry();
			entry.Session = database.Clone();
			entry.Connection = source;
			_schemas.Add(entry);
		}
		
		#region IQuery Members
		public TransactionHandle GetTransaction() { TransactionHandle transaction = null; return transaction; }
		public void SetOptions(ConnectionSettings settings) { }
		
		public bool IsOpen() { bool open = false; return open; }
		public void SetAutoCommit(bool autoCommit) { }
		public void Begin() { }
		public void Commit() { }
		public void Gx() { }
		
		public int GetTimeout() { int timeout = 0; return timeout; } 
		public void SetTimeout(int timeout) { }
		
#region Metadata table info fields
		public string[]	GetKeywords() { string[] keywords = new string[0]; return keywords; }
		public QueryPart[]		GetDatabases(string database) { QueryPart[] databases = new QueryPart[0]; return databases; }
		public ColumnInfo2[]		GetTableDefinitions(string catalog, string schema) { ColumnInfo2[] tables = new ColumnInfo2[0]; return tables; }
		public ColumnInfo2[]		GetViewDefinitions(string catalog, string schema) { ColumnInfo2[] views = new ColumnInfo2[0]; return views; }
		public ColumnInfo[]		GetColumnDefinitions(string catalog, string schema, string table) { ColumnInfo[] columns = new ColumnInfo[0]; return columns; }
		public KeyInfo[]		GetForeignKeys(string catalog, string schema) { KeyInfo[] keys = new KeyInfo[0]; return keys; }
		public TriggerInfo[]		GetIndexDefinitions(string catalog, string schema, string table) { TriggerInfo[] indexes = new TriggerInfo[0]; return indexes; }
#endregion
		
		public IExecutionHandle ExecuteShow(Statement2 statement) {
			IExecutionHandle handle = null;
			return handle;
		}
		
		/// <summary>
		/// Dispatches on the queried table name. TABLE_SCHEMA and TABLE_NAME or TRIGGER_NAME are
		/// taken from equality filters in the WHERE clause, and a missing filter gives null,
		/// meaning no restriction. Any other table name ends in the exception below.
		/// </summary>
		public IExecutionHandle Execute(Statement2 statement, ParameterList<Parameter> parameters, int timeout) {
			// Perform information schema queries
			BatchRequest request = statement.E();
			if (request != null && request.R() != null) {
				string tableName = request.R().Y();
				string schema = FindFilterValue(request.R().Ux(), "TABLE_SCHEMA");
				
				if (StringSplitter.WS("SCHEMATA", tableName)) return BuildSchemata();
				if (StringSplitter.WS("TABLES", tableName)) return BuildTables(schema);
				if (StringSplitter.WS("VIEWS", tableName)) return BuildViews(schema);
				if (StringSplitter.WS("COLUMNS", tableName)) { string table = FindFilterValue(request.R().Ux(), "TABLE_NAME"); return BuildColumns(schema, table); }
				if (StringSplitter.WS("TRIGGERS", tableName)) { string trigger = FindFilterValue(request.R().Ux(), "TRIGGER_NAME"); return BuildTriggers(schema, trigger); }
				if (StringSplitter.WS("STATISTICS", tableName)) { string table = FindFilterValue(request.R().Ux(), "TABLE_NAME"); return BuildStatistics(schema, table); }
			} 
			throw new ConnectorException("INFORMATION_SCHEMA", ErrorMessages2.FormatMessage("The SQL statement '{0}' is not supported.", new object[] { request.E() }));	
		}
		
		public void Rollback() { }
		public void Refresh() { }
		public void Ping() { }
		public IDataStream GetDataSource() { IDataStream source = null; return source; }
		public void SetParent(IInformationSchemaHandler parent) { }
		public IInformationSchemaHandler GetParent() { IInformationSchemaHandler parent = null; return parent; }
		#endregion
		
		#region Private methods

		/// <summary>
		/// Returns the literal value of the first comparison that sets the given column. Logical
		/// nodes are searched left side first, then right. Anything else gives null.
		/// </summary>
		private string FindFilterValue(ColumnSet2 filter, string column) {
			if (filter is FilterComparison) {
				FilterComparison comparison = (FilterComparison)filter;
				if (comparison.O() is ColumnAssignment && comparison.b() is IdentifierExpression) {
					if (StringSplitter.WS(((ColumnAssignment)comparison.O()).b(), column)) return ((IdentifierExpression)comparison.b()).Ua().R(null);
				}
			} else if (filter is FilterLogical) {
				FilterLogical logical = (FilterLogical)filter;
				if (logical.R() is ColumnSet2) {
					string value = FindFilterValue((ColumnSet2)logical.R(), column);
					if (value != null) return value;
				}
				if (logical.q() is ColumnSet2) {
					string value = FindFilterValue((ColumnSet2)logical.q(), column);
					if (value != null) return value;
				}
			}
			return null;
		}
		
		/// <summary>
		/// One row per registered session in registration order. A session registered twice is
		/// listed twice.
		/// </summary>
		private IExecutionHandle BuildSchemata() {
			Statement statement = CreateStatement("SCHEMATA", dKg.N);
			ParameterList<FilterItem> rows = new ParameterList<FilterItem>();
			foreach (SchemaEntry entry in _schemas) {
				FilterItem row = RowDataFactory.Y();
				row.Pf("CATALOG_NAME", "def");
				row.Pf("SCHEMA_NAME", entry.Session.Name);
				row.Pf("DEFAULT_CHARACTER_SET_NAME", "utf8");
				row.Pf("DEFAULT_COLLATION_NAME", "utf8_general_ci");
				row.Pf("SQL_PATH", null);
				rows.Add(row);
			}
			IExecutionHandle result = new ResultSet(rows, statement, null, null);
			return result;
		}
		
		private IExecutionHandle BuildTables(string schema) {
			Statement statement = CreateStatement("TABLES", dKg.Q);
			ParameterList<FilterItem> rows = new ParameterList<FilterItem>();
			ParameterList<SchemaEntry> entries = new ParameterList<SchemaEntry>();
			// An empty schema filter lists every session. An unknown schema gives an empty result,
			// not an error.
			if (!StringSplitter.lt(schema)) {
				SchemaEntry found = FindSchema(schema);
				if (found != null) entries.Add(found); 
			} else entries = _schemas;
			foreach (SchemaEntry entry in entries) {
				ColumnInfo2[] tables = entry.Connection.GetTables(null, null);
				foreach (ColumnInfo2 table in tables) {
					FilterItem row = CreateTableRow(entry, "BASE TABLE", table);
					rows.Add(row);
				}
			}
			IExecutionHandle result = new ResultSet(rows, statement, null, null);
			return result;
		}
		
		private IExecutionHandle BuildViews(string schema) {
			// Rows come from the same GetTables list as TABLES, with TABLE_TYPE set to VIEW.
			Statement statement = CreateStatement("VIEWS", dKg.dmz);
			ParameterList<FilterItem> rows = new ParameterList<FilterItem>();
			ParameterList<SchemaEntry> entries = new ParameterList<SchemaEntry>();
			if (!StringSplitter.lt(schema)) {
				SchemaEntry found = FindSchema(schema);
				if (found != null) entries.Add(found); 
			} else entries = _schemas;
			foreach (SchemaEntry entry in entries) {
				ColumnInfo2[] tables = entry.Connection.GetTables(null, null);
				foreach (ColumnInfo2 table in tables) {
					FilterItem row = CreateViewRow(entry, table);
					rows.Add(row);
				}
			}
			IExecutionHandle result = new ResultSet(rows, statement, null, null);
			return result;
		}
		
		private IExecutionHandle BuildColumns(string schema, string tableName) {
			Statement statement = CreateStatement("COLUMNS", dKg.B);
			ParameterList<FilterItem> rows = new ParameterList<FilterItem>();
			ParameterList<SchemaEntry> entries = new ParameterList<SchemaEntry>();
			if (!StringSplitter.lt(schema)) {
				SchemaEntry found = FindSchema(schema);
				if (found != null) entries.Add(found); 
			} else entries = _schemas;
			foreach (SchemaEntry entry in entries) {
				ParameterList<string> tableNames = new ParameterList<string>();
				// A named table is queried directly in each selected schema. Otherwise every table
				// of the source is listed.
				if (!StringSplitter.lt(tableName)) tableNames.Add(tableName);
				else { 
					ColumnInfo2[] tables = entry.Connection.GetTables(null, null);
					foreach (ColumnInfo2 table in tables) tableNames.Add(table.q());
				}
				foreach (string name in tableNames) {
					ColumnInfo[] columns = entry.Connection.GetColumns(null, null, name);
					// ORDINAL_POSITION restarts at 1 for each table, so the columns a, b, c are
					// numbered 1, 2, 3.
					int position = 1;
					foreach (ColumnInfo column in columns) {
						FilterItem row = CreateColumnRow(entry, column, position++);
						rows.Add(row);
					}
				}
			}
			IExecutionHandle result = new ResultSet(rows, statement, null, null);
			return result;
		}
		
		private IExecutionHandle BuildTriggers(string schema, string triggerName) {
			// Always returns an empty result set with the TRIGGERS columns.
			Statement statement = CreateStatement("TRIGGERS", dKg.dnh);
			ParameterList<FilterItem> rows = new ParameterList<FilterItem>();
			IExecutionHandle result = new ResultSet(rows, statement, null, null);
			return result;
		}
		
		private IExecutionHandle BuildStatistics(string schema, string tableName) {
			Statement statement = CreateStatement("STATISTICS", dKg.X);
			ParameterList<FilterItem> rows = new ParameterList<FilterItem>();
			ParameterList<SchemaEntry> entries = new ParameterList<SchemaEntry>();
			if (!StringSplitter.lt(schema)) {
				SchemaEntry found = FindSchema(schema);
				if (found != null) entries.Add(found); 
			} else entries = _schemas;
			foreach (SchemaEntry entry in entries) {
				ParameterList<string> tableNames = new ParameterList<string>();
				if (!StringSplitter.lt(tableName)) tableNames.Add(tableName);
				else { 
					ColumnInfo2[] tables = entry.Connection.GetTables(null, null);
					foreach (ColumnInfo2 table in tables) tableNames.Add(table.q());
				}
				foreach (string name in tableNames) {
					ColumnInfo[] columns = entry.Connection.GetColumns(null, null, name);
					// Counts from 0 over every column of the table, including columns that produce
					// no index row.
					int position = 0;
					foreach (ColumnInfo column in columns) {
						FilterItem row = CreateIndexRow(entry, column, position++);
						// Columns that are neither key nor reference give null and are left out.
						if (row != null) rows.Add(row);
					}
				}
			}
			IExecutionHandle result = new ResultSet(rows, statement, null, null);
			return result;
		}
		
		/// <summary>
		/// First session whose name matches wins.
		/// </summary>
		private SchemaEntry FindSchema(string schema) {
			foreach (SchemaEntry entry in _schemas) {
				if (StringSplitter.WW(schema, entry.Session.Name)) return entry;
			}
			return null;
		}
		
		// Result builders
		// --------------------------------------------------------------------
		
		private FilterItem CreateTableRow(SchemaEntry entry, string tableType, ColumnInfo2 table) {
			FilterItem row = RowDataFactory.Y();
			row.Pf("TABLE_CATALOG", "def");
			row.Pf("TABLE_SCHEMA", entry.Session.Name);
			row.Pf("TABLE_NAME", table.q());
			row.Pf("TABLE_TYPE", tableType);
			row.Pf("ENGINE", "InnoDB");
			row.Pf("VERSION", "10");
			row.Pf("ROW_FORMAT", "Fixed");
			row.Pf("TABLE_ROWS", "0");
			row.Pf("AVG_ROW_LENGTH", "4096");
			row.Pf("DATA_LENGTH", "0");
			row.Pf("MAX_DATA_LENGTH", "16384");
			row.Pf("INDEX_LENGTH", "0");
			row.Pf("DATA_FREE", "0");
			row.Pf("AUTO_INCREMENT", null);
			row.Pf("CREATE_TIME", null);
			row.Pf("UPDATE_TIME", null);
			row.Pf("CHECK_TIME", null);
			row.Pf("TABLE_COLLATION", "utf8_general_ci");
			row.Pf("CHECKSUM", null);
			row.Pf("CREATE_OPTIONS", "");
			row.Pf("TABLE_COMMENT", "");
			return row;
		}
		
		private FilterItem CreateViewRow(SchemaEntry entry, ColumnInfo2 table) {
			FilterItem row = RowDataFactory.Y();
			row.Pf("TABLE_CATALOG", "def");
			row.Pf("TABLE_SCHEMA", entry.Session.Name);
			row.Pf("TABLE_NAME", table.q());
			row.Pf("TABLE_TYPE", "VIEW");
			row.Pf("VIEW_DEFINITION", "");
			row.Pf("CHECK_OPTION", "NONE");
			row.Pf("IS_UPDATABLE", "NO");
			row.Pf("DEFINER", "");
			row.Pf("SECURITY_TYPE", "");
			row.Pf("CHARACTER_SET_CLIENT", "utf8");
			row.Pf("COLLATION_CONNECTION", "utf8_general_ci");
			return row;
		}
		
		private FilterItem CreateColumnRow(SchemaEntry entry, ColumnInfo column, int position) {
			FilterItem row = RowDataFactory.Y();
			row.Pf("TABLE_CATALOG", "def");
			row.Pf("TABLE_SCHEMA", entry.Session.Name);
			row.Pf("TABLE_NAME", column.F());
			row.Pf("COLUMN_NAME", column.j());
			row.Pf("ORDINAL_POSITION", position.ToString());
			if (column.As()) row.Pf("IS_NULLABLE", "YES");
			else row.Pf("IS_NULLABLE", "NO");
			
			int type = column.m();
			int[] sizes = new int[2];
			string typeName = SqlTypeConverter.ToSqlTypeNameWithSize(type, sizes);
			row.Pf("DATA_TYPE", typeName);
			int length = column.b();
			row.Pf("CHARACTER_MAXIMUM_LENGTH", length.ToString());
			row.Pf("CHARACTER_OCTET_LENGTH", length.ToString());
			// -1 marks a size that does not apply, and the column is then left unset.
			if (sizes[0] != -1) row.Pf("NUMERIC_PRECISION", sizes[0].ToString());
			if (sizes[1] != -1) row.Pf("NUMERIC_SCALE", sizes[1].ToString());
			row.Pf("CHARACTER_SET_NAME", "utf8");
			row.Pf("COLLATION_NAME", "utf8_general_ci");
			row.Pf("COLUMN_TYPE", SqlTypeConverter.ToSqlTypeName(type, length, false));
			if (column.AU()) row.Pf("COLUMN_KEY", "PRI");
			else row.Pf("COLUMN_KEY", "");
			row.Pf("EXTRA", "");
			row.Pf("PRIVILEGES", "");
			row.Pf("COLUMN_COMMENT", "");
			return row;
		}
		
		/// <summary>
		/// A primary key column becomes part of the index PRIMARY. A column with a reference gets
		/// an index named column + "_" + the third parsed part, so column cust with part "orders"
		/// gives cust_orders. Otherwise returns null.
		/// </summary>
		private FilterItem CreateIndexRow(SchemaEntry entry, ColumnInfo column, int position) {			
			FilterItem row = RowDataFactory.Y();	
			row.Pf("TABLE_CATALOG", "def");
			row.Pf("TABLE_SCHEMA", entry.Session.Name);
			row.Pf("TABLE_NAME", column.F());
			row.Pf("COLUMN_NAME", column.j());
			row.Pf("INDEX_SCHEMA", entry.Session.Name);
			string reference = column.AF();
			if (column.AU()) {
				row.Pf("SEQ_IN_INDEX", position.ToString());
				row.Pf("ORDINAL_POSITION", position.ToString());
				row.Pf("KEY_SEQ", position.ToString());
				row.Pf("INDEX_NAME", "PRIMARY");
			} else if (!StringSplitter.lt(reference)) {
				string [] parts = null;
				try {
					// Parse failures surface as ConnectorException. parts must hold at least three
					// entries.
					parts = ParserHelper.W(new SqlParser(reference));
				} catch (System.Exception ex) {
					throw new ConnectorException("Daemon", ExceptionFormatter.u(ex));
				}
				string referencedName = parts[2];
				row.Pf("INDEX_NAME", column.j() + "_" + referencedName);
				row.Pf("SEQ_IN_INDEX", "1");
			} else row = null;
			return row;	
		}
		
		/// <summary>
		/// Builds "SELECT `A`, `B` FROM `T`" from the definitions in order, then binds each
		/// selected field to its definition. Binding failures are rethrown as ConnectorException.
		/// </summary>
		private Statement CreateStatement(string table, ColumnDefinition[] columns) {
			TextBuilder fields = new TextBuilder();
			foreach (ColumnDefinition column in columns) {
				if (fields.W() > 0) fields.eL(", ");
				fields.eL("`").eL(column.GetOriginalName()).eL("`");
			}
			Statement statement = BatchRequest.s("SELECT " + fields.ToString() + " FROM `" + table + "`").R();
			ColumnCollector collector = new ColumnCollector(columns);
			try {
				statement.Ux(collector);
			} catch (System.Exception ex) {
				throw new ConnectorException("INFORMATION_SCHEMA", ExceptionFormatter.u(ex));
			}
			return statement;
		}
		#endregion
		
		#region Internal classes
		private sealed class SchemaEntry {
			internal DatabaseDefinition Session;
			internal DataSource Connection;
		}
		
		// Binds the selected fields to the fixed column definitions of a virtual table
		private sealed class ColumnCollector : ResultWriter {
			private ColumnDefinition[] _columns;
			private int _index;
			
			public ColumnCollector(ColumnDefinition[] columns) {
				_columns = columns;
				_index = 0;
			}
			
			public void VisitField(Expression field) {
				string name = field.b();
				ColumnDefinition column = _columns[_index];
				// A field whose name differs from the definition takes the definition's name.
				if (!field.b().Equals(column.GetOriginalName())) name = column.GetOriginalName();
				int decimals = column.GetDecimals();
				int length = column.GetLength();
				// Bit 32 of the flags marks unsigned and bit 128 marks binary.
				bool isUnsigned = (column.GetFlags() & 32) > 0;
				bool isBinary = (column.GetFlags() & 128) > 0;
				int typeCode = PacketFactory.GetDbTypeCode(decimals, length, isUnsigned, isBinary);
				string typeName = PacketFactory.GetColumnTypeName(decimals, length, isUnsigned, isBinary);
				ColumnWrapper wrapper = new ColumnWrapper(new ColumnInfo(-1, "", "", "", "", name, typeCode, length, length, 0, typeName, false, false, false, true, true, false, false, null, null, null));
				field.n(wrapper);
				wrapper.bnh = false;
				wrapper.E = false;
				wrapper.U = field.b();
				// Advances only after a field is bound, keeping the next field on the next
				// definition.
				_index++;
			}
			
			public void VisitNode(ConnectionContext node) {
			}
			
			public void VisitTable(Statement table) {
			}
			
			public void VisitExpression(ColumnSet2 expression) {
			}
		}
		#endregion
	}
}
