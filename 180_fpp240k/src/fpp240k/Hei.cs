/*
 * Hev request of kind Hey.TM that hands out strings from the caller's queue one at a time. B
 * dequeues the next string, or returns null once the queue is empty. The queue reference is kept,
 * so items the caller adds later are also returned.
 */
using System;
using System.Collections.Generic;

namespace fpp240k
{
    internal sealed class Hei : Hev
    {
        private Queue<String> queue;

        public Hei(bool active, bool sync, string sql, Queue<string> queue, NBq connection, NAL context)
            : base(Hey.TM, active, sync, sql, connection, context, 0, "")
        {
            this.queue = queue;
        }

        public string B()
        {
            return (queue.Count > 0) ? queue.Dequeue() : null;
        }

        public override string ToString()
        {
            return "Bulk Copy From";
        }
    }
}
