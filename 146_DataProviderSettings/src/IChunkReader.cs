/*
 * Reads bytes into a buffer and exposes its own buffer and total length.
 */
namespace DataProviderSettings {
    internal interface IChunkReader {
        void Read(byte[] buff, int offset, int count);
        byte[] GetBuffer();
        long GetTotalLength();
    }
}
