using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;

namespace DataProviderSettings {
	/// <summary>
	/// Provider connection implementation for SQLite.
	/// </summary>
	class SqliteDataProvider: CacheProvider {
		public SqliteDataProvider(IDataSource connection)
			: base(connection) {
		}

		public override ColumnRef GetConnectionOptions() {
			// The options object is built once and cached in aul, so later calls return that same
			// instance.
			if (aul == null) {
				aul = new ColumnRef();
				aul.E = false;
				aul.g = new string[] { "data source" };
				aul.m = true;
				aul.t = true;
			}

			return aul;
		}

		public override void ApplyPragmas() {
			base.ApplyPragmas();

			// Turning off the journal and synchronous writes favours speed over durability. A
			// crash during a write can leave the database file corrupt.
			this.c( new CommandRequest( new ParsedStatement( "PRAGMA journal_mode = OFF;", null, ParameterKind.RawSql), 1), new ColumnBinder());
			this.c( new CommandRequest( new ParsedStatement( "PRAGMA synchronous = OFF;", null, ParameterKind.RawSql), 1), new ColumnBinder());
			this.c( new CommandRequest( new ParsedStatement( "PRAGMA auto_vacuum = 1;", null, ParameterKind.RawSql), 1), new ColumnBinder());
			this.c( new CommandRequest( new ParsedStatement( "PRAGMA count_changes = 0;", null, ParameterKind.RawSql), 1), new ColumnBinder());
		}

		public override CatalogInfo[] GetCatalogs() {
			E();
			this.y("Invoking getCatalogs()", CacheProvider.auf);

			// Return a single "sentinel" catalog that represents the whole Sqlite database
			this.y("Single Catalog:EvdeFen", CacheProvider.auf);
			// SQLite has no catalogs, so a single fixed sentinel name stands for the whole
			// database file. GetSchemas, GetCatalogName and GetSchemaName must use the same
			// string.
			CatalogInfo[] catalogs = new CatalogInfo[] { new CatalogInfo("EvdeFen", null) };

			return catalogs;
		}

		/// <summary>
		/// Returns a command that inserts or replaces rows in the destination table, along with
		/// the data table that holds the rows.
		/// </summary>
		/// <param name="table">The destination table.</param>
		/// <param name="columns">The columns to write.</param>
		/// <param name="dataTable">The data table whose columns match the command parameters.</param>
		public override DbCommand CreateInsertCommand(ClientInfo table, ColumnInfo[] columns, out DataTable dataTable) {

			MessageFormat dialect = avc;
			StringBuffer sb = new StringBuffer();
			StringBuffer values = new StringBuffer();

			// The column list and the placeholder list are built in the same loop, so the nth
			// column always lines up with @pn.
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo column = columns[i];

				if (sb.L() > 0) {
					sb.PC( ",");
					values.PC( ",");
				}

				// Column names are quoted with the command dialect, while the parameter names
				// further down use the parameter dialect from Vz.
				sb.PC( dialect.G( column.X()));

				values.PC( new ValueExpression( "@p" + (i + 1)).i( dialect));
			}

			string destName = CD( table);

			// REPLACE INTO deletes any row that conflicts on a unique key and then inserts the new
			// row. It does not merge values into the existing row.
			string str = "REPLACE INTO " + destName + " (" + sb.ToString() + ") VALUES (" + values.ToString() + ")";

			MessageFormat parameterDialect = Vz();
			DbCommand dbCommand = X().CreateCommand();
			dbCommand.CommandText = str;
			dbCommand.UpdatedRowSource = UpdateRowSource.None;
			dataTable = new DataTable();

			// The parameter names are numbered from 1, matching the placeholders written above.
			// Each DataTable column is named after the parameter's SourceColumn so the adapter can
			// bind values by name.
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo column = columns[i];
				DbParameter dbParameter = dbCommand.CreateParameter();

				dbParameter.SourceColumn = column.X();
				dbParameter.ParameterName = new ValueExpression( "@p" + (i + 1)).i( parameterDialect);
				dbCommand.Parameters.Add(dbParameter);
				dataTable.Columns.Add(new DataColumn(column.X(), typeof(object)));
			}

			return dbCommand;

		}

		public override void AddRow(DataTable table, object[] values) {
			table.Rows.Add(values);
		}

		public override SchemaInfo2[] GetSchemas(string catalog) {
			E();
			this.y(KeywordHelper.mJ("Invoking getSchemas({0})", catalog), CacheProvider.auf);

			// A null catalog and the sentinel catalog both give the single schema named after the
			// provider. Any other catalog gives an empty array.
			if (catalog != null && !KeywordHelper.nF(catalog, "EvdeFen")) {
				return new SchemaInfo2[0];
			}
			else {
				this.y( KeywordHelper.mJ( "Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", GetProviderName()), CacheProvider.auf);
				return new SchemaInfo2[] { new SchemaInfo2( "EvdeFen", GetProviderName(), null) };
			}
		}

		protected internal override TableInfo[] GetTables(string catalog, string schema, bool tablesOnly) {
			E();
			this.y(KeywordHelper.mJ("Invoking getTables({0}, {1})", catalog, schema), CacheProvider.auf);

			// Only the restriction array's length is set; its single element is null, so no filter
			// is applied.
			SchemaDataTable schemaTable = new SchemaDataTable(ave.GetSchema(tablesOnly ? "Tables" : "Views", new string[1]));
			return o(schemaTable, catalog, schema, tablesOnly);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			E();
			this.y(KeywordHelper.mJ("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), CacheProvider.auf);

			// The table name is quoted through CD before it is used as the only restriction on the
			// columns query.
			SchemaDataTable schemaTable = new SchemaDataTable(ave.GetSchema("Columns", new string[1] { CD( new ClientInfo( table)) }));
			return ReadColumns(schemaTable, new RowList<string>(), catalog, schema, table);
		}

		public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
			E();
			this.y(KeywordHelper.mJ("Invoking getProcedures({0}, {1})", catalog, schema), CacheProvider.auf);
			return new ProcedureInfo[0];
		}

		public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
			E();
			this.y(KeywordHelper.mJ("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), CacheProvider.auf);
			return new ProcedureParameterInfo[0];
		}

		public override AlterResult AlterColumn(IRowSet reader, ClientInfo table, AlterOptions options) {
			AlterOptions alterOptions = options.X();
			// Type and size changes are removed from the options because SQLite cannot alter an
			// existing column. A warning is logged and the remaining alterations still go to the
			// base.
			if (alterOptions.J(1)) {
				if (alterOptions.L(32)) {
					// Only the single bit is cleared, so the other option bits keep their values.
					alterOptions.y &= ~32;
					this.W( CacheProvider.aue, "", "The column data type alteration is disabled.", null);
				}
				if (alterOptions.L(16)) {
					alterOptions.y &= ~16;

					this.W( CacheProvider.aue, "", "The column size alteration is disabled.", null);
				}
			}

			return base.AlterColumn( reader, table, alterOptions);
		}

		protected internal override string GetProviderName() {
			return "SQLite";
		}

		protected internal override DriverInfo CreateConnection(string catalog, string schema, ColumnMap<string, string> settings) {
			return DriverInfo.IY( "Community.CsharpSqlite.SQLiteClient.SqliteConnection");
		}

		protected internal override SchemaFilter CreateSchemaReader() {
			return new SchemaFilter( this, false, false);
		}

		/// <summary>
		/// Returns a reference to the sentinel Catalog name, which is used to represent the
		/// overall SQLite database.
		/// </summary>
		/// <param name="schemaRow">The row to extract the value from.</param>
		/// <returns>A reference to the sentinel Catalog name.</returns>
		protected internal override string GetCatalogName(SchemaDataTable schemaRow) {
			return "EvdeFen";
		}

		/// <summary>
		/// Returns a reference to the sentinel Schema name, which is used to represent the
		/// overall SQLite database.
		/// </summary>
		/// <param name="schemaRow">The row to extract the value from.</param>
		/// <returns>A reference to the sentinel Schema name.</returns>
		protected internal override string GetSchemaName(SchemaDataTable schemaRow) {
			return GetProviderName();
		}

		/// <summary>
		/// Builds the connection string from the database file given in the connection settings.
		/// </summary>
		/// <param name="connectionInfo">The connection settings.</param>
		/// <returns>The provider-specific connection string</returns>
		protected internal override string BuildConnectionString(ColumnMap<string, string> connectionInfo) {
			// The database key takes precedence over datasource, and an empty value is rejected
			// the same way as a missing one.
			string dataSource = connectionInfo.L( "database");
			if (dataSource == null)
				dataSource = connectionInfo.L( "datasource");

			if (dataSource == null || dataSource.Length <= 0)
				throw new ProviderException( "SQLite", "You must provide a value for the database to connect to.");

            
			OAuthSettingsFile f = new OAuthSettingsFile( dataSource);

			// The file has to exist before a connection string is built, so a mistyped path fails
			// here rather than silently creating a new empty database.
			if (!f.A())
				throw new ProviderException( "SQLite", "The specified database could not be found: " + dataSource + ".");

			StringBuffer sb = new StringBuffer();
			sb.PC( "Data Source=").PC( dataSource);

            return sb.ToString();

        }

		/// <summary>
		/// Given a schema table as returned by GetSchema(), returns the matching
		/// ColumnInfo array.
		/// </summary>
		/// <param name="schema">A schema table as produced by GetSchema()</param>
		/// <param name="restrictions">The restrictions of the request.</param>
		/// <param name="partialCatalog">The catalog that the table is from</param>
		/// <param name="partialSchema">The schema that the table is from</param>
		/// <param name="tableName">The table that the columns are from</param>
		/// <returns>An array of ColumnInfo objects, which represent table and column metadata.</returns>
		protected internal ColumnInfo[] ReadColumns(SchemaDataTable schema, RowList<string> restrictions, 
			string partialCatalog, string partialSchema, string tableName) {

			RowList<ColumnInfo> columns = new RowList<ColumnInfo>();
			if (schema != null) {
				while (schema.y()) {
					string catalogStr = GetCatalogName( schema);
					string schemaStr = GetSchemaName( schema);
					string realName = schema.L( "name");

					// Every column is reported as a 4000-character string, because the type and
					// size are not read from the schema row.
					int typeCode = (int) System.Data.DbType.String;
					int colSize = 4000;
					RowList<string> originalTypeInfo = new RowList<string>();
					originalTypeInfo.Add( "SystemDataType");
					originalTypeInfo.Add( CacheProvider.um( typeCode));

					// The ordinal comes from cid, and nullability and the key flag come from the
					// notnull and pk values of the schema row.
					ColumnInfo column = new ColumnInfo(schema.E( "cid"), catalogStr, schemaStr, tableName, realName, (int)typeCode,
						0, colSize, 0, 0, false, true,
						false, schema.y( "notnull"), false, schema.y( "pk"), false,
						null, null, originalTypeInfo);

					if (column != null) {
						this.y( KeywordHelper.mJ( "GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", column.X(), column.c(), string.Concat(column.b())), CacheProvider.auf);
						columns.Add(column);
					}
				}
				schema.E();
			}

			this.y( "Success getColumns. columnCount:" + columns.sB(), CacheProvider.auf);

			ColumnInfo[] array= columns.R( typeof(ColumnInfo));
			return array;
		}

		protected internal override DbType MapDbType(DbType type) {
			switch (type) {
				case DbType.Boolean:
					// Booleans are sent as Int32, matching ConvertValueForWrite, which writes true
					// as 1 and false as 0.
					return DbType.Int32;
			}

			return type;
		}

		/// <summary>
		/// Converts a value before it is submitted as a query parameter.
		/// </summary>
		/// <param name="value">The actual value being submitted</param>
		/// <param name="type">The type of the value being submitted</param>
		/// <param name="subType">The sub type of the value</param>
		/// <returns>The value to submit</returns>
		protected internal override object ConvertValueForWrite(object value, int type, int subType) {
			if (value == null)
				return null;

			// Dates are converted using the setting in aun. ReadValue reads them back with the
			// same setting, so the two must stay paired.
			if (value is DateConverter)
				return CacheProvider.u((DateConverter)value, aun);
			else if (type == 17)
				return value.ToString();
			else if (type == 3 && value is bool)
				return (bool) value ? 1 : 0;
			else
				return value;
		}

		/// <summary>
		/// Reads a value from the reader, converting date values.
		/// </summary>
		/// <param name="reader">The reader to read from</param>
		/// <param name="index">The index of the column to retrieve the data from</param>
		/// <param name="type">The type requested by the caller</param>
		/// <returns>The value read</returns>
		protected internal override object ReadValue(IDataReader reader, int index, int type) {
			if (type == 6 && !reader.IsDBNull( index))
				return CacheProvider.W( reader, index, aun);

			return base.ReadValue( reader, index, type);
		}
		protected internal override string GetMaxValueQuery(string column, string catalog, string schema, string table) {
			// The column name is used both inside MAX and as the result alias, so the result can
			// be read by the column's own name.
			return KeywordHelper.mJ("SELECT MAX({0}) AS {1} FROM {2}", column, column, CD( new ClientInfo( catalog, schema, table)));
		}
		/// <summary>
		/// Creates a logger based on the connnection arguments.
		/// </summary>
		/// <returns>The logging object for this Connection.</returns>
		protected internal override IDataDriver CreateLogger() {
			string verbosity = this.aum.GetStringSetting("Verbosity");
			int level = CacheProvider.aud;

			if (!KeywordHelper.Qk( verbosity)) {
				try {
					// An unreadable verbosity value keeps the default level instead of failing
					// logger creation.
					level = KeywordHelper.nm( verbosity, level);
				}
				catch (ProviderException) {
				}
			}

			TableSynchronizer logger = new TableSynchronizer( this, this.aum.GetLogger(), level, 2);
			logger.SetVerbose( false);
			return logger;
		}

		string mark=null;
		protected internal override string QuoteIdentifier(string name) {
			// The quote character is looked up once and cached. When no quote is defined, mark is
			// empty and names are returned unquoted.
			if(mark==null) {
				String quote = avd.IC();
				
				if(! KeywordHelper.Qk( quote))
					mark = quote.Substring( 0,1);
				else
					mark = "";
			}

			// The character is only prepended, as a prefix: the same override in 049 builds a
			// parameter name this way.
			return mark+ name;
		}

		protected internal override RowList<ColumnDescriptor2> ReadColumnSchemas(IDataReader reader, CommandBase command) {
			DataTable schema = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			RowList<ColumnDescriptor2> list = new RowList<ColumnDescriptor2>();

			ColumnList<CommandNode> outputDesc = null;
			if (command != null)
				outputDesc = command.se();

			for (int i = 0; i < fieldCount; i++) {
				int si = i;
				CommandNode aliasedColumn = null;
				// An output column from the command renames the result column only where the
				// command lists one at that position; extra fields keep the reader's names.
				if (outputDesc != null && outputDesc.Count > i)
					aliasedColumn = outputDesc.u( i);

				DataRow row = schema.Rows[si];

				Type fieldType = (Type)row["DataType"];
				string catalogName = row["BaseCatalogName"] as string;
				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null;
				string baseTable = null;
				string responseName = row["ColumnName"] as string;
				string baseColumn = responseName;
				// vuu columns are skipped, so they keep the reader's column name and base name.
				if (aliasedColumn != null && !(aliasedColumn is vuu)) {
					baseColumn = aliasedColumn.y();
					responseName = aliasedColumn.L();

					ClientInfo table = CacheProvider.h( command, i);
					if (table != null) {
						tableName = table.v();
						baseTable = table.b();
					}
				}
				if (tableName == null)
					tableName = row["TableName"] as string;
				if (baseTable == null)
					baseTable = tableName;
				bool isKey = false;
				if (schema.Columns.IndexOf( "IsKey") > -1)
					isKey = CacheProvider.k(row["IsKey"], false);

				int typeCode = CH(fieldType);
				string uniqueTypeName = DataTypeNames.J(typeCode);

				RowList<string> originalTypeInfo;

				// Here the declared type name is used in place of the CLR field type, so the type
				// code reflects the SQL declaration, for example CHAR(30) becomes CHAR.
				if (reader is TypedDataReader) {
					TypedDataReader dr = (TypedDataReader)reader;

					// The declared data type may carry a size, such as CHAR(30);
					// only the part before the first bracket is kept.
					string realDataType = dr.GetDataTypeName(si);
					// This assumes the reader always returns a non-null type name; a null name
					// would throw here.
					if (realDataType.IndexOf("(") >= 0)
						realDataType = realDataType.Substring(0, realDataType.IndexOf("("));
					typeCode = CacheProvider.uC(realDataType);
					uniqueTypeName = DataTypeNames.J(typeCode);
				}

				originalTypeInfo = new RowList<string>();
				originalTypeInfo.Add( "SystemDataType");
				originalTypeInfo.Add( uniqueTypeName);

				list.Add(new ColumnDescriptor2(schema.Columns.IndexOf("Ordinal") > -1 ? CacheProvider.R(row["Ordinal"], si) : si,
						catalogName, schemaName, tableName, baseTable, responseName, baseColumn, typeCode, 0,
						 schema.Columns.IndexOf("ColumnSize") > -1 ? CacheProvider.R(row["ColumnSize"], 0) : 0,
						 schema.Columns.IndexOf("NumericPrecision") > -1 ? CacheProvider.R(row["NumericPrecision"], 0) : 0,
						 schema.Columns.IndexOf("NumericScale") > -1 ? CacheProvider.R(row["NumericScale"], 0) : 0,
						 false, false, false, schema.Columns.IndexOf("IsNullable") > -1 ? CacheProvider.k(row["IsNullable"], !isKey) : !isKey,
						 schema.Columns.IndexOf("IsReadOnly") > -1 ? CacheProvider.k(row["IsReadOnly"], false) : false,
						 isKey, schema.Columns.IndexOf("IsAutoIncrement") > -1 ? CacheProvider.k(row["IsAutoIncrement"], false) : false,
						 null, null, originalTypeInfo));
			}

			return list;
		}

		protected internal override DbDataAdapter CreateDataAdapter() {
			return ProviderFactoryInstance.O.CreateDataAdapter();
		}

		public static bool IsSqliteProvider(string name) {
			return !KeywordHelper.Qk( name) && (KeywordHelper.ne( name, "sqlite") || KeywordHelper.ne( name, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
		}
	}
}
