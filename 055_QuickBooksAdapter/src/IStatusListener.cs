/*
 * Receives a status code and a message.
 */
namespace QuickBooksAdapter {
    interface IStatusListener {
        void OnStatus(int code, string message);
    }
}
