/*
 * Combines summary, binary and meta providers and adds one more result table getter.
 */
namespace SapConnector
{
    interface IExtendedProvider : SapConnector.ISummaryProvider, SapConnector.IBinaryProvider, SapConnector.IMetaProvider
    {
        ResultTable GetExtended();
    }
}
