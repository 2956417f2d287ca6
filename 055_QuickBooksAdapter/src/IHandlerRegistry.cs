/*
 * Named registry of IReleasable handlers with register, lookup, remove and clear.
 */
namespace QuickBooksAdapter {
    interface IHandlerRegistry {
        void Register(string name, IReleasable handler);
        IReleasable Get(string name);
        void Remove(string name);
        void Clear();
    }
}
