/*
 * Sets up the client for the authorization URL. The authorize and token endpoints become
 * oauth/authorize and oauth/token-request under url, unless OAuthAuthorizationUrl or
 * OAuthAccessTokenUrl is given. For 'okta' it sets a state and appends offline_access to the
 * scope; other authenticators get useBasicAuthToGetToken. The client is kept so StoreAuthUrl can
 * save its @is() value as PKCEVerifier before the base class stores the URL.
 */
namespace owo220a
{
internal class SnowflakeOAuthGetAuthUrlAction : OAuthGetAuthUrlAction
{
	private GNQ oauthClient;
	public override void ConfigureClient(VTd settings, GNQ client)
	{
		this.oauthClient = client;
		string baseUrl;
		string authenticator;
		string scope;
		baseUrl = settings.HY("url");
		bool skip;
		// An empty url makes this index throw before any client setting changes.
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
		}
		else
		{
			client.a(settings.HY("OAuthAccessTokenUrl"));
		}
		skip = IF.Uq(settings.HY("CallbackUrl"));
		if (!skip)
		{
			client.r(settings.HY("CallbackUrl"));
		}
		authenticator = settings.HY("oauthauthenticator");
		skip = !IF.Uj(authenticator, "okta");
		if (!skip)
		{
			// A given state is used as it is; otherwise one is derived from client.iy() through
			// IF.sK.
			skip = IF.Uq(settings.HY("state"));
			if (!skip)
			{
				client.ih().t("state", settings.HY("state"));
			}
			else
			{
				client.ih().t("state", IF.sK(client.iy()));
			}
			scope = client.r() + " offline_access";
			client.g(scope);
			client.ih().t("scope", scope);
		}
		else
		{
			client.aa("useBasicAuthToGetToken");
		}
		client.s("2.0");
		client.ua(true);
		client.uW(settings.HY("PKCEVerifier"));
	}
	public override void StoreAuthUrl(VTd settings, string authUrl)
	{
		settings.TW("PKCEVerifier", this.oauthClient.@is());
		base.StoreAuthUrl(settings, authUrl);
	}
}
}
