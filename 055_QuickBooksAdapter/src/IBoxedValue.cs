/*
 * Exposes an untyped value through GetValue, alongside a HasValue flag.
 */
namespace QuickBooksAdapter {
    interface IBoxedValue {
        object GetValue();
        bool HasValue();
    }
}
