/*
 * Provides schema discovery and bulk-write support for one database driver. It reads catalogs,
 * schemas, tables and views from the driver's sys_catalogs, sys_schemas, sys_tables and sys_views
 * tables, and reads columns from the connection's Columns schema collection, turning the rows into
 * metadata records. Initialize runs the base setup and then queries SYS_SQLINFO for the
 * transaction flag, the capability list and KEY_PROPERTIES, and PlanExecution later reads that
 * transaction flag. For writes, CreateTempTable names a temp table after the destination,
 * CreateUpsertCommand and AddRow build a positional UPSERT batch, and MergeTempTable hands the
 * source columns and the temp name to TableDdl.MergeRows.
 */
using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
	internal class EvdeFenSchemaProvider : BaseSchemaProvider, IExecutionPlanner
	{
		public EvdeFenSchemaProvider(IConnectionContext _providerClass) : base(_providerClass) {}

		/// <summary>
		/// Initialize and cache the product-specific information.
		/// </summary>
		protected internal override void Initialize(bool _loadSchemaPlugin)
		{
			// The base setup runs first, so both SYS_SQLINFO queries below go through
			// CreateCommandWith only after it has finished.
			base.Initialize(_loadSchemaPlugin);
			// LoadProviderInfo fills the object returned by GetTransactionInfo and returns it;
			// PlanExecution later reads its Y flag through GetTransactionInfo.
			f = LoadProviderInfo(GetTransactionInfo());
			// Sets P and Q on the catalog cache options and fills M with the driver's
			// KEY_PROPERTIES list.
			K = ConfigureCatalogCache(Nw());
		}

		#region Override methods in base class
		/// <summary>
		/// Get the available catalog names.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			M();
			// The column aliases rename CatalogName to TABLE_CATALOG so the rows carry the
			// standard column name.
			CatalogInfo[] catalogs = C(j("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
			return catalogs;
		}

		/// <summary>
		/// Get the available schemas.
		/// </summary>
		public override CatalogItem[] GetSchemas(string _catalog)
		{
			M();
			// No WHERE clause is built here: every schema row is fetched, and _catalog is passed
			// to B together with the rows.
			CatalogItem[] schemas = B(j("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas", null), _catalog);
			return schemas;
		}

		/// <summary>
		/// Return the columns of the specified object in the specified catalog and schema.
		/// </summary>
		/// <param name="_catalog">The name of the database.</param>
		/// <param name="_schema">The name of the schema.</param>
		/// <param name="_object">The name of the database object.</param>
		public override ColumnDefinition[] GetColumns(string _catalog, string _schema, string _object)
		{
			M();
			S(StringHelper.gC("Invoking getColumns({0}, {1}, {2})", new[] { _catalog, _schema, _object }), BaseSchemaProvider.cih);
			// The restriction array is positional: catalog, then schema, then object name.
			SchemaReader table = new SchemaReader(cjb.GetSchema("Columns", new[] { _catalog, _schema, _object })); //Use GetSchema instead of SQL query
			return Y(table, new Off<string>(), _catalog, _schema, _object);
		}

		/// <summary>
		/// Return the tables which are in the specified catalog and schema.
		/// </summary>
		/// <param name="_catalog">The name of the database.</param>
		/// <param name="_schema">The name of the schema.</param>
		/// <param name="_isTable">Determine which objects (tables or views) should be returned.</param>
		protected internal override MetadataRecord[] GetTables(string _catalog, string _schema, bool _isTable)
		{
			// Builds the query text from quoted string literals instead of parameters, so each
			// name is escaped by doubling its single quotes: a catalog ab'c is emitted as 'ab''c'.
			S(StringHelper.gC("Invoking getTables({0}, {1}, {2})", new[] { _catalog, _schema, _isTable.ToString() }), BaseSchemaProvider.cih);
			TextBuilder sb = new TextBuilder();
			TextBuilder sbCondition = new TextBuilder();
			//Create query for obtaining all tables
			if (!StringHelper.Ev(_catalog)) sbCondition.Ys(" WHERE CatalogName='").Ys(_catalog.Replace("'", "''")).Ys("'");
			// The first filter adds WHERE and the second adds AND. A catalog c with a schema s
			// gives " WHERE CatalogName='c' AND SchemaName='s'", a schema s alone gives " WHERE
			// SchemaName='s'", and with neither filter no condition is added, so every row is
			// read.
			if (!StringHelper.Ev(_schema)) {
				if (sbCondition.p() > 0) sbCondition.Ys(" AND ");
				else sbCondition.Ys(" WHERE ");
				sbCondition.Ys("SchemaName='").Ys(_schema.Replace("'", "''")).Ys("'");
			}
			
			// _isTable selects the source table (sys_tables or sys_views); both use the same
			// condition text.
			if (_isTable)
        		sb.Ys("SELECT * FROM sys_tables").Ys(sbCondition);
			else
        		sb.Ys("SELECT * FROM sys_views").Ys(sbCondition);
			//Execute SQL query and parse it to MetadataRecord[]
			IResultSet rs = null;
			try {
				rs = CreateCommandWith(new DbCommandRequest(new ColumnCheck(sb.ToString(), null, ColumnKind.Select), 1), new ParameterList(), 0);
				MetadataRecord[] tables = ReadTables(rs);
				S("Success getTables. tableCount:" + tables.Length, BaseSchemaProvider.cih);
				return tables;
			}
			finally {
				if (rs != null) rs.Close();
			}
		}
		#endregion

		#region Implement methods
		protected internal override string GetProviderName()
		{
			// A "providername" value from the configuration overrides the fixed default. The same
			// name also prefixes the error messages built by ErrorFormatter in this class.
			if (null != ConfigurationSource) {
				string providerName = ConfigurationSource.ResolveConnection("providername");
				if (!StringHelper.Ev(providerName)) return providerName;
			}
			return "EvdeFenDriver";
		}

		/// <summary>
		/// Always returns null; the provider arguments are not turned into a connection string
		/// here.
		/// </summary>
		protected internal override string BuildConnectionString(AliasMap<string, string> _args) { return null; }

		protected internal override ConnectionBuilder CreateConnectionBuilder(string _dsn, string _connectionString, AliasMap<string, string> _providerArguments)
		{
			// Only the DSN is used: the connection string and the provider arguments passed in are
			// ignored.
			ConnectionBuilder returnValue = ConnectionBuilder.p(_dsn);
			return returnValue;
		}

		protected internal override ColumnDefinition CreateColumnInfo(SchemaReader _table, Off<string> _additionalColumns, string _catalog, string _schema, string _objectName)
		{
			// Location values come from the lowercase columns of the schema table, with the
			// requested catalog, schema and object passed alongside each read.
			string tableCatalog = _table.C("table_catalog", _catalog);
			string tableSchema = _table.C("table_schema", _schema);
			string tableName = _table.C("table_name", _objectName);
			string columnName = _table.H("column_name");
			int dataType = su(_table.H("data_type"));
			bool isAutoIncrement = _table.j("is_identity", 0) > 0;
			// The three reads are nested, so each inner result is the second argument of the outer
			// one, with 2000 innermost. For example, a column with no datetime_precision and no
			// numeric_precision but a character_maximum_length of 50 ends up with a size of 50 if
			// j returns its second argument when the column is missing.
			int columnDataSize = _table.j("datetime_precision",
												_table.j("numeric_precision", 
															_table.j("character_maximum_length", 2000)));
			string isFilterable = Iv(-99, _table.H("data_type"));
			// The extra data is a flat list that alternates a key and its value: SystemDataType,
			// then the mapped type, then isSearchable, then the searchable flag.
			Off<string> additionalData = new Off<string>();
			additionalData.Add("SystemDataType");
			additionalData.Add( BaseSchemaProvider.QP( dataType ) );
			additionalData.Add("isSearchable");
			additionalData.Add( isFilterable );

			// This override comes after the extra data is built but before the definition is
			// created, so DataTableBuilder.x and the size argument both receive 1 for data type 3.
			if(dataType == 3) {
				columnDataSize = 1;
			}
			ColumnDefinition returnValue = new ColumnDefinition(
				_table.B("ordinal_position")
				, tableCatalog
				, tableSchema
				, tableName
				, columnName
				, dataType
				, 0
				, columnDataSize
				, DataTableBuilder.x(dataType, columnDataSize)
				, _table.B("numeric_scale")
				, false
				, true
				, false
				, StringHelper.mg(_table.H("is_nullable"), false)
				, _table.i("IS_READONLY")
				, _table.i("IS_KEY")
				, isAutoIncrement
				, null
				, null
				, additionalData
				);
			return returnValue;
		}

		protected internal override NameMapperBase GetDataTypeMap()
		{
			// Always returns null, so this provider supplies no type-name map.
			NameMapperBase returnValue = null;
			return returnValue;
		}

		protected internal override object UnwrapValue(object _value, int _columnType, int _dataType)
		{
			object returnValue;
			// Only DateTimeValue instances are replaced with the converted value; every other
			// value, including null, is returned unchanged, and the column and data type arguments
			// are not consulted.
			if ( _value is DateTimeValue ) {
				_value = ((DateTimeValue)_value).wA().Vf();
			}
			returnValue = _value;
			return returnValue;
		}

		public override AlterColumnResult PlanExecution(IResultSet _view, IQueryClause _destinationName, AlterColumnRequest _capabilities)
		{
			// All adjustments are made on the object returned by U(), and it is that adjusted
			// object, not the argument, that goes to the base planner.
			AlterColumnRequest capabilities = _capabilities.U();
			if ( capabilities.t( 1 ) ) {
				if ( capabilities.G( 1 ) ) {
					// Q is cleared when i(6) reports false, and the message logged at level cig
					// explains that the rename-based backup option was turned off.
					if ( capabilities.Q != 0 && ! i( 6 ) ) {
						capabilities.Q = 0;
						L( BaseSchemaProvider.cig, ""
							, "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities." );
					}
				}
				if ( capabilities.G( 32 ) ) {
					// Clears only bit 32 of V and leaves the other requested flags untouched. For
					// example, a V of 33 becomes 1.
					capabilities.V &= ~32;
					L( BaseSchemaProvider.cig, ""
						, "The column data type alteration is disabled." );
				}
			}
			if ( capabilities.E > 1 ) {
				if ( capabilities.t( 2 ) ) {
					if ( capabilities.C( 1 ) ) {
						// Same pattern as above, tested against i(7) and with the rows-based
						// backup message.
						if ( capabilities.Q != 0 && ! i( 7 ) ) {
							capabilities.Q = 0;
							L( BaseSchemaProvider.cig, ""
								, "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities." );
						}
					}
				}

				// LoadProviderInfo set Y to true during Initialize only when support_transaction
				// was YES. When Y is true, p is copied from the caller's original argument;
				// otherwise p is forced to 0.
				if ( GetTransactionInfo().Y ) {
					capabilities.p = _capabilities.p;
				} else {
					capabilities.p = 0;
				}
			}
			return base.PlanExecution(_view, _destinationName, capabilities);
		}

		public override IQueryClause CreateTempTable(IQueryClause _sourceName, IQueryClause _destinationName, bool _tempTableIsCreated)
		{
			// The temp name is built by applying G to each of the destination's three name parts;
			// MergeTempTable rebuilds the name the same way.
			IQueryClause returnValue = new IQueryClause(G(_destinationName.t()), G(_destinationName.L()), G(_destinationName.a()));
			// When a temp table was already created, it is dropped first. A failed drop is only
			// logged, so creation still goes ahead.
			if(_tempTableIsCreated) {
				string tempTableName = returnValue.S();
				string strSQL = StringHelper.gL("DROP TABLE IF EXISTS {0}", tempTableName);
				ColumnCheck stmt = new ColumnCheck(strSQL, null, ColumnKind.DropTable);
				try { a(new DbCommandRequest(stmt, 1), null, 0); }
				catch(Exception e) { y(BaseSchemaProvider.cig, "Unable to drop the temp table[{0}], error: {1}", new[] { tempTableName, StringHelper.Cd(e) }); }
			}

			// Missing names, missing source columns and failures inside CreateIndexForColumns are
			// all rethrown as one provider error that carries the temp table name.
			try {
				if(_sourceName == null || StringHelper.Ev(_sourceName.a()) || returnValue == null || StringHelper.Ev(returnValue.a())) {
					throw new Exception("Lack of the original table name or temp table name.");
				}
				// The column layout comes from the source table, so TableDdl.CreateIndexForColumns
				// works on the temp name with the source's columns.
				ColumnDefinition[] columns = this.GetColumns(_sourceName.t(), _sourceName.L(), _sourceName.a());
				if(columns == null || columns.Length < 1) {
					throw new Exception("Lack of the column information.");
				}
				TableDdl.CreateIndexForColumns(this, returnValue, columns);
			}
			catch(Exception e) {
				throw ErrorFormatter.k(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", ((returnValue == null) ? "" : returnValue.S()), StringHelper.Cd(e));
			}
			return returnValue;
		}

		public override void MergeTempTable(IQueryClause _sourcefName, IQueryClause _destinationName)
		{
			// Both names must be present. Otherwise the error names both tables as UNKNOWN,
			// because neither can be printed reliably.
			if(_sourcefName == null || StringHelper.Ev(_sourcefName.a()) ||
				_destinationName == null || StringHelper.Ev(_destinationName.a())) {
				throw ErrorFormatter.k(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "UNKNOWN", "UNKNOWN" , "Both the source table name and the temp table name are required.");
			}
			ColumnDefinition[] columns = null;
			Exception ex = null;
			// Rebuilds the same temp name that CreateTempTable returns for this destination.
			IQueryClause tmp = new IQueryClause(G(_destinationName.t()), G(_destinationName.L()), G(_destinationName.a()));
			try {
				columns = this.GetColumns(_sourcefName.t(), _sourcefName.L(), _sourcefName.a());
			} 
			catch(Exception e) { ex = e; }
			finally {
				// Throwing inside finally covers two cases: when GetColumns threw, the captured
				// exception text is reported; when it returned nothing, a generic message is used
				// instead.
				if(columns == null || columns.Length == 0) {
					string strAdditionalInfo = "Failed to retrieve the source table schema";
					if(ex != null) strAdditionalInfo = StringHelper.Cd(ex);
					throw ErrorFormatter.k(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", _sourcefName.S(), sg(tmp), strAdditionalInfo);
				}
			}
			// Any failure inside MergeRows is wrapped with both table names and the original error
			// text.
			try { TableDdl.MergeRows(this, _sourcefName, columns, tmp); }
			catch(Exception e) { throw ErrorFormatter.k(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", _sourcefName.S(), sg(tmp), StringHelper.Cd(e)); }
		}

		public override DbCommand CreateUpsertCommand(IQueryClause _tableName, ColumnDefinition[] _headers, out DataTable _schemaTable)
		{
			IdentifierCaseSettings SQLDollar = IdentifierSettings;
			TextBuilder SQLDotNet = new TextBuilder();
			TextBuilder ParaDotNet = new TextBuilder();
			DbParameter tmp_param = null;
			DbCommand returnValue;
			// Column names and parameter markers are built in step. With headers A and B the
			// statement reads UPSERT INTO t (A,B) VALUES (m1,m2), where m1 and m2 are the markers
			// formatted from @p1 and @p2.
			for (int i = 0; i < _headers.Length; i++) {
				if(SQLDotNet.p() > 0) {
					SQLDotNet.Ys(",");
					ParaDotNet.Ys(",");
				}
				SQLDotNet.Ys(SQLDollar.a(_headers[i].Pc()) );
				ParaDotNet.Ys(new ParameterMarker("@p" + (i + 1)).k(SQLDollar));
			}
			string tableName = sg(_tableName);
			string strSQL = "UPSERT INTO " + tableName + " (" + SQLDotNet.ToString() + ") VALUES (" + ParaDotNet.ToString() + ")";
			IdentifierCaseSettings prvInfo = NP();
			DbCommand selCommand = e().CreateCommand();
			selCommand.CommandText = strSQL;
			// UpdateRowSource.None means no output values or returned rows are written back to the
			// source DataRow.
			selCommand.UpdatedRowSource = UpdateRowSource.None;
			_schemaTable = new DataTable();
			// Parameter names p1, p2, … use the same 1-based numbers as the markers, and each
			// SourceColumn names the matching schema table column, so row values bind by column
			// name.
			for (int i = 0; i < _headers.Length; i++) {
				tmp_param = selCommand.CreateParameter();
				tmp_param.SourceColumn = _headers[i].Pc();
				tmp_param.ParameterName = "p" + (i + 1);
				selCommand.Parameters.Add(tmp_param);
				// Every column is typed as object, so the schema table accepts any value type the
				// caller supplies.
				_schemaTable.Columns.Add(new DataColumn(_headers[i].Pc(), typeof(Object)));
			}
			returnValue = selCommand;
			return returnValue;
		}

		public override void AddRow(DataTable _dataBuffer, ColumnDefinition[] _headers, object[] _row)
		{
			// The row is added positionally, so its values must follow the header order that
			// CreateUpsertCommand gave the schema table columns; _headers is not checked here.
			_dataBuffer.Rows.Add(_row);
		}
		#endregion

		#region Private methods
		protected internal override IExecutionPlanner CreateLogger()
		{
			string verbosity = ConfigurationSource.ResolveConnection("Verbosity");
			// Starts from the level in cif; a "Verbosity" setting replaces it, and a
			// ConnectionException raised while converting it keeps the default.
			int verbosityLvl = BaseSchemaProvider.cif;
			if (!StringHelper.Ev(verbosity)) {
				try { verbosityLvl = StringHelper.S(verbosity, verbosityLvl);}
				catch(ConnectionException) {}
			}
			IExecutionPlanner logger = new TableSyncAction(this, ConfigurationSource.CreateLogger(), verbosityLvl, GetLogLevel());
			return logger;
		}

		private int GetLogLevel() 
		{
			// 16 is tested before 8, so when both y(16) and y(8) hold the result is 1; when
			// neither holds it is 3.
			int catalogsPerRequestLvl = 3;
			if(this.y(16)) 
			{
				catalogsPerRequestLvl = 1;
			}
			else if(this.y(8)) 
			{
				catalogsPerRequestLvl = 2;
			}
			return catalogsPerRequestLvl;
		}

		/// <summary>
		/// Collect the capabilities reported by the driver.
		/// </summary>
		private TypeMap LoadProviderInfo(TypeMap _providerInfo) {
			IResultSet rs = null;
			try {
				//Execute query
				rs = CreateCommandWith(new DbCommandRequest(ColumnCheck.n("SELECT * FROM SYS_SQLINFO"), 1), new ParameterList(), 0);

				//Retrieve the information you need.
				ColumnSet ss = new ColumnSet(rs.bX());
				// Both NAME and VALUE columns must be found, otherwise no row is read and the map
				// is returned unchanged.
				int nameIndex = ss.JR("NAME", null);
				int valueIndex = ss.JR("VALUE", null);

				if (nameIndex > -1 && valueIndex > -1) {
					while (rs.IsClosed()) {
						string sqlName = (string)rs.GetValueRange(nameIndex, 16);
						string sqlValue = (string)rs.GetValueRange(valueIndex, 16);
						// Only the support_transaction and sql_cap entries are used; other names,
						// and rows whose VALUE is null, leave the map untouched.
						if (sqlValue != null) {
							if (StringHelper.mK("support_transaction", sqlName)) {
								_providerInfo.Y = StringHelper.mK(sqlValue, "YES");
							}
							else if (StringHelper.mK("sql_cap", sqlName)) {
								_providerInfo.K = StringHelper.SQ(sqlValue, true, ',');
							}
						}
					}//end while loop
				}
			}
			catch(Exception e) {
				// Any failure is only logged, and the map is returned with whatever was set before
				// the error; an error while closing is ignored.
				y(BaseSchemaProvider.cig, "Unable to get the capabilities from the evdefen driver. Error: {0}", new[] { e.Message });
			}
			finally {
				try {if (rs != null) rs.Close();}
				catch(Exception) {}
			}
			return _providerInfo;
		}

		private ConnectionOptions ConfigureCatalogCache(ConnectionOptions _catalogCacheInfo)
		{
			_catalogCacheInfo.P = true;
			// GetKeyProperties is passed this provider as the connection, so its query uses the
			// same command path as the other metadata queries.
			_catalogCacheInfo.M = GetKeyProperties(this);
			_catalogCacheInfo.Q = true;
			return _catalogCacheInfo;
		}

		private string[] GetKeyProperties(ITransaction _connection)	
		{
			//Get the default index columns settings from driver.
			IResultSet rs = null;
			string hoitKeyValue = null;
			try {
				rs = _connection.CreateCommandWith(new DbCommandRequest(ColumnCheck.n("SELECT Name, Value FROM sys_sqlinfo WHERE Name = 'KEY_PROPERTIES'"), 1), new ParameterList(), 0);
				if(rs.IsClosed()) { hoitKeyValue = (string)rs.GetValueAt(1); }
			}
			catch(Exception e) {
				L(2, "", "Executing \"SELECT * FROM sys_sqlinfo WHERE Name = 'KEY_PROPERTIES'\" query is failed. Error: {0}", StringHelper.Cd(e));
				// A failed query yields an empty array rather than an exception, so the catalog
				// cache still gets a non-null M.
				return new string[0];
			} 
			finally {
				if (rs != null) { try {rs.Close();} catch(Exception){} }
			}


			string[] columns = StringHelper.SJ(StringHelper.EY(hoitKeyValue), true, ",");
			// Null or empty results are normalised to an empty array, so callers never receive
			// null.
			if(columns == null || columns.Length == 0) return new string[0];
			else return columns;
		}

		private MetadataRecord[] ReadTables(IResultSet _rs)
		{
			Off<MetadataRecord> tables = new Off<MetadataRecord>();
			if (_rs != null) {
				ColumnDefinition[] columnDatas = _rs.bX();
				int idxCatalog = -1;
				int idxSchema = -1;
				int idxTableName = -1;
				int idxTableType = -1;
				int idxDescription = -1;
				Off<string> extraColumns = new Off<string>();
				Off<int> idxExtraColumns = new Off<int>();

				// Columns are matched to the five known names; every other column is recorded by
				// name and position as an extra.
				if (columnDatas != null) {
					for (int i = 0; i < columnDatas.Length; i++) {
						ColumnDefinition columnData = columnDatas[i];

						if (StringHelper.mK("CatalogName", columnData.H())) idxCatalog = i;
						else if (StringHelper.mK("SchemaName", columnData.H())) idxSchema = i;
						else if (StringHelper.mK("TableName", columnData.H())) idxTableName = i;
						else if (StringHelper.mK("TableType", columnData.H())) idxTableType = i;
						else if (StringHelper.mK("Description", columnData.H())) idxDescription = i;
						else {
							extraColumns.Add(columnData.H());
							idxExtraColumns.Add(i);
						}
					}
				}

				while (_rs.IsClosed()) {
					// A known column that is absent from the result gives an empty string for
					// every row.
					string catalog = idxCatalog != -1 ? ((string)_rs.GetValueRange(idxCatalog, 16)) : "";
					string schema = idxSchema != -1 ? ((string)_rs.GetValueRange(idxSchema, 16)) : "";
					string table = idxTableName != -1 ? ((string)_rs.GetValueRange(idxTableName, 16)) : "";
					string tableType = idxTableType != -1 ? ((string)_rs.GetValueRange(idxTableType, 16)) : "";
					string descrip = idxDescription != -1 ? ((string)_rs.GetValueRange(idxDescription, 16)) : "";

					Off<string> data = null;
					// The extra data alternates each extra column name with its value from the
					// current row, and it stays null when there are no extra columns.
					if (extraColumns.S() > 0) {
						data = new Off<string>();
                        for (int i = 0; i < extraColumns.S(); i++)
                        {
                            data.Add(extraColumns.PQ(i));
                            data.Add((string)_rs.GetValueRange(idxExtraColumns.PQ(i), 16));
                        }
					}
					tables.Add(new MetadataRecord(
						 catalog
						, schema
						, table
						, tableType
						, null
						, descrip
						, false
						, data
						));
				}
			}
			// A null result set skips all reading, so the list stays empty.
			MetadataRecord[] returnValue = tables.a(typeof(MetadataRecord)) as MetadataRecord[];
			return returnValue;
		}
		#endregion
	}
}
