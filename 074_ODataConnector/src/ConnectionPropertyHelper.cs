/*
 * Fills a set of connection properties from the connection already registered under "_connection"
 * with the service that the context holds as "language.service". A later command can then reuse
 * that connection object and its OAuth values. Fields the caller already filled are kept, and
 * nothing changes when no such connection exists.
 */
namespace ODataConnector
{
    class ConnectionPropertyHelper
    {
        /// <summary>
        /// The cast throws if the object stored under "language.service" is of another type. A null
        /// result from GetObject stays null, and the GetConnection call then throws.
        /// </summary>
        static public void CopyConnectionProperties(ActionContext context, ConnectionInfo properties)
        {
            ConnectionService connectionService = (ConnectionService)context.GetObject("language.service");

            ConnectionInfo existing = connectionService.GetConnection("_connection");

            // When no connection is registered, properties leaves untouched, with no error and no
            // copied settings.
            if (existing != null)
            {
                // The connection object is overwritten whatever properties held, unlike the OAuth
                // and callback fields below, which are only filled in.
                properties.Set("connectionobject", existing.Get("connectionobject"));

                // Each guarded copy fills a field only when the target is empty and the existing
                // connection has a value. For example, if properties has OAuthAccessToken "a" and
                // existing has "b", "a" stays; if properties has none, "b" is copied.
                if (PayloadUtil.IsEmpty(properties.Get("OAuthAccessToken")) == true && PayloadUtil.IsEmpty(existing.Get("OAuthAccessToken")) == false)
                {
                    properties.Set("OAuthAccessToken", existing.Get("OAuthAccessToken"));
                }
                if (PayloadUtil.IsEmpty(properties.Get("OAuthRefreshToken")) == true && PayloadUtil.IsEmpty(existing.Get("OAuthRefreshToken")) == false)
                {
                    properties.Set("OAuthRefreshToken", existing.Get("OAuthRefreshToken"));
                }
                if (PayloadUtil.IsEmpty(properties.Get("OAuthAccessTokenSecret")) == true && PayloadUtil.IsEmpty(existing.Get("OAuthAccessTokenSecret")) == false)
                {
                    properties.Set("OAuthAccessTokenSecret", existing.Get("OAuthAccessTokenSecret"));
                }
                if (PayloadUtil.IsEmpty(properties.Get("OAuthClientId")) == true && PayloadUtil.IsEmpty(existing.Get("OAuthClientId")) == false)
                {
                    properties.Set("OAuthClientId", existing.Get("OAuthClientId"));
                }
                if (PayloadUtil.IsEmpty(properties.Get("OAuthClientSecret")) == true && PayloadUtil.IsEmpty(existing.Get("OAuthClientSecret")) == false)
                {
                    properties.Set("OAuthClientSecret", existing.Get("OAuthClientSecret"));
                }

                if (PayloadUtil.IsEmpty(properties.Get("CallbackUrl")) == true && PayloadUtil.IsEmpty(existing.Get("CallbackUrl")) == false)
                {
                    properties.Set("CallbackUrl", existing.Get("CallbackUrl"));
                }

                // Runs after the targeted copies, so whatever CopySettings does sees the fields
                // already filled in above.
                PayloadUtil.CopySettings(properties, existing);
            }

        }
    }
}
