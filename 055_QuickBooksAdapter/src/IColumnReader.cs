/*
 * Reads column values and text from a Statement, and offers an availability check.
 */
namespace QuickBooksAdapter {
    interface IColumnReader {
        bool IsAvailable();
        object GetValue(Statement statement, int index);
        string GetText(Statement statement);
        ColumnInfo GetColumn();
    }
}
