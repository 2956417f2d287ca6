/*
 * Accepts one whole byte array per write call.
 */
namespace BigQueryConnector
{
    internal interface IHeapWriter
    {
        void Write(byte[] data);
    }
}
