/*
 * Receives a slice of characters given by buffer, offset and count.
 */
namespace BigQueryConnector
{
    internal interface ICharWriter
    {
        void WriteText(char[] buffer, int offset, int count);
    }
}
