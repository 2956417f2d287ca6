/*
 * Represents a tree node holding text, a layout list, a parent link and a StringSet of children,
 * plus an out-of-order flag. AddChild may raise that flag as children arrive, and only
 * SetOutOfOrder changes it otherwise. Reset detaches the node but leaves its text, layout and flag
 * in place.
 */
using System;

namespace QuickBooksAdapter
{
    internal sealed class TreeNode
    {
        //Instance fields
        private string text = "";
        private LineItemList layout  = new LineItemList();
        private TreeNode parent = null;
        private StringSet<TreeNode> children = new StringSet<TreeNode>();
        /// <summary>
        /// Sticky: once true, AddChild skips its check, so only SetOutOfOrder(false) can clear it.
        /// </summary>
        private bool outOfOrder = false;

        public TreeNode()
        {
        }

        public string GetText()
        {
            string result = this.text;
            return result;
        }

        public void SetText(string value)
        {
            this.text = value;
        }

        public TreeNode GetParent()
        {
            TreeNode result = parent;
            return result;
        }

        public void SetParent(TreeNode value)
        {
            this.parent = value;
        }

        public StringSet<TreeNode> GetChildren()
        {
            StringSet<TreeNode> result = children;
            return result;
        }

        public void AddChild(TreeNode child)
        {
            int count;
            // Nodes without a parent are never flagged here.
            bool inOrder = (parent == null || outOfOrder == true);
            if (inOrder == false)
            {
                count = GetChildren().l();
                // With a positive count, a child whose text differs from that of the node at count
                // - 1 flags this node; the child is added either way.
                inOrder = (count <= 0 || GetChildren().O(count - 1).GetText().Equals(child.GetText()) == true);
                if (inOrder == false)
                {
                    this.SetOutOfOrder(true);
                }
            }
            this.children.Add(child);
        }

        public LineItemList GetLayout()
        {
            LineItemList result = layout;
            return result;
        }

        public void SetOutOfOrder(bool value)
        {
            outOfOrder = value;
        }

        public bool IsOutOfOrder()
        {
            bool result = outOfOrder;
            return result;
        }

        /// <summary>
        /// Text, layout and the flag survive, so a reused node may still report out of order.
        /// </summary>
        public void Reset()
        {
            parent = null;
            this.children.Clear();
        }
    }
}
