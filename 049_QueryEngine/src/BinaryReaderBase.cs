/*
 * Decodes integers, floats and strings from a byte source, while subclasses supply positioning and
 * raw copying through the abstract members. Every typed reader asks FillBuffer for exactly the
 * bytes it needs. FillBuffer pulls them through ReadInto and ReadRaw into a shared 128-byte
 * scratch array, or into a fresh array when more than 128 are requested, and the reader then
 * assembles the value from that array. The unsuffixed integer readers take the least significant
 * byte first, and the BigEndian ones take the most significant byte first. The static Get helpers
 * apply the same layouts to a caller's array at an offset and never move the stream.
 */
using System;
using System.IO;
using System.Text;

namespace QueryEngine
{
    /// <summary>
    /// Class to read known primitives from the underlying stream.
    /// </summary>
    internal abstract class BinaryReaderBase : InputStreamBase
    {
        /// <summary>
        /// Scratch array reused by every FillBuffer request of 128 bytes or fewer. An array
        /// returned from such a request is overwritten by the next read, so it must be consumed
        /// before that read.
        /// </summary>
        private byte[] buffer;

        /// <summary>
        /// Mark the current position in the stream.
        /// </summary>
        public abstract void MarkPosition();
        /// <summary>
        /// Reset the stream to the position that was previously being marked.
        /// </summary>
        public abstract void ResetPosition();

        /// <summary>
        /// Read bytes into the buffer
        /// </summary>
        public abstract int ReadRaw(byte[] bytes, int offset, int count);

        /// <summary>
        /// Set the read position of the stream.
        /// </summary>
        public abstract void SetPosition(int position);

        /// <summary>
        /// Returns the number of bytes that remain to be read.
        /// </summary>
        public abstract int GetRemainingCount();

        /// <summary>
        /// Returns true if there is more data to read.
        /// </summary>
        public abstract bool HasRemaining();
        
        /// <summary>
        /// Go the start position from the current.  Note that a negative number
        /// rewinds the stream position.
        /// </summary>
        public abstract void Skip(int offset);

        /// <summary>
        /// Threshold for FillBuffer: requests up to this many bytes reuse buffer, and larger ones
        /// get their own array.
        /// </summary>
        private readonly int bufferSize = 128;
        protected BinaryReaderBase()
        {
            // Field initializers run before this constructor body, so bufferSize already holds 128
            // here.
            buffer = new byte[bufferSize];
        }


        /// <summary>
        /// Read the given number of bytes into the start of the buffer.
        /// </summary>
        public int ReadInto(byte[] bytes, int count)
        {
            // Always fills bytes from index 0 and passes back the count that ReadRaw reports,
            // unchanged.
            int toReturn = ReadRaw(bytes, 0, count);
            return toReturn;
        }

        /// <summary>
        /// Returns the next unsigned byte.
        /// </summary>
        public virtual int ReadByte()
        {
            // The result is always in 0..255, so a byte 0xFE gives 254 rather than a negative
            // number.
            byte[] memByte = this.FillBuffer(1);
            int toReturn = (memByte[0] & 0xff);
            return toReturn;
        }

        /// <summary>
        /// Returns the next unsigned short.
        /// </summary>
        public int ReadInt16()
        {
            // Byte 0 is the low half: bytes 0x34, 0x12 give 0x1234 = 4660, and the result is never
            // negative.
            byte[] memShort = this.FillBuffer(2);
            int toReturn =
                (((int) memShort[1] << 8) & 0xFF00) |
                ((int) memShort[0] & 0xFF);
            return toReturn;
        }

        /// <summary>
        /// Returns the next unsigned 3-byte little-endian int.
        /// </summary>
        public int ReadInt24()
        {
            // Bytes 0x01, 0x02, 0x03 give 0x030201 = 197121, so the range is 0..16777215.
            byte[] memInt = this.FillBuffer(3);
            int toReturn =
                (((int) memInt[2] << 16) & 0xFF0000) |
                (((int) memInt[1] << 8) & 0xFF00) |
                ((int) memInt[0] & 0xFF);
            return toReturn;
        }

        /// <summary>
        /// Returns the next 4-byte integer.
        /// </summary>
        public int ReadInt32()
        {
            // The mask 0xFF000000 is a uint literal, so the top term widens to long before the
            // cast back to int. Bytes FF FF FF FF therefore give -1, and bytes 00 00 00 80 give
            // int.MinValue.
            byte[] memInt = this.FillBuffer(4);
            int toReturn =
                (int) (((int) memInt[3] << 24) & 0xFF000000) |
                (((int) memInt[2] << 16) & 0xFF0000) |
                (((int) memInt[1] << 8) & 0xFF00) |
                ((int) memInt[0] & 0xFF);
            return toReturn;
        }

        /// <summary>
        /// Returns the next 8-byte long.
        /// </summary>
        public long ReadInt64()
        {
            // high holds bytes 4 to 7 in bits 32 to 63, and low holds bytes 0 to 3. low is widened
            // and masked to 32 bits before the OR, so it adds no sign bits. Byte 7 = 0x80 with all
            // other bytes zero yields long.MinValue.
            byte[] memLong = this.FillBuffer(8);
            ulong high = ((ulong) ((ulong) memLong[7] << 56) & 0xFF00000000000000) |
                      ((ulong) ((ulong) memLong[6] << 48) & 0xFF000000000000) |
                      ((ulong) ((ulong) memLong[5] << 40) & 0xFF0000000000) |
                      (((ulong) ((ulong) memLong[4] << 32) & 0xFF00000000));
            uint low = (((uint) memLong[3] << 24) & 0xFF000000) |
                     (((uint) memLong[2] << 16) & 0xFF0000) |
                     (((uint) memLong[1] << 8) & 0xFF00) |
                     ((uint) memLong[0] & 0xFF);
            long toReturn = ((long) high) | (((long) low) & 0xFFFFFFFF);
            return toReturn;
        }

        /// <summary>
        /// Returns the next 4-byte float. The value must be 
        /// in little-endian (intel) 
        /// byte order.
        /// </summary>
        public float ReadSingle()
        {
            // BitConverter reads in the host's byte order, so the little-endian layout described
            // above matches on little-endian hosts.
            byte[] memFloat = this.FillBuffer(4);
            float toReturn = BinaryReaderBase.GetSingle(memFloat, 0);
            return toReturn;
        }

        /// <summary>
        /// Returns the next 4-byte float. The value must be 
        /// in big-endian (Sun) 
        /// byte order.
        /// </summary>
        public float ReadSingleBigEndian()
        {
            // GetSingleBigEndian reverses a copy of the four bytes before converting, so the
            // shared buffer itself is left as read.
            byte[] memFloat = this.FillBuffer(4);
            float toReturn = BinaryReaderBase.GetSingleBigEndian(memFloat, 0);
            return toReturn;
        }

        /// <summary>
        /// Returns the next 8-byte double. The value must be 
        /// in little-endian (intel) 
        /// byte order.
        /// </summary>
        public double ReadDouble()
        {
            // Eight bytes are taken in the host's byte order through BitConverter, as with
            // ReadSingle.
            byte[] memDouble = this.FillBuffer(8);
            double toReturn = BinaryReaderBase.GetDouble(memDouble, 0);
            return toReturn;
        }

        /// <summary>
        /// Returns the next 8-byte double. The value must be 
        /// in big-endian (Sun) 
        /// byte order.
        /// </summary>
        public double ReadDoubleBigEndian()
        {
            byte[] memDouble = this.FillBuffer(8);
            double toReturn = BinaryReaderBase.GetDoubleBigEndian(memDouble, 0);
            return toReturn;
        }

        /// <summary>
        /// Most significant byte first: bytes 0x12, 0x34 give 4660, and the result is always in
        /// 0..65535.
        /// </summary>
        public int ReadUInt16BigEndian()
        {
            byte[] memShort = this.FillBuffer(2);
            int toReturn =
                (((int) memShort[0] << 8) & 0xFF00) |
                ((int) memShort[1] & 0xFF);
            return toReturn;
        }



        public int ReadInt24BigEndian()
        {
            // Bytes 0x01, 0x02, 0x03 give 0x010203 = 66051.
            byte[] memInt = this.FillBuffer(3);
            int toReturn =
                (((int) memInt[0] << 16) & 0xFF0000) |
                (((int) memInt[1] << 8) & 0xFF00) |
                ((int) memInt[2] & 0xFF);
            return toReturn;
        }


        public int ReadInt32BigEndian()
        {
            // Mirror of ReadInt32 with byte 0 as the top byte, including the same long widening of
            // the mask. Bytes 80 00 00 00 give int.MinValue.
            byte[] memInt = this.FillBuffer(4);
            int toReturn =
                (int) (((int) memInt[0] << 24) & 0xFF000000) |
                (((int) memInt[1] << 16) & 0xFF0000) |
                (((int) memInt[2] << 8) & 0xFF00) |
                ((int) memInt[3] & 0xFF);
            return toReturn;
        }

        public long ReadInt64BigEndian()
        {
            // Byte 0 lands in bits 56 to 63 and byte 7 in bits 0 to 7. Bytes 00 00 00 00 00 00 01
            // 00 therefore give 256.
            byte[] memLong = this.FillBuffer(8);
            ulong high = ((ulong) ((ulong) memLong[0] << 56) & 0xFF00000000000000) |
                      ((ulong) ((ulong) memLong[1] << 48) & 0xFF000000000000) |
                      ((ulong) ((ulong) memLong[2] << 40) & 0xFF0000000000) |
                      (((ulong) ((ulong) memLong[3] << 32) & 0xFF00000000));
            uint low = (((uint) memLong[4] << 24) & 0xFF000000) |
                     (((uint) memLong[5] << 16) & 0xFF0000) |
                     (((uint) memLong[6] << 8) & 0xFF00) |
                     ((uint) memLong[7] & 0xFF);
            long toReturn = ((long) high) | (((long) low) & 0xFFFFFFFF);
            return toReturn;
        }

        /// <summary>
        /// Allocates a fresh array of count bytes, so the result is never shared with buffer.
        /// FillBuffer relies on this for requests larger than 128 bytes, and a negative count makes
        /// the allocation throw.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            byte[] data = new byte[count];
            this.ReadInto(data, (int) count);
            byte[] toReturn = data;
            return toReturn;
        }

        /// <summary>
        /// Reads the given number of bytes and decodes them with the given encoding.
        /// </summary>
        public virtual string ReadString(int count, System.Text.Encoding encoding)
        {
            // With count up to 128 the bytes come from the shared buffer, and decoding completes
            // before any further read could overwrite them.
            byte[] data = this.FillBuffer(count);
            // Encoder failures come back as IOException from DecodeString.
            string toReturn = BinaryReaderBase.DecodeString(data, 0, count, encoding);
            return toReturn;
        }

        public static float GetSingle(byte[] bytes, int offset)
        {
            float toReturn = BitConverter.ToSingle(bytes, offset);
            return toReturn;
        }

        public static float GetSingleBigEndian(byte[] bytes, int offset)
        {
            // ReverseBytes copies the four bytes at offset into a new array in reverse order, so
            // conversion reads index 0 and the caller's array keeps its original order.
            bytes = BinaryReaderBase.ReverseBytes(bytes, offset, 4);
            float toReturn = BitConverter.ToSingle(bytes, 0);
            return toReturn;
        }

        public static double GetDouble(byte[] bytes, int offset)
        {
            double toReturn = BitConverter.ToDouble(bytes, offset);
            return toReturn;
        }

        public static double GetDoubleBigEndian(byte[] bytes, int offset)
        {
            // Same reversal as GetSingleBigEndian, over eight bytes.
            bytes = BinaryReaderBase.ReverseBytes(bytes, offset, 8);
            double toReturn = BitConverter.ToDouble(bytes, 0);
            return toReturn;
        }

        public static int GetByte(byte[] bytes, int offset)
        {
            int toReturn = (bytes[offset] & 0xff);
            return toReturn;
        }

        public static int GetInt16(byte[] bytes, int offset)
        {
            // Same layout as ReadInt16, indexed from offset, so offset + 1 must fall inside bytes.
            int toReturn =
                (((int) bytes[1 + offset] << 8) & 0xFF00) |
                ((int) bytes[offset] & 0xFF);
            return toReturn;
        }

        public static int GetInt32(byte[] bytes, int offset)
        {
            // Same uint-mask widening as ReadInt32, so a top byte of 0x80 or higher gives a
            // negative int.
            int toReturn =
                (int) (((int) bytes[3 + offset] << 24) & 0xFF000000) |
                (((int) bytes[2 + offset] << 16) & 0xFF0000) |
                (((int) bytes[1 + offset] << 8) & 0xFF00) |
                ((int) bytes[offset] & 0xFF);
            return toReturn;
        }

        public static long GetInt64(byte[] bytes, int offset)
        {
            // Same split into high and low halves as ReadInt64, read from offset through offset +
            // 7.
            ulong high = ((ulong) ((ulong) bytes[7 + offset] << 56) & 0xFF00000000000000) |
                      ((ulong) ((ulong) bytes[6 + offset] << 48) & 0xFF000000000000) |
                      ((ulong) ((ulong) bytes[5 + offset] << 40) & 0xFF0000000000) |
                      (((ulong) ((ulong) bytes[4 + offset] << 32) & 0xFF00000000));
            uint low = (((uint) bytes[3 + offset] << 24) & 0xFF000000) |
                      (((uint) bytes[2 + offset] << 16) & 0xFF0000) |
                      (((uint) bytes[1 + offset] << 8) & 0xFF00) |
                      ((uint) bytes[offset] & 0xFF);
            long toReturn = ((long) high) | (((long) low) & 0xFFFFFFFF);
            return toReturn;
        }


        public static int GetUInt16BigEndian(byte[] bytes, int offset)
        {
            // For bytes 0xFF, 0xFE at offset the result is 65534, never negative.
            int toReturn =
                (((int) bytes[offset] << 8) & 0xFF00) |
                ((int) bytes[1 + offset] & 0xFF);
            return toReturn;
        }


        public static int GetInt24BigEndian(byte[] bytes, int offset)
        {
            int toReturn =
                (((int) bytes[offset] << 16) & 0xFF0000) |
                (((int) bytes[1 + offset] << 8) & 0xFF00) |
                ((int) bytes[2 + offset] & 0xFF);
            return toReturn;
        }


        public static int GetInt32BigEndian(byte[] bytes, int offset)
        {
            // Big-endian counterpart of GetInt32: bytes 00 00 01 00 give 256.
            int toReturn =
                (int) (((int) bytes[offset] << 24) & 0xFF000000) |
                (((int) bytes[1 + offset] << 16) & 0xFF0000) |
                (((int) bytes[2 + offset] << 8) & 0xFF00) |
                ((int) bytes[3 + offset] & 0xFF);
            return toReturn;
        }

        /// <summary>
        /// Decodes a byte array of encoded Unicode.
        /// </summary>
        public static string DecodeString(byte[] bytes, int offset, int count, System.Text.Encoding encoding)
        {
            string toReturn;
            // A null array yields null instead of an exception.
            if (bytes == null) return null;
            // Any failure inside GetString, including a null encoding or an out-of-range offset or
            // count, surfaces as IOException with a null message and the original exception as its
            // inner exception.
            try
            {
                toReturn = encoding.GetString(bytes, offset, count);
            }
            catch (Exception ex)
            {
                throw new IOException(null, ex);
            }

            return toReturn;
        }

        public static byte[] ReverseBytes(byte[] bytes, int offset, int count)
        {
            // tmp[i] takes bytes[offset + count - 1 - i]. For offset 2 and count 4 over
            // [a,b,c,d,e,f] the result is [f,e,d,c], and the input array is never modified.
            byte[] tmp = new byte[count];
            for (int i = 0; i < count; i++)
            {
                tmp[i] = bytes[offset + (count - 1) - i];
            }

            byte[] toReturn = tmp;
            return toReturn;
        }

        /// <summary>
        /// Example: ReadInt64 asks for 8 bytes and gets buffer back with them at indexes 0..7. A
        /// 200-byte ReadString instead gets a new 200-byte array from ReadBytes.
        /// </summary>
        protected byte[] FillBuffer(int count)
        {
            byte[] toReturn;
            if (count > bufferSize)
            {
                toReturn = this.ReadBytes(count);
            }
            else
            {
                this.ReadInto(buffer, (int) count);
                toReturn = buffer;
            }

            return toReturn;
        }
    }
}
