/*
 * A doubly linked list whose nodes are handed to callers and later passed back as positions.
 * Keeping both head and tail makes either end reachable in constant time. AddLast, InsertBefore
 * and InsertAfter splice new nodes in, while Remove and Unlink detach them. SortedNodeList builds
 * its ordering on the Key slot that each Node carries. Methods that take a node expect one that is
 * currently in this list.
 */
namespace reo230i
{
    sealed class LinkedNodeList
    {
        private LinkedNodeList.Node head = null;
        private LinkedNodeList.Node tail = null;

        public Node First()
        {
            Node node = head;
            return node;
        }

        public Node Last()
        {
            Node node = tail;
            return node;
        }

        public bool IsEmpty()
        {
            bool empty = (head == null);
            return empty;
        }

        public Node AddLast(object value)
        {
            Node added;
            // An empty list has a null tail, so the first node becomes both head and tail.
            if (tail == null)
            {
                head = new Node(value);
                tail = head;
                added = head;
            }
            else
            {
                added = InsertAfter(tail, value);
            }
            return added;
        }

        /// <summary>
        /// Places the new node directly ahead of node, and the new node becomes head when node was
        /// the head.
        /// </summary>
        public Node InsertBefore(Node node, object value)
        {
            Node added = new Node(value);
            if (node == head)
            {
                // In a one-node list, the old node stays as tail and the new head links forward to
                // it.
                if (head == tail)
                {
                    head = added;
                    head.Next = tail;
                    tail.Previous = head;
                }
                else
                {
                    head.Previous = added;
                    added.Next = head;
                    head = added;
                }
            }
            else
            {
                // Here node has a Previous, so the new node is spliced in between that neighbour
                // and node.
                Node previous = node.Previous;
                added.Next = node;
                node.Previous = added;
                previous.Next = added;
                added.Previous = previous;
            }
            Node result = added;
            return result;
        }

        public Node InsertAfter(Node node, object value)
        {
            Node added = new Node(value);
            // When node is the tail, the new node becomes tail. In a one-node list, head stays the
            // old node and links forward to the new one.
            if (node == tail)
            {
                if (head == tail)
                {
                    tail = added;
                    head.Next = tail;
                    tail.Previous = head;
                }
                else
                {
                    tail.Next = added;
                    added.Previous = tail;
                    tail = added;
                }
            }
            else
            {
                // node is not the tail, so next is non-null and must be linked back to the new
                // node.
                Node next = node.Next;
                node.Next = added;
                added.Previous = node;
                added.Next = next;
                next.Previous = added;
            }
            Node result = added;
            return result;
        }

        public object Remove(Node node)
        {
            // Removing the head of a one-node list leaves head null, so tail is cleared as well.
            if (node == head)
            {
                head = head.Next;
                if (head == null)
                {
                    tail = null;
                }
                else
                {
                    head.Previous = null;
                }
            }
            else if (node == tail)
            {
                tail = node.Previous;
                if (tail == null)
                {
                    head = null;
                }
                else
                {
                    tail.Next = null;
                }
            }
            else
            {
                Node previous = node.Previous;
                Node next = node.Next;
                previous.Next = next;
                next.Previous = previous;
            }
            // The detached node loses its links so it no longer points into the list, and its
            // Value is returned.
            node.Previous = node.Next = null;
            object value = node.Value;
            return value;
        }

        /// <summary>
        /// Drops nodes from the front until node is at the head, and node itself stays. If node is
        /// not in the list, every node is removed.
        /// </summary>
        public void RemoveUntil(Node node)
        {
            while (head != null && head != node)
            {
                Remove(head);
            }
        }

        /// <summary>
        /// Splices out the run from first through last in one step by relinking the run's outer
        /// neighbours. The run's own outer links keep their old values, and last must be reachable
        /// from first by Next.
        /// </summary>
        public void Unlink(Node first, Node last)
        {
            if (head == first)
            {
                head = last.Next;
            }
            if (tail == last)
            {
                tail = first.Previous;
            }
            if (first.Previous != null)
            {
                first.Previous.Next = last.Next;
            }
            if (last.Next != null)
            {
                last.Next.Previous = first.Previous;
            }
        }

        /// <summary>
        /// Only the ends are dropped; the nodes keep their links to each other.
        /// </summary>
        public void Clear()
        {
            head = null;
            tail = null;
        }

        /// <summary>
        /// Copies the values from head to tail into a new GFm, in list order.
        /// </summary>
        public GFm ToList()
        {
            GFm list = new GFm();
            for (Node node = head; node != null; node = node.Next)
            {
                list.Add(node.Value);
            }
            GFm result = list;
            return result;
        }

        internal sealed class Node
        {
            public Node Previous = null;
            public Node Next = null;
            public object Value = null;
            /// <summary>
            /// Key is set only by SortedNodeList.Insert and stays null for nodes added any other
            /// way.
            /// </summary>
            public object Key = null;

            public Node(object value)
            {
                Value = value;
            }
        }
    }
}
