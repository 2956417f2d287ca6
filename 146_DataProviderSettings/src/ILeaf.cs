/*
 * Base value holder of the node model: value, key and item setters, emptiness, ordering against
 * another leaf, a version and a null rank.
 */
namespace DataProviderSettings {
    internal interface ILeaf {
        object GetValue();
        void SetKey(object key);
        void SetItem(object item);
        bool IsEmpty();
        int CompareTo(ILeaf other);
        int GetCurrentVersion();
        int GetNullRank();
    }
}
