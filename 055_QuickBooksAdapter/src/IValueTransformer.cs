/*
 * Transforms an untyped value, given an EpB context.
 */
namespace QuickBooksAdapter {
    interface IValueTransformer {
        object Transform(object value, EpB context);
    }
}
