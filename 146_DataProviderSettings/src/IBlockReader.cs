/*
 * Reads count bytes into the buffer, starting at the given offset.
 */
namespace DataProviderSettings {
    internal interface IBlockReader {
        void ReadBlock(byte[] buff, int offset, int count);
    }
}
