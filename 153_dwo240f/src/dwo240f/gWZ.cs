/*
 * Computes a 128-bit hash over text or bytes and returns it as a string. Text goes to the LJ
 * encoder, which is built with this instance. gO and i(byte[],int,int) mix bytes into two 64-bit
 * lanes, 16 bytes per block, and mix each call's leftover bytes at the end of that call. U() calls
 * encoder.c(), folds in the total byte count, applies FinalMix to both lanes and joins their
 * decimal forms.
 */
namespace dwo240f
{
    using System;
    /// <summary>
    /// <para>Computes 128-bit hash code
    /// </para>
    /// </summary>
    internal class gWZ : qk
    {
        /// <summary>
        /// Both lanes start from the low 32 bits of this seed.
        /// </summary>
        private static ulong seed = 3782874213UL;

        private ulong hash1;

        private ulong hash2;

        private int length;

        private LJ encoder;

        private byte[] buffer = new byte[8];

        /// <summary>
        /// <para>Constructor </para>
        /// </summary>
        public gWZ()
        {
            encoder = new LJ("utf-8", this);
            hash1 = seed & 0x00000000FFFFFFFFUL;
            hash2 = seed & 0x00000000FFFFFFFFUL;
        }

        /// <summary>
        /// <para>Add string input</para>
        /// </summary>
        public void i(string text)
        {
            encoder.U(text);
        }

        /// <summary>
        /// <para>Add binary input</para>
        /// </summary>
        public void i(byte[] data, int offset, int count)
        {
            // Each 16-byte block is read as two 64-bit words. Each word is multiplied, rotated,
            // multiplied again and xored into its lane; then the lanes are rotated, added to each
            // other and scaled.
            const UInt64 c1 =   0x87C37B91114253D5;
            const UInt64 c2 =   0x4CF5AD432745937F;
            UInt64 k1 = 0;
            UInt64 k2 = 0;
            int position = offset;
            int tail = (int)(offset + (count & ~15));
            while (position < tail)
            {
                k1 = i(data, position);
                k2 = i(data, position + 8);
                k1 *= c1;
                k1 = k1 << 31 | k1 >> (64 - 31);
                k1 *= c2;
                hash1 ^= k1;
                hash1 = hash1 << 27 | hash1 >> (64 - 27);
                hash1 += hash2;
                hash1 = hash1 * 5 + 1390208809;
                k2 *= c2;
                k2 = k2 << 33 | k2 >> (64 - 33);
                k2 *= c1;
                hash2 ^= k2;
                hash2 = hash2 << 31 | hash2 >> (64 - 31);
                hash2 += hash1;
                hash2 = hash2 * 5 + 944331445;
                position = position + 16;
            }
            k1 = 0;
            k2 = 0;
            // Leftover bytes are packed little-endian, bytes 8 to 14 of the tail into k2 and bytes
            // 0 to 7 into k1. For example, count 21 leaves rest 5, so only k1 is filled, from
            // bytes tail to tail+4. Because tails are mixed per call, splitting the same bytes
            // over different calls changes the hash.
            int rest = count & 15;
            if (rest > 8)
            {
                if (rest > 14)
                    k2 |= ((UInt64)(data[tail + 14] &  0xFF)) << 48;
                if (rest > 13)
                    k2 |= ((UInt64)(data[tail + 13] &  0xFF)) << 40;
                if (rest > 12)
                    k2 |= ((UInt64)(data[tail + 12] &  0xFF)) << 32;
                if (rest > 11)
                    k2 |= ((UInt64)(data[tail + 11] &  0xFF)) << 24;
                if (rest > 10)
                    k2 |= ((UInt64)(data[tail + 10] &  0xFF)) << 16;
                if (rest > 9)
                    k2 |= ((UInt64)(data[tail + 9] &  0xFF)) << 8;
                k2 |= ((UInt64)(data[tail + 8] &  0xFF));
                k2 *= c2;
                k2 = k2 << 33 | k2 >> (64 - 33);
                k2 *= c1;
                hash2 ^= k2;
            }
            if (rest > 0)
            {
                if (rest > 7)
                    k1 |= ((UInt64)(data[tail + 7] &  0xFF)) << 56;
                if (rest > 6)
                    k1 |= ((UInt64)(data[tail + 6] &  0xFF)) << 48;
                if (rest > 5)
                    k1 |= ((UInt64)(data[tail + 5] &  0xFF)) << 40;
                if (rest > 4)
                    k1 |= ((UInt64)(data[tail + 4] &  0xFF)) << 32;
                if (rest > 3)
                    k1 |= ((UInt64)(data[tail + 3] &  0xFF)) << 24;
                if (rest > 2)
                    k1 |= ((UInt64)(data[tail + 2] &  0xFF)) << 16;
                if (rest > 1)
                    k1 |= ((UInt64)(data[tail + 1] &  0xFF)) << 8;
                k1 |= ((UInt64)(data[tail + 0] &  0xFF));
                k1 *= c1;
                k1 = k1 << 31 | k1 >> (64 - 31);
                k1 *= c2;
                hash1 ^= k1;
            }
            // length counts bytes across all calls and feeds into the final mix.
            length = length + count;
        }

        /// <summary>
        /// <para>Returns computed hash code</para>
        /// </summary>
        public string U()
        {
            encoder.c();
            hash1 ^= (UInt64)length;
            hash2 ^= (UInt64)length;
            hash1 = hash1 + hash2;
            hash2 = hash2 + hash1;
            hash1 = FinalMix(hash1);
            hash2 = FinalMix(hash2);
            hash1 = hash1 + hash2;
            hash2 = hash2 + hash1;
            // Both lanes are written as decimal numbers joined without a separator, so the string
            // length varies.
            return hash1.ToString() + hash2.ToString();
        }

        private static ulong FinalMix(ulong value)
        {
            value ^= value >> 33;
            value *= 18397679294719823053UL;
            value ^= value >> 33;
            value *= 14181476777654086739UL;
            value ^= value >> 33;
            return value;
        }

        /// <summary>
        /// Reads 8 bytes at offset with BitConverter, so 8 bytes must be available there.
        /// </summary>
        public static ulong i(byte[] data, int offset)
        {
            return BitConverter.ToUInt64(data, offset);
        }

        /// <summary>
        /// Byte entry point with the same effect as i(data, offset, count).
        /// </summary>
        public void gO(byte[] data, int offset, int count)
        {
            i(data, offset, count);
        }
    }
}
