/*
 * Accepts a write of a byte-array slice, given as buffer, offset and count.
 */
namespace QuickBooksAdapter {
    interface IByteSink {
        void Write(byte[] buffer, int offset, int count);
    }
}
