/*
 * Builds child nodes of the same type under itself, renders its group clause as text through a
 * list formatter, and always reports itself valid.
 */
namespace QbXmlRequests
{
    internal class TreeNode : NodeBase, INode, ITreeItem, INodeFactory, IDescribable, ISerializableNode
    {
        public TreeNode(GroupClause clause, INodeFactory factory, NodeState state) : base(clause, factory, state)
        {
        }

        protected TreeNode(int index, NodeLocator locator, TreeNode parent) : base(index, locator, parent)
        {
            // do nothing
        }

        protected override ChildNode CreateChild(int index, NodeLocator locator)
        {
            // Children are built as TreeNodes linked to this node as parent, so they create their
            // own children the same way.
            ChildNode child = new TreeNode(index, locator, this);
            return child;
        }

        public override string ToText()
        {
            ListFormatter formatter = ListFormatter.c();
            ItemList<QueryElement> items = new ItemList<QueryElement>();
            // The formatter takes a list, so the single clause is wrapped in one.
            items.Add((GroupClause)TB());
            string text = formatter.y(items);
            return text;
        }

        public override bool IsValid()
        {
            // No checks are made here.
            bool valid = true;
            return valid;
        }
    }
}
