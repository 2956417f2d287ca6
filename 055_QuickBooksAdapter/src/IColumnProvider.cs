/*
 * Supplies an array of column descriptions.
 */
namespace QuickBooksAdapter {
    interface IColumnProvider {
        ColumnInfo[] GetColumns();
    }
}
