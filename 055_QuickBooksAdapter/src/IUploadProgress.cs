/*
 * Upload errors and progress in bytes and percent.
 */
namespace QuickBooksAdapter {
    interface IUploadProgress {
        void OnError(int code, string message);
        void OnProgress(long bytes, int percent);
    }
}
