/*
 * Reassembles a byte stream into whole packets. gF copies incoming bytes into the current pooled
 * USa buffer and reads the packet length from header bytes 2 and 3 once four bytes are present.
 * When the buffer holds that many bytes, it hands the buffer to the Uep sink and takes a new one
 * from the pool. Input that spans several packets is split across them by recursion, so one call
 * may emit several packets.
 */
using System;

namespace ruo220N {
    internal sealed class Uea : UlQ {
        private readonly int packetSize;
        private Uep sink;
        private USa current;
        private int filled;
        /// <summary>
        /// Total length of the packet being assembled, header included; -1 until its header has
        /// been read.
        /// </summary>
        private int expectedLength;
        private USc pool;
        private readonly bool traceAllocations = false;

        public Uea(Uep target, int size) {
            this.sink = target;
            this.packetSize = size;
            this.filled = 0;
            this.expectedLength = -1;
            this.pool = new USc(1024, this.packetSize, this.packetSize * 2);
            this.current = this.pool.w(this.packetSize);
        }
        private int ReadLength() {
            if (this.filled < 4) {
                return -1;
            }
            byte[] data = this.current.Y();
            // Big-endian 16-bit length taken from bytes 2 and 3: bytes 0x01 and 0x2C give 300.
            return 65280 & data[2] << 8 | 255 & data[3];
        }

        /// <summary>
        /// Hands the finished buffer to the sink and resets the fill state so the next bytes start
        /// a new header.
        /// </summary>
        private void Flush() {
            this.sink.Fu(this.current);
            this.current = this.pool.w(this.packetSize);
            this.filled = 0;
            this.expectedLength = -1;
        }

        public void gF(byte[] data, int offset, int count) {
            int remaining = count;

            // At the start of a packet, up to four header bytes are copied first so the length can
            // be read.
            if (this.expectedLength == -1) {
                int headerBytes = count >= 4 ? 4 : count;
                nVn.V(data, offset, this.current.Y(), this.filled, headerBytes);
                offset += headerBytes;
                remaining -= headerBytes;
                this.filled += headerBytes;
                this.expectedLength = this.ReadLength();
                this.current.G(this.expectedLength);
            }
            if (this.expectedLength == -1) {
                return;
            }
            int needed = this.expectedLength - this.filled;
            // All the remaining input fits in the current packet; it is flushed only when it is
            // complete.
            if (remaining <= needed) {
                nVn.V(data, offset, this.current.Y(), this.filled, remaining);
                this.filled += remaining;
                if (this.filled >= this.expectedLength) {
                    this.Flush();
                }
            }
            else {
                // The input runs past this packet, so the packet is filled, flushed, and the
                // leftover is handled by recursion. With a length of 100 and 150 bytes arriving, 4
                // header bytes plus 96 finish the packet and 50 start the next one.
                nVn.V(data, offset, this.current.Y(), this.filled, needed);
                this.filled += needed;
                this.Flush();
                int rest = remaining - needed;
                if (rest > 0) {
                    this.gF(data, offset + needed, rest);
                }
            }
        }

        public void P() {
            if (this.traceAllocations) {
                Console.Out.WriteLine("TOTAL ALLOCATIONS: " + this.pool.j());
            }
        }
    }
}
