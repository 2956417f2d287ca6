/*
 * Reports progress as a single integer percent.
 */
namespace QuickBooksAdapter {
    interface IProgressReporter {
        void Report(int percent);
    }
}
