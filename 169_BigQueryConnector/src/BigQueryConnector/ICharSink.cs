/*
 * Writes whole or partial character arrays, with explicit flush and close.
 */
namespace BigQueryConnector
{
    internal interface ICharSink
    {
        void Write(char[] buffer);
        void Write(char[] buffer, int offset, int count);
        void Flush();
        void Close();
    }
}
