/*
 * Finds the FilterNode for a column, with HasFilter as the presence test.
 */
namespace QuickBooksAdapter {
    interface IFilterLookup {
        FilterNode GetFilter(ColumnDef column);
        bool HasFilter(ColumnDef column);
    }
}
