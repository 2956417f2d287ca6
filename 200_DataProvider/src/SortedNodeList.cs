/*
 * Keeps items in ascending order of a long key on top of LinkedChain. It returns the node of each
 * inserted item so callers can later remove it directly, drop everything before it, or cut out a
 * run. A new item whose key equals existing keys goes before them.
 */
namespace DataProvider
{
    internal sealed class SortedNodeList
    {
        private LinkedChain chain = new LinkedChain();

        public LinkedChain.Node GetFirstNode()
        {
            return this.chain.GetHead();
        }

        public bool IsEmpty()
        {
            bool result = this.chain.IsEmpty();
            return result;
        }

        /// <summary>
        /// Scans back from the tail to the last node with a smaller key, so keys arriving in
        /// increasing order stop the scan at once. Example: with keys 3, 5 and 7, a new 5 stops at
        /// 3 and goes between 3 and 5.
        /// </summary>
        public LinkedChain.Node InsertSorted(long key, object item)
        {
            LinkedChain.Node node = this.chain.GetTail();
            while (node != null && (long)node.sortKey >= key)
            {
                node = node.previous;
            }

            LinkedChain.Node added = null;
            bool atFront = node == null;
            if (atFront)
            {
                // No smaller key was found, so the item becomes the new head.
                added = (this.chain.IsEmpty() ? this.chain.Append(item) : this.chain.InsertBefore(this.chain.GetHead(), item));
            }
            else
            {
                added = this.chain.InsertAfter(node, item);
            }

            added.sortKey = key;
            LinkedChain.Node result = added;
            return result;
        }

        public object RemoveNode(LinkedChain.Node node)
        {
            object result = this.chain.Remove(node);
            return result;
        }

        public void RemoveNodesUpTo(LinkedChain.Node node)
        {
            this.chain.RemoveUpTo(node);
        }

        public void ReplaceNode(LinkedChain.Node first, LinkedChain.Node last)
        {
            this.chain.Splice(first, last);
        }

        public void Clear()
        {
            this.chain.Clear();
        }

        public ItemList ToList()
        {
            ItemList result = this.chain.ToList();
            return result;
        }
    }
}
