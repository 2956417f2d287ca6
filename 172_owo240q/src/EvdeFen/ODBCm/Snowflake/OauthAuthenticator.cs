/*
 * Exchanges OAuth tokens for a connection and writes the results back into the connection
 * properties. OAuthAuthenticator.Connect builds a TokenRequest from the properties with the
 * refresh grant type and lets the ProcessOAuth hook fill in endpoints and options. It then calls
 * OAuthFlow.Exchange, followed by SetParam, which stores the access token, refresh token and
 * expiry and calls swap. Connector_OAuthClient fills the hook for refresh-token client logins.
 * Connector_OAuth prepares a request with a PKCE verifier on top of OAuthPKCEAuthenticator.
 */
namespace EvdeFen.ODBCm.Snowflake {
    /// <summary>
    /// This class will be used if the authentication type for the connection is set to "OAuth",
    /// to handle exchanging the Refresh Token for an Access Token
    /// </summary>
    internal class OAuthAuthenticator : IDelegate {
        /// <summary>
        /// Set by Connect before the exchange and kept afterwards.
        /// </summary>
        protected internal TokenRequest tokenRequest;

        /// <summary>
        /// Constructor
        /// </summary>
        public OAuthAuthenticator() {
        }

        public string GetString() { return null; }

        /// <summary>
        /// ProcessOAuth runs before the exchange. Only a CoreException is routed to Throw, which
        /// rethrows by default; other exceptions propagate directly, and SetParam runs only when
        /// the exchange succeeds.
        /// </summary>
        public void Connect(OSettings connProperties)
        {
            tokenRequest = TokenRequest.fromOSettings(connProperties);
            tokenRequest.setGrantType("refresh");

            ProcessOAuth(connProperties, tokenRequest);
            try
            {
                OAuthFlow.Exchange(tokenRequest, connProperties, true, 0);
                SetParam(connProperties, tokenRequest);
            }
            catch (CoreException ex)
            {
                Throw(ex);
            }
        }

        public virtual void ProcessOAuth(OSettings connProperties, TokenRequest req)
        {}

        public virtual void Throw(CoreException ex)
        {
            throw ex;
        }

        public virtual void SetParam(OSettings connProperties, TokenRequest req)
        {
            connProperties.set("OAuthAccessToken", req.getAccessToken());
            connProperties.set("OAuthRefreshToken", req.getRefreshToken());
            // The expiry is turned into text with string.Concat before it is stored.
            connProperties.set("ExpiresIn", string.Concat((object)req.getExpiresIn()));
            connProperties.swap();
        }
    }

    /// <summary>
    /// This will be used for the OAuth client authentication with a refresh token.
    /// </summary>
    internal class Connector_OAuthClient : OAuthAuthenticator
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public Connector_OAuthClient() : base()
        { }

        /// <summary>
        /// Prepare for a TokenRequest obj.
        /// </summary>
        /// <param name="connProperties">The property collection.</param>
        /// <param name="req">The TokenRequest to prepare</param>
        public override void ProcessOAuth(OSettings connProperties, TokenRequest req)
        {
            // The token URL defaults to oauth/token-request under the connection url, with a slash
            // added when the url lacks one, unless OAuthAccessTokenUrl is set.
            var url = connProperties.value("url");
            if (url[url.Length - 1] != '/')
                url += "/";

            if (Utilities.isblank(connProperties.value("OAuthAccessTokenUrl")))
                req.setTokenUrl(Utilities.format("{0}oauth/token-request", url));
            else
                req.setTokenUrl(connProperties.value("OAuthAccessTokenUrl"));

            req.setRefreshToken(connProperties.value("oauthrefreshtoken"));
            req.setExpectJson(true);
            req.setOAuthVersion("2.0");
            req.addFlag("useBasicAuthToGetToken");
        }
    }

    internal class Connector_OAuth : OAuthPKCEAuthenticator
    {
        /// <summary>
        /// The request passed to ProcessOAuth, kept so that SetParam can store its PKCE verifier;
        /// SetParam therefore needs ProcessOAuth to have run first.
        /// </summary>
        private TokenRequest tokenRequest;

        public override void ProcessOAuth(OSettings connProperties, TokenRequest req)
        {
            tokenRequest = req;

            var baseUrl = connProperties.value("url");
            if (baseUrl[baseUrl.Length - 1] != '/')
                baseUrl += "/";
            
            if (Utilities.isblank(connProperties.value("OAuthAuthorizationUrl")))
                req.setAuthorizationUrl(Utilities.format("{0}oauth/authorize", baseUrl));
            else
                req.setAuthorizationUrl(connProperties.value("OAuthAuthorizationUrl"));

            if (Utilities.isblank(connProperties.value("OAuthAccessTokenUrl")))
                req.setTokenUrl(Utilities.format("{0}oauth/token-request", baseUrl));
            else
                req.setTokenUrl(connProperties.value("OAuthAccessTokenUrl"));

            if (!Utilities.isblank(connProperties.value("CallbackUrl")))
                req.setRedirectUri(connProperties.value("CallbackUrl"));

            // For okta, state comes from the state property or from a hex string of a newly
            // created key. " offline_access" is also appended to the scope, so a scope "a b"
            // becomes "a b offline_access". Other providers get basic authentication for the token
            // request instead.
            if (Utilities.isequal(connProperties.value("oauthauthenticator"), "okta"))
            {
                if (!Utilities.isblank(connProperties.value("state")))
                {
                    req.getParameters().set("state", connProperties.value("state"));
                } else
                {
                    req.getParameters().set("state", Utilities.toHexString(req.createKey()));
                }

                var scope = req.getScope() + " offline_access";
                req.setScope(scope);
                req.getParameters().set("scope", scope);
            }
            else
            {
                req.addFlag("useBasicAuthToGetToken");
            }

            req.setOAuthVersion("2.0");
            req.setExpectJson(true);
            // The PKCEVerifier property, which SetParam writes back after the exchange, is passed
            // into the request here.
            req.setPKCEVerifier(connProperties.value("PKCEVerifier"));
        }

        /// <summary>
        /// Stores the verifier held by the request captured in ProcessOAuth before the base class
        /// writes its own values.
        /// </summary>
        public override void SetParam(OSettings connProperties, string value)
        {
            connProperties.set("PKCEVerifier", this.tokenRequest.getPKCEVerifier());
            base.SetParam(connProperties, value);
        }
    }
}
