/*
 * Collects what the browser authorization step needs from a request context: the authorize URL for
 * the configured OAuth level, the name of the redirect parameter, a fixed local redirect address
 * and a state value.
 */
namespace DataProviders {
using System;


internal sealed class OAuthAuthorizeRequest
{
	
	public readonly string AuthorizeUrl;
	
	public readonly string RedirectParamName;
	
	public readonly string RedirectUri;
	
	public readonly string State;
	private OAuthAuthorizeRequest(string authorizeUrl, string redirectParamName, string redirectUri, string state)
	{
		this.AuthorizeUrl = authorizeUrl;
		this.RedirectParamName = redirectParamName;
		this.RedirectUri = redirectUri;
		this.State = state;
	}
	public static OAuthAuthorizeRequest FromContext(RequestContext context)
	{
		ConnectionProperties3 connection = (ConnectionProperties3)context.bd("connection");
		
		string server = DatabricksDataContext.NormalizeServerHost(connection.LL("Server"));
		
		string oauthLevel = connection.LL("OAuthLevel");
		string authorizeUrl;
		string redirectParamName;
		// Account level picks the accounts host from the server name, puts the account id in the
		// path and names the parameter redirect_url. Workspace level uses the server and
		// redirect_uri, and other levels throw.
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
			string urlFormat = "https://{0}/oidc/accounts/{1}/v1/authorize";
			string accountId = connection.LL("DatabricksAccountId");
			authorizeUrl = KeywordValidator.YZ(urlFormat, new string[] {accountsHost, accountId});
			redirectParamName = "redirect_url";
		}
		else
		{
			if (KeywordValidator.QO(oauthLevel, "WorkspaceLevel"))
			{
				string workspaceFormat = "https://{0}/oidc/v1/authorize";
				authorizeUrl = KeywordValidator.Em(workspaceFormat, server);
				redirectParamName = "redirect_uri";
			}
			else
			{
				throw new NotSupportedException2("OAuthU2M", "Unsupported OAuth level: " + oauthLevel);
			}
		}
		
		string redirectUri = "http://localhost:8020";
		
		// A state on the context is kept as given; if it is empty, the first eight characters of
		// KeywordValidator.W() are used instead.
		string state = context.bI("state");
		if (KeywordValidator.uh(state))
		{
			state = KeywordValidator.W().Substring(0, 8);
		}
		
		OAuthAuthorizeRequest request = new OAuthAuthorizeRequest(authorizeUrl, redirectParamName, redirectUri, state);
		return request;
	}
}
}
