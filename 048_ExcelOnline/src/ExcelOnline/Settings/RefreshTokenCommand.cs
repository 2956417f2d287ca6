/*
 * Calls inherited X with an OAuthRequestBuilder whose token path is RefreshToken.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
    internal class RefreshTokenCommand : hVT, IExecutor
    {
        public void Execute(ConnectorContext jobHandler)
        {
            X(jobHandler, new OAuthRequestBuilder("RefreshToken"));
        }
    }
}
