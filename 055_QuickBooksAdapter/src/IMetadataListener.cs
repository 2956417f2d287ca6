/*
 * Receives tables, the columns of a table, table removals and a completion signal.
 */
namespace QuickBooksAdapter {
    interface IMetadataListener {
        void OnTable(EUy table);
        void OnColumns(TableMeta table, ColumnInfo[] columns);
        void OnComplete();
        void OnTableRemoved(TableMeta table);
    }
}
