/*
 * Scans items, accepts a mapper and exposes an inner scanner.
 */
namespace DataProviderSettings {
    internal interface IScanner<TItem> {
        void Accept<TResult>(IMapper<TResult, TItem> mapper);
        IScanner<TItem> GetInner();
    }
}
