/*
 * Receives a warning code and a message.
 */
namespace QuickBooksAdapter {
    interface IWarningListener {
        void OnWarning(int code, string message);
    }
}
