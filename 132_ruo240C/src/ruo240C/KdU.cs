/*
 * Collects packets arriving from the connection and hands them to readers one at a time. Raw bytes
 * enter through wQ and go to the Kdm assembler or to a forwarder. Complete packets come back
 * through uQ into a queue guarded by syncRoot, and x waits for one with a timeout. The wh, wZ, uh
 * and uZ methods pass through to tracer while it is set.
 */
using System;

namespace ruo240C
{
    internal sealed class KdU : Kdt, KdO, Kda
    {
        public KdU(int packetSize, int timeoutSeconds, int queueLimit, KCt connection)
        {
            this.packetSize = packetSize;
            this.privateQueryTimeout = timeoutSeconds * 1000;
            maxQueued = queueLimit;
            socket = connection;
            // Builds the assembler and queue here, so the stream can be used straight after
            // construction.
            r();
        }

        public void D(KdE queryHandler, long id)
        {
            handler = queryHandler;
            attentionId = id;
        }

        public void f(KWF target)
        {
            forwarder = target;
            target.uF(assembler);
            // Clearing tracer turns the trace pass-through methods into no-ops.
            tracer = null;
        }

        public void n(int size)
        {
            // The new size takes effect only when r() next builds an assembler.
            packetSize = size;
        }

        public void r()
        {
            this.assembler = new Kdm(this, this.packetSize);
            this.queue = new SimpleQueue<KWH>();
        }

        public void S()
        {
            queue = new SimpleQueue<KWH>();
        }

        public KWH x()
        {
            lock (this.syncRoot)
            {
                var currentTime = KtU.I();
                if (this.privateQueryTimeout == 0)
                {
                    // A timeout of zero means waiting without limit.
                    this.privateQueryTimeout = int.MaxValue;
                }
                var deadline = currentTime + this.privateQueryTimeout;
                // Waits through UK.KJ with 20 while the queue is empty, the deadline has not
                // passed and socket.@as() holds; the timeout is in milliseconds, so 30 seconds
                // becomes 30000.
                while (this.queue.v() <= 0 && currentTime < deadline && socket.@as())
                {
                    UK.KJ(this.syncRoot, 20);
                    currentTime = KtU.I();
                }
            }
            if (queue.v() <= 0)
            {
                // On an empty queue, handler.Td is called first if attentionId has reached
                // KqF.dlx; an IOException follows, and its message depends on socket.@as().
                if (attentionId >= KqF.dlx)
                {
                    try
                    {
                        handler.Td(attentionId);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                if (socket.@as())
                {
                    throw new System.IO.IOException("Query timed out while waiting for a response.");
                }
                throw new System.IO.IOException("Invalid socket.");
            }
            KWH result;
            lock (this.syncRoot)
            {
                result = queue.j();
            }
            return result;
        }

        public bool wQ(byte[] data, int offset, int count)
        {
            if (forwarder != null)
            {
                forwarder.wM(data, offset, count);
            }
            else
            {
                assembler.wc(data, offset, count);
            }
            return true;
        }

        public void uQ(KWH packet)
        {
            lock (syncRoot)
            {
                // The producer waits while the queue holds more than maxQueued; because the test
                // is >, a limit of 100 lets the queue reach 101 packets.
                while (queue.v() > maxQueued)
                {
                    KaR.m(syncRoot, 20);
                }
                queue.v(packet);
                UK.IX(syncRoot);
            }
        }

        public void q()
        {
            lock (syncRoot)
            {
                queue.S();
            }
            if (assembler != null)
            {
                assembler.m();
            }
        }

        public void wh(byte[] data, int offset, int count)
        {
            if (tracer != null)
            {
                tracer.wh(data, offset, count);
            }
        }

        public void wZ(byte[] data, int offset, int count)
        {
            if (tracer != null)
            {
                tracer.wZ(data, offset, count);
            }
        }

        public void uh(tU log)
        {
            if (tracer != null)
            {
                tracer.uh(log);
            }
        }

        public void uZ(string text)
        {
            if (tracer != null)
            {
                tracer.uZ(text);
            }
        }

        public void y(int timeoutSeconds)
        {
            privateQueryTimeout = timeoutSeconds * 1000;
        }

        private static readonly int DefaultInterval = 10;

        private static readonly int DefaultCapacity = 100;

        private Kdm assembler;

        private SimpleQueue<KWH> queue;

        private int packetSize;

        private long attentionId;

        private KWF forwarder;

        private KdE handler;

        private KCt socket;

        private object syncRoot = new object();

        private int privateQueryTimeout = 60000;

        private int maxQueued = 100;

        private Kda tracer = new Ksl();
    }
}
