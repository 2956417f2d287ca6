/*
 * Send-side errors and progress in bytes and percent.
 */
namespace QuickBooksAdapter {
    interface ISendProgress {
        void OnError(int code, string message);
        void OnProgress(long bytes, int percent);
    }
}
