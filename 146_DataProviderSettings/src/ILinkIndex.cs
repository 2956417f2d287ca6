/*
 * Holds an index and a list of tree nodes to which nodes are added.
 */
namespace DataProviderSettings {
    internal interface ILinkIndex {
        int GetIndex();
        void SetIndex(int index);
        void Add(ITreeNode node);
        RowList<ITreeNode> GetNodes();
    }
}
