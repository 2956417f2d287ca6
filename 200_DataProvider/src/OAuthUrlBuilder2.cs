/*
 * Produces the OAuth 2.0 authorization URL. Accept creates a RequestSigner from the context.
 * BuildAuthorizeUrl passes version 2.0 and authorize_url to it, adds scope=gcm for ADMIN
 * impersonation and grant_type when one is given, and returns the address built by
 * OAuthFlow.BuildAuthorizationUrl; Accept outputs that address as url.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command GetOAuthAuthorizationURL.
    /// </summary>
    internal class OAuthUrlBuilder2 : IIdentified
    {

        public void Accept(RequestContext context)
        {
            RequestSigner oauth = RequestSigner.fi(context);
            context.hS("url", BuildAuthorizeUrl(oauth, context));
            context.Oh();
        }

        public String BuildAuthorizeUrl(RequestSigner oauth, RequestContext context)
        {
            AttributeCollection2 settings = context.OQ();
            StringUtil.Uk(context.OR(), settings, false);
            oauth.n("2.0");
            oauth.g(context.La("authorize_url"));

            // Both extra parameters go into the signer's parameter collection before
            // BuildAuthorizationUrl runs.
            if (StringUtil.tA(context.La("ImpersonateUserMode"), "ADMIN"))
            {
                oauth.sx().U("scope", "gcm");
            }
            if (!StringUtil.vO(context.La("grant_type")))
            {
                oauth.sx().U("grant_type", context.La("grant_type"));
            }
            String URLResponse = OAuthFlow.BuildAuthorizationUrl(oauth, context, true);

            return URLResponse;
        }

        public string GetIdentifier(){return default(String);}
    }
}
