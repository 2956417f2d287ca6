/*
 * Row cursor: advance and rewind support, per-column null checks, values raw or converted to a
 * type code, column metadata and counts, a source row count, and a writer sink.
 */
namespace DataProviderSettings {
    internal interface IRowSet {
        bool SupportsRewind();
        bool MoveNext();
        bool IsColumnNull(int column);
        void CloseSource();
        ColumnInfo[] GetColumns();
        object GetValue(int column);
        object GetValueAs(int column, int type);
        int GetColumnCount();
        int GetSourceRowCount();
        void SetState(IWriterSink sink);
    }
}
