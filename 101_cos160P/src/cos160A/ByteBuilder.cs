/*
 * Collects bytes in an array whose used prefix is tracked by length. Each append first calls
 * EnsureCapacity, which swaps in a larger array when the current one is too small. ToArray returns
 * a new array sized to exactly the used length.
 */
namespace cos160A
{
    using System;

    /// <summary>
    /// Growable byte buffer.
    /// </summary>
    internal class ByteBuilder
    {
        public static byte[] Empty = new byte[0];
        private static byte utf8TwoByteLead = (byte)192;
        private static byte[] utf8LeadBytes = new byte[]{(byte)192, (byte)224, (byte)240, (byte)248, (byte)252}; // 0xC0 0xE0 0xF0 0xF8 0xFC
        /// <summary>
        /// Backing array; its Length is the real capacity, and only the first length bytes hold
        /// appended data.
        /// </summary>
        private byte[] buffer;
        private int length;
        private int capacity;
        private string encoding = "utf-8";
        private bool collectOnGrow = false;

        public ByteBuilder()
        {
            buffer = new byte[256];
            capacity = -1;
        }

        public ByteBuilder(int initialCapacity)
        {
            buffer = new byte[initialCapacity];
            capacity = initialCapacity;
        }

        public ByteBuilder Append(byte[] source, int start, int end)
        {
            if (source != null)
            {
                // end is exclusive, so start 4 and end 10 give 6 bytes.
                int count = end - start;

                EnsureCapacity(count);

                MyX.w(source, start, buffer, length, count);

                length += count;
            }

            return this;
        }

        public ByteBuilder Append(byte value)
        {
            EnsureCapacity(1);

            buffer[length++] = value;

            return this;
        }

        private void EnsureCapacity(int extra)
        {
            int required = length + extra;

            if (buffer.Length < required)
            {
                // Grows to a quarter more than needed: with length 250 and extra 10, required is
                // 260 and the new array holds 325 bytes.
                byte[] grown = new byte[required + required / 4];

                MyX.w(buffer, 0, grown, 0, length);

                buffer = grown;

                if (collectOnGrow)
                {
                    System.GC.Collect();
                }
            }
        }

        public byte[] ToArray()
        {
            byte[] result = new byte[length];

            MyX.w(buffer, 0, result, 0, length);

            return result;
        }
    }
}
