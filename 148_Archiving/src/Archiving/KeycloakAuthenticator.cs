/*
 * Gets an OAuth token from a Keycloak realm and stores the access token, refresh token and expiry
 * in the context. KeycloakRealmURL is required. Endpoints come from OpenIdConfigClient's
 * configuration, or on LogException from the standard openid-connect paths under the realm.
 * OAuthSettings is filled and handed to OAuthFlow.RunGrantFlow; with UseOidcFlow, the id_token
 * replaces the access token in the result.
 */
using System.Web.UI;
using System;


using System.Security.Cryptography;
using System.Security;
using System.Web.Configuration;
using System.Web;
using System.Windows.Forms;

namespace Archiving
{
    internal class KeycloakAuthenticator : IRequestHandler
    {
        public void Execute(IConnectionContext a)
        {
            EvdeFenConnection c = (EvdeFenConnection) a.oo("connection");
            string d = c.GetStringSetting("KeycloakRealmURL");

            if (StringUtil.lS(d))
            {
                throw new ConfigurationException("KeycloakRealmURL is not set!");
            }
            bool e = StringUtil.NG(a.oC("UseOidcFlow"), false);
            c.WriteLog(3, LogEntry.AuthGeneral, "(GetOAuthAccessToken) Using OIDC Flow: " + StringUtil.lh(e), new object[0]);
            string f = c.GetStringSetting("oauthclientid");
            string g = c.GetStringSetting("oauthclientsecret");
            // Connection settings come first in No, so the connection's OAuthVerifier and scope
            // win over the context's values.
            string h = StringUtil.No(c.GetStringSetting("OAuthVerifier"), a.oC("verifier"));
            string j = StringUtil.No(c.GetStringSetting("scope"), a.oC("scope"));
            // In OIDC mode "openid" is guaranteed in the scope. An empty scope becomes "openid",
            // "profile email" becomes "profile email openid", and a list already containing
            // "openid" is left as is.
            if (e)
            {
                if (StringUtil.lS(j))
                {
                    j = "openid";
                }
                else if (!StringUtil.dp(StringUtil.WI(j, " "), "openid", false))
                {
                    j += " openid";
                }
            }
            OpenIdConfigClient configClient = new OpenIdConfigClient(c, d);
            string authorizeUrl;
            string tokenUrl;
            try
            {
                WxK configuration = configClient.FetchConfiguration();
                authorizeUrl = configuration.x;
                tokenUrl = configuration.G;
            }
            catch (LogException)
            {
                bool flag = StringUtil.dF(d, "/", false);
                authorizeUrl = d + (flag ? "" : "/") + "protocol/openid-connect/auth";
                tokenUrl = d + (flag ? "" : "/") + "protocol/openid-connect/token";
            }
            OAuthSettings settings = OAuthSettings.FromSettings(a);
            settings.Version("2.0");
            settings.AuthorizeUrl(authorizeUrl);
            settings.AccessTokenUrl(tokenUrl);
            // The context's callback URL wins; the CallbackUrl setting fills it only when it fails
            // the lS check.
            if (StringUtil.lS(settings.CallbackUrl()))
            {
                settings.CallbackUrl(c.GetStringSetting("CallbackUrl"));
            }
            settings.ClientId(f);
            settings.ClientSecret(g);
            settings.Verifier(h);
            settings.CallbackHandler(ConnectionFactory3.eb(c));
            if (!StringUtil.lS(j))
            {
                settings.ExtraParams().V("scope", j);
            }
            // authmode defaults to "WEB" and is uppercased, so "app" also counts as APP. APP
            // passes 1 to RunGrantFlow and everything else passes 0.
            string text3 = StringUtil.No(a.oC("authmode"), "WEB").ToUpper();
            bool b = text3.Equals("APP");
            OAuthFlow.RunGrantFlow(settings, a, true, b ? 1 : 0);
            string text4 = settings.Token();
            string text5 = null;
            if (e && settings.ExtraParams() != null)
            {
                text5 = (string)settings.ExtraParams().O("id_token");
            }
            // Fails with "Failed to retrieve token." when the access token is missing, or, in OIDC
            // mode, when the id_token is missing.
            if ((e && StringUtil.lS(text5)) || StringUtil.lS(text4))
            {
                throw new LogException("GetOAuthAccessToken", "Failed to retrieve token.");
            }
            // In OIDC mode the id_token is stored under "OAuthAccessToken". ExpiresIn takes the
            // value of settings.LogLevel().
            a.lN("OAuthAccessToken", e ? text5 : text4);
            a.lN("OAuthRefreshToken", settings.RefreshToken());
            a.lN("ExpiresIn", "" + settings.LogLevel());
            a.YE();
        }
        public string GetDescription()
        {
            string a = "";

            return a;
        }
    }
}
