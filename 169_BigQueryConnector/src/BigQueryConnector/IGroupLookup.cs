/*
 * Exposes a lookup object; both IGroupCatalog and IGroupReader extend it.
 */
namespace BigQueryConnector
{
    internal interface IGroupLookup
    {
        lrJ GetLookup();
    }
}
