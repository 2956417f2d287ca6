/*
 * Gathers the tenant, the v2.0 token URL and the refresh token that xFl needs to refresh an Azure
 * AD token, using the same tenant lookup as the other parameter classes. The refresh token comes
 * from the OAuthRefreshToken context argument, then from the connection property of the same name.
 * YO is thrown when either the tenant or the token is still unresolved.
 */
namespace lko230y
{
    internal sealed class AzureRefreshParameters
    {
        /// <summary>
        /// xFl hands this value unchanged to request.yX.
        /// </summary>
        public readonly string GrantType = "refresh"; // -- RequestMethod
        public readonly string Tenant;
        public readonly string TokenUrl;
        public readonly string RefreshToken;
        
        /// <summary>
        /// Private, so Load is the only way to create an instance.
        /// </summary>
        private AzureRefreshParameters(string tenant, string tenantUrl, string refreshToken) {
            Tenant = tenant;
            TokenUrl = tenantUrl;
            RefreshToken = refreshToken;
        }

        public static AzureRefreshParameters Load(BTF context) {
            Ds connection = (Ds)context.uT("connection");
            string tenant = connection.OM("AzureTenant");
            if (aE.BF(tenant)) tenant = connection.OM("AzureTenantId");
            if (aE.BF(tenant)) throw new YO("AzureAD",
                "Azure Tenant Id must be specified.");
            string sf_tenantUrl = "https://login.microsoftonline.com/" + tenant + "/oauth2/v2.0/token";
            string refreshToken = context.us("OAuthRefreshToken");
            if (aE.BF(refreshToken)) refreshToken = connection.OM("OAuthRefreshToken");
            if (aE.BF(refreshToken)) throw new YO("AzureAD",
                "RefreshToken must be specified.");
            AzureRefreshParameters result = new AzureRefreshParameters(tenant, sf_tenantUrl, refreshToken);
            return result;
        }
    }

}
