/*
 * Receives configuration records in batches, one array per call.
 */
namespace BigQueryConnector
{
    internal interface IItemBatch
    {
        void Add(ConfigRecord[] records);
    }
}
