/*
 * Receives an error as an integer code and a message.
 */
namespace QuickBooksAdapter {
    interface IErrorCallback {
        void OnError(int code, string message);
    }
}
