/*
 * Adds access to a group on top of the lookup and two other interfaces.
 */
namespace BigQueryConnector
{
    internal interface IGroupReader : lBD, lBn, IGroupLookup
    {
        lBg GetGroup();
    }
}
