/*
 * Calls inherited X with an OAuthRequestBuilder whose token path is AccessToken.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
    internal class AccessTokenCommand : hVT, IExecutor
    {
        public void Execute(ConnectorContext query)
        {
            X(query, new OAuthRequestBuilder("AccessToken"));
        }
    }
}
