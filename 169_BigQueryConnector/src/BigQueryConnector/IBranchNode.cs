/*
 * Extends the node interfaces with children that can be inserted, tested for and read back.
 */
namespace BigQueryConnector
{
    internal interface IBranchNode : ILeafNode, IElementNode, IObjectHolder, INode
    {
        void Insert(INodeSequence children, int index, bool replace);
        bool HasChildren();
        bool IsExpanded();
        INodeSequence GetChildren();
    }
}
