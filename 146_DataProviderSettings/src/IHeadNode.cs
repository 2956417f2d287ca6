/*
 * A node that loads a count of leaves from a node list, optionally appending, and reports loaded
 * and exhausted states.
 */
namespace DataProviderSettings {
    internal interface IHeadNode : INode, IParentNode, ISortable, ILeaf {
        void Load(INodeList list, int count, bool append);
        bool IsLoaded();
        bool IsExhausted();
        INodeList GetList();
    }
}
