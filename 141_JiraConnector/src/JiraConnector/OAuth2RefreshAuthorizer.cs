/*
 * Passes an OAuthRefreshToken from the request into the config parameters as oauth_session_handle,
 * runs OAuthFlow.J, and saves the resulting tokens through SaveOAuthTokens. Its GetDefaultValue
 * returns null rather than an empty string.
 */
namespace JiraConnector {
    internal class OAuth2RefreshAuthorizer : ExecutableOperation {
        public void Authorize(OperationRequest a) {
            var config = OAuth1Helper.BuildOAuthConfig(a);
            if (!ConnectionStringParser.Kp(a.NT("OAuthRefreshToken"))) {
                UserInputStore parameters = config.KI();
                parameters.t("oauth_session_handle", a.NT("OAuthRefreshToken"));
                config.tE(parameters);
            }
            OAuthFlow.J(config, a, true);
            OAuth1Helper.SaveOAuthTokens(a, config);
        }

        public string GetDefaultValue() {
            string text = null;
            return text;
        }
    }
}
