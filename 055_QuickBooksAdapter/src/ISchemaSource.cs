/*
 * Columns, tables and views filtered by catalog, schema and table. These are the same three
 * lookups, with the same signatures, that ColumnFormatContext declares.
 */
namespace QuickBooksAdapter {
    interface ISchemaSource {
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        EUy[] GetTables(string catalog, string schema, string table);
        EUy[] GetViews(string catalog, string schema, string table);
    }
}
