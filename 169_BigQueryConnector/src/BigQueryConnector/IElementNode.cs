/*
 * Describes a node in a markup document tree: its name, namespace and prefix, its parent and
 * ancestors, which kind of node it is, and the line and position it is tied to. It also sorts,
 * matches, selects, visits and edits children through comparer and visitor objects, and can detach
 * itself from the tree.
 */
namespace BigQueryConnector
{
    internal interface IElementNode : IObjectHolder
    {
        string GetName();
        IElementNode GetParent();
        void Replace(ILeafNode oldNode, ILeafNode newNode);
        ItemList<ILeafNode> GetLeaves();
        bool IsRoot();
        bool IsElement();
        bool IsAttribute();
        bool IsComment();
        bool IsText();
        bool IsDocument();
        bool IsProcessingInstruction();
        bool IsNamespace();
        bool IsDeclaration();
        void Accept(rso visitor);
        string GetNamespace();
        string GetPrefix();
        int GetLineNumber();
        void SetLineNumber(int lineNumber);
        int GetLinePosition();
        void SetLinePosition(int linePosition);
        ColumnRecord GetRecord(int line, int position);
        void Sort(rsz comparer);
        INode SelectFirst(INodeSequence nodes);
        INode SelectLast(INodeSequence nodes);
        IElementNode[] GetAncestors();
        bool Matches(IElementNode other, rsz comparer);
        void AppendChild(INode child);
        INode GetFirstChild();
        void Detach();
    }
}
