/*
 * Grid of string cells with column names, row and column counts, and Close.
 */
namespace QuickBooksAdapter {
    interface ITextPage {
        string[] GetColumns();
        int GetRowCount();
        int GetColumnCount();
        string GetCell(int row, int column);
        void Close();
    }
}
