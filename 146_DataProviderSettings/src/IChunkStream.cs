/*
 * Takes byte writes and exposes its content as an array and as a length.
 */
namespace DataProviderSettings {
    internal interface IChunkStream {
        void Write(byte[] buffer, int offset, int count);
        byte[] ToArray();
        long GetLength();
    }
}
