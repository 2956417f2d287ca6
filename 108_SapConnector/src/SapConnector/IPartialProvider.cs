/*
 * Extends section, header and binary providers with one more result table getter.
 */
namespace SapConnector
{
    interface IPartialProvider : SapConnector.ISectionSource, SapConnector.IHeaderProvider, SapConnector.IBinaryProvider
    {
        ResultTable GetPartial();
    }
}
