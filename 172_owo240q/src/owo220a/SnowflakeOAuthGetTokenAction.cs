/*
 * Sets up the token exchange the same way as the authorization-URL step, and also sets the q
 * endpoint to the same token URL. The PKCEVerifier saved by that step is passed to uW. For 'okta'
 * the state and offline_access scope are applied; other authenticators get useBasicAuthToGetToken.
 * StoreTokens also copies a 'username' parameter into User.
 */
namespace owo220a
{
internal class SnowflakeOAuthGetTokenAction : OAuthGetTokenAction
{
	public override void ConfigureClient(VTd settings, GNQ client)
	{
		string baseUrl;
		string authenticator;
		string scope;
		baseUrl = settings.HY("url");
		bool skip;
		skip = baseUrl[baseUrl.Length - 1] == '/';
		if (!skip)
		{
			baseUrl += "/";
		}
		skip = !IF.Uq(settings.HY("OAuthAuthorizationUrl"));
		string[] args;
		if (!skip)
		{
			GNQ authorizeClient;
			authorizeClient = client;
			string authorizeFormat = "{0}oauth/authorize";
			args = new string[1];
			args[0] = baseUrl;
			authorizeClient.e(IF.sf(authorizeFormat, args));
		}
		else
		{
			client.e(settings.HY("OAuthAuthorizationUrl"));
		}
		skip = !IF.Uq(settings.HY("OAuthAccessTokenUrl"));
		if (!skip)
		{
			GNQ tokenClient;
			tokenClient = client;
			string tokenFormat = "{0}oauth/token-request";
			args = new string[1];
			args[0] = baseUrl;
			tokenClient.a(IF.sf(tokenFormat, args));
			// Both a and q receive the same oauth/token-request address, as the else branch does
			// with OAuthAccessTokenUrl.
			GNQ refreshClient;
			refreshClient = client;
			string refreshFormat = "{0}oauth/token-request";
			args = new string[1];
			args[0] = baseUrl;
			refreshClient.q(IF.sf(refreshFormat, args));
		}
		else
		{
			client.a(settings.HY("OAuthAccessTokenUrl"));
			client.q(settings.HY("OAuthAccessTokenUrl"));
		}
		skip = IF.Uq(settings.HY("CallbackUrl"));
		if (!skip)
		{
			client.r(settings.HY("CallbackUrl"));
		}
		client.ua(true);
		client.uW(settings.HY("PKCEVerifier"));
		authenticator = settings.HY("oauthauthenticator");
		skip = !IF.Uj(authenticator, "okta");
		if (!skip)
		{
			// The check is inverted compared with the auth-URL action, but the result is the same:
			// a generated state when none is given, otherwise the given one.
			skip = !IF.Uq(settings.HY("state"));
			if (!skip)
			{
				client.ih().t("state", IF.sK(client.iy()));
			}
			else
			{
				client.ih().t("state", settings.HY("state"));
			}
			scope = client.r() + " offline_access";
			client.g(scope);
			// oauthClient is the base field, which OAuthGetTokenAction.cS sets to this same client
			// before calling the hook.
			oauthClient.ih().t("scope", scope);
		}
		else
		{
			client.aa("useBasicAuthToGetToken");
		}
		client.s("2.0");
	}
	public override void StoreTokens(VTd settings, GNQ client)
	{
		settings.TW("OAuthAccessToken", client.ik());
		settings.TW("OAuthRefreshToken", client.tc());
		settings.TW("ExpiresIn", "" + client.tp());
		VCN parameters;
		parameters = client.ih();
		bool skip;
		skip = !parameters.ContainsKey("username");
		if (!skip)
		{
			settings.TW("User", (string)parameters.o("username"));
		}
		settings.Ef();
	}
}
}
