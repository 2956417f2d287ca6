/*
 * Combines the group provider with other interfaces and returns a collection.
 */
namespace BigQueryConnector
{
    internal interface IGroupCollector : IGroupProvider, lBC, lBn
    {
        lBg GetCollection();
    }
}
