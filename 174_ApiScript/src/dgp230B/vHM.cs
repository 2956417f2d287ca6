/*
 * Base for byte buffers that a writer fills with NB and a reader drains with gT, with both sides
 * guarded by the monitor on x. y chooses the buffer class: type 0 gives vHH, and any other type
 * gives vRu bound to the streamer. Waiting and waking go through q and p, which call Monitor.Wait
 * and Monitor.PulseAll and so must be called while x is held.
 */
using System.Threading;

namespace dgp230B
{
    internal abstract class vHM
    {
        // byte[] unit management

        // Last byte index read from the buffer.
        protected internal int f;
        // Total byte count received.
        protected internal int G;

        // Stream position.
        protected internal int T;

        protected internal readonly vHN L;

        // Lock and signal object for buffer access.
        protected internal readonly object x = new object();

        public abstract int NB(byte[] p0, int p1, int p2);
        public abstract int gT(byte[] p0);

        public abstract void gA(byte[] p0);

        protected internal vHM(vHN streamer)
        {
            this.G = 0;
            this.f = 0;
            // T starts at -1, one position before the first byte, while f and G start at 0.
            this.T = -1;

            this.L = streamer;
        }

        // True when all buffered bytes have been read.
        public bool k()
        {
            bool lockTaken = false;
            bool value;
            try
            {
                Monitor.Enter(this.x, ref lockTaken);
                // Reading f and G under the lock that writer and reader share gives a consistent
                // pair; on a new buffer 0 == 0, so it reports as fully read.
                value = (this.f == this.G);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(this.x);
            }
            return value;
        }

        public void E(int val)
        {
            this.T = val;
        }

        public int a()
        {
            int val = this.T;
            return val;
        }

        public void m(int val)
        {
            this.f = val;
        }

        public static vHM y(int type, vHN streamer)
        {
            vHM value;
            if (0 == type)
            {
                value = new vHH();
            }
            else
            {
                value = new vRu(streamer);
            }

            return value;
        }

        #region Static signaling exchanges

        protected internal static void q(object p, int timeout)
        {
            System.Threading.Monitor.Wait(p, timeout);
        }

        protected internal static void p(object p)
        {
            System.Threading.Monitor.PulseAll(p);
        }

        #endregion Static signaling exchanges

        // Milliseconds to wait for more data.
        public static int K = 60000;
    }
}
