/*
 * Obtains an OAuth access token with the client credentials grant. The constructor checks the
 * level, client id and secret, and SetConnection supplies the server settings. GetAccessToken then
 * builds the token URL, posts a form and returns the first non-empty access_token in the
 * responses.
 */
namespace DataProviders {
using System;
using System.Data.Common;


internal class M2mTokenProvider
{
	
	
	
	private ConnectionProperties connection;
	
	private string oauthLevel;
	
	private string clientId;
	
	private string clientSecret;
	
	
	public M2mTokenProvider(string oauthLevel, string clientId, string clientSecret)
	{
		this.oauthLevel = oauthLevel;
		this.clientId = clientId;
		this.clientSecret = clientSecret;
		
		if (KeywordValidator.uh(this.oauthLevel))
		{
			throw new ConfigurationException("[OAuthM2M]", "The connection property OAuthLevel cannot be empty");
		}
		if (KeywordValidator.uh(this.clientId))
		{
			throw new ConfigurationException("[OAuthM2M]", "The connection property OAuthClientId cannot be empty");
		}
		if (KeywordValidator.uh(this.clientSecret))
		{
			throw new ConfigurationException("[OAuthM2M]", "The connection property OAuthClientSecret cannot be empty");
		}
	}
	
	
	/// <summary>
	/// Must be called before GetAccessToken, which reads the server and account id from this
	/// connection.
	/// </summary>
	public void SetConnection(ConnectionProperties connection)
	{
		this.connection = connection;
	}
	
	
	public string GetAccessToken()
	{
		this.Log(3, "Begin to create OAuth M2M access token");
		
		string server = DatabricksDataContext.NormalizeServerHost(this.connection.LL("Server"));
		
		string tokenUrl = null;
		
		string accountsHost;
		string urlFormat;
		// Account-level tokens go to an accounts host chosen by substrings of the server name,
		// with the account id in the path. Workspace-level tokens go to the server itself, and any
		// other level throws.
		if (KeywordValidator.QO(this.oauthLevel, "AccountLevel"))
		{
			accountsHost = null;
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
			urlFormat = "https://{0}/oidc/accounts/{1}/v1/token";
			string accountId = this.connection.LL("DatabricksAccountId");
			tokenUrl = KeywordValidator.YZ(urlFormat, new string[] {accountsHost, accountId});
		}
		else
		{
			if (KeywordValidator.QO(this.oauthLevel, "WorkspaceLevel"))
			{
				urlFormat = "https://{0}/oidc/v1/token";
				tokenUrl = KeywordValidator.Em(urlFormat, server);
			}
			else
			{
				throw new NotSupportedException2("OAuthU2M", "Unsupported OAuth level: " + this.oauthLevel);
			}
		}
		
		// Client id and secret are joined with a colon and passed through KeywordValidator.uZ to
		// form the Basic header.
		string authorization = "Basic " + KeywordValidator.uZ(this.clientId + ":" + this.clientSecret);
		
		HttpRequestTemplate template = RequestFactory.W();
		RequestPopulator.of(template, this.connection);
		
		HttpRequestWrapper request = new HttpRequestWrapper(template, this.connection.Ly());
		request.Wx(true);
		request.Wd(true);
		request.tW().Add("access_token");
		request.fc(tokenUrl);
		request.WR(authorization);
		
		PendingRequest pending = new PendingRequest(request, false);
		// The form body carries the scope and the client_credentials grant type.
		pending.G("scope", "all-apis sql");
		pending.G("grant_type", "client_credentials");
		
		FormBodyEncoder encoder = new FormBodyEncoder();
		
		string body = encoder.h(pending);
		
		RestClient client = new RestClient(new HttpClientFactory().N());
		client.h(body, "/json");
		ItemList<HttpRequestTemplate> results = client.X();
		int index = 0;
		// Responses are scanned in order and the first non-empty token wins; if none has one, an
		// exception is thrown.
		while (index < results.CountItems())
		{
			
			string accessToken = results.GetItemAt(index).bV("access_token");
			if (!KeywordValidator.uh(accessToken))
			{
				string token = accessToken;
				return token;
			}
			index++;
		}
		throw new NotSupportedException2("[OAuthM2M]", "Failed to create access token");
	}
	
	
	private void Log(int level, string message)
	{
		// Does nothing until a connection with a logger is set.
		if (this.connection != null && this.connection.Ly() != null)
		{
			this.connection.Ly().a(level, LogLevel.i, message, new object[0]);
		}
	}
}
}
