/*
 * Refreshes an OpenID Connect access token with the refresh grant and returns the new tokens as
 * outputs. The token endpoint comes from the realm's fetched configuration. If fetching throws
 * LogException, it falls back to the realm URL plus protocol/openid-connect/token. With
 * UseOidcFlow, the id token rather than the access token is returned as OAuthAccessToken.
 */
using System;

namespace Archiving {
  internal class RequestAccessTokenAction : IRequestHandler {
    public void RequestAccessToken(IConnectionContext context) {
      EvdeFenConnection connection = (EvdeFenConnection)context.GetObject("connection");
      string realmUrl = connection.GetStringSetting("KeycloakRealmURL");
      if (StringUtil.IsBlank(realmUrl)) {
        throw new ConfigurationException("KeycloakRealmURL is not set!");
      }
      bool useOidc = StringUtil.ToBoolean(context.GetInput("UseOidcFlow"), false);
      connection.WriteLog(3, LogEntry.AuthGeneral, "(GetOAuthAccessToken) Using OIDC Flow: " + StringUtil.BoolToString(useOidc), new object[0]);
      string clientId = connection.GetStringSetting("oauthclientid");
      // The client secret is passed on as read, even when blank, and nothing here checks it.
      string clientSecret = connection.GetStringSetting("oauthclientsecret");
      OpenIdConfigClient configClient = new OpenIdConfigClient(connection, realmUrl);
      string tokenUrl;
      try {
        SsoSettings config = configClient.FetchConfiguration();
        tokenUrl = config.Password;
      } catch (LogException) {
        bool endsWithSlash = StringUtil.EndsWith(realmUrl, "/", false);
        tokenUrl = realmUrl + (endsWithSlash ? "" : "/") + "protocol/openid-connect/token";
      }

      OAuthSettings settings = OAuthSettings.FromSettings(context);
      // A refresh token already in settings wins; otherwise the input is used, then the connection
      // setting.
      if (StringUtil.IsBlank(settings.RefreshToken())) {
        settings.RefreshToken(StringUtil.Coalesce(context.GetInput("oauthrefreshtoken"), connection.GetStringSetting("oauthrefreshtoken")));
      }
      settings.Version("2.0");
      settings.AccessTokenUrl(tokenUrl);
      settings.ClientId(clientId);
      settings.ClientSecret(clientSecret);
      settings.GrantType("refresh");
      settings.CallbackHandler(ConnectionFactory3.CreateResponseSettings(connection));
      OAuthFlow.RequestAccessToken(settings, context, true);
      var accessToken = settings.Token();
      string idToken = null;
      if (useOidc && !(settings.ExtraParams() == null)) {
        idToken = (string)settings.ExtraParams().Get("id_token");
      }
      // Fails when the access token is blank, or when OIDC is on and no id_token came back in the
      // extra parameters.
      bool hasToken = !useOidc || !StringUtil.IsBlank(idToken);
      if (!hasToken || StringUtil.IsBlank(accessToken)) {
        throw new LogException("RefreshOAuthAccessToken", "Failed to retrieve token.");
      }
      context.SetOutput("OAuthAccessToken", useOidc ? idToken : accessToken);
      context.SetOutput("OAuthRefreshToken", settings.RefreshToken());
      context.SetOutput("ExpiresIn", string.Concat((object)settings.LogLevel()));
      context.Commit();
    }
    public string GetName() {
      string name = "";
      return name;
    }
  }
}
