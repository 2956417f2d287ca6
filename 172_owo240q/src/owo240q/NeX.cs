/*
 * Holds the chunks to download in array order and hands them out one at a time. i() dequeues under
 * syncRoot, so several workers can share one instance without taking the same chunk twice. It
 * returns null once the queue is empty, which is the stop signal for a worker loop.
 */
namespace owo240q
{
    /// <summary>
    /// Thread-safe queue of chunks waiting to be downloaded
    /// </summary>
    internal sealed class NeX
    {
        private System.Collections.Generic.Queue<NBX> queue = new System.Collections.Generic.Queue<NBX>();
        private object syncRoot = new object();

        public NeX(NBX[] chunks)
        {
            int index = 0;
            while (index < chunks.Length)
            {
                this.queue.Enqueue(chunks[index]);
                index++;
            }
        }

        public NBX i()
        {
            object lockObject = default;
            bool locked = false;
            try
            {
                System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref locked);
                bool any = this.queue.Count > 0;
                if (!any)
                {
                    return null;
                }
                NBX chunk = this.queue.Dequeue();
                return chunk;
            }
            finally
            {
                bool skip = !locked;
                if (!skip)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
    }
}
