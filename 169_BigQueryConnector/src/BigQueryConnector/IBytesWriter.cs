/*
 * Receives compressed output, a final piece of output, and log messages.
 */
namespace BigQueryConnector
{
    internal interface IBytesWriter
    {
        void WriteCompressed(byte[] data);
        void WriteFinal(byte[] data);
        void HandleLog(int level, string message);
    }
}
