/*
 * Merges two filter nodes. CanMerge tests the same pair that Merge takes.
 */
namespace QuickBooksAdapter {
    interface IFilterMerger {
        bool CanMerge(FilterNode left, FilterNode right);
        FilterNode Merge(FilterNode left, FilterNode right);
    }
}
