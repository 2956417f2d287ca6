/*
 * Maps a metadata table name to a new instance of the matching SystemTable subclass, testing each
 * known name in turn with KeywordHelper.nF. Every call builds a fresh object.
 * ConnectionMetadataProvider.FindSystemTable caches what is returned and calls here only when its
 * cache holds no table with that name. A name that matches no branch ends in a ProviderException.
 */
namespace DataProviderSettings
{
	internal sealed class SystemTableFactory
	{
		/// <summary>
		/// Creates an instance of the appropriate <see cref="SystemTable" />-derived class.
		/// </summary>
		public SystemTable CreateSystemTable(string catName, string schemaName, string tableName)
		{
			SystemTable meta;
			// Each known name is passed to nF as the first argument and the requested name as the
			// second; the first branch that nF accepts decides the class.
			if (KeywordHelper.nF("sys_catalogs", tableName))
			{
				meta = new CatalogsTable();
			}
			else if (KeywordHelper.nF("sys_schemas", tableName))
			{
				meta = new SchemasTable();
			}
			else if (KeywordHelper.nF("sys_tables", tableName))
			{
				meta = new TablesTable();
			}
			else if (KeywordHelper.nF("sys_procedures", tableName))
			{
				meta = new ProceduresTable();
			}
			else if (KeywordHelper.nF("sys_tablecolumns", tableName))
			{
				meta = new TableColumnsTable();
			}
			else if (KeywordHelper.nF("sys_keycolumns", tableName))
			{
				meta = new KeyColumnsSchema();
			}
			else if (KeywordHelper.nF("sys_foreignkeys", tableName))
			{
				meta = new ForeignKeysSchema();
			}
			else if (KeywordHelper.nF("sys_procedureparameters", tableName))
			{
				meta = new ProcedureParametersSchema();
			}
			else if (KeywordHelper.nF("sys_indexes", tableName))
			{
				meta = new IndexesSchema();
			}
			else if (KeywordHelper.nF("sys_connection_properties", tableName) || KeywordHelper.nF("sys_connection_props", tableName))
			{
				meta = new ConnectionPropertiesSchema();
			}
			else if (KeywordHelper.nF("sys_tableTypes", tableName))
			{
				meta = new TableTypesSchema();
			}
			else if (KeywordHelper.nF("sys_sqlinfo", tableName))
			{
				meta = new SqlInfoTable();
			}
			else if (KeywordHelper.nF("sys_querystats", tableName))
			{
				meta = new QueryStatsTable();
			}
			else if (KeywordHelper.nF("sys_syncstatus", tableName))
			{
				meta = new SyncStatusTable();
			}
			else if (KeywordHelper.nF("sys_identity", tableName))
			{
				meta = new IdentityTable();
			}
			else if (KeywordHelper.nF("sys_options", tableName))
			{
				meta = new OptionsTable();
			}
			else if (KeywordHelper.nF("sys_information", tableName))
			{
				meta = new InformationTable();
			}
			else
			{
				// The exception carries an empty function name, and its message is formatted with
				// the requested table name, for example "The table [sys_foo] does not exist."
				string methodName = "";
				string error = "The table [{0}] does not exist.";
				object[] args = new object[]
				{
					tableName
				};
				throw new ProviderException(methodName, ErrorFactory.E(error, args));
			}
			return meta;
		}
	}
}
