/*
 * Encodes integers, floats and strings as bytes and hands them to WriteRaw. Subclasses implement
 * WriteRaw along with length, array and flush access. Integer writers fill a 255-byte scratch
 * array from index 0, placing the most significant byte first in both the plain and BigEndian
 * variants, and then pass the leading 1 to 8 bytes to WriteRaw. Float, double and string writers
 * build a separate array and go through WriteBytes instead. The static helpers convert values to
 * byte arrays without writing anything.
 */
namespace QueryEngine
{
    /// <summary>
    /// The super class for all output streams that support writing in 
    /// a known order.
    /// </summary>
    internal abstract class BinaryWriterBase : OutputStreamBase
    {
        /// <summary>
        /// Scratch array shared by every integer writer and passed straight to WriteRaw, so its
        /// contents are valid only until the next write call.
        /// </summary>
        private byte[] buffer;
        /// <param name="bytes">The byte array to write</param>
        /// <param name="offset">The start offset of hte byte array to write</param>
        /// <param name="count">The number of bytes to write</param>
        public abstract void WriteRaw(byte[] bytes, int offset, int count);

        /// <returns>The number of bytes written so far.</returns>
        public abstract int GetLength();

        /// <returns>The byte array backing this stream.</returns>
        public abstract byte[] ToArray();
        /// <summary>Close this stream.</summary>
        public abstract void Flush();

        protected BinaryWriterBase()
        {
            buffer = new byte[255];
        }

        /// <summary>Write the given unsigned byte.</summary>
        /// <param name="value">The unsigned byte to write.</param>
        public void WriteByte(int value)
        {
            // Only the low 8 bits are kept, so 0x1FF writes 0xFF.
            buffer[0] = (byte) (((int) value) & 0xff);
            WriteRaw(buffer, 0, 1);
        }

        /// <summary>Write the given unsigned short.</summary>
        /// <param name="value">The unsigned short to write.</param>
        public void WriteInt16(int value)
        {
            // The low byte goes to index 1 and the high byte to index 0, so 0x1234 is written as
            // 0x12, 0x34. Bits above 16 are dropped.
            buffer[1] = (byte) (((int) value) & 0xff);
            buffer[0] = (byte) ((((int) value) >> 8) & 0xff);
            WriteRaw(buffer, 0, 2);
        }

        /// <summary>Write the given 3-byte unsigned int.</summary>
        /// <param name="value">The 3-byte unsigned int to write.</param>
        public void WriteInt24(int value)
        {
            // 0x123456 is written as 0x12, 0x34, 0x56, and the top byte of value is discarded.
            buffer[2] = (byte) (((int) value) & 0xff);
            buffer[1] = (byte) ((((int) value) >> 8) & 0xff);
            buffer[0] = (byte) ((((int) value) >> 16) & 0xff);
            WriteRaw(buffer, 0, 3);
        }

        /// <summary>Write the given 4-byte int.</summary>
        /// <param name="value">The int to write.</param>
        public void WriteInt32(int value)
        {
            // -1 writes FF FF FF FF, and 0x01020304 writes 01 02 03 04.
            buffer[3] = (byte) (((int) value) & 0xff);
            buffer[2] = (byte) ((((int) value) >> 8) & 0xff);
            buffer[1] = (byte) ((((int) value) >> 16) & 0xff);
            buffer[0] = (byte) ((((int) value) >> 24) & 0xff);
            WriteRaw(buffer, 0, 4);
        }

        /// <summary>Write the given 8-byte long.</summary>
        /// <param name="value">The long to write.</param>
        public void WriteInt64(long value)
        {
            // >> on a long is arithmetic, but each byte is masked to 0xff. So -1 writes eight 0xFF
            // bytes, and the sign bit ends up as the top bit of buffer[0].
            buffer[7] = (byte) (((long) value) & 0xff);
            buffer[6] = (byte) ((((long) value) >> 8) & 0xff);
            buffer[5] = (byte) ((((long) value) >> 16) & 0xff);
            buffer[4] = (byte) ((((long) value) >> 24) & 0xff);
            buffer[3] = (byte) ((((long) value) >> 32) & 0xff);
            buffer[2] = (byte) ((((long) value) >> 40) & 0xff);
            buffer[1] = (byte) ((((long) value) >> 48) & 0xff);
            buffer[0] = (byte) ((((long) value) >> 56) & 0xff);
            WriteRaw(buffer, 0, 8);
        }

        /// <summary>
        /// Produces the same byte order as WriteInt16, with the high byte at index 0.
        /// </summary>
        public void WriteInt16BigEndian(int value)
        {
            buffer[1] = (byte) (((int) value) & 0xff);
            buffer[0] = (byte) ((((int) value) >> 8) & 0xff);
            WriteRaw(buffer, 0, 2);
        }

        public void WriteInt24BigEndian(int value)
        {
            buffer[2] = (byte) (((int) value) & 0xff);
            buffer[1] = (byte) ((((int) value) >> 8) & 0xff);
            buffer[0] = (byte) ((((int) value) >> 16) & 0xff);
            WriteRaw(buffer, 0, 3);
        }

        public void WriteInt32BigEndian(int value)
        {
            buffer[3] = (byte) (((int) value) & 0xff);
            buffer[2] = (byte) ((((int) value) >> 8) & 0xff);
            buffer[1] = (byte) ((((int) value) >> 16) & 0xff);
            buffer[0] = (byte) ((((int) value) >> 24) & 0xff);
            WriteRaw(buffer, 0, 4);
        }

        /// <summary>
        /// Same byte layout as WriteInt64: 1 is written as seven zero bytes followed by 0x01.
        /// </summary>
        public void WriteInt64BigEndian(long value)
        {
            buffer[7] = (byte) (((long) value) & 0xff);
            buffer[6] = (byte) ((((long) value) >> 8) & 0xff);
            buffer[5] = (byte) ((((long) value) >> 16) & 0xff);
            buffer[4] = (byte) ((((long) value) >> 24) & 0xff);
            buffer[3] = (byte) ((((long) value) >> 32) & 0xff);
            buffer[2] = (byte) ((((long) value) >> 40) & 0xff);
            buffer[1] = (byte) ((((long) value) >> 48) & 0xff);
            buffer[0] = (byte) ((((long) value) >> 56) & 0xff);
            WriteRaw(buffer, 0, 8);
        }

        public void WriteBytes(byte[] bytes)
        {
            // Writes the whole array from index 0, so bytes must be non-null.
            WriteRaw(bytes, 0, bytes.Length);
        }

        public int WriteString(string text, System.Text.Encoding encoding)
        {
            // EncodeString returns null when text is null.
            byte[] encoded = BinaryWriterBase.EncodeString(text, encoding);
            this.WriteBytes(encoded);
            // Returns the encoded byte count, not the character count: under UTF-8 the text "aé"
            // returns 3.
            int toReturn = encoded.Length;
            return toReturn;
        }

        public void WriteSingleBigEndian(float value)
        {
            // GetSingleBytes follows the host byte order, so reversing it gives
            // most-significant-first on little-endian hosts.
            byte[] bytes = BinaryWriterBase.GetSingleBytes(value);
            bytes = BinaryWriterBase.ReverseBytes(bytes);
            this.WriteBytes(bytes);
        }

        public void WriteSingle(float value)
        {
            // Written in host byte order without reversal.
            byte[] bytes = BinaryWriterBase.GetSingleBytes(value);
            this.WriteBytes(bytes);
        }

        public void WriteDoubleBigEndian(double value)
        {
            byte[] bytes = BinaryWriterBase.GetDoubleBytes(value);
            bytes = BinaryWriterBase.ReverseBytes(bytes);
            this.WriteBytes(bytes);
        }

        public void WriteDouble(double value)
        {
            byte[] bytes = BinaryWriterBase.GetDoubleBytes(value);
            this.WriteBytes(bytes);
        }

        public static byte[] GetSingleBytes(float value)
        {
            byte[] toReturn = System.BitConverter.GetBytes((float) (value));
            return toReturn;
        }

        public static byte[] GetDoubleBytes(double value)
        {
            byte[] toReturn = System.BitConverter.GetBytes((double) (value));
            return toReturn;
        }

        public static byte[] EncodeString(string text, System.Text.Encoding encoding)
        {
            byte[] toReturn;
            if (text == null) return null;
            try
            {
                // Any exception from the encoder, including one caused by a null encoding, becomes
                // IOException with a null message and the original exception as its inner
                // exception.
                toReturn = encoding.GetBytes(text);
            }
            catch (System.Exception e)
            {
                throw new System.IO.IOException(null, e);
            }

            return toReturn;
        }

        protected void ThrowWriteError(System.Exception e)
        {
            // Always throws. With an exception, only its Message is carried over and the original
            // is not attached; with null, a fixed message is used instead.
            if (e != null)
            {
                string toReturn = "";
                toReturn = e.Message;
                throw new System.IO.IOException(toReturn);
            }
            else
            {
                throw new System.IO.IOException("Cannot write bytes to the stream.");
            }
        }

        public static byte[] ReverseBytes(byte[] bytes)
        {
            // Returns a new reversed array: l walks down from the last index, so [1,2,3] gives
            // [3,2,1]. The input is not modified.
            byte[] toReturn = new byte[bytes.Length];
            int l = bytes.Length - 1;
            foreach (var t in bytes)
            {
                toReturn[l--] = t;
            }

            return toReturn;
        }
    }
}
