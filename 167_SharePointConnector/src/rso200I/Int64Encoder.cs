/*
 * Abstract contract for writing and reading a long within a buffer range.
 */
namespace rso200I {
    internal abstract class Int64Encoder {
        public abstract void Write(long value, byte[] buffer, int offset, int length);
        public abstract long Read(byte[] buffer, int offset, int length);
    }
}
