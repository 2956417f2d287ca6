/*
 * Percent progress, with overloads that add a message and then data.
 */
namespace QuickBooksAdapter {
    interface IProgressCallback {
        void OnProgress(int percent);
        void OnProgress(int percent, string message);
        void OnProgress(int percent, string message, byte[] data);
    }
}
