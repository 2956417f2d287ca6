/*
 * Doubly linked list of mF nodes, where g points to the previous node and q to the next, with head
 * and tail held on the instance. Nodes can be inserted before or after a given node, removed one
 * at a time, trimmed from the front or unlinked as a range, and their d values read out from head
 * to tail.
 */
namespace owo230N
{
    sealed class NeJ
    {
        public mF odt()
        {
            return head;
        }

        public mF odY()
        {
            return tail;
        }

        public bool ods()
        {
            return head == null;
        }

        public mF K(object data)
        {
            if (tail == null)
            {
                head = new mF(data);
                tail = head;
                return head;
            }

            return Ip(tail, data);
        }

        public mF In(mF node, object data)
        {
            mF created = new mF(data);

            if (node == head)
            {
                // With a single node, head and tail are the same node, so the new head is linked
                // to it from both sides.
                if (head == tail)
                {
                    head = created;
                    head.q = tail;
                    tail.g = head;
                }
                else
                {
                    head.g = created;
                    created.q = head;
                    head = created;
                }
            }
            else
            {
                mF previous = node.g;
                created.q = node;
                node.g = created;
                previous.q = created;
                created.g = previous;
            }

            return created;
        }

        public mF Ip(mF node, object data)
        {
            mF created = new mF(data);

            if (node == tail)
            {
                if (head == tail)
                {
                    tail = created;
                    head.q = tail;
                    tail.g = head;
                }
                else
                {
                    tail.q = created;
                    created.g = tail;
                    tail = created;
                }
            }
            else
            {
                mF next = node.q;
                node.q = created;
                created.g = node;
                created.q = next;
                next.g = created;
            }

            return created;
        }

        /// <summary>
        /// Unlinks node, which must belong to this list, and moves head or tail when it sits at an
        /// end. It then clears the node's links and returns its data. A sole node is both head and
        /// tail, so the head branch empties the list.
        /// </summary>
        public object O(mF node)
        {
            if (node == head)
            {
                head = head.q;
                if (head == null) tail = null;
                else head.g = null;
            }
            else if (node == tail)
            {
                tail = node.g;
                if (tail == null) head = null;
                else tail.q = null;
            }
            else
            {
                mF previous = node.g;
                mF next = node.q;

                previous.q = next;
                next.g = previous;
            }
            
            node.g = node.q = null;
            return node.d;
        }

        /// <summary>
        /// Removes nodes from the front until node becomes head, and node itself stays. If node is
        /// not in the list, every node is removed.
        /// </summary>
        public void B(mF node)
        {
            while (head != null && head != node)
            {
                this.O(head);
            }
        }

        /// <summary>
        /// Detaches the run from first to last by joining the nodes on either side of it, and moves
        /// head or tail past the run when it touches an end; the run's own outer links are left as
        /// they were.
        /// </summary>
        public void Ia(mF first, mF last)
        {
            if (head == first) head = last.q;
            if (tail == last) tail = first.g;
            if (first.g != null) first.g.q = last.q;
            if (last.q != null) last.q.g = first.g;
        }

        public void odk()
        {
            head = null;
            tail = null;
        }

        public wfp odg()
        {
            wfp items = new wfp();
            mF node = head;

            while (node != null)
            {
                items.Add(node.d);
                node = node.q;
            }

            return items;
        }

        private mF head = null;
        private mF tail = null;

        internal sealed class mF
        {
            public mF g = null;
            public mF q = null;
            public object d = null;
            public object o = null;

            public mF(object data)
            {
                this.d = data;
            }
        }
    }
}
