/*
 * Calls inherited m with an OAuthRequestBuilder whose token path is AdminAuthURL.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
    internal class AdminAuthCommand : hVo, IExecutor
    {
        public void Execute(ConnectorContext jobHandler)
        {
            m(jobHandler, new OAuthRequestBuilder("AdminAuthURL"));
        }
    }
}
