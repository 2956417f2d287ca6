/*
 * Receive-side errors and progress in bytes and percent. It has the same shape as ISendProgress,
 * ITransferProgress and IUploadProgress.
 */
namespace QuickBooksAdapter {
    interface IReceiveProgress {
        void OnError(int code, string message);
        void OnProgress(long bytes, int percent);
    }
}
