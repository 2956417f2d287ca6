/*
 * Adds a list of value trees as rows for a column index.
 */
namespace DataProviderSettings {
    internal interface IColumnSink {
        void AddRows(int column, RowList<IValueTree> mc);
    }
}
