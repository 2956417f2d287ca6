namespace fi240Q
{
    /// <summary>
    /// Sortable queue
    /// </summary>
    internal sealed class IIZ
    {
        private IIx mQueue = new IIx();

        /// <summary>
        /// Get head node.
        /// </summary>
        public IIx.ph I()
        {
            IIx.ph ph = this.mQueue.I();
            return ph;
        }

        /// <summary>
        /// Is empty?
        /// </summary>
        public bool r()
        {
            bool flag = this.mQueue.j();
            return flag;
        }

        /// <summary>
        /// Insert after the last node whose value is less than the specific value;
        /// if there is none, place it at the head.
        /// </summary>
        public IIx.ph e(long value, object obj)
        {
            IIx.ph ph = this.mQueue.r();
            // The scan runs from the tail toward the head, so items with equal keys stay in
            // insertion order after the earlier ones. For example, keys 1, 3, 3 with value 3
            // insert after 1.
            while (ph != null)
            {
                long num = (long)ph.P;
                bool flag = num >= value;
                if (!flag)
                {
                    break;
                }

                ph = ph.i;
            }

            IIx.ph result = null;
            bool flag2 = ph == null;
            if (!flag2)
            {
                result = this.mQueue.j(ph, obj);
            }
            else
            {
                // No smaller key was found, so the item goes at the head, or becomes the only node
                // when the queue is empty.
                result = (this.mQueue.j() ? this.mQueue.C(obj) : this.mQueue.e(this.mQueue.I(), obj));
            }

            result.P = value;
            IIx.ph result2 = result;
            return result2;
        }

        /// <summary>
        /// Remove a node.
        /// </summary>
        public object r(IIx.ph node)
        {
            object result = this.mQueue.L(node);
            return result;
        }

        /// <summary>
        /// Remove all nodes before specified node
        /// </summary>
        public void p(IIx.ph node)
        {
            this.mQueue.A(node);
        }

        /// <summary>
        /// Move node to after specified node.
        /// </summary>
        public void j(IIx.ph curr, IIx.ph x)
        {
            this.mQueue.u(curr, x);
        }

        /// <summary>
        /// Clear queue.
        /// </summary>
        public void j()
        {
            this.mQueue.C();
        }

        /// <summary>
        /// Get all objects in queue.
        /// </summary>
        public CLQ C()
        {
            CLQ result = this.mQueue.y();
            return result;
        }
    }
}
