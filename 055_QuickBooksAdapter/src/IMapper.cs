/*
 * Applies an IConverter over its own item type, and can copy itself.
 */
namespace QuickBooksAdapter {
    interface IMapper<T> {
        void Apply<TResult>(IConverter<TResult,T> converter);
        IMapper<T> Copy();
    }
}
