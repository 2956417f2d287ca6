/*
 * Adds QUIC variable-length integer coding on top of ByteBuffer. The top two bits of the first
 * byte select a total size of 1, 2, 4 or 8 bytes, and the remaining 6, 14, 30 or 62 bits hold the
 * value, most significant byte first. VarIntLength predicts the size WriteVarInt will use. The
 * Sized and Pair variants put an explicit size varint in front, so that ReadSizedVarInt can check
 * it. Frames call these methods in field order on one shared instance.
 */
using System;

namespace ConnectionProperties
{
    // Coder for QUIC Protocol
    internal sealed class FrameBuffer : ByteBuffer
    {
        public FrameBuffer() : base()
        {

        }

        public FrameBuffer(byte[] b) : base(b)
        {

        }

        // Check the consumed byte length of a variable-length integer to be encoded
        public static int VarIntLength(long b)
        {
            int length;

            // Negative input throws; values above 2^62 - 1 return -1 rather than throwing.
            if (b < 0)
            {
                throw new EdiException(-1, "Failed to write variable length integer: " + b);
            }
            else if (b <= 63)
            {
                length = 1;
            }
            else if (b <= 16383)
            {
                length = 2;
            }
            else if (b <= 1073741823)
            {
                length = 4;
            }
            else if (b <= 4611686018427387903L)
            {
                length = 8;
            }
            else
            {
                length = -1;
            }

            return length;
        }

        public void WriteVarInt(long b)
        {
            // One-byte values go through z. Larger values are split with shifts and masks, and the
            // size prefix 0x40, 0x80 or 0xc0 is ORed into the first byte. For example, 300 (0x12C)
            // becomes 0x41, 0x2C.
            if (b >= 0 && b <= 63)
            {
                z((byte)b);
            }
            else if (b >= 0 && b <= 16383)
            {
                this.j((int)(b >> 8) | 0x40);
                this.j((int)(b & 0xFF));
            }
            else if (b >= 0 && b <= 1073741823)
            {
                this.j((int)((b >> 24) & 0xFF) | 0x80);
                this.j((int)((b >> 16) & 0xFF));
                this.j((int)((b >> 8) & 0xFF));
                this.j((int)(b & 0xFF));
            }
            else if (b >= 0 && b <= 4611686018427387903L)
            {
                this.j((int)((b >> 56) & 0xFF) | 0xc0);
                this.j((int)((b >> 48) & 0xFF));
                this.j((int)((b >> 40) & 0xFF));
                this.j((int)((b >> 32) & 0xFF));
                this.j((int)((b >> 24) & 0xFF));
                this.j((int)((b >> 16) & 0xFF));
                this.j((int)((b >> 8) & 0xFF));
                this.j((int)(b & 0xFF));
            }
            else
            {
                throw new EdiException(-1, "Failed to write variable length integer.");
            }
        }

        public void WriteSizedVarInt(long b)
        {
            // Chooses the same size WriteVarInt will use, then writes that size as its own varint
            // ahead of the value. For example, 300 gives 0x02, 0x41, 0x2C.
            int length = 8;

            if (b >= 0 && b <= 63)
            {
                length = 1;
            }
            else if (b >= 0 && b <= 16383)
            {
                length = 2;
            }
            else if (b >= 0 && b <= 1073741823)
            {
                length = 4;
            }
            else if (b >= 0 && b <= 4611686018427387903L)
            {
                length = 8;
            }
            else
            {
                throw new EdiException(-1, "Invalid variable length integer.");
            }

            this.WriteVarInt(length);
            this.WriteVarInt(b);
        }

        // Returns a variable-length integer with decoded bytes.
        public long ReadVarIntWithSize(int[] b)
        {
            long temp = this.t() & 0xFF;
            // The prefix 0..3 becomes 2^prefix, giving 1, 2, 4 or 8, and the low 6 bits are kept
            // as the top value bits. For example, a first byte of 0x41 gives length 2 and temp
            // 0x01, then (0x01 << 8) | 0x2C = 300.
            int length = (int)((temp & 0xc0) >> 6);

            length = (int)Math.Pow(2, length);

            temp &= 0x3f;

            // When a non-empty array is passed, its first slot receives the encoded size so the
            // caller can compare it.
            if (b != null && b.Length > 0)
            {
                b[0] = length;
            }

            long value;

            if (length == 1)
            {
                value = temp;
            }
            else if (length == 2)
            {
                value = (temp << 8) | (this.t() & 0xFF);
            }
            else if (length == 4)
            {
                value = (temp << 24) | this.V();
            }
            else if (length == 8)
            {
                value = (temp << 56) | this.TS(7);
            }
            else
            {
                throw new EdiException(-1, "Failed to decode variable length integer.");
            }

            return value;
        }

        public long ReadVarInt()
        {
            long v = this.ReadVarIntWithSize(null);

            return v;
        }

        public long ReadSizedVarInt()
        {
            int length = (int)this.ReadVarInt();
            int[] length2 = new int[1];

            long value = this.ReadVarIntWithSize(length2);

            // Throws when the declared size differs from the actual encoding, such as a declared 2
            // in front of a one-byte value.
            if (length != length2[0])
            {
                throw new EdiException(-1, "Failed to decode length and variable length integer.");
            }

            return value;
        }

        // Write a variable-length integer with length byte.
        public void WriteVarIntPair(long b, long v)
        {
            // Reading this back takes ReadVarInt followed by ReadSizedVarInt.
            this.WriteVarInt(b);
            this.WriteSizedVarInt(v);
        }

        // Write a byte array prefixed with its variable-length integer length.
        public void WriteLengthPrefixed(byte[] b)
        {
            // b must not be null because its Length is read. An empty array writes only the zero
            // length.
            this.WriteVarInt(b.Length);

            if (b.Length > 0)
            {
                this.e(b);
            }
        }

        public override void Reset()
        {
            base.L = 0;
            this.fjz = 0;
        }
    }
}
