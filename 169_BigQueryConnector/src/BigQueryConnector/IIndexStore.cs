/*
 * Adds range updates, symbol decoding from a frequency table, and skipping to a stream reader.
 */
namespace BigQueryConnector
{
    internal interface IIndexStore : IStreamReader
    {
        void UpdateRange(uint start, uint size, uint total, uint bits);
        uint DecodeSymbol(uint[] frequencies);
        void Skip(uint count);
    }
}
