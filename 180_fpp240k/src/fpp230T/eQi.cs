using System;
namespace fpp230T
{
    /// <summary>
    /// Reassembles server packets from raw chunks and hands them out one at a time. A network
    /// thread pushes chunks through Ip. Append reads a 5-byte header (type byte plus a 4-byte
    /// length), collects the body in a pooled buffer, and CompletePacket queues it. A reader calls
    /// E, which waits on syncRoot for a packet, dequeues it and reports its size to a
    /// ReceiveBufferTuner. When queued bytes pass queueLimit, the producer backs off briefly. Once
    /// the queue drains, E retunes the limit. A stored failure makes later calls fail.
    /// </summary>
    internal class eQi : eQQ
    {
        private object syncRoot = new object();

        private byte[] header;

        private int headerLength;

        private eKn bufferPool = new eKn(0x0400, 0x2000, 0x00010000);

        private eKF currentPacket;

        private System.Collections.Generic.Queue<eKF> packets = new System.Collections.Generic.Queue<eKF>();

        private long queuedBytes;

        private int packetLength;

        private bool singleBytePacket;

        private int waitLimit;

        private euT connection;

        private bool packetArrived;

        private ReceiveBufferTuner bufferCounter;

        private bool throttled = false;

        private bool stopped = false;

        private System.Exception failure = null;

        /// <summary>
        /// Starts near 50 KB and is retuned by ReceiveBufferTuner each time the queue drains after throttling.
        /// </summary>
        private long queueLimit = 51200L;

        private static int timeoutCount = 0x01;

        public eQi(euT connection)
        {
            this.waitLimit = connection.Fm();
            this.header = new byte[0x05];
            this.headerLength = 0x00;
            // -1 means no header has been parsed for the current packet yet.
            this.packetLength = -0x01;
            this.connection = connection;
            this.bufferCounter = new ReceiveBufferTuner(connection.QO());
            return;
        }

        private int ReadPacketLength()
        {
            int result;
            // The length field at offset 1 counts itself and the body but not the type byte, hence
            // +1. A field of 4 gives a 5-byte packet with an empty body. Until all 5 header bytes
            // are in, the result is -1.
            result = (this.headerLength < 0x05 ? -0x01 : eWD.E(this.header, 0x01) + 0x01);
            return result;
        }

        private int FillHeader(byte[] data, int offset, int count)
        {
            int copied;
            int result;
            // The copy is capped by the space left in the header, so a header split across chunks
            // fills up over several calls.
            copied = Math.Min(this.header.Length - this.headerLength, count);
            eGv.d(data, offset, this.header, this.headerLength, copied);
            this.headerLength = this.headerLength + copied;
            result = copied;
            return result;
        }

        private void Append(byte[] data, int offset, int count)
        {
            int remaining;
            int copied;
            int missing;
            remaining = count;
            if (this.packetLength == -0x01)
            {
                copied = (this.singleBytePacket ? 0x01 : (count < 0x05 ? count : 0x05));
                copied = this.FillHeader(data, offset, copied);
                offset += copied;
                remaining -= copied;
                // In single-byte mode the packet is just one byte and no length is read.
                this.packetLength = (this.singleBytePacket ? 0x01 : this.ReadPacketLength());
                if (this.packetLength == -1)
                {
                    // The header is still incomplete; the next chunk continues it.
                    return;
                }
                if (this.packetLength < 0x05 && !this.singleBytePacket)
                {
                    this.Fail(new eAJ("Broken server packet"));
                }
                this.currentPacket = this.bufferPool.t(this.packetLength);
                // The header bytes are kept at the start of the packet, so consumers see type and
                // length too.
                this.currentPacket.m(this.header, 0x00, this.headerLength);
            }
            missing = this.packetLength - this.currentPacket.L();
            if (remaining <= missing)
            {
                this.currentPacket.m(data, offset, remaining);
                if (this.currentPacket.L() < this.packetLength)
                {
                    return;
                }
                this.CompletePacket();
                return;
            }
            if (missing > 0x00)
            {
                this.currentPacket.m(data, offset, missing);
            }
            this.CompletePacket();
            remaining -= missing;
            if (remaining > 0x00)
            {
                // The chunk held more than this packet. For example, with 12 bytes and a length
                // field of 6, the packet takes 7 bytes and the recursion parses the remaining 5 as
                // the next packet.
                this.Append(data, offset + missing, remaining);
            }
        }

        private void CompletePacket()
        {
            int attempts;
            lock (this.syncRoot)
            {
                if (this.singleBytePacket)
                {
                    this.packets.Enqueue(this.currentPacket.A(0x01));
                    this.singleBytePacket = false;
                }
                else
                {
                    this.packets.Enqueue(this.currentPacket);
                    // Single-byte packets are not counted in queuedBytes.
                    this.queuedBytes += this.currentPacket.L();
                }
                this.packetLength = -0x01;
                this.header[0x00] = 0x00;
                this.header[0x01] = 0x00;
                this.header[0x02] = 0x00;
                this.header[0x03] = 0x00;
                this.header[0x04] = 0x00;
                this.headerLength = 0x00;
                this.currentPacket = null;
                this.packetArrived = true;
                // A full queue or a stop request sets throttled, which E clears only after the
                // queue drains below the limit.
                if (this.queuedBytes > this.queueLimit || this.stopped)
                {
                    this.throttled = true;
                }
                eAi.P(this.syncRoot);
            }
            // Back-pressure on the producer thread: it waits up to 100 sleeps of 1 ms, outside the
            // lock, while throttled and the queue is not empty.
            attempts = 0x64;
            while (this.throttled && attempts > 0x00 && this.packets.Count > 0)
            {
                System.Threading.Thread.Sleep(0x01);
                attempts--;
            }
        }

        private void CheckTimeout(int remaining)
        {
            string message;
            if (remaining <= 0x00)
            {
                // The static counter numbers timeout messages across all instances.
                message = string.Format("{0} [{1}]", "Timeout has been expired. Connection will be closed.", eQi.timeoutCount++);
                this.Fail(new eAJ(message));
            }
        }

        private void Fail(System.Exception error)
        {
            string message;
            // Records the error so that Ip, E and m refuse further work, logs it, and always
            // throws.
            this.failure = error;
            message = eAJ.A((error == null ? null : error.Message));
            eAi.k(0x01, this.connection, message);
            throw new eAJ(message);
        }

        public bool Ip(byte[] data, int offset, int count)
        {
            bool result;
            if (this.failure != null)
            {
                return false;
            }
            try
            {
                this.Append(data, offset, count);
                result = true;
            }
            catch (System.Exception error)
            {
                this.failure = error;
                result = false;
            }
            return result;
        }

        public void G()
        {
            // Only the next packet is read as a single byte; CompletePacket switches the mode off
            // again.
            this.singleBytePacket = true;
            return;
        }

        public eKF E()
        {
            int pending;
            int remaining;
            eKF packet;
            lock (this.syncRoot)
            {
                try
                {
                    pending = this.packets.Count;
                    if (pending < 0x01)
                    {
                        remaining = this.waitLimit;
                        // Waits in steps of one until a packet arrives, a failure is stored,
                        // waitLimit runs out or the connection reports not alive through vL. The
                        // count must be checked afterwards, because packetArrived can be set with
                        // no packet left.
                        while (this.failure == null && !this.packetArrived && remaining > 0x00 && this.connection.vL(true))
                        {
                            try
                            {
                                eAi.L(this.syncRoot, 0x01);
                                remaining--;
                            }
                            catch (System.Exception)
                            {
                                this.Fail(new eAJ("Communication thread interrupted. Connection will be closed."));
                            }
                        }
                        this.CheckTimeout(remaining);
                    }
                    if (this.packets.Count == 0)
                    {
                        // No packet after waiting means a failure; this rethrows the stored one.
                        this.Fail(this.failure);
                    }
                    packet = this.packets.Dequeue();
                    this.queuedBytes -= packet.L();
                    this.bufferCounter.L(packet.L());
                }
                finally
                {
                    // In finally, so the arrival flag and throttling are reset even when E throws.
                    this.packetArrived = false;
                    if (this.throttled && this.queuedBytes < this.queueLimit)
                    {
                        // The limit is retuned only on leaving throttled state, and w restarts the
                        // tuner's clock for the next window.
                        this.queueLimit = this.bufferCounter.F(this.queueLimit, this.bufferPool.F());
                        this.bufferCounter.w();
                        this.throttled = false;
                    }
                }
            }
            return packet;
        }

        public void m(byte[] data, int count)
        {
            if (this.failure != null)
            {
                // Sending is refused once receiving has failed.
                this.Fail(this.failure);
            }
            this.connection.FR().E(data, 0x00, count);
            return;
        }

        public void t()
        {
            this.bufferPool.E();
            return;
        }

        public void R()
        {
            lock (this.syncRoot)
            {
                // The stopped flag makes every later CompletePacket throttle, and the queue and
                // pool are emptied.
                this.stopped = true;
                this.throttled = false;
                this.packets.Clear();
                this.queuedBytes = 0L;
            }
            this.t();
            return;
        }

        public void N(int length, bool reset)
        {
            if (reset)
            {
                // A reset also releases the buffer pool before the tuner's packet statistics are
                // cleared.
                this.t();
            }
            this.bufferCounter.Q(length, reset);
            return;
        }
    }
}
