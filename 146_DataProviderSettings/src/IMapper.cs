/*
 * Maps an item read through a scanner to a result; it is the argument of IScanner.Accept.
 */
namespace DataProviderSettings {
    internal interface IMapper<TResult, TItem> {
        TResult Map(IScanner<TItem> scanner, TItem item);
    }
}
