/*
 * Message and warning callbacks. OnMessage is overloaded with and without a detail string.
 */
namespace QuickBooksAdapter {
    interface IMessageCallback {
        void OnMessage(int code, string message);
        void OnWarning(int code, string message);
        void OnMessage(int code, string message, string detail);
    }
}
