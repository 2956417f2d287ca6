/*
 * Cache of text pages. Rows are added by index, writable pages are created, pushed and released,
 * pages are read back by index, and the cache can be cleared.
 */
namespace QuickBooksAdapter {
    interface IPageCache {
        void Add(int index, string[] values);
        IWritablePage CreatePage();
        void Push(IWritablePage page);
        ITextPage GetPage(int index);
        void Release(IWritablePage page);
        void Clear();
    }
}
