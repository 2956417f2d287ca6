/*
 * Checks and completes the OAuth settings held in n before handing them to context.uQ with a new
 * Fmx. Each required value is checked first and throws through Fml.d when missing. After the
 * checks, the refresh URL replaces the access token URL where it applies, authmode is normalized,
 * and token, secret and callback values from cki are copied into n. T is cleared just before the
 * call to uQ.
 */
using System;
namespace cx160D
{
    class FNW : FNy, cr
    {
        public void vs(Fia context)
        {
            L(context);
            o(context);
        }
        public void o(Fia context)
        {
            // A missing GrantType becomes an empty string, so the Equals and FDq.b calls below
            // never get null.
            string grantType = n.GetAttr("GrantType") != null ? n.GetAttr("GrantType") : "";
            string authMode;
            bool check = FKy.Ov(n.GetAttr("version"));
            if (!check)
            {
                // The request token URL is required only when version is exactly "1.0". An empty
                // version skips this check.
                check = !(n.GetAttr("version") == "1.0") || !FKy.Ov(n.GetAttr("OAuthRequestTokenUrl"));
                if (!check)
                {
                    throw Fml.d("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
                }
            }
            // This check runs before the refresh substitution below, so OAuthAccessTokenUrl must
            // be set even for a Refresh grant.
            check = !FKy.Ov(n.GetAttr("OAuthAccessTokenUrl"));
            if (!check)
            {
                throw Fml.d("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
            }
            // The URL is replaced only for a GrantType of exactly "Refresh" when m, not n, holds
            // an OAuthRefreshTokenURL.
            check = !grantType.Equals("Refresh") || FKy.Ov(m.GetAttr("OAuthRefreshTokenURL"));
            if (!check)
            {
                n.SetAttr("OAuthAccessTokenUrl", m.GetAttr("OAuthRefreshTokenURL"));
            }
            // When FDq.b is true for the grant type and "PASSWORD", the client id and secret are
            // not required. Otherwise both must be present.
            check = FDq.b(grantType, "PASSWORD") || !FKy.Ov(n.GetAttr("OAuthClientId")) && !FKy.Ov(n.GetAttr("OAuthClientSecret"));
            if (!check)
            {
                throw Fml.d("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
            }
            check = FKy.Ov(n.GetAttr("authmode"));
            if (!check)
            {
                authMode = n.GetAttr("authmode");
                // Any casing of "web" is stored as "Web", and any other non-empty authmode is
                // stored as "App".
                check = !authMode.ToLower().Equals("web");
                if (!check)
                {
                    n.SetAttr("authmode", "Web");
                }
                else
                {
                    n.SetAttr("authmode", "App");
                }
            }
            // Each value is copied only when cki.se returns a value that FKy.Ov rejects as empty,
            // so existing attributes in n are kept otherwise.
            check = FKy.Ov(cki.se("AuthToken"));
            if (!check)
            {
                n.SetAttr("AuthToken", cki.se("AuthToken"));
            }
            check = FKy.Ov(cki.se("AuthSecret"));
            if (!check)
            {
                n.SetAttr("AuthSecret", cki.se("AuthSecret"));
            }
            check = FKy.Ov(cki.se("CallbackUrl"));
            if (!check)
            {
                n.SetAttr("CallbackUrl", cki.se("CallbackUrl"));
            }
            T.Clear();
            context.uQ(new Fmx(), n);
        }
        public string iY()
        {
            FDx info = new FDx();
            info.jO("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.jO("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.jO("<output name='id'             desc='Id of the returned entity.' />");
            info.jO("<output name='*'              desc='Entities may be returned with many values.' />");
            info.jO("</rsb:info>");
            string result = info.ToString();
            return result;
        }
    }
}
