/*
 * Decides whether two table descriptions count as equal.
 */
namespace QuickBooksAdapter {
    interface ITableComparer {
        bool AreEqual(TableMeta left, TableMeta right);
    }
}
