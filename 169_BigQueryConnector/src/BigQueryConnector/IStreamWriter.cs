/*
 * Writes its content to a given stream in one call.
 */
using System.IO;

namespace BigQueryConnector
{
    internal interface IStreamWriter
    {
        void WriteTo(Stream stream);
    }
}
