/*
 * Table and column lookup that also holds a context through IBufferHolder.
 */
namespace QuickBooksAdapter {
    interface ITableSource : IBufferHolder {
        EUy GetTable(string catalog, string schema, string table);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
    }
}
