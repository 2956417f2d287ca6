/*
 * Key lookup over row sets: key column, key text, and values by index.
 */
namespace DataProviderSettings {
    internal interface IRowFinder {
        bool IsKeyed();
        object GetValue(IRowSet rows, int index);
        string GetKey(IRowSet rows);
        ColumnInfo GetKeyColumn();
    }
}
