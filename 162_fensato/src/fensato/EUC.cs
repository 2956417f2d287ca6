/*
 * Collects one response frame that arrives in pieces and lets a reader consume it with blocking
 * reads. EUd calls w to size the buffer and then V for each chunk, while a reader calls Jy. Jy
 * waits on the shared lock until the bytes it needs have arrived, the deadline passes or the
 * connection i stops reporting true from qz. The mark, reset and skip methods move only the read
 * position and never touch received bytes.
 */
using evdefen.tds;

namespace fensato
{
    internal class EUC : EJW
    {
        /// <summary>
        /// response data buffer
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// number of bytes received
        /// </summary>
        private int received;
        /// <summary>
        /// read position
        /// </summary>
        private int position;
        /// <summary>
        /// mark
        /// </summary>
        private int mark;
        /// <summary>
        /// Read Timeout
        /// </summary>
        private int timeoutSeconds;
        /// <summary>
        /// Connection whose qz result keeps Jy waiting; once it returns false, Jy stops waiting and
        /// either fails or returns -1.
        /// </summary>
        protected internal readonly EJz i;

        private object syncRoot = new object();

        public EUC(int timeoutSeconds, EJz connection)
        {
            this.timeoutSeconds = timeoutSeconds;
            this.i = connection;
        }
        /// <summary>
        /// Must run before V. It allocates a buffer of exactly size bytes and clears the counters,
        /// and sets mark to -1 so nothing is marked.
        /// </summary>
        public void w(int size)
        {
            this.buffer = new byte[size];
            this.received = 0;
            this.position = 0;
            this.mark = -1;
        }
        public bool V(byte[] data, int offset, int count)
        {
            bool result;
            lock (this.syncRoot)
            {
                EOT.L(data, offset, this.buffer, this.received, count);
                this.received += count;
                // PP.BJ is called on the same lock that Jy waits on, after received has grown, so
                // a waiting reader can see the new count.
                PP.BJ(this.syncRoot);
            }
            result = true;
            return result;
        }
        public override void qq()
        {
            this.mark = this.position;
        }
        public override void qx()
        {
            this.position = this.mark;
        }
        public override void ys(int newPosition)
        {
            this.position = newPosition;
        }
        /// <summary>
        /// Counts against the full buffer length rather than received, so bytes still in transit
        /// count as left.
        /// </summary>
        public override int qv()
        {
            int left = this.buffer.Length - this.position;
            return left;
        }
        public override bool qk()
        {
            bool hasMore = this.qv() > 0;
            return hasMore;
        }
        public override void yG(int count)
        {
            this.position += count;
        }
        public override int Jy(byte[] target, int offset, int count)
        {
            int end = this.position + count;
            long deadline = EOT.S() + (long)(1000 * this.timeoutSeconds);
            lock (this.syncRoot)
            {
                // A timeout of zero disables the deadline, so the wait ends only when enough data
                // arrives or the connection drops.
                while (end > this.received && (this.timeoutSeconds == 0 || deadline > EOT.S()) && this.i.qz())
                {
                    PP.sx(this.syncRoot, 200);
                }
            }
            if (end > this.received)
            {
                if (this.i.qz())
                {
                    throw new System.IO.IOException("The operation timed out.");
                }
                // The connection is gone and only part of the frame arrived: -1 tells the caller
                // the read is incomplete instead of throwing.
                if (this.received > 0)
                {
                    return -1;
                }
                throw new System.IO.IOException(EUU.K("No response received from the server.", new object[0]));
            }

            lock (this.syncRoot)
            {
                EOT.L(this.buffer, this.position, target, offset, count);
                this.position += count;
            }
            return count;
        }
    }
}
