/*
 * Named registry of resources with get, remove and clear.
 */
namespace DataProviderSettings {
    internal interface IResourceRegistry {
        void Register(string name, IResource sess);
        IResource Get(string name);
        void Remove(string name);
        void Clear();
    }
}
