/*
 * Data source contract: current catalog and schema names, cached names, string options, metadata
 * listings for catalogs, schemas, tables, views, columns, procedures and foreign keys, raw
 * settings, function registration, a query handler per object and a logger.
 */
namespace QueryEngine {
	internal interface IResultSource {
		string GetCatalogName();
		string GetSchemaName();
		QueryEngine.ItemList<string> GetCachedNames();
		string GetOptionString(string name);
		/// <summary>
		/// String options are keyed by name, while GetRawSetting is keyed by a typed
		/// ConnectionOption.
		/// </summary>
		void SetOption(string name, string value);
		QueryEngine.DataTypeEntry[] GetCatalogs();
		QueryEngine.IIndexInfo[] GetSchemas(string catalog);
		QueryEngine.ITableEntry[] GetTables(string catalog, string schema, string table);
		QueryEngine.ITableEntry[] GetViews(string catalog, string schema, string view);
		QueryEngine.IColumnInfo[] GetTableColumns(string catalog, string schema, string table);
		QueryEngine.IProcedureInfo[] GetProcedures(string catalog, string schema, string procedure);
		QueryEngine.IProcedureParameter[] GetForeignKeys(string catalog, string schema, string table);
		object GetRawSetting(QueryEngine.ConnectionOption option);
		void AddFunctionHandler(QueryEngine.FunctionResult function);
		QueryEngine.ICommandFactory GetQueryHandler(QueryEngine.DbObject node);
		QueryEngine.ILogSink2 GetLogger();
	}
}
