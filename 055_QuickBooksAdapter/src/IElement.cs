/*
 * Value element with get, set and initial-set operations, an emptiness test, ordering through
 * CompareTo, and depth and order numbers.
 */
namespace QuickBooksAdapter {
    interface IElement {
        object ToValue();
        void SetValue(object value);
        void InitValue(object value);
        bool IsEmpty();
        int CompareTo(IElement other);
        int GetDepth();
        int GetOrder();
    }
}
