/*
 * Builds an authorization-code URL for an OpenID Connect realm and returns it as the URL output.
 * The authorize endpoint comes from the realm's fetched configuration. If fetching throws
 * LogException, it falls back to the realm URL plus protocol/openid-connect/auth. The client id,
 * callback and scope come from the connection and the inputs.
 */
using System;

namespace Archiving {
  internal class GetAuthorizationUrlAction : IRequestHandler {
    public void BuildAuthorizationUrl(IConnectionContext context) {
      EvdeFenConnection connection = (EvdeFenConnection)context.GetObject("connection");
      string realmUrl = connection.GetStringSetting("KeycloakRealmURL");
      if (StringUtil.IsBlank(realmUrl)) {
        throw new ConfigurationException("KeycloakRealmURL is not set!");
      }
      bool useOidc = StringUtil.ToBoolean(context.GetInput("UseOidcFlow"), false);
      connection.WriteLog(3, LogEntry.AuthGeneral, "(GetOAuthAuthorizationURL) Using OIDC Flow: " + StringUtil.BoolToString(useOidc), new object[0]);
      string clientId = connection.GetStringSetting("oauthclientid");
      if (StringUtil.IsBlank(clientId)) {
        throw new ConfigurationException("'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
      }
      string scope = StringUtil.Coalesce(connection.GetStringSetting("scope"), context.GetInput("scope"));
      // With UseOidcFlow, openid is added to the scope when it is missing. A blank scope becomes
      // openid, and profile email becomes profile email openid.
      if (useOidc) {
        if (StringUtil.IsBlank(scope)) {
          scope = "openid";
        } else {
          if (!StringUtil.ArrayContains(StringUtil.Split(scope, " "), "openid", false)) {
            scope += " openid";
          }
        }
      }

      OpenIdConfigClient configClient = new OpenIdConfigClient(connection, realmUrl);
      string authorizeUrl;
      try {
        SsoSettings config = configClient.FetchConfiguration();
        authorizeUrl = config.Username;
      } catch (LogException) {
        // A slash is added only when the realm URL lacks one, so both forms give exactly one slash
        // before the path.
        authorizeUrl = realmUrl + (StringUtil.EndsWith(realmUrl, "/", false) ? "" : "/");
        authorizeUrl += "protocol/openid-connect/auth";
      }

      OAuthSettings settings = OAuthSettings.FromSettings(context);
      settings.Version("2.0");
      settings.AuthorizeUrl(authorizeUrl);
      // A callback already present in the incoming settings wins over the connection's
      // CallbackUrl.
      if (StringUtil.IsBlank(settings.CallbackUrl())) {
        settings.CallbackUrl(connection.GetStringSetting("CallbackUrl"));
      }
      settings.ClientId(clientId);
      settings.GrantType("code");
      if (!StringUtil.IsBlank(scope)) {
        settings.ExtraParams().Set("scope", scope);
      }
      string url = OAuthFlow.GetAuthUrl(settings, context, true);
      context.SetOutput("URL", url);
      context.Commit();
    }
    public string GetName() {
      string name = "";
      return name;
    }
  }
}
