/*
 * Loads records for a key either into a batch or as a returned array.
 */
namespace BigQueryConnector
{
    internal interface IItemStore
    {
        void Load(string key, ConfigRecord record, IItemBatch batch);
        ConfigRecord[] Load(string key, ConfigRecord record);
    }
}
