using System;

namespace welleFen
{
		/// <summary>
		/// ByteArrayBuilder.
        /// This class collects bytes and numbers into a byte array.
		/// </summary>
    internal sealed class ByteArrayBuilder
    {
        /// <summary>
        /// Capacity may exceed the number of collected bytes. Only the first length bytes are
        /// meaningful.
        /// </summary>
        private byte[] buffer;
        private int length;

        /// <summary>
        /// Set to -1 in the constructor.
        /// </summary>
        private int mark;

        private string webName = Cji.W().WebName;

        private bool collectOnGrow = false;

        /// <summary>
        /// Starts with 256 bytes of capacity, so the first appends up to that size need no
        /// reallocation.
        /// </summary>
        internal ByteArrayBuilder()
        {
            {
                buffer = new byte[256];
                mark = -1;
            }
        }

        /// <summary>
        /// The Append method appends byte array into a current sequence.
        /// </summary>
        /// <param name="bytes">
        /// A byte array to append.
        /// </param>
        /// <returns>
        /// ByteArrayBuilder
        /// </returns>
        internal ByteArrayBuilder Append(byte[] bytes)
        {
        // Reads bytes.Length before the null check in the range overload is reached, so a null
        // array throws here.
        ByteArrayBuilder result = Append(bytes, 0, bytes.Length);
            return result;
        }

        /// <summary>
        /// The Append method appends range of bytes in a byte array into a sequence.
        /// </summary>
        /// <param name="bytes">
        /// A byte array which contains bytes to append to the sequence.
        /// </param>
        /// <param name="start">
        /// A start position in a byte array.
        /// </param>
        /// <param name="end">
        /// An end position in a byte array.
        /// </param>
        /// <returns>
        /// ByteArrayBuilder
        /// </returns>
        internal ByteArrayBuilder Append(byte[] bytes, int start, int end)
        {
            {
                if (bytes != null)
                {
                    int count = end - start;
                    // Must run before the copy so the destination has room for count bytes at
                    // position length.
                    EnsureCapacity(count);
                    Cil.C(bytes, start, buffer, length, count);
                    // Advances length only after the copy, so ToArray never includes unwritten
                    // space.
                    length = length + count;
                }

                return this;
            }
        }

        /// <summary>
        /// The AppendInt32 method appends 32bit number into a byte sequence.
        /// </summary>
        /// <param name="value">
        /// Number to append.
        /// </param>
        /// <returns>
        /// ByteArrayBuilder.
        /// </returns>
        internal ByteArrayBuilder AppendInt32(int value)
        {
            {
                // Appends whatever byte array Cji.K returns for the value, in the order it returns
                // them.
                return Append(Cji.K(value));
            }
        }

        /// <summary>
        /// The EnsureCapacity ensures that a buffer have enough free space.
        /// </summary>
        /// <param name="size">A space to ensure.</param>
        private void EnsureCapacity(int size)
        {
            {
                // Growth adds a quarter of the required size on top. For example, length 250 plus
                // size 10 needs 260, so the new buffer has 325 bytes. This spreads the copying
                // cost over many appends.
                int required = length + size;
                if (buffer.Length < required)
                {
                    byte[] grown = new byte[required + required / 4];
                    // Copies only the collected bytes; the rest of the new buffer stays zero.
                    Cil.C(buffer, 0, grown, 0, length);
                    buffer = grown;
                    // Off by default, because a forced full collection on every growth is
                    // expensive.
                    if (collectOnGrow == true)
                    {
                        System.GC.Collect();
                    }
                }
            }
        }

        /// <summary>
        /// ToArray returns a current byte array.
        /// </summary>
        /// <returns>
        /// The collected bytes.
        /// </returns>
        internal byte[] ToArray()
        {
            byte[] bytes = new byte[length];
            Cil.C(buffer, 0, bytes, 0, length);
            byte[] result = bytes;
            return result;
        }
    }
}
