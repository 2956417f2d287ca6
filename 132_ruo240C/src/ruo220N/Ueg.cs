/*
 * Reads typed values from a response that arrives as a sequence of packets from Uei.f. LoadPacket
 * parses the 8-byte header of each packet and limits reads to the length it gives. Each reader
 * method decodes straight from the packet buffer when enough bytes remain, and otherwise goes
 * through gX, which copies across packet boundaries into scratch or a caller buffer. Packets left
 * behind are kept in consumed and get s() called only in m or OO, so the buffers DX hands out stay
 * in place until then.
 */
using System;
using System.Text;

namespace ruo220N {
    internal sealed class Ueg : Uek {
        private Uei source;
        private byte[] buffer;
        private USa packet;
        private int position;
        private int limit;
        /// <summary>
        /// Header of the current packet: bit 1 of d marks the last packet of the message, and E is
        /// the packet's total length.
        /// </summary>
        private PacketHeader header;
        /// <summary>
        /// Staging area for values that straddle packets; it also holds short strings in Dr.
        /// </summary>
        private byte[] scratch;
        /// <summary>
        /// Packets that have been read past but not yet released with s().
        /// </summary>
        private RMS<USa> consumed = new RMS<USa>();

        public Ueg(Uei reader) {
            this.source = reader;
            this.limit = -1;
            this.header = new PacketHeader();
            this.position = 0;
            this.scratch = new byte[256];
            this.LoadPacket();
        }
        public override void Or() {
            this.packet = null;
            this.LoadPacket();
        }
        /// <summary>
        /// More data remains while the current packet is not the last one, or while its payload is
        /// not used up.
        /// </summary>
        public override bool Fe() {
            return (this.header.d & 1) == 0 || this.position < this.header.E;
        }
        public void m() {
            for (int index = 0; index < this.consumed.Sy(); index++) {
                USa item = this.consumed.DH(index);
                item.s();
            }
            this.consumed.Clear();
        }
        public override void OO() {
            // Skips every remaining packet of the message, releasing each one right after loading
            // it, then releases the ones kept in consumed.
            while ((this.header.d & 1) == 0) {
                this.packet = null;
                this.LoadPacket();
                if (this.packet != null) {
                    this.packet.s();
                }
            }
            this.m();
        }
        /// <summary>
        /// Peeks one byte: reads it and steps back. If the read crossed into a new packet, position
        /// is 9 after the read and 8 after the step back, which is the first payload byte.
        /// </summary>
        public override int Oe() {
            int value = this.FV();
            this.position--;
            return value;
        }
        public override int FV() {
            // Reads directly from the buffer when the byte is there; otherwise gX fetches it,
            // possibly from the next packet.
            if (this.position + 1 > this.limit) {
                this.gX(1, this.scratch, 0);
                return 255 & this.scratch[0];
            }
            return this.buffer[this.position++] & 255;
        }
        /// <summary>
        /// The multi-byte readers share one pattern: decode in place when position plus the width
        /// fits under limit, or else decode from scratch after gX fills it. The F-named readers use
        /// USF.t, d, v and Y, and the r-named ones use USF.o, a, q and L at the same widths.
        /// </summary>
        public override int Fc() {
            if (this.position + 2 > this.limit) {
                return USF.t(this.gX(2, this.scratch, 0), 0);
            }
            int value = USF.t(this.buffer, this.position);
            this.position += 2;
            return value;
        }
        public override int FX() {
            if (this.position + 3 > this.limit) {
                return USF.d(this.gX(3, this.scratch, 0), 0);
            }
            int value = USF.d(this.buffer, this.position);
            this.position += 3;
            return value;
        }
        public override int FM() {
            if (this.position + 4 > this.limit) {
                return USF.v(this.gX(4, this.scratch, 0), 0);
            }
            int value = USF.v(this.buffer, this.position);
            this.position += 4;
            return value;
        }
        public override long Fz() {
            if (this.position + 8 > this.limit) {
                return USF.Y(this.gX(8, this.scratch, 0), 0);
            }
            long value = USF.Y(this.buffer, this.position);
            this.position += 8;
            return value;
        }
        /// <summary>
        /// Float and double take the same in-place or scratch route, but choose the source array
        /// first and decode once.
        /// </summary>
        public override float rl() {
            byte[] data = this.buffer;
            int offset = this.position;

            if (this.position + 4 <= this.limit) {
                this.position += 4;
            }
            else {
                data = this.gX(4, this.scratch, 0);
                offset = 0;
            }
            return USF.C(data, offset);
        }
        public override double rQ() {
            byte[] data = this.buffer;
            int offset = this.position;

            if (this.position + 8 <= this.limit) {
                this.position += 8;
            }
            else {
                data = this.gX(8, this.scratch, 0);
                offset = 0;
            }
            return USF.R(data, offset);
        }
        public override int rp() {
            if (this.position + 2 > this.limit) {
                return USF.o(this.gX(2, this.scratch, 0), 0);
            }
            int value = USF.o(this.buffer, this.position);
            this.position += 2;
            return value;
        }
        public override int rJ() {
            if (this.position + 3 > this.limit) {
                return USF.a(this.gX(3, this.scratch, 0), 0);
            }
            int value = USF.a(this.buffer, this.position);
            this.position += 3;
            return value;
        }
        public override int rg() {
            if (this.position + 4 > this.limit) {
                return USF.q(this.gX(4, this.scratch, 0), 0);
            }
            int value = USF.q(this.buffer, this.position);
            this.position += 4;
            return value;
        }
        public override long ru() {
            if (this.position + 8 > this.limit) {
                return USF.L(this.gX(8, this.scratch, 0), 0);
            }
            long value = USF.L(this.buffer, this.position);
            this.position += 8;
            return value;
        }
        /// <summary>
        /// These always copy into a new array through yO, even when the bytes are contiguous.
        /// </summary>
        public override float rA() {
            return USF.j(this.yO(4), 0);
        }
        public override double rW() {
            return USF.w(this.yO(8), 0);
        }
        public override byte[] yO(int length) {
            byte[] target = new byte[length];
            return this.gX(length, target, 0);
        }
        /// <summary>
        /// Moves to the next packet first when the current one is used up, then copies in one step
        /// if the bytes fit. Otherwise it copies chunk by chunk: with limit 100, position 97 and
        /// length 8, three bytes come from this packet and five from the next, starting after its
        /// header at position 8.
        /// </summary>
        public override byte[] gX(int length, byte[] target, int offset) {
            if (this.position >= this.limit) {
                this.ReleasePacket();
                this.LoadPacket();
            }
            if (this.HasBytes(length)) {
                nVn.V(this.buffer, this.position, target, offset, length);
                this.position += length;
            }
            else {
                int copied = 0;

                while (copied < length) {
                    int available = this.limit - this.position;
                    int remaining = length - copied;
                    int chunk = available > remaining ? remaining : available;
                    nVn.V(this.buffer, this.position, target, copied + offset, chunk);
                    this.position += chunk;
                    copied += chunk;
                    if (copied < length) {
                        this.ReleasePacket();
                        this.LoadPacket();
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Returns a buffer plus a range in holder.d and holder.Q. When the bytes lie inside the
        /// current packet, the packet buffer itself is returned without copying and read in place.
        /// Otherwise the bytes are copied into holder.u, which is reused across calls, and the
        /// range is 0 to length.
        /// </summary>
        public override byte[] DX(int length, UFb holder) {
            byte[] target = this.buffer;

            if (this.HasBytes(length)) {
                holder.d = this.position;
                holder.Q = this.position + length;
                this.position += length;
                return target;
            }
            // The first allocation is sized by the column type code. For one group of codes the
            // buffer is not allocated by the switch, and for some codes it is skipped when C is
            // 65535; those fall back to a buffer of the requested length before gX is called.
            if (holder.u == null) {
                switch (holder.y.dfb) {
                case 31:
                case 48:
                case 50:
                case 52:
                case 56:
                case 58:
                case 59:
                case 60:
                case 61:
                case 62:
                case 122:
                case 127:
                    holder.u = new byte[8];
                    break;
                case 37:
                case 45:
                case 55:
                case 63:
                    break;
                case 36:
                case 38:
                case 40:
                case 41:
                case 42:
                case 43:
                case 98:
                case 104:
                case 106:
                case 108:
                case 109:
                case 110:
                case 111:
                case 165:
                case 175:
                case 239:
                    holder.u = new byte[(int) holder.y.C];
                    break;
                case 39:
                case 47:
                case 167:
                case 173:
                case 231:
                    if (holder.y.C != 65535L) {
                        holder.u = new byte[(int) holder.y.C];
                    }
                    break;
                default:
                    holder.u = new byte[length];
                    break;
                }
                if (holder.u == null) {
                    holder.u = new byte[length];
                }
                target = holder.u;
            }
            else {
                // A reused buffer that is too small grows to the larger of double its size and
                // length; for example, 10 bytes and a length of 25 give 25.
                while (holder.u.Length < length) {
                    holder.u = new byte[Math.Max(holder.u.Length * 2, length)];
                }
                target = holder.u;
            }
            this.gX(length, target, 0);
            holder.d = 0;
            holder.Q = length;
            return target;
        }
        /// <summary>
        /// Decodes a string in place when it fits in the packet. A straddling string goes through
        /// scratch when it is no longer than scratch, and through a new array otherwise.
        /// </summary>
        public override string Dr(int length, Encoding encoding) {
            byte[] data = this.buffer;
            int offset = this.position;

            if (this.position + length <= this.limit) {
                this.position += length;
            }
            else {
                if (length <= this.scratch.Length) {
                    data = this.gX(length, this.scratch, 0);
                }
                else {
                    data = this.yO(length);
                }
                offset = 0;
            }
            return USF.m(data, offset, length, encoding);
        }
        private bool HasBytes(int length) {
            return this.position + length <= this.limit;
        }
        /// <summary>
        /// Keeps the packet for a later s() call in m instead of releasing it now.
        /// </summary>
        private void ReleasePacket() {
            if (this.packet != null) {
                this.consumed.Add(this.packet);
            }
            this.packet = null;
            this.buffer = null;
        }
        /// <summary>
        /// Does nothing while a packet is still loaded, so callers clear packet first. After the
        /// header, position is 8 and limit becomes the header length, which counts the header
        /// itself.
        /// </summary>
        private void LoadPacket() {
            if (this.packet != null) {
                return;
            }
            this.packet = this.source.f();
            if (this.packet == null) {
                return;
            }
            this.buffer = this.packet.Y();
            this.position = 0;
            this.limit = 8;
            // The header layout matches Uez.WriteHeader: type, status, 16-bit big-endian length,
            // 16-bit channel, packet id and a final byte.
            this.header.r = (short) (this.buffer[this.position++] & 255);
            this.header.d = (short) (this.buffer[this.position++] & 255);
            int lengthHigh = (this.buffer[this.position++] & 255) << 8;
            this.header.E = lengthHigh + (this.buffer[this.position++] & 255);
            int channelHigh = (this.buffer[this.position++] & 255) << 8;
            this.header.H = channelHigh + (this.buffer[this.position++] & 255);
            this.header.Q = (short) (this.buffer[this.position++] & 255);
            this.header.A = this.buffer[this.position++];
            this.limit = this.header.E;
        }
    }
}
