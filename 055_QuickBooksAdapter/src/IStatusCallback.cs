/*
 * Status callback, overloaded with and without a message.
 */
namespace QuickBooksAdapter {
    interface IStatusCallback {
        void OnStatus(int code, string message);
        void OnStatus(int code);
    }
}
