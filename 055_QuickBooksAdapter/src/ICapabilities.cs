/*
 * Reports two feature flags: whether paging is supported and whether sorting is supported.
 */
namespace QuickBooksAdapter {
    interface ICapabilities {
        bool SupportsPaging();
        bool SupportsSorting();
    }
}
