/*
 * Looks up table info and columns by catalog, schema and table name.
 */
namespace AccessDataProvider {
    internal interface IQueryBuilder : IHandlerRegistry {
        TableInfo GetTable(string catalog, string schema, string table);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
    }
}
