/*
 * A tree node that renders itself by serializing its own expression, and whose children are nodes
 * of this same kind.
 */
using System;

namespace App.Keyed
{
    class SerialNode : NodeBase, INode, IElement, ITreeContext, IChildNode, IFormattable
    {
        public SerialNode(IOutputItem item, ITreeContext context, NodeSettings settings)
            : base((IFormatItem)item, context, settings)
        {
        }

        protected SerialNode(int index, NodePosition position, SerialNode parent)
            : base(index, position, parent)
        {
        }

        /// <summary>
        /// Each child is a SerialNode with this node as its parent, so children format the same
        /// way.
        /// </summary>
        protected override ISerialNode CreateChild(int index, NodePosition position)
        {
            ISerialNode child = new SerialNode(index, position, this);
            return child;
        }

        public override string Format()
        {
            Serializer serializer = Serializer.Instance();
            // The expression is placed in a one-item list and serialized by the instance that
            // Serializer.Instance() returns.
            ItemList<IFormatItem> items = new ItemList<IFormatItem>();
            items.Add((IOutputItem)(object)this.GetExpression());
            string text = serializer.Serialize(items);
            return text;
        }

        public override bool AcceptsChildren()
        {
            // This node type accepts children unconditionally.
            bool accepts = true;
            return accepts;
        }
    }
}
