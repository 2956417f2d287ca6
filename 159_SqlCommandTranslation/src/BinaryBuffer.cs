/*
 * Wraps a Stream, by default a new MemoryStream, with byte-level read, write and seek calls that
 * each forward to the stream. Reads report end of data as -1, the int, long and char writes keep
 * only the low byte, and ToArray2 returns the contents only when the wrapped stream is a
 * MemoryStream.
 */
using System.IO;
namespace SqlCommandTranslation {
    internal class BinaryBuffer {
        protected internal Stream stream;
        internal BinaryBuffer(Stream stream) {
            this.stream = stream;
        }

        internal BinaryBuffer() : this((Stream) new MemoryStream()) {
        }

        public virtual bool CanSeek() {
            bool _ =  stream.CanSeek;
            return _;
        }

        public virtual int Length() {
            // Counts the bytes left after the current position and masks the result into
            // 0..268435455; with Length 100 and Position 40 it returns 60.
            int _ =  (int) ((stream.Length - stream.Position) & 268435455L);
            return _;
        }

        public virtual long Seek(long o) {
            // The offset is taken from the current position, not from the start of the stream.
            long _ =  stream.Seek(o, SeekOrigin.Current);
            return _;
        }

        public virtual int ReadByte() {
            int _ =  stream.ReadByte();
            return _;
        }

        public virtual int ReadBuffer(byte[] b) {
            int _ =  this.Read(b, 0, b.Length);
            return _;
        }

        public virtual int Read(byte[] b, int o, int l) {
            int val = stream.Read(b, o, l);
            // A zero-byte read is reported as -1, the same value ReadByte returns at the end of
            // the stream.
            int r =  (val == 0) ? -1 : val;
            return  r;
        }

        public virtual void Write(string value) {
            Write(EncodingHelper.GetDefaultBytes(value));
        }

        public virtual void Write(int value) {
            // Only the low eight bits are written, so 300 becomes byte 44.
            stream.WriteByte((byte) value);
        }

        public virtual void Write(long value) {
            stream.WriteByte((byte) value);
        }

        public virtual void Write(char value) {
            stream.WriteByte((byte) value);
        }

        public virtual void WriteRange(byte[] a, int offset, int l) {
            stream.Write(a, offset, l);
        }

        public virtual void Write(byte[] value) {
            WriteRange(value, 0, value.Length);
        }

        public virtual byte[] ToArray2() {
            byte[] _ =  (stream as MemoryStream) == null ? null : ((MemoryStream) stream).ToArray();
            return _;
        }

        public virtual void Close() {
            if (stream != null)
            stream.Close();
        }

        public virtual void Flush() {
            stream.Flush();
        }
    }
}
