/*
 * Bulk-copy-in packet whose table name goes in as the SQL text. eU hands out queued rows one at a
 * time and returns null once the queue is empty.
 */
using System.Collections.Generic;

namespace frp240r
{
    sealed class YTK : YTY
    {
        private readonly Queue<string> queue;

        public YTK(bool isheader, bool includeResponse, string table, Queue<string> q, OGV connection, OlF context) : base(YTX.BULKCOPY_IN, isheader, includeResponse, table, connection, context, 0, "")
        {
            queue = q;
        }

        public string eU()
        {
            var ret = queue.Count > 0 ? queue.Dequeue() : null;
            return ret;
        }

        public override string ToString()
        {
            var ret = "Bulk Copy From";
            return ret;
        }
    }
}
