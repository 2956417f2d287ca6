/*
 * Builds OAuth1 settings from request values and stores the tokens that an OAuth flow leaves in
 * them. BuildOAuthConfig is shared by this class, OAuth1Authorizer and OAuth2RefreshAuthorizer.
 * Authorize runs the flow on the config, and SaveOAuthTokens then copies the access token, the
 * secret, and the session handle and expiry parameters back onto the request before calling Tb.
 */
using System;
namespace JiraConnector {
    internal class OAuth1Helper : ExecutableOperation {
        public static IAssertionSettings BuildOAuthConfig(OperationRequest a) {
            var config = IAssertionSettings.VZ(a);
            // authkey and authtoken are passed to the config only when Kp is false for them, while
            // the certificate settings and tc(1) are always applied.
            if (!ConnectionStringParser.Kp(a.NT("authkey"))) {
                config.Z(a.NT("authkey"));
            }
            if (!ConnectionStringParser.Kp(a.NT("authtoken"))) {
                config.L(a.NT("authtoken"));
            }
            config.tc(1);
            config.Wt(a.NT("CertificateStore"));
            config.WV(a.NT("CertificateStoreType"));
            config.WW(a.NT("CertificateStorePassword"));
            return config;
        }

        public static void SaveOAuthTokens(OperationRequest a, IAssertionSettings b) {
            a.IO("OAuthAccessToken", b.U());
            a.IO("OAuthAccessTokenSecret", b.J());
            UserInputStore parameters = b.KI();
            // Among the returned parameters, only oauth_session_handle and oauth_expires_in are
            // kept, saved as OAuthRefreshToken and ExpiresIn; key names are lowered before they
            // are compared.
            if (parameters != null && parameters.J() > 0) {
                CookieEnumerator enumerator = parameters.G();
                while (enumerator.AO()) {
                    string text = (string)enumerator.Au();
                    text = text.ToLower();
                    if (text.Equals("oauth_session_handle")) {
                        a.IO("OAuthRefreshToken", (string)parameters.G((object)text));
                    }
                    if (text.Equals("oauth_expires_in")) {
                        a.IO("ExpiresIn", (string)parameters.G((object)text));
                    }
                }
            }
            a.Tb();
        }

        public string GetDefaultValue() {
            string text = "";
            return text;
        }

        public void Authorize(OperationRequest a) {
            var config = BuildOAuthConfig(a);
            var authMode = a.NT("AuthMode");

            try {
                // OAuthFlow.t gets 1 unless Kp is false for AuthMode and AuthMode matches WEB, in
                // which case it gets 0.
                if (ConnectionStringParser.Kp(authMode) || !ConnectionStringParser.tQ(authMode, "WEB")) {
                    OAuthFlow.t(config, a, true, 1);
                }
                else {
                    OAuthFlow.t(config, a, true, 0);
                }
            } catch (Exception ex) {
                // Apart from status 201, every failure, a BatchException included, is rewrapped as
                // a JiraException BatchException with the error text.
                if (ex is HttpStatusException && ((HttpStatusException)ex).D() == 201)
                    throw CloudIdErrors.CreateCloudIdError("401", "Authorization process failed. Please check for missing or invalid credentials.");
                throw new BatchException("JiraException", ConnectionStringParser.rW(ex));
            }

            SaveOAuthTokens(a, config);
        }
    }
}
