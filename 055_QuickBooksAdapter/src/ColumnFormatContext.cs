/*
 * Contract for a backend context: connection string, database name, string properties by name,
 * catalog metadata lookups filtered by catalog, schema and table, command execution, and logging.
 * The Kwj permissions from the IAccessControl that GetAccessControl returns are the same type that
 * ReleasePermission accepts.
 */
namespace QuickBooksAdapter {
    interface ColumnFormatContext {
        string ConnectionString();
        string DatabaseName();
        JsonFragmentList<string> GetCatalogNames();
        string GetProperty(string name);
        void SetProperty(string name, string value);
        FzS[] GetTables();
        EUp[] GetSchemas(string catalog);
        EUy[] GetTables(string catalog, string schema, string table);
        EUy[] GetViews(string catalog, string schema, string table);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        EUR[] GetPrimaryKeys(string catalog, string schema, string table);
        EUX[] GetForeignKeys(string catalog, string schema, string table);
        object Execute(Fzj command);
        void ReleasePermission(Kwj permission);
        IAccessControl GetAccessControl(QueryNode node);
        ILogSink GetLogger();
    }
}
