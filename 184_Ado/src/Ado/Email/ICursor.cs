/*
 * Read-only grid contract with column names, row and column counts, string cells by index, and
 * Reset.
 */
namespace Ado.Email {
    internal interface ICursor {
        string[] GetColumnNames();
        int GetRowCount();
        int GetColumnCount();
        string GetCellValue(int row, int column);
        void Reset();
    }
}
