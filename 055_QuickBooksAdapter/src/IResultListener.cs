/*
 * Receives untyped values and FzC events.
 */
namespace QuickBooksAdapter {
    interface IResultListener {
        void OnValue(object value);
        void OnEvent(FzC eventData);
    }
}
