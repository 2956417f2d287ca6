/*
 * Reads a byte array in order through a single cursor, decoding little-endian and big-endian
 * integers, floats, and ASCII or UTF-16 strings. Every read advances the shared position, so the
 * calls must follow the layout of the data. Mark and Reset save the cursor and rewind to it once,
 * and Seek and Skip move it directly. ReadByte past the end throws IOException, and string
 * decoding errors are rethrown as IOException.
 */
using System;
using System.IO;
using System.Text;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsByteReader
    {
        private static Encoding asciiEncoding = Encoding.ASCII;
        private static Encoding unicodeEncoding = Encoding.Unicode;
        private byte[] empty = new byte[ 0] ;
        private byte[] buffer;
        /// <summary>
        /// Index of the last consumed byte: -1 before any read, so the next byte is always at
        /// position + 1.
        /// </summary>
        private int position;
        private int length ;
        /// <summary>
        /// -2 means no mark is set, because -1 is itself a valid saved position.
        /// </summary>
        private int mark ;
        public TdsByteReader(  byte[] data)
        {
            mark = -2;
            position = -1;
            if (data != null)
            {
                buffer = data;
                length = data.Length;
            }
            else
            {
                buffer = empty;
                length = 0;
            }
        }
        public void Mark()
        {
            mark = position;
        }
        /// <summary>
        /// Rewinds only if a mark exists and then clears it, so a second Reset without a new Mark
        /// does nothing.
        /// </summary>
        public void Reset()
        {
            if (mark > -2)
            {
                position = mark;
            }
            mark = -2;
        }
        /// <summary>
        /// Stores offset - 1 so that the next read returns the byte at offset; Seek(0) goes back to
        /// the start.
        /// </summary>
        public void Seek(int offset)
        {
            position = offset - 1;
        }
        /// <summary>
        /// With length 10 after three reads, position is 2, so 10 - 3 gives 7.
        /// </summary>
        public int Available()
        {
            int available = length - (position + 1);
            return available;
        }
        public bool HasMore()
        {
            bool more = position + 1 < length;
            return more;
        }
        /// <summary>
        /// The 0xff mask keeps the result in 0..255.
        /// </summary>
        public int ReadByte()
        {
            position++;
            int result;
            if (position < length)
            {
                result = (0xff & buffer[position]);
            }
            else
            {
                result = -1;
                ThrowEndOfStream();
            }
            return result;
        }
        /// <summary>
        /// Little-endian: 0x34 followed by 0x12 gives 0x1234, always in the range 0..65535.
        /// </summary>
        public int ReadInt16()
        {
            int b2 = ReadByte();
            int b1 = ReadByte();
            int result = (b1 << 8) | b2;
            return result;
        }
        public int ReadInt32()
        {
            int b4 = ReadByte();
            int b3 = ReadByte();
            int b2 = ReadByte();
            int b1 = ReadByte();
            int result = (b1 << 24) | (b2 << 16) | (b3 << 8) | b4;
            return result;
        }
        /// <summary>
        /// Each byte is widened to long before the shift, so b1 reaches bits 56 to 63. Shifting an
        /// int by 56 would shift by only 24, because C# masks int shift counts to five bits.
        /// </summary>
        public long ReadInt64()
        {
            long b8 = ReadByte();
            long b7 = ReadByte();
            long b6 = ReadByte();
            long b5 = ReadByte();
            long b4 = ReadByte();
            long b3 = ReadByte();
            long b2 = ReadByte();
            long b1 = ReadByte();
            long result = (b1 << 56) |
            (b2 << 48) |
            (b3 << 40) |
            (b4 << 32) |
            (b5 << 24) |
            (b6 << 16) |
            (b7 << 8) |
            b8;
            return result;
        }
        /// <summary>
        /// Big-endian: 0x12 followed by 0x34 gives 0x1234.
        /// </summary>
        public int ReadInt16BigEndian()
        {
            int b1 = ReadByte();
            int b2 = ReadByte();
            int result = (b1 << 8) | b2;
            return result;
        }
        public int ReadInt32BigEndian()
        {
            int b1 = ReadByte();
            int b2 = ReadByte();
            int b3 = ReadByte();
            int b4 = ReadByte();
            int result = (b1 << 24) | (b2 << 16) | (b3 << 8) | b4;
            return result;
        }
        public byte[] ReadBytes(int count)
        {
            byte[] buf = new byte[ count];
            jXj.x(buffer, position + 1, buf, 0, count);
            position += count;
            byte[] result = buf;
            return result;
        }
        public int Read(byte[] dst, int count)
        {
            jXj.x(buffer, position + 1, dst, 0, count);
            position += count;
            int result = count;
            return result;
        }
        public string ReadAsciiString(int count)
        {
            string val = DecodeString(buffer, position + 1, count, asciiEncoding);
            position += count;
            return val;
        }
        /// <summary>
        /// count is in bytes, and Encoding.Unicode is UTF-16 little-endian, so a count of 6 gives
        /// three characters.
        /// </summary>
        public string ReadUnicodeString(int count)
        {
            string val = DecodeString(buffer, position + 1, count, unicodeEncoding);
            position += count;
            return val;
        }
        public string ReadRemainingUnicode()
        {
            int count = Available();
            string result = ReadUnicodeString(count);
            return result;
        }
        /// <summary>
        /// BitConverter uses the host's byte order, so it matches the little-endian integer reads
        /// only on little-endian machines.
        /// </summary>
        public float ReadSingle()
        {
            float result = BitConverter.ToSingle(ReadBytes(4), 0);
            return result;
        }
        public double ReadDouble()
        {
            double result = BitConverter.ToDouble(ReadBytes(8), 0);
            return result;
        }
        public void Skip(int bytes)
        {
            position += bytes;
        }
        #region Supporting Methods
        private void ThrowEndOfStream()
        {
            ThrowIOException(null);
        }
        /// <summary>
        /// A null argument, as passed by ThrowEndOfStream, selects QTQ.bs instead of the message
        /// from e.
        /// </summary>
        private void ThrowIOException(Exception e)
        {
            if (e != null)
            {
                string s = "";
                s = e.Message;
                throw new IOException(
                    s
                    );
            }
            else
            {
                throw new IOException(QTQ.bs);
            }
        }
        #endregion
        /// <summary>
        /// Null bytes give null; any exception from GetString, such as an out-of-range index or
        /// count, is rethrown as an IOException built from jOQ.u(e).
        /// </summary>
        public static string DecodeString(byte[] bytes, int index, int count, Encoding encoding)
        {
            if (bytes == null)
            {
                return null;
            }
            try
            {
                return encoding.GetString(bytes, index, count);
            }
            catch (Exception e)
            {
                throw new IOException(jOQ.u(e));
            }
        }
    }
}
#pragma warning restore 1591
