/*
 * Receives a slice of a byte array, given as buffer, offset and count.
 */
namespace QuickBooksAdapter {
    interface IByteReceiver {
        void Receive(byte[] buffer, int offset, int count);
    }
}
