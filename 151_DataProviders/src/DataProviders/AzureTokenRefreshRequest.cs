/*
 * Builds the inputs for a refresh-token grant from a request context: the tenant, the token URL
 * built from that tenant, and the refresh token. It throws before anything is built if the tenant
 * or the refresh token is missing.
 */
namespace DataProviders {
internal sealed class AzureTokenRefreshRequest
{
	
	public readonly string TenantId;
	
	public readonly string TokenUrl;
	
	public readonly string RefreshToken;
	
	public readonly string GrantType = "refresh";
	private AzureTokenRefreshRequest(string tenantId, string tokenUrl, string refreshToken)
	{
		this.TenantId = tenantId;
		this.TokenUrl = tokenUrl;
		this.RefreshToken = refreshToken;
	}
	
	
	
	public static AzureTokenRefreshRequest FromContext(RequestContext context)
	{
		ConnectionProperties3 connection = (ConnectionProperties3)context.bd("connection");
		
		// The tenant comes from AzureTenant, falling back to AzureTenantId; if both are empty the
		// method throws before any URL is built.
		string tenant = connection.LL("AzureTenant");
		if (KeywordValidator.uh(tenant))
		{
			tenant = connection.LL("AzureTenantId");
		}
		if (KeywordValidator.uh(tenant))
		{
			throw new NotSupportedException2("AzureAD", "Azure Tenant Id must be specified.");
		}
		
		string tokenUrl = "https://login.microsoftonline.com/" + tenant + "/oauth2/v2.0/token";
		
		// A refresh token on the context takes precedence over one in the connection properties.
		string refreshToken = context.bI("OAuthRefreshToken");
		if (KeywordValidator.uh(refreshToken))
		{
			refreshToken = connection.LL("OAuthRefreshToken");
		}
		if (KeywordValidator.uh(refreshToken))
		{
			throw new NotSupportedException2("AzureAD", "RefreshToken must be specified.");
		}
		
		
		AzureTokenRefreshRequest request = new AzureTokenRefreshRequest(tenant, tokenUrl, refreshToken);
		return request;
	}
}
}
