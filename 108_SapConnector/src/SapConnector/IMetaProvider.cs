/*
 * Declares one getter that returns a result table.
 */
namespace SapConnector
{
    interface IMetaProvider
    {
        ResultTable GetMeta();
    }
}
