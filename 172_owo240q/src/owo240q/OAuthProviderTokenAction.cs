/*
 * Fills in provider-specific OAuth settings for the hooks that OAuthTokenAction.FA calls.
 * Configure derives the authorize and token-request endpoints from the input url unless explicit
 * URLs are given, then applies callback, PKCE and authenticator-specific options. StoreResult
 * writes the usual token outputs and, when the response's extra parameters carry a username, a
 * User output as well.
 */
using System;

namespace owo240q
{
    internal class OAuthProviderTokenAction : OAuthTokenAction
    {
        public override void Configure(RRk input, RcL client)
        {
            // A trailing slash is added when missing, so "x" and "x/" both give
            // "x/oauth/authorize"; an empty url throws IndexOutOfRangeException at the index
            // check.
            string url = input.jC("url");
            //URL append
            if (url[url.Length - 1] != '/')
                url = url + "/";

            if (JQ.Wx(input.jC("OAuthAuthorizationUrl")))
            {
                client.m(JQ.Wg("{0}oauth/authorize", url));
            }
            else
            {
                client.m(input.jC("OAuthAuthorizationUrl"));
            }

            if (JQ.Wx(input.jC("OAuthAccessTokenUrl")))
            {
                client.f(JQ.Wg("{0}oauth/token-request", url));
                client.b(JQ.Wg("{0}oauth/token-request", url));
            }
            else
            {
                client.f(input.jC("OAuthAccessTokenUrl"));
                client.b(input.jC("OAuthAccessTokenUrl"));
            }

            if (!JQ.Wx(input.jC("CallbackUrl")))
                client.ff(input.jC("CallbackUrl"));
            client.fG(true);
            client.fs(input.jC("PKCEVerifier"));

            var oauthauthenticator = input.jC("oauthauthenticator");

            // In this branch the state comes from the input or, when none is given, from JQ.Wl
            // applied to client.yC().
            if (JQ.IM(oauthauthenticator, "okta"))
            {
                if (JQ.Wx(input.jC("state")))
                    client.yk().P("state", JQ.Wl(client.yC()));
                else
                    client.yk().P("state", input.jC("state"));
                //okta requires 'offline_access' scope to fetch refresh token
                var scope = client.f() + " offline_access";
                client.u(scope);
                // oauth is the base-class field, and FA passes that same object as client, so both
                // names refer to one client.
                oauth.yk().P("scope", scope);
            }
            else if (JQ.IM(oauthauthenticator, "none"))
            {
                //some service providers expect basic auth while requesting access token
                client.bY("useBasicAuthToGetToken");
            }

            client.Y("2.0");
        }
        
        public override void StoreResult(RRk input, RcL client)
        {
            input.tM("OAuthAccessToken", client.yt());
            input.tM("OAuthRefreshToken", client.tv());
            input.tM("ExpiresIn", Convert.ToString(client.th()));

            Ruf extra = client.yk();
            // User is written only when the extra parameters hold username.
            if (extra.ContainsKey("username"))
                input.tM("User", (string)extra.h("username"));
            
            input.en();
        }
    }
}
