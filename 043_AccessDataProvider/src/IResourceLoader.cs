/*
 * Stores, fetches, removes and clears resource entries by name.
 */
namespace AccessDataProvider {
    internal interface IResourceLoader {
        void Add(string name, ResourceEntry entry);
        ResourceEntry Get(string name);
        void Remove(string name);
        void Clear();
    }
}
