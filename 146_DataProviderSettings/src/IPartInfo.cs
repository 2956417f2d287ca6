/*
 * Tabular part: names, row and column counts, string values by cell, and a release call.
 */
namespace DataProviderSettings {
    internal interface IPartInfo {
        string[] GetNames();
        int GetRowCount();
        int GetColumnCount();
        string GetValue(int row, int column);
        void Release();
    }
}
