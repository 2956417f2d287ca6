/*
 * Builds a byte sequence field by field. Fixed-width integers are written low byte first through a
 * shared 8-byte scratch array. Strings are encoded with a charset and can carry a variable-length
 * count in front. Every write goes into one ByteBuffer2 through WriteRange or WriteBytes.
 * BuildRecord then puts a 4-byte header, a 3-byte length followed by a type byte, in front of the
 * collected payload. Encoding failures are turned into IOException by ThrowWriteError.
 */
using System;
using System.IO;
namespace Archiving {
    // Contains methods to write numbers and strings to an underlying byte buffer.
    internal class ByteWriter {
        private ByteBuffer2 buffer;
        /// <summary>
        /// Shared by every fixed-width write and by BuildRecord; each call overwrites it in place
        /// before handing the range to the buffer.
        /// </summary>
        private byte[] scratch = new byte[8];
        public ByteWriter() {
            this.buffer = new ByteBuffer2();
        }
        public void Flush() {
            this.buffer.V();
        }
        /// <summary>
        /// Lengths below 251 take one byte. Larger ones get a marker byte 252, 253 or 254 followed
        /// by 2, 3 or 8 little-endian bytes. Example: 300 becomes 252, 0x2C, 0x01, and 100000
        /// becomes 253, 0xA0, 0x86, 0x01. The bounds are exclusive, so 251 itself uses the 252 form
        /// and 65535 uses the 253 form. Negative values throw IOException.
        /// </summary>
        public void WriteLength(long j) {
            if (j < 0L) {
                this.ThrowWriteError();
            }
            if (j < 251L) {
                this.WriteByte((int)j);
            }
            else {
                if (j < 65535L) {
                    this.WriteByte(252);
                    this.WriteUInt16((int)j);
                }
                else {
                    if (j < 16777215L) {
                        this.WriteByte(253);
                        this.WriteUInt24((int)j);
                    }
                    else {
                        this.WriteByte(254);
                        this.WriteInt64(j);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the encoded byte count through WriteLength and then the bytes, so the prefix
        /// counts bytes in the server charset, not characters. Any failure, including the
        /// null-bytes check below, is caught and rethrown as an IOException carrying that
        /// exception's message.
        /// </summary>
        public void WriteEncodedString(string str, CharsetInfo charset) {
            try {
                byte[] bytes = TextCodec.GetBytes2(str, charset.GetServerCharsetName());
                if (bytes == null) {
                    this.ThrowWriteError();
                }
                this.WriteLength((long)bytes.Length);
                this.WriteBytes(bytes);
            }
            catch (Exception ex) {
                this.ThrowWriteError(ex);
            }
        }
        /// <summary>
        /// The terminator is appended before encoding, so it is encoded in the same charset as the
        /// text.
        /// </summary>
        public void WriteNullTerminatedString(string str, CharsetInfo charset) {
            this.WriteStringBytes(str + "\0", charset);
        }
        public void WriteStringBytes(string str, CharsetInfo charset) {
            try {
                // With no charset the text is encoded as ISO-8859-1.
                string s = (charset == null) ? "iso-8859-1" : charset.GetServerCharsetName();
                byte[] bytes = TextCodec.GetBytes2(str, s);
                if (bytes == null) {
                    this.ThrowWriteError();
                }
                this.WriteBytes(bytes);
            }
            catch (Exception ex) {
                this.ThrowWriteError(ex);
            }
        }
        /// <summary>
        /// Only the low 8 bits of i are kept, so 256 writes 0 and -1 writes 0xFF.
        /// </summary>
        public void WriteByte(int i) {
            this.scratch[0] = (byte)(255 & i);
            this.WriteRange(this.scratch, 0, 1);
        }
        /// <summary>
        /// Low byte first: 0x1234 writes 0x34 and then 0x12; the wider writers below follow the
        /// same order.
        /// </summary>
        public void WriteUInt16(int i) {
            this.scratch[0] = (byte)(255 & i);
            this.scratch[1] = (byte)(255 & i >> 8);
            this.WriteRange(this.scratch, 0, 2);
        }
        public void WriteUInt24(int i) {
            this.scratch[0] = (byte)(255 & i);
            this.scratch[1] = (byte)(255 & i >> 8);
            this.scratch[2] = (byte)(255 & i >> 16);
            this.WriteRange(this.scratch, 0, 3);
        }
        public void WriteInt32(int i) {
            this.scratch[0] = (byte)(255 & i);
            this.scratch[1] = (byte)(255 & i >> 8);
            this.scratch[2] = (byte)(255 & i >> 16);
            this.scratch[3] = (byte)(255 & i >> 24);
            this.WriteRange(this.scratch, 0, 4);
        }
        public void WriteInt64(long j) {
            this.scratch[0] = (byte)(255L & j);
            this.scratch[1] = (byte)(255L & j >> 8);
            this.scratch[2] = (byte)(255L & j >> 16);
            this.scratch[3] = (byte)(255L & j >> 24);
            this.scratch[4] = (byte)(255L & j >> 32);
            this.scratch[5] = (byte)(255L & j >> 40);
            this.scratch[6] = (byte)(255L & j >> 48);
            this.scratch[7] = (byte)(255L & j >> 56);
            this.WriteRange(this.scratch, 0, 8);
        }
        public virtual void WriteBytes(byte[] buf) {
            this.buffer.n(buf, 0, buf.Length);
        }
        public void WriteRange(byte[] buf, int offset, int len) {
            this.buffer.n(buf, offset, len);
        }
        /// <summary>
        /// Puts a 4-byte header in front of the payload: the value from j as a 3-byte little-endian
        /// length, then the type byte. Example: if j yields 300 and type is 3, the header is 0x2C,
        /// 0x01, 0x00, 0x03. Values at or above 16777216 keep only their low 24 bits.
        /// </summary>
        public virtual byte[] BuildRecord(byte type) {
            int length = (int)this.buffer.j();
            this.scratch[0] = (byte)(255 & length);
            this.scratch[1] = (byte)(255 & length >> 8);
            this.scratch[2] = (byte)(255 & length >> 16);
            this.scratch[3] = type;
            ByteBuffer2 record = new ByteBuffer2();
            try {
                record.n(this.scratch, 0, 4);
                record.oS(this.buffer.e());
            }
            catch (IOException) {}
            byte[] d = record.e();
            return d;
        }
        public byte[] ToArray() {
            byte[] b = this.buffer.e();
            return b;
        }
        private void ThrowWriteError() {
            this.ThrowWriteError(null);
        }
        /// <summary>
        /// Only the inner exception's message is carried into the new IOException. Without an inner
        /// exception a translated fixed message is used.
        /// </summary>
        private void ThrowWriteError(Exception ie) {
            string message;
            if (ie != null) {
                message = "";
                message = ie.Message;
                throw new IOException(message);
            }
            throw new IOException(MessageTranslator.Format("Cannot write bytes to the stream.", new object[0]));
        }
    }
}
