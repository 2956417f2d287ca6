/*
 * Translates connection settings into the key names the request layer reads. Each source value is
 * copied into the target under a new name (for example OAuthClientId becomes client_id), and fixed
 * Microsoft Graph and Azure sign-in defaults are written where the source value is unset.
 * GraphOperationBase.Initialize calls Map with the connection properties as source and
 * requestProps as target, after the current row has been merged into requestProps.
 */
using System;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class ConnectionPropertyMapper
    {
        private ConnectionPropertyMapper () { }

        /// <summary>
        /// Each block tests the value with FKy.Ov first. In blocks that have an else, a set source
        /// value wins over the fixed default.
        /// </summary>
        public static void Map (Fia context, Fxq source, Fxq target)
        {
            FKy.ov (target, source);

            if (!FKy.Ov (source.GetAttr ("Version")))
                target.SetAttr ("Version", source.GetAttr ("Version"));

            if (!FKy.Ov (source.GetAttr ("AuthScheme"))) {
                string scheme;

                // The scheme is upper-cased before it is compared and stored. So
                // "KerberosDelegation" becomes "PROPRIETARY", while "ntlm" is stored as "NTLM".
                scheme = source.GetAttr ("authscheme").ToUpper ();
                if (scheme.Equals ("KERBEROSDELEGATION"))
                    scheme = "PROPRIETARY";

                target.SetAttr ("authscheme", scheme);
            }

            if (!FKy.Ov (source.GetAttr ("OAuthAccessToken")))
                target.SetAttr ("AccessToken", source.GetAttr ("OAuthAccessToken"));

            // Precedence for callback_url: a value already on the target wins, then the source
            // value, then a fixed local default.
            if (!FKy.Ov (target.GetAttr ("OAuthCallbackURL")))
                target.SetAttr ("callback_url", target.GetAttr ("OAuthCallbackURL"));

            else if (!FKy.Ov (source.GetAttr ("OAuthCallbackURL")))
                target.SetAttr ("callback_url", source.GetAttr ("OAuthCallbackURL"));
            else
                target.SetAttr ("callback_url", "http://localhost:33333");

            if (!FKy.Ov (source.GetAttr ("OAuthClientId")))
                target.SetAttr ("client_id", source.GetAttr ("OAuthClientId"));

            if (!FKy.Ov (source.GetAttr ("OAuthClientSecret")))
                target.SetAttr ("client_secret", source.GetAttr ("OAuthClientSecret"));

            // Both OAuth endpoints fall back to the Azure common-tenant token and authorize URLs.
            if (!FKy.Ov (source.GetAttr ("OAuthAccessTokenURL")))
                target.SetAttr ("access_token_url", source.GetAttr ("OAuthAccessTokenURL"));

            else
                target.SetAttr ("access_token_url", "https://login.microsoftonline.com/common/oauth2/token");

            if (!FKy.Ov (source.GetAttr ("OAuthAuthorizationURL")))
                target.SetAttr ("authorize_url", source.GetAttr ("OAuthAuthorizationURL"));

            else
                target.SetAttr ("authorize_url", "https://login.microsoftonline.com/common/oauth2/authorize");

            if (!FKy.Ov (source.GetAttr ("Url")))
                target.SetAttr ("Url", source.GetAttr ("Url"));

            else
                target.SetAttr ("Url", "https://graph.microsoft.com/beta/");

            // The OAuth version is stored under "version" and defaults to "2.0", the same fallback
            // ApplyDefaults uses.
            if (!FKy.Ov (source.GetAttr ("OAuthVersion")))
                target.SetAttr ("version", source.GetAttr ("OAuthVersion"));

            else
                target.SetAttr ("version", "2.0");
        }
    }
}
