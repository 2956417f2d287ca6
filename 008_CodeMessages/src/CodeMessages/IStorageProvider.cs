/*
 * Contract for a named storage back end that reports its schemas, tables, views, columns,
 * constraints and procedures by catalog and schema. It also keeps string settings and holds
 * ICallable functions, which can be registered, fetched by name and listed through an olr.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IStorageProvider
    {
        string GetName();
        string GetDescription();
        ItemList<string> GetSchemas();
        string GetSetting(string name);
        void SetSetting(string name, string value);
        TableSpec[] GetTables(string catalog, string schema);
        TableSpec[] GetViews(string catalog, string schema);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        ConstraintInfo[] GetConstraints(string catalog, string schema);
        ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure);
        void RegisterFunction(ICallable function);
        ICallable GetFunction(string name);
        olr GetFunctions();
    }
}
