/*
 * Binds a table to a FiM target.
 */
namespace QuickBooksAdapter {
    interface ITableBinder {
        void Bind(FiM target, TableMeta table);
    }
}
