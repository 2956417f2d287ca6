/*
 * Sets row limit, batch size, header output and request for a stream, and releases its buffer.
 */
namespace BigQueryConnector
{
    internal interface IStreamOptions
    {
        void SetRowLimit(int limit);
        void SetBatchSize(int size);
        void SetEmitHeader(bool emit);
        void SetRequest(StorageRequest request);
        void ReleaseBuffer();
    }
}
