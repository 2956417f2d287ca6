/*
 * Compares two untyped values under a FilterOperator.
 */
namespace QuickBooksAdapter {
    interface IValueComparer {
        bool Compare(object left, object right, FilterOperator op);
    }
}
