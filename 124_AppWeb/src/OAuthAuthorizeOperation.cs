/*
 * Runs the OAuth authorization. BuildOAuthClient configures an OAuthClient from the values under
 * version, access_token_url, authorize_url, callbackurl and scope, together with fixed success and
 * failure texts. Execute runs OAuthFlow.o with a mode chosen from AuthMode. SaveTokens then passes
 * on the access token, a refresh token and the expiry. Both helpers are public static, so the
 * client setup and token handling do not depend on an Execute instance.
 */
namespace App.Web
{
    internal class OAuthAuthorizeOperation : IOperation
    {
        public void Execute(IOperationContext operationContext)
        {
            OAuthClient client = OAuthAuthorizeOperation.BuildOAuthClient(operationContext);
            string authMode = operationContext.LR("AuthMode");
            // The 0 mode is taken only when StringUtility.oE fails for AuthMode and
            // StringUtility.b matches it with WEB; every other case, including no AuthMode, uses
            // 1.
            if (StringUtility.oE(authMode) || !StringUtility.b(authMode, "WEB"))
            {
                OAuthFlow.o(client, operationContext, true, 1);
            }
            else
            {
                OAuthFlow.o(client, operationContext, true, 0);
            }
            OAuthAuthorizeOperation.SaveTokens(operationContext, client);
            return;
        }

        public string GetDescription()
        {
            string description = "";
            return description;
        }

        public static OAuthClient BuildOAuthClient(IOperationContext operationContext)
        {
            OAuthClient client = OAuthClient.hb(operationContext);
            client.d(operationContext.LR("version"));
            client.x(operationContext.LR("access_token_url"));
            client.m(operationContext.LR("authorize_url"));

            client.hg("Authorization Successful!");
            client.hA("Authorization Failed!");

            client.E(operationContext.LR("callbackurl"));
            StringMap topLevelProperties = new StringMap();
            topLevelProperties.h("scope", operationContext.LR("scope"));
            client.hm(topLevelProperties);

            // basic auth to get token
            client.hY("useBasicAuthToGetToken");
            return client;
        }

        public static void SaveTokens(IOperationContext operationContext, OAuthClient client)
        {
            string accessToken = client.cQ();
            operationContext.Uc("OAuthAccessToken", accessToken);
            StringMap tokenResponse = client.cS();
            // When the token response has no refresh_token key, the access token is reused as the
            // refresh value, so OAuthRefreshToken always has a source.
            string refreshToken = "";
            if (tokenResponse.ContainsKey("refresh_token"))
            {
                refreshToken = tokenResponse.u("refresh_token").ToString();
            }
            else
            {
                refreshToken = accessToken;
            }

            operationContext.Uc("OAuthRefreshToken", refreshToken);
            // string.Concat on an object turns a null lookup result into an empty string rather
            // than throwing.
            operationContext.Uc("ExpiresIn", string.Concat(client.cS().u("expires_in")));
            operationContext.Lq();
        }
    }
}
