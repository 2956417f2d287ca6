/*
 * Passes result descriptors from the enqueuing thread to the download workers. A lock guards the
 * underlying Queue, and a separate close flag, read without the lock, tells workers to stop. Once
 * closed, workers leave their loop at the next check even if items remain.
 */
using rfo230H;
using System.Collections;
using System.Collections.Generic;


namespace rfo230H
{
    internal sealed class xVo
    {
        private System.Collections.Queue items = new System.Collections.Queue();
        private readonly object sync = new object();
        /// <summary>
        /// volatile so a worker thread sees a close made on another thread without taking the lock.
        /// </summary>
        private volatile bool closed;
        public void k()
        {
            this.closed = true;
        }

        public bool F()
        {
            bool result = this.closed;
            return result;
        }

        public void k(string a)
        {
            object obj = this.sync;
            lock (obj)
            {
                this.items.Enqueue(a);
            }
        }

        /// <summary>
        /// Waits up to a for an item, calling Ec.M on the lock object between checks, and returns
        /// null if the queue is still empty once the deadline has passed.
        /// </summary>
        public string F(long a)
        {
            long deadline = xAL.C() + a;
            object obj = this.sync;
            string result;
            lock (obj)
            {
                while (xAL.C() <= deadline && this.items.Count == 0)
                {
                    try
                    {
                        Ec.M(this.sync, 50, true);
                    }
                    catch (os)
                    {
                    }
                }
                if (this.items.Count == 0)
                {
                    result = null;
                }
                else
                {
                    string text = (string)this.items.Dequeue();
                    result = text;
                }
            }
            return result;
        }
    }
}
