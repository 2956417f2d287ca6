/*
 * Adds six result table getters to IExtendedProvider. Its other listed bases are already inherited
 * through IExtendedProvider, so they add no members.
 */
namespace SapConnector
{
    interface IFullSet : SapConnector.IExtendedProvider, SapConnector.ISummaryProvider, SapConnector.IBinaryProvider, SapConnector.IMetaProvider
    {
        ResultTable GetPrimary();
        ResultTable GetSecondary();
        ResultTable GetTertiary();
        ResultTable GetQuaternary();
        ResultTable GetQuinary();
        ResultTable GetSenary();
    }
}
