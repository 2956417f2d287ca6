/*
 * Processes an input stream into an output stream, reporting progress through IRangeWriter.
 */
using System.IO;

namespace BigQueryConnector
{
    internal interface IStreamMerger
    {
        void Process(Stream input, Stream output, long inputSize, long outputSize, IRangeWriter progress);
    }
}
