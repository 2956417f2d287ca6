/*
 * Keeps a doubly linked chain of Node objects reached through head and tail. Callers keep the Node
 * handles that the insert methods return and pass them back to insert beside, remove, or cut out
 * runs of nodes. The insert and remove paths keep head.previous and tail.next null, and make head
 * and tail both null exactly when the chain is empty. Each node carries an untyped value plus a
 * sortKey that this class never reads. ToList copies the values from head to tail.
 */
namespace DataProvider
{
    internal sealed class LinkedChain
    {
        /// <summary>
        /// A handle for one entry. Its links are rewired only by LinkedChain, and a node passed to
        /// Remove comes back with both links null.
        /// </summary>
        internal sealed class Node
        {
            public LinkedChain.Node previous = null;

            public LinkedChain.Node next = null;

            public object value = null;

            public object sortKey = null;

            public Node(object item)
            {
                this.value = item;
            }
        }
        private LinkedChain.Node head = null;

        private LinkedChain.Node tail = null;

        public LinkedChain.Node GetHead()
        {
            LinkedChain.Node result = this.head;
            return result;
        }

        public LinkedChain.Node GetTail()
        {
            LinkedChain.Node result = this.tail;
            return result;
        }

        public bool IsEmpty()
        {
            bool result = this.head == null;
            return result;
        }

        /// <summary>
        /// On an empty chain the new node becomes both head and tail. Otherwise the work goes to
        /// InsertAfter on the tail, so tail linking is handled in one place.
        /// </summary>
        public LinkedChain.Node Append(object item)
        {
            bool empty = this.tail == null;
            LinkedChain.Node result;
            if (empty)
            {
                this.head = new LinkedChain.Node(item);
                this.tail = this.head;
                result = this.head;
            }
            else
            {
                result = this.InsertAfter(this.tail, item);
            }

            return result;
        }

        /// <summary>
        /// node must belong to this chain. Any node other than the head has a non-null previous,
        /// and the interior branch relies on that.
        /// </summary>
        public LinkedChain.Node InsertBefore(LinkedChain.Node node, object item)
        {
            LinkedChain.Node added = new LinkedChain.Node(item);
            bool check = node == this.head;
            if (check)
            {
                check = (this.head == this.tail);
                if (check)
                {
                    // Single-node case: the old head stays on as tail and the new node takes its
                    // place at the front.
                    this.head = added;
                    this.head.next = this.tail;
                    this.tail.previous = this.head;
                }
                else
                {
                    this.head.previous = added;
                    added.next = this.head;
                    this.head = added;
                }
            }
            else
            {
                // Interior case: four links are rewritten so the order becomes previous, added,
                // node.
                LinkedChain.Node previous = node.previous;
                added.next = node;
                node.previous = added;
                previous.next = added;
                added.previous = previous;
            }

            LinkedChain.Node result = added;
            return result;
        }

        public LinkedChain.Node InsertAfter(LinkedChain.Node node, object item)
        {
            LinkedChain.Node added = new LinkedChain.Node(item);
            bool check = node == this.tail;
            if (check)
            {
                check = (this.head == this.tail);
                if (check)
                {
                    // Single-node case: the old node stays head and the new node becomes tail.
                    this.tail = added;
                    this.head.next = this.tail;
                    this.tail.previous = this.head;
                }
                else
                {
                    this.tail.next = added;
                    added.previous = this.tail;
                    this.tail = added;
                }
            }
            else
            {
                // node is not the tail here, so node.next is non-null.
                LinkedChain.Node next = node.next;
                node.next = added;
                added.previous = node;
                added.next = next;
                next.previous = added;
            }

            LinkedChain.Node result = added;
            return result;
        }

        /// <summary>
        /// Head, tail and interior cases are handled apart so the head and tail references stay
        /// correct. Removing the only node clears both through the head branch. Returns the node's
        /// stored value.
        /// </summary>
        public object Remove(LinkedChain.Node node)
        {
            bool check = node == this.head;
            if (check)
            {
                this.head = this.head.next;
                bool empty = this.head == null;
                if (empty)
                {
                    this.tail = null;
                }
                else
                {
                    this.head.previous = null;
                }
            }
            else
            {
                check = (node == this.tail);
                if (check)
                {
                    this.tail = node.previous;
                    bool empty = this.tail == null;
                    if (empty)
                    {
                        this.head = null;
                    }
                    else
                    {
                        this.tail.next = null;
                    }
                }
                else
                {
                    LinkedChain.Node previous = node.previous;
                    LinkedChain.Node next = node.next;
                    previous.next = next;
                    next.previous = previous;
                }
            }

            // With its links cleared, a removed handle no longer reaches its former neighbours.
            node.previous = null;
            node.next = null;
            object value = node.value;
            return value;
        }

        /// <summary>
        /// Drops nodes from the front until node is the head. If node is not in the chain, this
        /// empties it.
        /// </summary>
        public void RemoveUpTo(LinkedChain.Node node)
        {
            while (this.head != null && this.head != node)
            {
                this.Remove(this.head);
            }
        }

        /// <summary>
        /// Unlinks the run from first to last in one step and expects first to come before or equal
        /// last. Only the outer neighbours are relinked, and the links inside the removed run are
        /// left as they were.
        /// </summary>
        public void Splice(LinkedChain.Node first, LinkedChain.Node last)
        {
            bool check = this.head == first;
            if (check)
            {
                this.head = last.next;
            }

            check = (this.tail == last);
            if (check)
            {
                this.tail = first.previous;
            }

            check = (first.previous != null);
            if (check)
            {
                first.previous.next = last.next;
            }

            check = (last.next != null);
            if (check)
            {
                last.next.previous = first.previous;
            }
        }

        /// <summary>
        /// Drops only the head and tail references; detached nodes keep their links to each other.
        /// </summary>
        public void Clear()
        {
            this.head = null;
            this.tail = null;
        }

        public ItemList ToList()
        {
            ItemList list = new ItemList();
            LinkedChain.Node node = this.head;
            while (node != null)
            {
                list.Add(node.value);
                node = node.next;
            }

            ItemList result = list;
            return result;
        }
    }
}
