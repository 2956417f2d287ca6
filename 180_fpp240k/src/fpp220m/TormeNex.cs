/*
 * Splits an incoming byte stream into server packets for a reader thread. The receiving side
 * passes each chunk to Fy. Append assembles a 5-byte header (a type byte and a length), takes a
 * pooled buffer of the full size and enqueues each complete packet, possibly several per chunk. U
 * waits on syncRoot until a packet arrives, an error is recorded or the wait limit runs out. The
 * queued byte count drives back-pressure: above queueLimit the producer pauses briefly, and once
 * the reader drains the queue below it, ReceiveBufferTuner sets a new limit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace fpp220m
{
    internal class TormeNex : BCS
    {
        /// <summary>
        /// Lock and wait object shared by EnqueuePacket, U and s.
        /// </summary>
        private object syncRoot = new object();
        private Queue<Bgh> packets = new Queue<Bgh>();
        private byte[] header;
        private int headerLength;
        private bool throttled = false;
        /// <summary>
        /// Set by E when the next reply is a single byte with no header, and cleared once that
        /// packet is enqueued.
        /// </summary>
        private bool singleByte;
        private bool packetArrived;
        private bool closed = false;
        private Bgh currentPacket;
        private Exception error = null;
        private int packetLength;
        private int waitLimit;
        private Bdn connection;
        private ReceiveBufferTuner bufferSizer;
        private long queuedBytes;
        private long queueLimit = 51200L;
        private static int timeoutCount = 1;
        private Bgv bufferPool = new Bgv(1024, 8192, 65536);

        public TormeNex(Bdn connection)
        {
            waitLimit = connection.El();
            header = new byte[5];
            headerLength = 0;
            packetLength = -1;
            this.connection = connection;
            bufferSizer = new ReceiveBufferTuner(connection.yR());
        }
        private int GetPacketLength()
        {
            // The length field counts itself but not the type byte, so one is added to get the
            // full packet size. -1 means the header is not yet complete.
            return ((headerLength >= 5) ? (BTr.v(header, 1) + 1) : -1);
        }
        private int ReadHeader(byte[] data, int offset, int count)
        {
            // Copies only as many bytes as the header still lacks, so a header split across chunks
            // is assembled over several calls.
            int length = Math.Min(header.Length - headerLength, count);
            Xno.G(data, offset, header, headerLength, length);
            headerLength += length;
            return length;
        }
        private void Append(byte[] data, int offset, int count)
        {
            int remaining = count;
            if (packetLength == -1)
            {
                // In single-byte mode only one byte is taken, and it alone forms the packet.
                int read = (singleByte ? 1 : ((count >= 5) ? 5 : count));
                read = ReadHeader(data, offset, read);
                offset += read;
                remaining -= read;
                packetLength = (singleByte ? 1 : GetPacketLength());
                if (packetLength == -1)
                {
                    return;
                }
                // A size under 5 cannot even hold the header, so the stream is treated as broken.
                if (!singleByte && packetLength < 5)
                {
                    throw new Biv("Broken server packet");
                }
                currentPacket = bufferPool.B(packetLength);
                // Header bytes go into the packet first, so BCK.U finds the type at index 0 and
                // the length at index 1.
                currentPacket.L(header, 0, headerLength);
            }
            // Example: packetLength is 20, 5 header bytes are stored and 30 bytes remain. Fifteen
            // bytes finish this packet, it is enqueued, and the other 15 start the next packet
            // through the recursive call.
            int missing = packetLength - currentPacket.O();
            if (remaining <= missing)
            {
                currentPacket.L(data, offset, remaining);
                if (currentPacket.O() >= packetLength)
                {
                    EnqueuePacket();
                }
                return;
            }
            if (missing > 0)
            {
                currentPacket.L(data, offset, missing);
            }
            EnqueuePacket();
            remaining -= missing;
            if (remaining > 0)
            {
                Append(data, offset + missing, remaining);
            }
        }
        private void EnqueuePacket()
        {
            lock (syncRoot)
            {
                if (singleByte)
                {
                    // A single-byte reply is enqueued as currentPacket.T(1) and is not added to
                    // queuedBytes.
                    packets.Enqueue(currentPacket.T(1));
                    singleByte = false;
                }
                else
                {
                    packets.Enqueue(currentPacket);
                    queuedBytes += currentPacket.O();
                }
                packetLength = -1;
                //reset header buffer
                header[0] = 0;
                header[1] = 0;
                header[2] = 0;
                header[3] = 0;
                header[4] = 0;
                headerLength = 0;
                //discard buffer
                currentPacket = null;
                packetArrived = true;
                // Crossing the limit sets throttled. After s has set closed, throttling no longer
                // starts.
                if (queuedBytes > queueLimit && !closed)
                {
                    throttled = true;
                }
                // Bil.C is called on syncRoot while it is held, to match the Bil.H wait in U.
                Bil.C(syncRoot);
            }
            // Back-pressure: outside the lock, sleeps 1 ms at a time, up to 100 times, while
            // throttled is set and packets remain queued. U clears throttled once the queue falls
            // below the limit.
            int attempts = 100;
            while (throttled && attempts > 0 && packets.Count > 0)
            {
                Thread.Sleep(1);
                attempts--;
            }
        }

        private void CheckTimeout(int remaining)
        {
            // Reached when U's wait loop used up all of waitLimit. A shared counter numbers each
            // timeout in the message.
            if (remaining <= 0)
            {
                string message = string.Format("{0} [{1}]", "Timeout has been expired. Connection will be closed.", timeoutCount++);
                Fail(new Biv(message));
            }
        }
        private void Fail(Exception exception)
        {
            // Stores the error so that later Fy and X calls fail too, logs it at level 1 and
            // throws.
            error = exception;
            string message = Biv.j(exception == null ? null : exception.Message);
            Bil.U(1, connection, message);
            throw new Biv(message);
        }
        public bool Fy(byte[] data, int offset, int count)
        {
            if (error != null)
            {
                // After any earlier error this returns false. Exceptions from Append are stored
                // rather than thrown.
                return false;
            }
            try
            {
                Append(data, offset, count);
                return true;
            }
            catch (Exception exception)
            {
                error = exception;
                return false;
            }
        }

        public void E()
        {
            singleByte = true;
        }
        public Bgh U()
        {
            lock (syncRoot)
            {
                try
                {
                    int count = packets.Count;
                    if (count < 1)
                    {
                        // Waits in steps of Bil.H(syncRoot, 1), counting down from waitLimit,
                        // while no error is set, no new packet has arrived and connection.lN(true)
                        // holds.
                        int remaining = waitLimit;
                        while (error == null && !packetArrived && remaining > 0 && connection.lN(true))
                        {
                            try
                            {
                                Bil.H(syncRoot, 1);
                                remaining--;
                            }
                            catch (Exception)
                            {
                                Fail(new Biv("Communication thread interrupted. Connection will be closed."));
                            }
                        }
                        CheckTimeout(remaining);
                    }
                    // An empty queue after the wait makes Fail throw with the stored error, which
                    // may be null.
                    if (packets.Count == 0)
                    {
                        Fail(error);
                    }
                    Bgh dequeue = packets.Dequeue();
                    queuedBytes -= dequeue.O();

                    // Each dequeued size counts toward the tuner's bytes-read figure.
                    bufferSizer.M(dequeue.O());
                    return dequeue;
                }
                finally
                {
                    packetArrived = false;
                    // Once a throttled queue drains below the limit, a new limit is computed from
                    // the measured window and a new window starts before the producer is released.
                    if (throttled && queuedBytes < queueLimit)
                    {
                        queueLimit = bufferSizer.M(queueLimit, bufferPool.p());
                        bufferSizer.M();
                        throttled = false;
                    }
                }
            }
        }

        public void X(byte[] data, int count)
        {
            if (error != null)
            {
                Fail(error);
            }
            // Writes are refused once a receive error is recorded.
            connection.EC().f(data, 0, count);
        }

        public void Q()
        {
            bufferPool.A();
        }

        public void s()
        {
            lock (syncRoot)
            {
                // Clearing throttled lets a producer paused in EnqueuePacket stop waiting. Queued
                // packets are dropped, and afterwards Q calls bufferPool.A().
                closed = true;
                throttled = false;
                packets.Clear();
                queuedBytes = 0;
            }
            Q();
        }

        public void Y(int size, bool reset)
        {
            // A reset also calls Q on the buffer pool before the tuner's packet statistics
            // restart.
            if (reset)
            {
                Q();
            }
            bufferSizer.D(size, reset);
        }
    }
}
