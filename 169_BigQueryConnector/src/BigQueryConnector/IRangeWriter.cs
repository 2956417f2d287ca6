/*
 * Reports progress as a current value against a total; IStreamMerger takes one.
 */
namespace BigQueryConnector
{
    internal interface IRangeWriter
    {
        void OnProgress(long current, long total);
    }
}
