/*
 * Gathers the inputs for exchanging an authorization code: the token URL for the configured OAuth
 * level, the fixed local redirect address and the code verifier taken from the context.
 */
namespace DataProviders {
using System;


internal sealed class OAuthTokenExchangeRequest
{
	
	public readonly string TokenUrl;
	
	public readonly string RedirectUri;
	
	public readonly string CodeVerifier;
	private OAuthTokenExchangeRequest(string tokenUrl, string redirectUri, string codeVerifier)
	{
		this.TokenUrl = tokenUrl;
		this.RedirectUri = redirectUri;
		this.CodeVerifier = codeVerifier;
	}
	public static OAuthTokenExchangeRequest FromContext(RequestContext context)
	{
		ConnectionProperties3 connection = (ConnectionProperties3)context.bd("connection");
		
		string server = DatabricksDataContext.NormalizeServerHost(connection.LL("Server"));
		
		string oauthLevel = connection.LL("OAuthLevel");
		string tokenUrl;
		// Account level selects the accounts host from substrings of the server name and adds the
		// account id to the path. Workspace level posts to the server itself, and any other level
		// throws.
		if (KeywordValidator.QO(oauthLevel, "AccountLevel"))
		{
			string accountsHost = null;
			if (server.Contains("azuredatabricks"))
			{
				accountsHost = "accounts.azuredatabricks.net";
			}
			else
			{
				if (server.Contains("gcp"))
				{
					accountsHost = "accounts.gcp.databricks.com";
				}
				else
				{
					accountsHost = "accounts.cloud.databricks.com";
				}
			}
			string urlFormat = "https://{0}/oidc/accounts/{1}/v1/token";
			string accountId = connection.LL("DatabricksAccountId");
			tokenUrl = KeywordValidator.YZ(urlFormat, new string[] {accountsHost, accountId});
		}
		else
		{
			if (KeywordValidator.QO(oauthLevel, "WorkspaceLevel"))
			{
				string workspaceFormat = "https://{0}/oidc/v1/token";
				tokenUrl = KeywordValidator.Em(workspaceFormat, server);
			}
			else
			{
				throw new NotSupportedException2("OAuthU2M", "Unsupported OAuth level: " + oauthLevel);
			}
		}
		
		// This is the same fixed address that OAuthAuthorizeRequest uses.
		string redirectUri = "http://localhost:8020";
		
		// Taken from the context as is; unlike the state in the authorize request, no fallback
		// value is generated.
		string verifier = context.bI("verifier");
		
		OAuthTokenExchangeRequest request = new OAuthTokenExchangeRequest(tokenUrl, redirectUri, verifier);
		return request;
	}
}
}
