/*
 * Binds a ColumnDef to a FiM target. On failure, OnBindError receives the QbException and a bool
 * array that a handler can set.
 */
namespace QuickBooksAdapter {
    interface IColumnBinder {
        void Bind(FiM target, TableMeta table, ColumnDef column, ColumnInfo info);
        void OnBindError(FiM target, TableMeta table, ColumnDef column, QbException error, bool[] handled);
    }
}
