/*
 * Data source contract covering names, settings and options, catalog queries for tables, views,
 * columns and procedures, and a registry of IRowStatus functions.
 */
namespace DataProvider
{
	internal interface IDataSource
	{
		string GetDataSourceName();
		string GetDatabaseName();
		ItemList<string> GetPropertyNames();
		string GetSetting(string name);
		void SetOption(string name, string value);
		/// <summary>
		/// Each catalog query takes a catalog, schema and object-name triple and returns an array
		/// of the matching info type.
		/// </summary>
		TableInfo[] GetTables(string catalog, string schema, string table);
		TableInfo[] GetViews(string catalog, string schema, string view);
		ColumnInfo[] GetColumns(string catalog, string schema, string table);
		ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure);
		ParameterInfo2[] GetProcedureParameterRows(string catalog, string schema, string procedure);
		/// <summary>
		/// FindFunction looks up by name a function of the type RegisterFunction accepts.
		/// </summary>
		void RegisterFunction(IRowStatus function);
		IRowStatus FindFunction(string name);
		CacheProviderBase GetFunctions();
		ILogger GetConfiguration();
	}
}
