/*
 * Decides whether two column definitions count as equal.
 */
namespace QuickBooksAdapter {
    interface IColumnComparer {
        bool AreEqual(ColumnDef left, ColumnDef right);
    }
}
