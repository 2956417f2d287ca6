/*
 * Combines several group interfaces with the lookup and returns a catalog object.
 */
namespace BigQueryConnector
{
    internal interface IGroupCatalog : lBC, lBn, IGroupLookup
    {
        lrU GetCatalog();
    }
}
