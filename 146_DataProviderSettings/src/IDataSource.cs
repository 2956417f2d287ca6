/*
 * Public contract for a data provider: current catalog and schema, named string settings and
 * properties, and metadata lookups filtered by catalog, schema and object name. It also exposes
 * cache options by feature, takes extra function providers through AddFilter, and hands out a
 * per-command metadata recorder and a trace logger.
 */
namespace DataProviderSettings {
    public interface IDataSource {
        string GetCatalog();
        string GetSchema();
        RowList<string> GetAllNames();
        string GetStringSetting(string name);
        void SetProperty(string name, string value);
        CatalogInfo[] GetCatalogs();
        SchemaInfo2[] GetSchemas(string catalog);
        TableInfo[] GetTables(string catalog, string schema, string table);
        TableInfo[] GetViews(string catalog, string schema, string view);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure);
        /// <summary>
        /// Returns procedure-parameter records rather than column records, unlike GetColumns above.
        /// </summary>
        ProcedureParameterInfo[] GetSpecialColumns(string catalog, string schema, string table);
        object GetOption(CacheFeature feature);
        void AddFilter(IFormatProvider2 filter);
        ITypeResolver GetMetadataRecorder(CommandBase command);
        ITraceSink GetLogger();
    }
}
