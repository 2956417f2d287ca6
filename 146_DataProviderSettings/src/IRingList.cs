/*
 * Pushes, removes and pops node lists, with a count and clear.
 */
namespace DataProviderSettings {
    internal interface IRingList {
        void Push(INodeList list);
        void Remove(INodeList list);
        INodeList Pop();
        int GetCount();
        void Clear();
    }
}
