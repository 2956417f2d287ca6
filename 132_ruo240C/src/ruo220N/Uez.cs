/*
 * Sends messages as packets and reads the replies through Uei. UeD holds the output stream, the
 * reader, the channel number and an optional Uln link, and it hands out packet ids. Uez splits
 * each message into packets no larger than maxPacketSize, each with an 8-byte header, and flags
 * the last packet with status 1. pg and DM reset the reader before sending; pg returns a Ueg over
 * the reply while DM collects the reply into one array. FA sends an empty type-6 message and waits
 * for it to be acknowledged.
 */
using System;

namespace ruo220N {
    internal abstract class UeD : UlS {
        protected internal readonly UFM J;
        protected internal readonly Uei l;
        protected internal readonly short dcq;
        protected internal Uln E;
        public aa G;
        public string T;

        internal abstract Uek pg(byte[] p0, int p1, int p2, short p3);
        internal abstract void FA(long p0);
        internal abstract void FW(int p0);
        internal abstract byte[] DM(byte[] p0, short p1);

        protected internal short C = 1;

        protected internal UeD(UFM stream, Uei reader, short channel) {
            this.J = stream;
            this.l = reader;
            this.dcq = channel;
        }
        public void m(Uln link) {
            this.E = link;
        }
        public Uek m(byte[] data, short type) {
            return this.pg(data, 0, data.Length, type);
        }
        /// <summary>
        /// Packet ids start at 1 and only their low byte is written, so the 256th call returns 0
        /// and ids cycle through 0 to 255.
        /// </summary>
        internal short m() {
            short current = this.C;
            this.C = (short) (current + 1);
            return (short) (current % 256);
        }
        public void gr(byte[] data, int offset, int count) {
            this.J.v(data, offset, count);
        }
    }

    internal sealed class Uez : UeD {
        private int maxPacketSize;
        private byte[] packetBuffer;

        public Uez(UFM stream, Uei reader, short channel, int size) : base(stream, reader, channel) {
            this.maxPacketSize = size;
            this.packetBuffer = new byte[size];
        }
        /// <summary>
        /// The packet buffer is replaced only when the size changes.
        /// </summary>
        internal override void FW(int size) {
            if (size != this.maxPacketSize) {
                this.maxPacketSize = size;
                this.packetBuffer = new byte[size];
            }
        }
        internal override Uek pg(byte[] data, int offset, int count, short type) {
            this.l.Y();
            this.SendMessage(data, offset, count, type);
            return new Ueg(this.l);
        }
        /// <summary>
        /// P clears the queued packets but keeps the assembler. Every reply packet is then read and
        /// released until a last packet yields a UwO token with bit 32 set in Y. Parse errors in a
        /// packet are ignored and reading continues.
        /// </summary>
        internal override void FA(long value) {
            this.l.P();
            this.SendMessage(new byte[0], 0, 0, 6);
            bool acknowledged = false;

            while (!acknowledged) {
                USa packet = this.l.f();
                byte[] data = packet.Y();

                if ((data[1] & 1) != 0) {
                    Uwj stream = new Uwj(UYa.U(data).k);
                    RMS<UFi> tokens = new RMS<UFi>();
                    try {
                        UYa.d(stream, tokens, value);
                        using (nVO<UFi> enumerator = tokens.h()) {
                            while (enumerator.MoveNext()) {
                                UFi token = enumerator.Current;
                                if (token is UwO && (((UwO) token).Y & 32) != 0) {
                                    acknowledged = true;
                                }
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
                packet.s();
            }
        }
        internal override byte[] DM(byte[] data, short type) {
            this.l.Y();
            this.SendMessage(data, 0, data.Length, type);
            nDR response = new nDR();
            bool last;

            do {
                USa packet = this.l.f();
                byte[] content = packet.Y();
                // Each packet adds its payload, the length read at offset 2 minus the 8 header
                // bytes, until a packet with status bit 1 ends the loop.
                int length = USF.o(content, 2);
                int status = content[1];
                response.Y(content, 8, length - 8);
                last = (status & 1) > 0;
                packet.s();
            } while (!last);

            return response.f();
        }
        private void SendMessage(byte[] data, int start, int count, short type) {
            int remaining = count;
            int offset = start;

            do {
                // Each packet carries at most maxPacketSize - 8 data bytes. With a maxPacketSize
                // of 4096 and 10000 bytes, the packets carry 4088, 4088 and 1824 bytes, and only
                // the last has status 1. An empty message still sends one header-only packet.
                int chunk = 8 + remaining <= this.maxPacketSize ? remaining : this.maxPacketSize - 8;
                remaining -= chunk;
                short status = 0;
                if (remaining == 0) {
                    status = 1;
                }
                WriteHeader(this.packetBuffer, type, status, this.dcq, this.m(), data, offset, chunk);
                int total = 8 + chunk;
                // Output goes through the link when one is set, or else straight to the stream.
                if (this.E != null) {
                    this.E.gH(this.packetBuffer, 0, total);
                }
                else {
                    this.J.v(this.packetBuffer, 0, total);
                }
                offset += chunk;
            } while (remaining > 0);
        }
        /// <summary>
        /// The length counts the 8 header bytes, the channel is written big-endian, and only the
        /// low byte of the packet id is stored.
        /// </summary>
        private static void WriteHeader(byte[] target, short type, short status, short channel, short packetId, byte[] data, int offset, int count) {
            int length = 8 + count;
            target[0] = (byte) (255 & type);
            target[1] = (byte) (255 & status);
            target[2] = (byte) (255 & length >> 8);
            target[3] = (byte) (255 & length);
            target[4] = (byte) (255 & channel >> 8);
            target[5] = (byte) (255 & channel);
            target[6] = (byte) (255 & packetId);
            target[7] = 0;
            nVn.V(data, offset, target, 8, count);
        }
    }
}
