/*
 * Gathers the values for exchanging an authorization code at the Azure AD v2.0 token endpoint. It
 * follows the same tenant, client id, callback, scope and state rules as
 * AzureAuthorizationParameters, and adds a verifier read from the context. xFh uses the result in
 * both its APP branch and its other branch.
 */
namespace lko230y
{
    internal sealed class AzureTokenParameters
    {
        /// <summary>
        /// xFh passes this to request.yX in both branches.
        /// </summary>
        public readonly string GrantType = "authorization_code"; // -- RequestMethod
        public readonly string Tenant;
        public readonly string TokenUrl;
        public readonly string ClientId;
        public readonly string CallbackUrl;
        public readonly string Scope;
        public readonly string State;
        /// <summary>
        /// Filled only from the verifier argument; xFh sends it only outside APP mode.
        /// </summary>
        public readonly string Verifier;
        
        private AzureTokenParameters(string tenant, string tenantUrl, string clientId, string callbackUri, string scope, string state, string verifier) {
            Tenant = tenant;
            TokenUrl = tenantUrl;
            ClientId = clientId;
            CallbackUrl = callbackUri;
            Scope = scope;
            State = state;
            Verifier = verifier;
        }

        public static AzureTokenParameters Load(BTF context) {
            Ds connection = (Ds)context.uT("connection");
            string tenant = connection.OM("AzureTenant");
            if (aE.BF(tenant)) tenant = connection.OM("AzureTenantId");
            if (aE.BF(tenant)) throw new YO("AzureAD",
                "Azure Tenant Id must be specified.");
            // Same token endpoint as AzureRefreshParameters, unlike the authorize URL, which has
            // no v2.0 segment.
            string sf_tenantUrl = "https://login.microsoftonline.com/" + tenant + "/oauth2/v2.0/token";
            string clientId = context.us("client_id");
            if (aE.BF(clientId)) clientId = connection.OM("OAuthClientId");
            if (aE.BF(clientId)) clientId = connection.OM("AzureClientId");
            if (aE.BF(clientId)) throw new YO("AzureAD",
                "OAuth Client Id must be specified.");
            string sf_Callback = context.us("CallBackUrl");
            if (aE.BF(sf_Callback)) sf_Callback = connection.OM("CallbackURL");
            if (aE.BF(sf_Callback)) throw new YO("AzureAD",
                "Callback Url(redirect_uri) must be specified.");
            string defaultScope = "2ff814a6-3304-4ab8-85cb-cd0e6f879c1d/.default offline_access openid profile";
            string state  = context.us("state");
            // A missing state gets a new value on each Load, so it matches the one in the
            // authorization URL only when the caller passes state.
            if (aE.BF(state)) state = aE.U().Substring(0, 8);
            // Unlike the other values, the verifier has no fallback and no aE.BF check, so Load
            // does not fail when it is absent.
            string verifier = context.us("verifier");
            AzureTokenParameters result = new AzureTokenParameters(tenant, sf_tenantUrl, clientId, sf_Callback, defaultScope, state, verifier);
            return result;
        }
    }
}
