/*
 * Adapts a CSV-backed connection to the DataAccessBase contract. The constructor builds one
 * CsvConnection from the supplied connection properties, and the metadata and statement methods
 * pass their arguments unchanged to that connection and return its result. The capabilities list
 * schema-changing and insert statements as excluded, and several driver hooks return null or
 * false. Initialize and Close forward to the same connection. Synchronize hands its work to a
 * DefaultPlanner that is created on the first call.
 */
using System;

namespace DataProvider
{
	/// <summary>Implements a driver for csv files.</summary>
	internal class CsvProvider : DataAccessBase
	{
		/// <summary>
		/// The one connection that every forwarding method uses; it is assigned once in the
		/// constructor and never replaced.
		/// </summary>
		private CsvConnection connection;
		/// <summary>
		/// Stays null until the first Synchronize call, which creates it; later calls on this
		/// provider reuse it.
		/// </summary>
		private IPlanner planner = null;
		
		/// <exclude/>
		public static bool IsCsvName(string dalPropsClassName)
		{
			// True when the name is not blank and contains "CSVRealDbDataAccess" in any letter
			// case, which is the string GetDataAccessName returns. For example,
			// "x.CsvRealDbDataAccess" matches and null does not.
			return !StringUtil.IsNullOrWhiteSpace(dalPropsClassName) && StringUtil.ContainsIgnoreCase(dalPropsClassName, "CSVRealDbDataAccess");
		}

		/// <exclude/>
		public CsvProvider(IDatabase driverProxy, CookieJar connecitonProperties) : base(driverProxy)
		{
			// The connection is built and fully configured in a local variable, so the field is
			// set only after configuration has finished.
			CsvConnection realDbDataAdapter = new CsvConnection(null);
			// Options are taken from the whole property set before the file name is applied.
			realDbDataAdapter.SetOptions(new OptionsProvider(connecitonProperties, null));
			// SetFileName is called only when the key "csv_filePath" is present; otherwise no file
			// name is set here.
			if (connecitonProperties.ContainsKey("csv_filePath"))
			{
				realDbDataAdapter.SetFileName((String)connecitonProperties.Get("csv_filePath"));
			} 
			this.connection = realDbDataAdapter;
		}

		protected internal override bool IsDateTimeType(string originalReplaceString)
		{
			return false;
		}
		public override ExportSettings CreateCapabilities()
		{
			// Each call returns a new settings object that lists CREATE, DROP, ALTER, INSERT and
			// BULKINSERT as excluded statement kinds.
			return new ExportSettings() { Excludes = new string[]{ "CREATE", "DROP", "ALTER", "INSERT","BULKINSERT"} };
		}

		public override string GetDataAccessName()
		{
			return "CSVRealDbDataAccess";
		}

		public override ProviderEntry[] GetDatabases()
		{
			// This method and the metadata methods after it do no filtering of their own: catalog,
			// schema and name patterns go to the connection as given.
			ProviderEntry[] catalogs = connection.GetDatabases();
			return catalogs; 
		}

		/// <exclude/>
		public override FieldGroup[] GetSchemas(string catalog)
		{
			FieldGroup[] schemas = connection.GetSchemas(catalog);
			return schemas; 
		}

		/// <exclude/>
		public override ColumnKey[] GetTables(String catalog, String schemaPattern, String tableNamePattern, string[] tableTypes)
		{
			ColumnKey[] tables = this.connection.GetTables(catalog, schemaPattern, tableNamePattern, tableTypes);
			return tables;
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getColumns/*'/>
		public override ConnectionSettings5[] GetColumns(string catalog, string schemaPattern, string tableNamePattern, string colNamePattern)
		{
			// The column name pattern is forwarded together with the table pattern.
			ConnectionSettings5[] columns = connection.GetColumns(catalog, schemaPattern, tableNamePattern, colNamePattern);
			return columns;
		}

		/// <exclude/>
		public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string table, int exportedKeyDirection)
		{
			ColumnDescriptor3[] fks = connection.GetProcedures(catalog, schema, table, exportedKeyDirection);
			return fks;
		}

		/// <exclude/>
		public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string tableName)
		{
			ConnectionDescriptor[] pks = connection.GetIndexes(catalog, schema, tableName);
			return pks;
		}

		/// <exclude/>
		public override ParameterDescriptor[] GetKeys(string catalog, string schema, string tableName)
		{
			ParameterDescriptor[] pks = connection.GetKeys(catalog, schema, tableName);
			return pks;
		}

		/// <exclude/>
		public override SchemaEntry[] GetSequences(string catalog, string schemaPattern, string procNamePattern)
		{
			SchemaEntry[] procs = connection.GetSequences(catalog, schemaPattern, procNamePattern);
			return procs;
		}

		/// <exclude/>
		public override ColumnInfo2[] GetConstraints(string catalog, string schemaPattern, string procNamePattern)
		{
			ColumnInfo2[] procs = connection.GetConstraints(catalog, schemaPattern, procNamePattern);
			return procs;
		}

		/// <exclude/>
		public override SchemaEntry[] GetTriggers(string catalog, string schemaPattern, string procName)
		{
			SchemaEntry[] indexes = connection.GetTriggers(catalog, schemaPattern, procName);
			return indexes;
		}

		/// <exclude/>
		public override ColumnInfo2[] GetUniqueKeys(string catalog, string schemaPattern, string procName)
		{
			ColumnInfo2[] indexInfo = connection.GetUniqueKeys(catalog, schemaPattern, procName);
			return indexInfo;
		}

		/// <exclude/>
		public override DescriptorSet BeginScope(EvdeFenStatement fieldListString)
		{
			// Statement preparation and result-set creation are passed straight through as well,
			// including the concurrency value.
			DescriptorSet specialString = connection.BeginScope(fieldListString);
			return specialString;
		}

		/// <exclude/>
		public override ResultSet CreateTable(EvdeFenStatement fields, TypedValueList positionalConditions, int resultSetConcurrency)
		{
			ResultSet whereClause = connection.CreateTable(fields, positionalConditions, resultSetConcurrency);
			return whereClause;
		}

		/// <include file='dal.xml' path='/DbDataAdapter/getSchemaName/*'/>
		public override string GetProviderName()
		{
			return "CSV";
		}
		protected internal override string GetDefaultSetting(ConnectionProperties<string, string> connProps)
		{
			// Returns null, so this provider derives no default setting from the connection
			// properties.
			return null;
		}
		protected internal override ConnectionFactory CreateIdentifier(string originalConnectionString, string typeName, ConnectionProperties<string, string> connProps)
		{
			return null;	//Driver manager handles the connection.
		}
		protected internal override SchemaMappingRewriter CreateRowLoader()
		{
			// Returns null, so no row loader or rewriter is supplied for this provider.
			return null;
		}
		/// <include file='install.xml' path='/ODBC43Advanced/DbDataAdapter/columnValueToNative/*'/>
		public override object ConvertValue(object originalValue, int originalType, int targetType)
		{
			return null;
		}
		public override void Initialize()
		{
			// Open and close affect only the wrapped connection; the provider holds no other
			// resource.
			connection.Initialize();
		}
		public override void Close()
		{
			connection.Close();
		}
		public override ResultBuffer Synchronize(ResultSet conn, QualifiedName table, QueryOptions vbsity)
		{
			// The planner is built with this provider as its argument, and the caller's options
			// reach it unchanged.
			if (planner == null)
			{
				planner = new DefaultPlanner(this);
			}
			return planner.Synchronize(conn, table, vbsity);
		}
	}
}
