/*
 * Reads and writes variable-length integers on top of IBufferCursor: the top two bits of the first
 * byte give an encoded length of 1, 2, 4 or 8 bytes, and the rest holds the value, written
 * big-endian. The sized variants write the length first as its own varint and check it on reading.
 * WriteLengthPrefixedBytes puts a varint length in front of raw bytes.
 */
namespace QueryEngine
{
    sealed class QuicBuffer : IBufferCursor
    {
        public QuicBuffer() : base()
        {
        }

        public QuicBuffer(byte[] data) : base(data)
        {
        }

        // 几个字节来编码一个整数
        public static int GetVarIntLength(long value)
        {
            // Negative values throw; values above 4611686018427387903, the largest 62-bit value,
            // return -1 rather than throwing.
            if (value < 0)
            {
                throw new CertificateException(-1, "Failed to write variable length integer: " + value);
            }

            if (value <= 63)
            {
                return 1;
            }

            if (value <= 16383)
            {
                return 2;
            }

            if (value <= 1073741823)
            {
                return 4;
            }

            if(value <= 4611686018427387903)
            {
                return 8;
            }

            return -1;
        }

        public void WriteVarInt(long value)
        {
            if (value >= 0 && value <= 63)
            {
                I((byte)value);
            }
            else if (value >= 0 && value <= 16383)
            {
                // Example: 300 becomes (300 >> 8) | 64 = 65 followed by 300 & 255 = 44; the 64
                // marks a two-byte value.
                k((int)(value >> 8) | 64);
                k((int)(value & 255));
            }
            else if (value >= 0 && value <= 1073741823)
            {
                // 128 and 192 mark four-byte and eight-byte values; the prefix bits are free
                // because the value fits in 30 or 62 bits.
                k((int)((value >> 24) & 255) | 128);
                k((int)((value >> 16) & 255));
                k((int)((value >> 8) & 255));
                k((int)(value & 255));
            }
            else if (value >= 0 && value <= 4611686018427387903)
            {
                k((int)((value >> 56) & 255) | 192);
                k((int)((value >> 48) & 255));
                k((int)((value >> 40) & 255));
                k((int)((value >> 32) & 255));
                k((int)((value >> 24) & 255));
                k((int)((value >> 16) & 255));
                k((int)((value >> 8) & 255));
                k((int)(value & 255));
            }
            else
            {
                throw new CertificateException(-1, "Failed to write variable length integer.");
            }
        }

        public void WriteSizedVarInt(long value)
        {
            // The branches only choose n, which matches GetVarIntLength; for 300, n is 2, so 2 is
            // written before the two bytes of 300.
            var n = 8;
            if (value >= 0 && value <= 63)
            {
                n = 1;
            }
            else if (value >= 0 && value <= 16383)
            {
                n = 2;
            }
            else if (value >= 0 && value <= 1073741823)
            {
                n = 4;
            }
            else if (value >= 0 && value <= 4611686018427387903)
            {
                n = 8;
            }
            else
            {
                throw new CertificateException(-1, "Invalid variable length integer.");
            }
            WriteVarInt(n);
            WriteVarInt(value);
        }

        public long ReadVarIntWithSize(int[] sizeOut)
        {
            var u = (long)B() & 255L;
            // Example: a first byte of 0x41 has top bits 01, giving len 1 << 1 = 2 and a remaining
            // value of 1 after the mask.
            var len = 1 << (((int)u & 192) >> 6);
            u &= 63L;

            // sizeOut, when given, receives the encoded length so that callers such as
            // ReadSizedVarInt can check it.
            if (sizeOut != null && sizeOut.Length > 0)
            {
                sizeOut[0] = len;
            }
            if (len == 1)
            {
                return u;
            }
            if (len == 2) // [01]...... ........
            {
                return (u << 8) | (B() & 255);
            }
            if (len == 4) // [10]....................
            {
                return (u << 24) | e();
            }
            if (len == 8) // [11]................ ................ ................ ................
            {
                return (u << 56) | Wg(7);
            }
            throw new CertificateException(-1, "Failed to decode variable length integer.");
        }

        public long ReadVarInt()
        {
            var ret = ReadVarIntWithSize(null);
            return ret;
        }

        public long ReadSizedVarInt()
        {
            // The stored length must equal the length the following varint actually uses;
            // otherwise this throws.
            var len = (int)ReadVarInt();
            var tmp = new int[1];
            var ret = ReadVarIntWithSize(tmp);
            if (len != tmp[0])
            {
                throw new CertificateException(-1, "Failed to decode length and variable length integer.");
            }
            return ret;
        }

        public void WriteVarIntPair(long first, long second)
        {
            WriteVarInt(first);
            // Only the second value is written in the sized form.
            WriteSizedVarInt(second);
        }

        public void WriteLengthPrefixedBytes(byte[] data)
        {
            WriteVarInt(data.Length);
            // An empty array writes just the zero length.
            if (data.Length > 0)
            {
                x(data);
            }
        }

        public override void Reset()
        {
            azb = P = 0;
        }
    }
}
