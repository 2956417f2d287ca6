/*
 * Refreshes an OAuth 2.0 token without user interaction. Configure reads the client id, secret and
 * refresh token from job properties and takes the token URL from the job's connection. Complete
 * copies the resulting tokens into the output record.
 */
namespace EvdeFen.ODBC.Workday
{
	internal class CDAppOAuthRefresh : CDAppOAuthProvider
	{
		public override void Configure(CDAppJobContext jContext, CDOAuthClient client)
		{
			// Configure stores the connection in oauthConnection, and the token URL on the last
			// line is derived from it.
			oauthConnection = (CDAppOAuthConnection)jContext.getAttribute("connection");
			client.setVersion("2.0");
			client.setInteractive(false);
			client.setClientId(jContext.getProperty("client_id"));
			client.setClientSecret(jContext.getProperty("client_secret"));
			client.setRefreshToken(jContext.getProperty("refresh_token"));
			client.setTokenURL(WorkdayURLs.getTokenURL(oauthConnection));
		}
		public override void Complete(CDAppJobContext jContext, CDOAuthClient client)
		{
			jContext.put("OAuthAccessToken", client.getAccessToken());
			jContext.put("OAuthRefreshToken", client.getRefreshToken());
			// The expiry put out here is a fixed literal, not a value read from the client.
			jContext.put("ExpiresIn", "1800");
			jContext.collect();
		}
		protected internal string scope = "";
		protected internal string state = "";
		protected internal CDAppOAuthConnection oauthConnection = null;
		public CDAppOAuthRefresh()
		{
		}
	}
}
