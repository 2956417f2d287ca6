/*
 * Holds a value, and tests a value or a list of values against it.
 */
namespace QuickBooksAdapter {
    interface IValueHolder {
        void SetHeld(object value);
        bool IsHolding(object value);
        bool IsHolding(JsonFragmentList<object> values);
    }
}
