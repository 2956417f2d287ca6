/*
 * Combines header, binary and meta providers and adds one more result table getter.
 */
namespace SapConnector
{
    interface IDualProvider : SapConnector.IHeaderProvider, SapConnector.IBinaryProvider, SapConnector.IMetaProvider
    {
        ResultTable GetDual();
    }
}
