/*
 * Writes one name and value string pair per call.
 */
namespace BigQueryConnector
{
    internal interface IPairWriter : re, rQ
    {
        void WritePair(string name, string value);
    }
}
