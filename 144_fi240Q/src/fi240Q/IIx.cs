/*
 * Doubly linked list of ph nodes that IIZ uses for its ordered queue. In each node, i points
 * toward the head and W toward the tail, F holds the payload, and P holds a key that IIZ sets.
 * mHead and mTail are both null when the list is empty. Callers keep ph references and pass them
 * back to insert next to, remove or trim at a node.
 */
namespace fi240Q
{
    /// <summary>
    /// Sortable queue
    /// </summary>
    internal sealed class IIx
    {
        internal sealed class ph
        {
            public ph i = null;

            public ph W = null;

            public object F = null;

            /// <summary>
            /// Sort key: IIZ stores a long here and compares it when inserting.
            /// </summary>
            public object P = null;

            public ph(object obj)
            {
                this.F = obj;
            }
        }

        private ph mHead = null;

        private ph mTail = null;

        /// <summary>
        /// Get head node.
        /// </summary>
        public ph I()
        {
            ph result = this.mHead;
            return result;
        }

        /// <summary>
        /// Get tail node.
        /// </summary>
        public ph r()
        {
            ph result = this.mTail;
            return result;
        }

        /// <summary>
        /// is empty?
        /// </summary>
        public bool j()
        {
            bool result = this.mHead == null;
            return result;
        }

        /// <summary>
        /// Add to tail.
        /// </summary>
        public ph C(object obj)
        {
            ph result;
            bool flag = this.mTail == null;
            if (!flag)
            {
                // In a non-empty list, this delegates to j after the current tail.
                result = this.j(this.mTail, obj);
            }
            else
            {
                this.mHead = new ph(obj);
                this.mTail = this.mHead;
                result = this.mHead;
            }

            return result;
        }

        /// <summary>
        /// Add before a node.
        /// </summary>
        public ph e(ph node, object obj)
        {
            ph ph = new ph(obj);
            // Needs a non-empty list, and node must be a member; IIZ calls C instead when the list
            // is empty. At the head, the new node becomes the head; elsewhere it is linked between
            // node and its predecessor.
            bool flag = node != this.mHead;
            ph result;
            if (!flag)
            {
                // With one node, head and tail are the same object, so both branches give the same
                // links.
                flag = !(this.mHead == this.mTail);
                if (!flag)
                {
                    this.mHead = ph;
                    this.mHead.W = this.mTail;
                    this.mTail.i = this.mHead;
                }
                else
                {
                    this.mHead.i = ph;
                    ph.W = this.mHead;
                    this.mHead = ph;
                }
            }
            else
            {
                ph i = node.i;
                ph.W = node;
                node.i = ph;
                i.W = ph;
                ph.i = i;
            }

            result = ph;
            return result;
        }

        /// <summary>
        /// Add after a node.
        /// </summary>
        public ph j(ph node, object obj)
        {
            ph ph = new ph(obj);
            bool flag = node == this.mTail;
            ph result;
            if (!flag)
            {
                // Middle insertion: the new node goes between node and its successor W.
                ph W = node.W;
                node.W = ph;
                ph.i = node;
                ph.W = W;
                W.i = ph;
            }
            else
            {
                flag = !(this.mHead == this.mTail);
                if (!flag)
                {
                    this.mTail = ph;
                    this.mHead.W = this.mTail;
                    this.mTail.i = this.mHead;
                }
                else
                {
                    this.mTail.W = ph;
                    ph.i = this.mTail;
                    this.mTail = ph;
                }
            }

            result = ph;
            return result;
        }

        /// <summary>
        /// Remove a node.
        /// </summary>
        public object L(ph node)
        {
            // node must be in this list, and removing the only node clears both ends. The removed
            // node's links are cleared and its payload returned.
            bool flag = node == this.mHead;
            object f;
            if (!flag)
            {
                flag = node == this.mTail;
                if (!flag)
                {
                    ph i = node.i;
                    ph W = node.W;
                    i.W = W;
                    W.i = i;
                }
                else
                {
                    this.mTail = node.i;
                    flag = this.mTail == null;
                    if (!flag)
                    {
                        this.mTail.W = null;
                    }
                    else
                    {
                        this.mHead = null;
                    }
                }
            }
            else
            {
                this.mHead = this.mHead.W;
                flag = this.mHead == null;
                if (!flag)
                {
                    this.mHead.i = null;
                }
                else
                {
                    this.mTail = null;
                }
            }

            node.i = node.W = null;
            f = node.F;
            return f;
        }

        /// <summary>
        /// Remove nodes before specified node.
        /// </summary>
        public void A(ph node)
        {
            // Stops at node and leaves it as the head; if node is not in the list, every node is
            // removed.
            while (this.mHead != null && 
                this.mHead != node)
            {
                this.L(this.mHead);
            }
        }

        /// <summary>
        /// Move node after specified node.
        /// </summary>
        public void u(ph current, ph after)
        {
            bool flag = this.mHead == current;
            if (flag)
            {
                this.mHead = after.W;
            }

            flag = this.mTail == after;
            if (flag)
            {
                this.mTail = current.i;
            }

            flag = current.i == null;
            if (!flag)
            {
                current.i.W = after.W;
            }

            flag = after.W == null;
            if (!flag)
            {
                after.W.i = current.i;
            }
        }

        /// <summary>
        /// Clear queue.
        /// </summary>
        public void C()
        {
            // Only the end references are dropped. Nodes are not unlinked, so ph references held
            // elsewhere keep their old neighbours.
            this.mHead = null;
            this.mTail = null;
        }

        public CLQ y()
        {
            // Snapshot of the payloads from head to tail; later changes to the list do not affect
            // it.
            CLQ cLQ = new CLQ();
            ph ph = this.mHead;
            while (ph != null)
            {
                cLQ.Add(ph.F);
                ph = ph.W;
            }

            return cLQ;
        }
    }
}
