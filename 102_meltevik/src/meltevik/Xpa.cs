/*
 * Fills one item's connection and OAuth attributes, then copies them under other keys. H takes the
 * language.service object from the request and fetches its _connection item. If that item is
 * present, H copies connectionobject unconditionally and each of six OAuth settings conditionally,
 * then hands both items to XDz.Wx. A maps the item's OAuth-style attribute names onto names such
 * as token, client_id and refresh_token on the same item.
 */
namespace meltevik
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state here.
    /// </summary>
    class Xpa
    {
        /// <summary>
        /// Changes item in place and returns nothing. The request supplies the connection to copy
        /// from.
        /// </summary>
        public static void H(XHB request, XUz item)
        {
            // The value from request.ac is cast to XfS, so any other type throws
            // InvalidCastException. A null value casts to null and makes the next line throw
            // NullReferenceException.
            XfS languageService = (XfS) request.ac("language.service");
            XUz connection = languageService.qJ("_connection");
            // With no _connection item, H returns without changing item.
            if (connection != null) {
                // connectionobject is copied even if item already has one, unlike the six settings
                // below.
                item.SetAttr("connectionobject", connection.GetAttr("connectionobject"));

                // Each of the six checks keeps a value item already holds. For example, if XDz.WB
                // is true for item's value and false for the connection's, item takes the
                // connection's value; if WB is false for item's value, item keeps its own.
                if (XDz.WB(item.GetAttr("OAuthAccessToken")) && !XDz.WB(connection.GetAttr("OAuthAccessToken"))) {
                    item.SetAttr("OAuthAccessToken", connection.GetAttr("OAuthAccessToken"));
                }

                if (XDz.WB(item.GetAttr("OAuthRefreshToken")) && !XDz.WB(connection.GetAttr("OAuthRefreshToken"))) {
                    item.SetAttr("OAuthRefreshToken", connection.GetAttr("OAuthRefreshToken"));
                }

                if (XDz.WB(item.GetAttr("OAuthAccessTokenSecret")) && !XDz.WB(connection.GetAttr("OAuthAccessTokenSecret"))) {
                    item.SetAttr("OAuthAccessTokenSecret", connection.GetAttr("OAuthAccessTokenSecret"));
                }

                if (XDz.WB(item.GetAttr("OAuthClientId")) && !XDz.WB(connection.GetAttr("OAuthClientId"))) {
                    item.SetAttr("OAuthClientId", connection.GetAttr("OAuthClientId"));
                }

                if (XDz.WB(item.GetAttr("OAuthClientSecret")) && !XDz.WB(connection.GetAttr("OAuthClientSecret"))) {
                    item.SetAttr("OAuthClientSecret", connection.GetAttr("OAuthClientSecret"));
                }

                if (XDz.WB(item.GetAttr("CallbackUrl")) && !XDz.WB(connection.GetAttr("CallbackUrl"))) {
                    item.SetAttr("CallbackUrl", connection.GetAttr("CallbackUrl"));
                }

                // Wx runs after the copies above, so it sees item with the values taken from the
                // connection.
                XDz.Wx(item, connection);
            }
        }

        /// <summary>
        /// Only renames: each target key receives whatever the source attribute holds on item.
        /// Values copied by H appear under these names only if A runs after H.
        /// </summary>
        public static void A(XUz item)
        {
            item.SetAttr("token", item.GetAttr("OAuthAccessToken"));
            item.SetAttr("token_secret", item.GetAttr("OAuthAccessTokenSecret"));
            item.SetAttr("authorize_url", item.GetAttr("OAuthAuthorizationUrl"));
            item.SetAttr("access_token_url", item.GetAttr("OAuthAccessTokenUrl"));
            item.SetAttr("callback_url", item.GetAttr("CallbackUrl"));
            item.SetAttr("client_id", item.GetAttr("OAuthClientId"));
            item.SetAttr("client_secret", item.GetAttr("OAuthClientSecret"));
            item.SetAttr("grant_type", item.GetAttr("ResponseType"));
            item.SetAttr("grant_type", item.GetAttr("GrantType"));
            item.SetAttr("other_options", item.GetAttr("OtherOptions"));
            item.SetAttr("post_data", item.GetAttr("PostData"));
            item.SetAttr("refresh_token", item.GetAttr("OAuthRefreshToken"));
            item.SetAttr("request_token_url", item.GetAttr("OAuthRequestTokenUrl"));
            item.SetAttr("sign_method", item.GetAttr("SignMethod"));
            item.SetAttr("version", item.GetAttr("OAuthVersion"));
        }
    }
}
