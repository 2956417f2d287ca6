/*
 * Forwards metadata queries to the wrapped DataConnection, passing catalog, schema and table
 * unchanged. GetTableRows returns connection.GetTableColumns. GetProcedures returns the M() of
 * QueryTablesWithOptions, and GetProcedureParameters returns the M() of QueryViewsWithOptions,
 * both called with false as the last argument.
 */
namespace QueryEngine
{
	internal class MetadataGateway : IConnectionSource
	{
		private readonly DataConnection connection;

		public MetadataGateway(DataConnection conn)
		{
			connection = conn;
		}

		public IColumnInfo[] GetTableRows(string catalog, string schema, string table)
		{
			return connection.GetTableColumns(catalog, schema, table);
		}

		public IProcedureParameter[] GetIndexes(string catalog, string schema, string table)
		{
			// Uses a fixed option set for connection.M: O and K off; x, L and D on.
			MetadataQueryOptions options = new MetadataQueryOptions();
			options.O = false;
			options.x = true;
			options.L = true;
			options.D = true;
			options.K = false;
			return connection.M(catalog, schema, table, options);
		}

		public ITableEntry[] GetProcedures(string catalog, string schema, string table)
		{
			return connection.QueryTablesWithOptions(catalog, schema, table, false).M();
		}

		public ITableEntry[] GetProcedureParameters(string catalog, string schema, string table)
		{
			return connection.QueryViewsWithOptions(catalog, schema, table, false).M();
		}

		public string GetCatalog()
		{
			return connection.GetCatalogName();
		}

		public string GetSchema()
		{
			return connection.GetSchemaName();
		}
	}
}
