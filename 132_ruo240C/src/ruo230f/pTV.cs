/*
 * Collects server response packets for a connection and hands them out one at a time. Incoming
 * bytes arrive through pi and go either to the secure layer, once J has installed one, or straight
 * to the packet reader. qb queues finished packets and blocks while the queue is over its limit. d
 * waits under syncRoot in 20-unit steps until a packet is queued, the deadline passes, or the
 * socket stops reporting valid. Until J runs, the listener callbacks are forwarded to a pat.
 */
#pragma warning disable 1591
using System;
using System.Threading;

namespace ruo230f
{
    internal sealed class ptV : ptr, pth, pto
    {
        private ptz packetReader;
        private pac<pYF> queue;
        private int packetSize;
        private long requestId;
        private piX secureLayer;
        private pad channel;
        private pNr socket;
        private readonly Object syncRoot = new Object();
        /// <summary>
        /// Wait limit in milliseconds for d. The constructor converts from seconds, so 30 gives
        /// 30000, and d treats 0 as no practical limit.
        /// </summary>
        private int responseTimeout = 60000;
        private int maxQueueSize = 100;
        private pto listener = new pat();

        public ptV(int packetSize, int timeoutSeconds, int maxQueueSize, pNr socket)
        {
            this.packetSize = packetSize;
            this.responseTimeout = timeoutSeconds * 1000;
            this.maxQueueSize = maxQueueSize;
            this.socket = socket;
            t();
        }

        /// <summary>
        /// Records the channel and request id that d uses to cancel a request when no reply
        /// arrives.
        /// </summary>
        public void t(pad channel, long requestId)
        {
            this.channel = channel;
            this.requestId = requestId;
        }

        /// <summary>
        /// From now on, bytes from pi pass through the secure layer, which is given the packet
        /// reader. The listener is dropped, so pm, pj, qY and qr stop forwarding.
        /// </summary>
        public void J(piX layer)
        {
            this.secureLayer = layer;
            layer.qu(this.packetReader);
            this.listener = null;
        }

        /// <summary>
        /// Recreates both reader and queue; e replaces only the queue and keeps the reader.
        /// </summary>
        public void t()
        {
            this.packetReader = new ptz(this, this.packetSize);
            this.queue = new pac<pYF>();
        }

        public void e()
        {
            this.queue = new pac<pYF>();
        }

        public pYF d()
        {
            long now, deadline;
            lock (this.syncRoot)
            {
                now = pLV.t();
                // Zero becomes Int32.MaxValue, so in practice the wait ends only when a packet
                // arrives or the socket reports invalid.
                if (this.responseTimeout == 0)
                {
                    this.responseTimeout = Int32.MaxValue;
                }

                deadline = now + this.responseTimeout;
                while (this.queue.n() <= 0 && now < deadline && this.socket.jH())
                {
                    ruo230f.qr.Ol(this.syncRoot, 20);
                    now = pLV.t();
                }
            }

            // On an empty queue, a request id at or above phX.t is first cancelled through the
            // channel. The error then reports a timeout if the socket is still valid, or an
            // invalid socket otherwise.
            if (this.queue.n() <= 0)
            {
                if (this.requestId >= phX.t)
                {
                    try
                    {
                        this.channel.qz(this.requestId);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                if (this.socket.jH())
                {
                    throw new System.IO.IOException("Timeout when wait response.");
                }

                throw new System.IO.IOException("Invalid socket.");
            }

            pYF packet;
            lock (this.syncRoot)
            {
                packet = this.queue.V();
            }

            return packet;
        }

        /// <summary>
        /// Returns true for every call; each chunk goes to exactly one consumer.
        /// </summary>
        public bool pi(byte[] b, int c, int f)
        {
            bool handled;
            if (this.secureLayer != null)
            {
                this.secureLayer.pH(b, c, f);
            }
            else
            {
                this.packetReader.pD(b, c, f);
            }

            handled = true;
            return handled;
        }

        /// <summary>
        /// With maxQueueSize 100, the producer waits once 101 packets are queued. It then adds the
        /// packet and calls qr.yh on syncRoot.
        /// </summary>
        public void qb(pYF b)
        {
            lock (this.syncRoot)
            {
                while (this.queue.n() > this.maxQueueSize)
                {
                    pKU.M(this.syncRoot, 20);
                }

                this.queue.A(b);
                ruo230f.qr.yh(this.syncRoot);
            }
        }

        /// <summary>
        /// Empties the queue under the lock, then resets the reader with Q outside it.
        /// </summary>
        public void R()
        {
            lock (this.syncRoot)
            {
                this.queue.J();
            }

            if (this.packetReader != null)
            {
                this.packetReader.Q();
            }
        }

        public void pm(byte[] b, int c, int f)
        {
            if (this.listener != null)
            {
                this.listener.pm(b, c, f);
            }
        }

        public void pj(byte[] b, int c, int f)
        {
            if (this.listener != null)
            {
                this.listener.pj(b, c, f);
            }
        }

        public void qY(mj b)
        {
            if (this.listener != null)
            {
                this.listener.qY(b);
            }
        }

        public void qr(string b)
        {
            if (this.listener != null)
            {
                this.listener.qr(b);
            }
        }
    }
}
