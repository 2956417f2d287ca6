/*
 * Compares one visitable item against a context held by the comparer, since Compare takes one
 * argument.
 */
namespace AccessDataProvider {
    internal interface IComparer2<TItem> where TItem : IVisitable {
        int Compare(TItem item);
    }
}
