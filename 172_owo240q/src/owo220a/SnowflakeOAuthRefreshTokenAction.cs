/*
 * Points the client's token endpoint at url plus oauth/token-request unless OAuthAccessTokenUrl is
 * given. It passes oauthrefreshtoken to aW and always adds useBasicAuthToGetToken, whatever the
 * authenticator.
 */
namespace owo220a
{
internal class SnowflakeOAuthRefreshTokenAction : OAuthRefreshTokenAction
{
	public override void ConfigureClient(VTd settings, GNQ client)
	{
		string baseUrl;
		baseUrl = settings.HY("url");
		bool skip;
		skip = baseUrl[baseUrl.Length - 1] == '/';
		if (!skip)
		{
			baseUrl += "/";
		}
		skip = !IF.Uq(settings.HY("OAuthAccessTokenUrl"));
		if (!skip)
		{
			GNQ tokenClient;
			tokenClient = client;
			string tokenFormat = "{0}oauth/token-request";
			string[] args = new string[1];
			args[0] = baseUrl;
			tokenClient.a(IF.sf(tokenFormat, args));
		}
		else
		{
			client.a(settings.HY("OAuthAccessTokenUrl"));
		}
		client.aW(settings.HY("oauthrefreshtoken"));
		client.ua(true);
		client.s("2.0");
		client.aa("useBasicAuthToGetToken");
	}
}
}
