/*
 * Layout tree node whose children are further nodes of the same class, each linked back to its
 * parent, and which turns itself into text through a formatter.
 */
namespace App.Files
{
    internal class LayoutNode : NodeBase, ITreeNode, IDescribable, INodeScope, ISerializableNode, ILayoutItem
    {
        public LayoutNode(LayoutSource source, INodeScope scope, LayoutOptions options)
            : base((LayoutToken)(source), scope, options)
        {
        }
        protected LayoutNode(int index, LayoutContext context, LayoutNode parent)
            : base(index, context, (ITreeNode)(parent))
        {
        }
        protected override ILayoutChild CreateChild(int index, LayoutContext context)
        {
            // Passing this makes the current node the child's parent.
            ILayoutChild child = new LayoutNode(index, context, this);
            return child;
        }
        public override string Serialize()
        {
            LayoutFormatter formatter = LayoutFormatter.T();
            ItemList<LayoutToken> items = new ItemList<LayoutToken>();
            // The list holds exactly one token, the one from eV.
            items.Add(eV());
            string text = formatter.VN(items);
            return text;
        }
        public override bool IsActive()
        {
            // No condition is checked, so every node reports active.
            bool active = true;
            return active;
        }
    }
}
