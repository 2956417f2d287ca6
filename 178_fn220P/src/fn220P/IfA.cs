/*
 * An abstract binary reader: subclasses supply positioning and a raw block read through hp, and
 * this class builds fixed-width integer, float, double and string readers on top of it. Each
 * instance reader asks a for exactly the bytes it needs and then assembles them either
 * least-significant byte first (wo, wS, wc, wz, kX, kB) or most-significant byte first (kj, kg,
 * kh, kA, ky, kD). The static helpers decode the same layouts straight from a caller's array at an
 * offset, without touching the stream. Reads of up to 128 bytes share one internal buffer, so each
 * result must be consumed before the next read.
 */
using System;
using System.IO;
using System.Text;
namespace fn220P {
    internal abstract class IfA : Ifl {
        public abstract void kR();
        public abstract void ku();
        public abstract void Ni(int position);
        public abstract int kp();
        public abstract bool wl();
        public abstract void Nl(int count);
        public abstract int hp(byte[] buffer, int offset, int count);
        /// <summary>
        /// Fills target from offset 0 and passes on whatever count hp reports, so the number of
        /// bytes actually read is decided by the subclass.
        /// </summary>
        public int s(byte[] target, int count) {
            int read = hp(target, 0, count);
            return read;
        }
        /// <summary>
        /// Virtual so a subclass can read one byte directly instead of going through a and the
        /// shared buffer.
        /// </summary>
        public virtual int wE() {
            byte[] bytes = a(1);
            int value = 255 & bytes[0];
            return value;
        }
        public int wo() {
            byte[] bytes = a(2);
            // Little-endian: bytes[0] is the low byte. For bytes {0x34, 0x12} the result is
            // 0x1234.
            int value = 65280 & bytes[1] << 8 | 255 & bytes[0];
            return value;
        }
        public int wS() {
            byte[] bytes = a(3);
            int value = 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];
            return value;
        }
        public int wc() {
            byte[] bytes = a(4);
            // bytes[3] << 24 is an int that turns negative when the byte is 0x80 or more; widening
            // it to long and masking keeps only bits 24 to 31, and the cast back to int puts those
            // bits in the sign position.
            int value = (int)(4278190080L & bytes[3] << 24) | 16711680 & bytes[2] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[0];
            return value;
        }
        public long wz() {
            byte[] bytes = a(8);
            // The upper four bytes are shifted into the high half as ulong and the lower four are
            // built as a uint; the final OR masks the widened low half to 32 bits so it cannot
            // spill into the high half.
            ulong high = 18374686479671623680ul & (ulong)bytes[7] << 56 | 71776119061217280ul & (ulong)bytes[6] << 48 | 280375465082880ul & (ulong)bytes[5] << 40 | 1095216660480ul & (ulong)bytes[4] << 32;
            uint low = 4278190080u & (uint)bytes[3] << 24 | 16711680u & (uint)bytes[2] << 16 | 65280u & (uint)bytes[1] << 8 | 255u & bytes[0];
            long value = (long)high | 4294967295L & low;
            return value;
        }
        public float kX() {
            byte[] bytes = a(4);
            float value = x(bytes, 0);
            return value;
        }
        public double kB() {
            byte[] bytes = a(8);
            double value = G(bytes, 0);
            return value;
        }
        public int kj() {
            byte[] bytes = a(2);
            // Big-endian: bytes[0] is the high byte. For bytes {0x12, 0x34} the result is 0x1234,
            // the reverse of wo.
            int value = 65280 & bytes[0] << 8 | 255 & bytes[1];
            return value;
        }
        public int kg() {
            byte[] bytes = a(3);
            int value = 16711680 & bytes[0] << 16 | 65280 & bytes[1] << 8 | 255 & bytes[2];
            return value;
        }
        public int kh() {
            byte[] bytes = a(4);
            int value = (int)(4278190080L & bytes[0] << 24) | 16711680 & bytes[1] << 16 | 65280 & bytes[2] << 8 | 255 & bytes[3];
            return value;
        }
        public long kA() {
            byte[] bytes = a(8);
            ulong high = 18374686479671623680ul & (ulong)bytes[0] << 56 | 71776119061217280ul & (ulong)bytes[1] << 48 | 280375465082880ul & (ulong)bytes[2] << 40 | 1095216660480ul & (ulong)bytes[3] << 32;
            uint low = 4278190080u & (uint)bytes[4] << 24 | 16711680u & (uint)bytes[5] << 16 | 65280u & (uint)bytes[6] << 8 | 255u & bytes[7];
            long value = (long)high | 4294967295L & low;
            return value;
        }
        public float ky() {
            byte[] bytes = a(4);
            float value = m(bytes, 0);
            return value;
        }
        public double kD() {
            byte[] bytes = a(8);
            double value = P(bytes, 0);
            return value;
        }
        /// <summary>
        /// Always allocates a new array of exactly count bytes, so the result is not overwritten by
        /// later reads the way the shared buffer from a is.
        /// </summary>
        public byte[] Nk(int count) {
            byte[] bytes = new byte[count];
            s(bytes, count);
            return bytes;
        }
        /// <summary>
        /// The array from a can be the 128-byte shared buffer, so only the first count bytes are
        /// decoded.
        /// </summary>
        public virtual string RN(int count, Encoding encoding) {
            byte[] bytes = a(count);
            string text = b(bytes, 0, count, encoding);
            return text;
        }
        /// <summary>
        /// BitConverter uses the platform byte order, so on a little-endian machine this reads a
        /// little-endian float.
        /// </summary>
        public static float x(byte[] data, int offset) {
            float value = System.BitConverter.ToSingle(data, offset);
            return value;
        }
        public static float m(byte[] data, int offset) {
            // The four bytes are reversed into a new array before conversion, so this reads the
            // byte order opposite to x; on a little-endian machine that is big-endian.
            data = t(data, offset, 4);
            float value = System.BitConverter.ToSingle(data, 0);
            return value;
        }
        public static double G(byte[] data, int offset) {
            double value = System.BitConverter.ToDouble(data, offset);
            return value;
        }
        public static double P(byte[] data, int offset) {
            data = t(data, offset, 8);
            double value = System.BitConverter.ToDouble(data, 0);
            return value;
        }
        public static int Y(byte[] data, int offset) {
            int value = 255 & data[offset];
            return value;
        }
        public static int C(byte[] data, int offset) {
            int value = 65280 & data[1 + offset] << 8 | 255 & data[offset];
            return value;
        }
        public static int L(byte[] data, int offset) {
            int value = (int)(4278190080L & data[3 + offset] << 24) | 16711680 & data[2 + offset] << 16 | 65280 & data[1 + offset] << 8 | 255 & data[offset];
            return value;
        }
        public static long n(byte[] data, int offset) {
            ulong high = 18374686479671623680ul & (ulong)data[7 + offset] << 56 | 71776119061217280ul & (ulong)data[6 + offset] << 48 | 280375465082880ul & (ulong)data[5 + offset] << 40 | 1095216660480ul & (ulong)data[4 + offset] << 32;
            uint low = 4278190080u & (uint)data[3 + offset] << 24 | 16711680u & (uint)data[2 + offset] << 16 | 65280u & (uint)data[1 + offset] << 8 | 255u & data[offset];
            long value = (long)high | 4294967295L & low;
            return value;
        }
        public static int e(byte[] data, int offset) {
            int value = 65280 & data[offset] << 8 | 255 & data[1 + offset];
            return value;
        }
        public static int b(byte[] data, int offset) {
            int value = 16711680 & data[offset] << 16 | 65280 & data[1 + offset] << 8 | 255 & data[2 + offset];
            return value;
        }
        public static int J(byte[] data, int offset) {
            int value = (int)(4278190080L & data[offset] << 24) | 16711680 & data[1 + offset] << 16 | 65280 & data[2 + offset] << 8 | 255 & data[3 + offset];
            return value;
        }
        /// <summary>
        /// Returns null for null data instead of throwing; any exception from the encoding is
        /// rethrown as an IOException with a null message and the original as inner exception.
        /// </summary>
        public static string b(byte[] data, int offset, int count, Encoding encoding) {
            string text;
            if (data == null) {
                text = null;
            }
            else {
                try {
                    text = encoding.GetString(data, offset, count);
                }
                catch (System.Exception ex) {
                    throw new System.IO.IOException(null, ex);
                }
            }
            return text;
        }
        /// <summary>
        /// Copies count bytes from data starting at offset in reverse order; for data {1, 2, 3, 4},
        /// offset 0 and count 4 the result is {4, 3, 2, 1}. The input array is left unchanged.
        /// </summary>
        public static byte[] t(byte[] data, int offset, int count) {
            byte[] reversed = new byte[count];
            for (int index = 0; index < count; index++) {
                reversed[index] = data[offset + count - 1 - index];
            }
            return reversed;
        }
        private readonly int BufferSize = 128;
        /// <summary>
        /// Requests of up to BufferSize bytes are read into the shared buffer, which is returned as
        /// is and may be longer than count; larger requests get a fresh array from Nk.
        /// </summary>
        protected byte[] a(int count) {
            byte[] bytes;
            if (count <= BufferSize) {
                s(buffer, count);
                bytes = buffer;
            }
            else {
                bytes = this.Nk(count);
            }
            return bytes;
        }
        /// <summary>
        /// Created once in the constructor and reused by every small read; its contents change on
        /// each call to a.
        /// </summary>
        private byte[] buffer;
        protected IfA() {
            buffer = new byte[BufferSize];
        }
    }
}
