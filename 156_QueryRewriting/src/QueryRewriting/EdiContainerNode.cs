namespace QueryRewriting
{
    /// <summary>
    /// EDINode abstractly defines an interface for hierarchical of nodes that
    /// facilitates recursive XPath-like lookups (called DX-Paths).
    /// </summary>
    internal class EdiContainerNode : EdiNode
    {
        /// <summary>
        /// gets the number of child nodes of this node
        /// </summary>
        /// <returns></returns>
        public override int GetChildCount()
        {
            return childCount;
        }

        /// <summary>
        /// gets the first child of this node or null of no child nodes exist.
        /// </summary>
        /// <returns></returns>
        public override EdiNode GetFirstChild()
        {
            return firstChild;
        }

        /// <summary>
        /// gets the last child node or null of no child nodes exist
        /// </summary>
        /// <returns></returns>
        public override EdiNode GetLastChild()
        {
            return this.lastChild;
        }

        /// <summary>
        /// gets the id type of this node
        /// </summary>
        /// <returns></returns>
        public override int GetNodeType()
        {
            return 0;
        }

        /// <summary>
        /// inserts a node at the end of the child list.
        /// </summary>
        /// <param name="new_child"></param>
        public override void AppendChild(EdiNode new_child)
        {
            new_child.SetParent(this);
            this.InsertAfter(this.lastChild, new_child);
        }

        public override void InsertChild(EdiNode new_child, int index)
        {
            new_child.SetParent(this);
            if (index == 1)
            {
                firstChild = lastChild = new_child;
                childCount = 1;
            }
            else
            {
                this.AppendChild(new_child);
            }
        }

        /// <summary> 
        /// inserts a node after the specified node in the child list.
        /// if the child_node supplied or the lastChild is null, then
        /// the described node is added to the beginning of the
        /// child list.
        /// </summary>
        /// <param name="after"></param>
        /// <param name="new_node"></param>			
        private void InsertAfter(EdiNode after, EdiNode new_node)
        {
            ++childCount;
            if (firstChild == null || lastChild == null || after == null)
            {
                InsertFirst(new_node);
            }
            else
            {
                EdiNode next = after.GetNextSibling();
                after.SetNextSibling(new_node);
                new_node.SetNextSibling(next);

                if (next == null)
                {
                    lastChild = new_node;
                }
            }// end if-else
        }

        /// <summary>
        /// private helper method that manages the insertion of a new element into the bottom of the stack
        /// </summary>
        /// <param name="prev_node"></param>
        private void InsertFirst(EdiNode prev_node)
        {
            EdiNode curr_node = firstChild;

            if (curr_node == null)
            {
                firstChild = lastChild = prev_node;
                prev_node.SetPreviousSibling(null);
                prev_node.SetNextSibling(null);
            }
            else
            {
                prev_node.SetNextSibling(curr_node);
                prev_node.SetPreviousSibling(null);
                curr_node.SetPreviousSibling(prev_node);
                firstChild = prev_node;
            }
        }

        /// <summary>
        /// the first child of this node
        /// </summary>
        private EdiNode firstChild = null;

        /// <summary>
        /// the last child of this node
        /// </summary>
        private EdiNode lastChild = null;

        private int childCount = 0;

    }//end EDINode

}
