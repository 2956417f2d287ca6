/*
 * Writes count bytes from the buffer, starting at offset.
 */
namespace DataProviderSettings {
    internal interface IStreamSink {
        void Write(byte[] buff, int offset, int count);
    }
}
