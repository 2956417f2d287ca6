/*
 * Supplies a single integer count.
 */
namespace QuickBooksAdapter {
    interface ICountSource {
        int GetCount();
    }
}
