/*
 * Builds a byte sequence by appending encoded values to an XOX instance, and ToArray and Reset
 * pass their work on to that instance. The integer writers split values into bytes by hand,
 * little-endian by default and most significant byte first in the BigEndian variants. The float
 * writers copy BitConverter output as it comes. Both Write overloads turn buffer failures into an
 * IOException carrying the original message, and Encode does the same for encoding failures.
 */
namespace rno150J {
    using System;
    using System.IO;
    using System.Text;

    internal class TdsWriter
    {
        private XOX buffer;

        public TdsWriter()
        {
            this.buffer = new XOX();
        }

        public void WriteByte(int value)
        {
            // Only the low 8 bits are kept: 0x1FF writes 0xFF.
            this.Write(new byte[] { (byte) (0xff & value) });
        }

        public void WriteInt16BigEndian(int value)
        {
            byte[] array = new byte[2];
            // The most significant byte goes first: 0x1234 writes 12 34, where WriteInt16 writes
            // 34 12.
            array[1] = (byte) (0xff & value);
            array[0] = (byte) (0xff & (value >> 8));
            this.Write(array);
        }

        public void WriteInt32BigEndian(int value)
        {
            byte[] array = new byte[4];
            // 0x01020304 writes 01 02 03 04.
            array[3] = (byte) (0xff & value);
            array[2] = (byte) (0xff & (value >> 8));
            array[1] = (byte) (0xff & (value >> 0x10));
            array[0] = (byte) (0xff & (value >> 0x18));
            this.Write(array);
        }

        public void WriteInt16(int value)
        {
            byte[] array = new byte[2];
            array[0] = (byte) (0xff & value);
            array[1] = (byte) (0xff & (value >> 8));
            this.Write(array);
        }

        public void WriteInt32(int value)
        {
            byte[] array = new byte[4];
            array[0] = (byte) (0xff & value);
            array[1] = (byte) (0xff & (value >> 8));
            array[2] = (byte) (0xff & (value >> 0x10));
            array[3] = (byte) (0xff & (value >> 0x18));
            this.Write(array);
        }

        public void WriteInt64(long value)
        {
            // The least significant byte goes first: 0x0102030405060708 writes 08 07 06 05 04 03
            // 02 01.
            this.Write(new byte[] { 
                (byte) (0xffL & value), (byte) (0xffL & (value >> 8)), (byte) (0xffL & (value >> 0x10)), (byte) (0xffL & (value >> 0x18)), (byte) (0xffL & (value >> 0x20)), (byte) (0xffL & (value >> 40)), (byte) (0xffL & (value >> 0x30)), (byte) (0xffL & (value >> 0x38))
             });
        }

        public void Write(byte[] data)
        {
            try
            {
                this.buffer.BF(data);
            }
            catch (IOException exception)
            {
                this.ThrowIOException(exception);
            }
        }

        /// <summary>
        /// Unlike the single-array overload, this one rewraps any exception, not only IOException.
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            try
            {
                this.buffer.aW(data, offset, count);
            }
            catch (Exception exception)
            {
                this.ThrowIOException(exception);
            }
        }

        public void WriteUnicodeString(string value)
        {
            // Encoding.Unicode is UTF-16 little-endian, two bytes per char, so "ab" writes 61 00
            // 62 00.
            byte[] buffer = Encode(value, unicodeEncoding);
            this.Write(buffer);
        }

        public void WriteSingle(float value)
        {
            // BitConverter returns bytes in the host's byte order and they are copied unchanged,
            // so the output is little-endian only on a little-endian host.
            byte[] src = BitConverter.GetBytes(value);
            byte[] dst = new byte[4];
            dst[0] = src[0];
            dst[1] = src[1];
            dst[2] = src[2];
            dst[3] = src[3];
            this.Write(dst);
        }

        public void WriteDouble(double value)
        {
            byte[] src = BitConverter.GetBytes(value);
            byte[] dst = new byte[8];
            dst[0] = src[0];
            dst[1] = src[1];
            dst[2] = src[2];
            dst[3] = src[3];
            dst[4] = src[4];
            dst[5] = src[5];
            dst[6] = src[6];
            dst[7] = src[7];
            this.Write(dst);
        }

        public byte[] ToArray()
        {
            return this.buffer.m();
        }

        public void Reset()
        {
            this.buffer.o();
        }

        /// <summary>
        /// This method always throws: an IOException with the given exception's message, or with
        /// pWK.OO when no exception is given.
        /// </summary>
        private void ThrowIOException(Exception exception)
        {
            if (exception != null)
            {
                string message = "";
                message = exception.Message;
                throw new IOException(message);
            }
            throw new IOException(pWK.OO);
        }

        /// <summary>
        /// A null value gives null rather than an empty array. Encoder exceptions come back as
        /// IOException with a message built by XTv.c.
        /// </summary>
        public static byte[] Encode(string value, Encoding encoding)
        {
            byte[] bytes;
            if (value == null)
            {
                return null;
            }
            try
            {
                bytes = encoding.GetBytes(value);
            }
            catch (Exception exception)
            {
                throw new IOException(XTv.c(exception));
            }
            return bytes;
        }

        private static Encoding asciiEncoding = Encoding.ASCII;
        private static Encoding unicodeEncoding = Encoding.Unicode;
    }
}
