/*
 * Extends section, summary and binary providers with one more result table getter.
 */
namespace SapConnector
{
    interface IFullProvider : SapConnector.ISectionSource, SapConnector.ISummaryProvider, SapConnector.IBinaryProvider
    {
        ResultTable GetFull();
    }
}
