/*
 * Paging position: the current index and page count, first and last tests, whether paging applies,
 * and whether a given page index exists.
 */
namespace QuickBooksAdapter {
    interface IPageState {
        bool HasPage(int index);
        int GetPageIndex();
        void SetPageIndex(int index);
        int GetPageCount();
        bool IsFirst();
        bool IsLast();
        bool IsPaged();
    }
}
