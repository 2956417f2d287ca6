/*
 * Supplies one untyped value.
 */
namespace QuickBooksAdapter {
    interface IValueSource {
        object GetValue();
    }
}
