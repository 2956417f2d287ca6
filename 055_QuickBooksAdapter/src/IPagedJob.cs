/*
 * Job state that also returns its current text page.
 */
namespace QuickBooksAdapter {
    interface IPagedJob : IJobState {
        ITextPage GetPage();
    }
}
