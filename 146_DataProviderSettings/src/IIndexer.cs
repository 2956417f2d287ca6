/*
 * Current-index cursor over a counted range, with membership, first, last and empty checks.
 */
namespace DataProviderSettings {
    internal interface IIndexer {
        bool Contains(int index);
        int GetCount();
        void SetIndex(int index);
        int GetIndex();
        bool IsFirst();
        bool IsLast();
        bool IsEmpty();
    }
}
