/*
 * Accepts a slice of a byte buffer given by offset and count.
 */
namespace BigQueryConnector
{
    internal interface IBufferSink
    {
        void Write(byte[] buffer, int offset, int count);
    }
}
