/*
 * Builds a request through the given AuthRequestBuilder and sends it with
 * AzureOAuthClient.PushAccessTokenParams. The resource comes from ResolveConnectionAssertion,
 * which returns the builder's GetResource. Embedded credentials are set unless OAuthGrantType is
 * CLIENT, and prompt defaults to "select_account". Unlike ConnectionAuthenticator, there is no
 * tenant check and no SAML_1 or certificate handling. Execute is empty here; SamlAuthenticator
 * overrides it.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using System.Web.Configuration;
using System.Web.UI;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Archiving
{
    internal class SamlAuthenticatorBase : IRequestHandler
    {
        public void Authenticate(IConnectionContext a, AuthRequestBuilder c)
        {
            IConfigSource d = c.BuildRequest(a);
            DbConnection2 e = (DbConnection2) a.oo("connection");
            AzureOAuthClient f = new AzureOAuthClient(ResolveConnectionAssertion(e, c), d);
            // The credentials are skipped only when OAuthGrantType passes the lS check and also
            // matches "CLIENT".
            if (StringUtil.lS(e.lv("OAuthGrantType")) || !StringUtil.Nu(e.lv("OAuthGrantType"), "CLIENT"))
            {
                ((OAuthClientBase) f).EmbeddedClientId = c.GetClientSecret();

                f.EmbeddedClientSecret = c.GetPassword();
            }
            f.UseEvdeFenCallback = StringUtil.NR(d.pi("iscdataapp"), StringUtil.NR(d.pi("UseEvdeFenCallback"), false));
            string g = d.pi("prompt");
            if (StringUtil.lS(g))
                g = "select_account";
            // The prompt is lowercased, so "Consent" is sent as "consent".
            d.Sl("param:prompt", g.ToLower());
            f.PushAccessTokenParams(a, d);
        }
        public virtual string ResolveConnectionAssertion(DbConnection2 a, AuthRequestBuilder c)
        {
            string d = c.GetResource();

            return d;
        }
        public virtual void Execute(IConnectionContext a)
        {
        }
        public string GetDescription()
        {
            string a = "";

            return a;
        }
    }
}
