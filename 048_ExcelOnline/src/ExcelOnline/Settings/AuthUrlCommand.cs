/*
 * Calls inherited t with an OAuthRequestBuilder whose token path is AuthURL.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
    internal class AuthUrlCommand : hVZ, IExecutor
    {
        public void Execute(ConnectorContext jobHandler)
        {
            t(jobHandler, new OAuthRequestBuilder("AuthURL"));
        }

    }
}
