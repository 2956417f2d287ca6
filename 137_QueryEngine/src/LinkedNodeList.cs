/*
 * A doubly linked list of untyped values with head and tail references. ChunkBuffer builds its
 * queue on it, and SortedNodeList its ordered list. Callers keep the nodes they are handed and
 * pass them back to insert next to, remove or unlink, so every node passed in must belong to this
 * list.
 */
namespace QueryEngine
{
    internal sealed class LinkedNodeList
    {
        public LinkedNodeList.ListNode GetHead()
        {
            LinkedNodeList.ListNode node = this.head;
            return node;
        }
        public LinkedNodeList.ListNode GetTail()
        {
            LinkedNodeList.ListNode node = tail;
            return node;
        }
        public bool IsEmpty()
        {
            bool empty = this.head == null;
            return empty;
        }
        /// <summary>
        /// Appends at the tail. An empty list gets one node that is both head and tail; otherwise
        /// InsertBefore on the tail links the new node after it.
        /// </summary>
        public LinkedNodeList.ListNode AddFirst(object value)
        {
            if (tail == null) { this.head = new LinkedNodeList.ListNode(value); tail = this.head; return this.head; } else { return InsertBefore(tail, value); }
        }
        /// <summary>
        /// Places the new node in front of target, and the new node becomes the head when target is
        /// the head.
        /// </summary>
        public LinkedNodeList.ListNode InsertAfter(LinkedNodeList.ListNode target, object value)
        {
            LinkedNodeList.ListNode node = new LinkedNodeList.ListNode(value);
            if (target == this.head) { if (this.head == tail) { this.head = node; this.head.Next = tail; tail.Previous = this.head; } else { this.head.Previous = node; node.Next = this.head; this.head = node; } } else { LinkedNodeList.ListNode previous = target.Previous;
                node.Next = target;
                target.Previous = node;
                previous.Next = node;
                node.Previous = previous;
            }
            return node;
        }
        /// <summary>
        /// Places the new node behind target, and the new node becomes the tail when target is the
        /// tail.
        /// </summary>
        public LinkedNodeList.ListNode InsertBefore(LinkedNodeList.ListNode target, object value)
        {
            LinkedNodeList.ListNode node = new LinkedNodeList.ListNode(value);
            if (target == tail) { if (this.head == tail) { tail = node; this.head.Next = tail; tail.Previous = this.head; } else { tail.Next = node; node.Previous = tail; tail = node; } } else { LinkedNodeList.ListNode next = target.Next;
                target.Next = node;
                node.Previous = target;
                node.Next = next;
                next.Previous = node;
            }
            return node;
        }
        /// <summary>
        /// Relinks the neighbours and moves head or tail when the node sat at an end. The node's
        /// own links are then cleared before its value is returned.
        /// </summary>
        public object Remove(LinkedNodeList.ListNode node)
        {
            LinkedNodeList.ListNode previous, next;
            object value;
            if (node == this.head) { this.head = this.head.Next; if (this.head == null) { tail = null; } else { this.head.Previous = null; } } else {
                if (node == tail) { tail = node.Previous; if (tail == null) { this.head = null; } else { tail.Next = null; } } else {
                    previous = node.Previous;
                    next = node.Next;
                    previous.Next = next;
                    next.Previous = previous;
                }
            }
            node.Previous = node.Next = null;
            value = node.Value;
            return value;
        }
        /// <summary>
        /// Removes nodes from the head up to node, but not node itself. A null node, or one not in
        /// the list, empties the whole list.
        /// </summary>
        public void RemoveUntil(LinkedNodeList.ListNode node)
        {
            while (this.head != null && this.head != node) { Remove(this.head); }
        }
        public void Unlink(LinkedNodeList.ListNode first, LinkedNodeList.ListNode last)
        {
            // Cuts the run from first to last out in one step. The run's outer links are left
            // pointing into the list.
            if (this.head == first){this.head = last.Next;}if (tail == last){tail = first.Previous;}if (first.Previous != null){first.Previous.Next = last.Next;}if (last.Next != null){last.Next.Previous = first.Previous;}
        }
        public void Clear()
        {
            // Only the end references are dropped, so nodes still held elsewhere keep their links.
            this.head = null;
            tail = null;
        }
        public ExtensionList ToList()
        {
            ExtensionList list = new ExtensionList();
            for (LinkedNodeList.ListNode node = this.head; node != null; node = node.Next) { list.Add(node.Value); }
            return list;
        }
        private   LinkedNodeList.ListNode head = null;
        private   LinkedNodeList.ListNode tail = null;
        public LinkedNodeList() { }

        internal sealed class ListNode
        {

            // Public Class Variable
            public   ListNode Previous    = null;
            public   ListNode Next   = null;
            public   object Value      = null;
            /// <summary>
            /// Holds the boxed long key that SortedNodeList orders by.
            /// </summary>
            public   object SortKey = null;

            public ListNode(object value) { Value = value; }
        }
    }
}
