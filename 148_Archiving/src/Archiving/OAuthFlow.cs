/*
 * Drives OAuth 1.0 and 2.0 token acquisition for a connection by configuring an OAuthClient from
 * an OAuthSettings object and then running the request, authorization-URL or browser steps.
 * RunGrantFlow picks a path from a numeric grant type. The browser path starts a loopback
 * listener, builds the authorization URL through GetAuthUrl, opens the system browser, waits for
 * the redirect and then exchanges the verifier through RequestAccessToken. The settings object is
 * the shared state: GetAuthUrl may store a PKCE verifier in AuthMode that RequestAccessToken later
 * sends, and both write tokens, raw response data and response parameters back into it. When
 * keepInSettings is false and a context exists, results go to the context instead.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Runtime;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Security;
using System.Security.Cryptography;
using System.Web;

namespace Archiving
{
  /// <summary>
  /// Has no instance state; every member is static, and all state travels in the OAuthSettings,
  /// context and config arguments.
  /// </summary>
  internal class OAuthFlow {
    /// <summary>
    /// Builds the authorization URL the user must visit. For OAuth 1.0 it first requests a
    /// temporary token and stores it in settings before BuildAuthorizationUrl receives them. For
    /// 2.0 it only prepares the grant type, extra parameters and PKCE values. The URL is returned
    /// and, when keepInSettings is false and context is non-null, also passed to context.lN under
    /// the key url.
    /// </summary>
    public static string GetAuthUrl(OAuthSettings settings, IConnectionContext context, bool keepInSettings) {
      OAuthClient client;
      bool failed;
      string version;
      ConnectionSettings parameters;
      string authUrl;
      string result;

      // A callback handler on the settings takes precedence over the context as the client's
      // constructor argument; RequestAccessToken and RequestPasswordToken repeat the same choice.
      if (settings.CallbackHandler() != null) {
        client = new OAuthClient(settings.CallbackHandler());
      }
      else {
        client = new OAuthClient(context);
      }
      failed = false;
      // Only the exact strings 1.0 and 2.0 are recognised below; any other version reaches
      // BuildAuthorizationUrl with neither branch's setup applied.
      version = StringUtil.No(settings.Version(), "1.0");
      client.Version(version);
      // Redirect URI precedence: a non-blank StateValue wins. Otherwise the relay callback address
      // first goes through HandleStateRedirect, which may rewrite CallbackUrl, so CallbackUrl has
      // to be read after that call, as it is on the next line.
      if (!StringUtil.IsBlank(settings.StateValue())) {
        client.RedirectUri(settings.StateValue());
      }
      else if ("https://oauth.vendor.example/oauth/".Equals(settings.CallbackUrl())) {
        OAuthFlow.HandleStateRedirect(settings);
        client.RedirectUri(settings.CallbackUrl());
      }
      else {
        client.RedirectUri(settings.CallbackUrl());
      }
      client.ClientId(settings.ClientId());
      client.ClientSecret(settings.ClientSecret());
      client.Scope(settings.OtherOptions());
      client.LogFile(settings.LogFile());
      client.Verbosity(settings.Verbosity());
      client.UseRedirectUri(settings.IncludeCallbackUrl());
      // The certificate fields are fed from ServerName, Nonce, Realm and Timestamp, with a blank
      // Nonce giving an empty alias. RequestAccessToken repeats this mapping, so a change here
      // must be mirrored there.
      client.CertificateFile(settings.ServerName());
      client.CertificateAlias(!StringUtil.IsBlank(settings.Nonce()) ? settings.Nonce() : "");
      client.CertificatePassword(settings.Realm());
      client.CertificateSubject(settings.Timestamp());
      // Firewall and proxy properties are applied before the version branch, so the
      // temporary-token request below already uses them.
      OAuthFlow.ApplyConnectionProperties(client, settings);

      if (!version.Equals("1.0")) {
        if (version.Equals("2.0")) {
          client.GrantType(StringUtil.No(settings.GrantType(), ""));
          OAuthFlow.CopyExtraParams(settings, client);
          // With SkipSignature set, a PKCE code verifier is generated once and kept in AuthMode. A
          // later RequestAccessToken on the same settings object sends AuthMode as CodeVerifier,
          // so both calls must share the settings instance, and AuthMode must not be cleared in
          // between.
          if (settings.SkipSignature()) {
            if (StringUtil.IsBlank(settings.AuthMode())) {
              string testFile = StringUtil.No(context.oC(""), context.oC(""));
              string handlerTestFile = "";
              if (settings.CallbackHandler() != null) {
                handlerTestFile = settings.CallbackHandler().gD();
              }
              // offline is true when either the context lookup or the callback handler's gD()
              // yields a non-blank value; the flag only feeds PkceHelper.CreateCodeVerifier.
              bool offline = !StringUtil.IsBlank(testFile) || !StringUtil.IsBlank(handlerTestFile);
              settings.AuthMode(PkceHelper.CreateCodeVerifier(offline));
            }
            // Challenge method and challenge come from PkceHelper reading the settings, which by
            // now hold the verifier in AuthMode.
            client.CodeChallengeMethod(PkceHelper.GetCodeChallengeMethod(settings));
            client.CodeChallenge(PkceHelper.GetCodeChallenge(settings));
          }
        }
      }
      else {
        client.SignatureMethod(settings.SignMethodCode());
        OAuthFlow.CopyExtraParams(settings, client);
        // The failed flag is raised before the request and lowered only after it returns, so the
        // finally block can tell a thrown request from a successful one while the exception still
        // propagates.
        try {
          failed = true;
          client.RequestTemporaryToken(settings.RequestTokenUrl());
          failed = false;
          if (!keepInSettings && context != null) {
            context.lN("token", client.AccessToken());
            context.lN("token_secret", client.TokenSecret());
          }
          // Token and TokenSecret hold the temporary pair from here on; the 1.0 branch of
          // RequestAccessToken sends them back to sign the exchange.
          settings.Token(client.AccessToken());
          settings.TokenSecret(client.TokenSecret());
        }
        finally {
          // Runs whether or not the temporary-token request succeeded, so the last response and
          // request body are kept in PostDataFormat and PostDataEncoding for diagnosing failures.
          settings.PostDataFormat(client.LastResponse());
          settings.PostDataEncoding(client.LastRequestBody());
          if (context != null) {
            // Response parameters are copied only with a non-null context, even when
            // keepInSettings is true and they would end up in settings.
            parameters = new ConnectionSettings();
            for (int i = 0; i < client.ParameterCount(); i++) {
              string name = client.ParameterName(i).ToLower();
              // Names are compared in lower case, so OAuth_Token and oauth_token are both left
              // out; the token pair goes through the Token and TokenSecret calls instead.
              if (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret")) {
                if (keepInSettings) {
                  // Unlike ApplyTokenResponse, keys kept in settings here carry the param: prefix,
                  // and the new collection replaces ExtraParams as a whole on the line below
                  // instead of adding to it.
                  parameters.V("param:" + client.ParameterName(i), client.ParameterValue(i));
                }
                else {
                  context.lN("param:" + client.ParameterName(i), client.ParameterValue(i));
                }
              }
            }
            if (keepInSettings) {
              settings.ExtraParams(parameters);
            }
            else if (failed) {
              context.lQ("ERROR", "");
            }
          }
        }
      }
      // Reached only when nothing above threw; for 1.0 the settings passed here already carry the
      // temporary Token and TokenSecret.
      authUrl = client.BuildAuthorizationUrl(settings, settings.AuthorizeUrl(), settings.UrlParams());
      if (!keepInSettings && context != null) {
        context.lN("url", authUrl);
        context.YE();
      }
      result = authUrl;
      return result;
    }

    /// <summary>
    /// Exchanges a verifier, refresh token, JWT assertion or other grant for an access token and
    /// stores the token and secret in settings. External settings skip all version-specific setup
    /// and use WaitForAccessToken instead. Otherwise the client is configured for 2.0, as JWT
    /// bearer or standard grant with optional PKCE, or for 1.0, signed with the temporary pair from
    /// GetAuthUrl. ApplyTokenResponse runs afterwards even when the request throws.
    /// </summary>
    public static void RequestAccessToken(OAuthSettings settings, IConnectionContext context, bool keepInSettings) {
      OAuthClient client;
      bool failed;
      string version;
      string postData;
      string options;
      bool encryptSecret;
      bool useBasicAuth;
      bool includeCredentials;

      if (settings.CallbackHandler() != null) {
        client = new OAuthClient(settings.CallbackHandler());
      }
      else {
        client = new OAuthClient(context);
      }
      failed = false;
      version = StringUtil.No(settings.Version(), "1.0");
      client.Version(version);
      // IsExternal controls both AllowInsecureConnections here and, further down, whether
      // WaitForAccessToken replaces the normal token request.
      client.AllowInsecureConnections(settings.IsExternal());
      client.RedirectUri(settings.CallbackUrl());
      client.ClientId(settings.ClientId());
      client.ClientSecret(settings.ClientSecret());
      // IsInitialized decides SendClientCredentials, and IncludeCallbackUrl decides
      // UseRedirectUri; these apply to every version.
      client.SendClientCredentials(settings.IsInitialized());
      client.AssertionParameterName(settings.AssertionName());
      client.UseRedirectUri(settings.IncludeCallbackUrl());
      client.Scope(settings.OtherOptions());
      client.LogFile(settings.LogFile());
      client.Verbosity(settings.Verbosity());
      client.HideRequestFromLogFile(settings.HideRequestFromLogFile());
      client.PollTimeoutSeconds(settings.WebServerTimeout());
      OAuthFlow.ApplyConnectionProperties(client, settings);

      if (!settings.IsExternal()) {
        if (!version.Equals("1.0")) {
          if (version.Equals("2.0")) {
            // For 2.0, an assertion is built whenever UseJwt or UseJwtCertStore is set. The plain
            // grant type and the PKCE verifier are applied only when UseJwt is false.
            client.UseJwtBearerGrant(settings.UseJwt());
            client.IncludeClientSecret(settings.UseJwtCertStore());
            if (settings.UseJwtCertStore() || settings.UseJwt()) {
              client.Assertion(JwtAssertionBuilder.CreateAssertion(settings));
            }
            if (!settings.UseJwt()) {
              client.GrantType(StringUtil.No(settings.GrantType(), ""));
              if (settings.SkipSignature()) {
                // Sends the verifier that GetAuthUrl placed in AuthMode; without that earlier call
                // on this settings object, whatever AuthMode holds is sent.
                client.CodeVerifier(settings.AuthMode());
              }
            }
          }
        }
        else {
          // OAuth 1.0 signs the exchange with the temporary token pair that GetAuthUrl stored in
          // Token and TokenSecret.
          client.AccessToken(settings.Token());
          client.TokenSecret(settings.TokenSecret());
          client.SignatureMethod(settings.SignMethodCode());
        }
      }
      // Extra parameters are applied for every version and for external settings alike, after the
      // version-specific setup.
      OAuthFlow.CopyExtraParams(settings, client);

      postData = settings.PostData();
      // A non-blank PostData becomes the raw request body, sent as form-encoded.
      if (!StringUtil.IsBlank(postData)) {
        client.RequestBody(postData);
        client.ContentType("application/x-www-form-urlencoded");
      }
      try {
        failed = true;
        if (settings.IsExternal()) {
          client.WaitForAccessToken(settings.AccessTokenUrl());
        }
        else {
          options = settings.OtherOptions();
          encryptSecret = false;
          useBasicAuth = false;
          includeCredentials = true;
          // The first three flags are compared against OtherOptions as a whole string.
          // notIncludeCredentials is looked up with ContainsItem.
          if (!StringUtil.IsBlank(options)) {
            if (options.Equals("shouldEncryptSecret")) {
              encryptSecret = true;
            }
            if (options.Equals("useBasicAuthToGetToken")) {
              useBasicAuth = true;
            }
            if (options.Equals("sendAuthViaPostData")) {
              useBasicAuth = false;
            }
            if (StringUtil.ContainsItem(options, "notIncludeCredentials")) {
              includeCredentials = false;
            }
          }
          // The certificate fields are set again just before the call, with the same mapping as in
          // GetAuthUrl.
          client.IncludeGrantType(settings.IsEnabled());
          client.CertificateFile(settings.ServerName());
          client.CertificateAlias(!StringUtil.IsBlank(settings.Nonce()) ? settings.Nonce() : "");
          client.CertificatePassword(settings.Realm());
          client.CertificateSubject(settings.Timestamp());
          // Every token request input goes into this one call: Verifier for the authorization
          // code, RefreshToken, the three option flags and the ParamsBackup, ExtraParams and
          // PostDataParams collections.
          client.RequestAccessToken(settings.AccessTokenUrl(), settings.Verifier(), settings.RefreshToken(), encryptSecret, useBasicAuth, includeCredentials, settings.ParamsBackup(), settings.ExtraParams(), settings.PostDataParams());
        }
        // Cleared only after the request returns; if it throws, ApplyTokenResponse sees failed as
        // true and the exception propagates after it.
        failed = false;
        settings.Token(client.AccessToken());
        settings.TokenSecret(client.TokenSecret());
        if (!keepInSettings && context != null) {
          context.lN("token", client.AccessToken());
          context.lN("token_secret", client.TokenSecret());
        }
      }
      finally {
        // Runs on success and failure alike, so the raw response and any parameters returned with
        // an error are still recorded.
        OAuthFlow.ApplyTokenResponse(settings, context, client, keepInSettings, failed);
      }
      // context.YE() is reached only on success, because an exception from the request skips this
      // line.
      if (!keepInSettings && context != null) {
        context.YE();
      }
    }

    /// <summary>
    /// Copies the raw response and request body into settings, then walks the response parameters.
    /// expires_in feeds LogLevel and refresh_token replaces RefreshToken. Every parameter except
    /// the token names goes either to the context with a param: prefix or into the existing
    /// ExtraParams under its plain name. Because it runs from a finally block, it also records
    /// partial responses after failures.
    /// </summary>
    private static void ApplyTokenResponse(OAuthSettings settings, IConnectionContext context, OAuthClient client, bool keepInSettings, bool failed) {
      settings.PostDataFormat(client.LastResponse());
      settings.PostDataEncoding(client.LastRequestBody());
      for (int i = 0; i < client.ParameterCount(); i++) {
        string name = client.ParameterName(i).ToLower();
        // expires_in and refresh_token are still copied as extra parameters below, since only
        // oauth_token, oauth_token_secret and access_token are excluded there.
        if (name.Equals("expires_in")) {
          settings.LogLevel(StringUtil.Nc(client.ParameterValue(i), -1));
        }
        else if (name.Equals("refresh_token")) {
          settings.RefreshToken(client.ParameterValue(i));
        }
        if (!name.Equals("oauth_token") && !name.Equals("oauth_token_secret") && !name.Equals("access_token")) {
          // With keepInSettings false but a null context, values fall through to
          // settings.ExtraParams(), which must then be non-null.
          if (!keepInSettings && context != null) {
            context.lN("param:" + client.ParameterName(i), StringUtil.No(client.ParameterValue(i), ""));
          }
          else {
            settings.ExtraParams().V(client.ParameterName(i), StringUtil.No(client.ParameterValue(i), ""));
          }
        }
      }
      // Signals the failure to the context only in context-output mode; callers still receive the
      // original exception.
      if (failed && !keepInSettings && context != null) {
        context.lQ("ERROR", "");
      }
    }

    /// <summary>
    /// Dispatches on the numeric grant type: 4 is redirect with browser launch, 3 is password, 1 is
    /// interactive browser, and anything else is a verifier exchange. The password branch also
    /// fires for a GrantType setting of password in any case. It is tested before the value 1, so
    /// grantType 1 combined with a password GrantType runs the password flow.
    /// </summary>
    public static void RunGrantFlow(OAuthSettings settings, IConnectionContext context, bool keepInSettings, int grantType) {
      if (grantType == 4) {
        OAuthFlow.AuthorizeWithRedirect(settings, context, keepInSettings);
      }
      else if (grantType == 3 || settings.GrantType().ToLower().Equals("password")) {
        OAuthFlow.RequestPasswordToken(settings, context, keepInSettings);
      }
      else if (grantType == 1) {
        OAuthFlow.AuthorizeInBrowser(settings, context, keepInSettings);
      }
      else {
        OAuthFlow.RequestTokenWithVerifier(settings, context, keepInSettings);
      }
    }

    /// <summary>
    /// Pairs each connection property read through config.pi with a lowercase internal key in a
    /// StringUtil.id call, in a fixed order. grant_type is fed first from ResponseType and then
    /// from GrantType.
    /// </summary>
    public static void LoadOAuthSettings(IConfigSource config) {
      StringUtil.id(config, "token", config.pi("OAuthAccessToken"));
      StringUtil.id(config, "token_secret", config.pi("OAuthAccessTokenSecret"));
      StringUtil.id(config, "authorize_url", config.pi("OAuthAuthorizationUrl"));
      StringUtil.id(config, "access_token_url", config.pi("OAuthAccessTokenUrl"));
      StringUtil.id(config, "callback_url", config.pi("CallbackUrl"));
      StringUtil.id(config, "include_callback_url", config.pi("IncludeCallbackURL"));
      StringUtil.id(config, "client_id", config.pi("OAuthClientId"));
      StringUtil.id(config, "client_secret", config.pi("OAuthClientSecret"));
      StringUtil.id(config, "grant_type", config.pi("ResponseType"));
      StringUtil.id(config, "grant_type", config.pi("GrantType"));
      StringUtil.id(config, "other_options", config.pi("OtherOptions"));
      StringUtil.id(config, "post_data", config.pi("PostData"));
      StringUtil.id(config, "refresh_token", config.pi("OAuthRefreshToken"));
      StringUtil.id(config, "request_token_url", config.pi("OAuthRequestTokenUrl"));
      StringUtil.id(config, "sign_method", config.pi("SignMethod"));
      StringUtil.id(config, "version", config.pi("OAuthVersion"));
      // For names matching the OAuthParam:* pattern, the offset 11 passed to StringHelper.e equals
      // the length of the pattern's prefix OAuthParam:, and the result is joined to param:.
      string[] names = config.ph("OAuthParam:*");
      foreach (string name in names) {
        StringUtil.id(config, "param:" + StringHelper.e(name, 11), config.pi(name));
      }
    }

    /// <summary>
    /// Decides whether JWT bearer authentication applies and, if so, fills the jwt_* internal keys.
    /// JWT is on when oauthusejwt or oauth_use_jwt parses as true, or when a JWT certificate or
    /// encryption key is given. The returned flag tells the caller which mode was chosen. The
    /// signature algorithm passes RS256 as the second argument to StringUtil.No.
    /// </summary>
    public static bool ConfigureJwt(IConfigSource config) {
      bool useJwt = StringUtil.ParseBool(config.pi("oauthusejwt"), false) || !StringUtil.IsBlank(config.pi("OAuthJWTCert")) || !StringUtil.IsBlank(config.pi("OAuthJWTEncryptionKey")) || StringUtil.ParseBool(config.pi("oauth_use_jwt"), false);
      if (useJwt) {
        StringUtil.id(config, "oauth_use_jwt", "true");
        StringUtil.id(config, "oauth_use_jwt_cert_store", "true");
        StringUtil.id(config, "jwt_audience", config.pi("OAuthJWTAudience"));
        StringUtil.id(config, "jwt_issuer", config.pi("OAuthJWTIssuer"));
        StringUtil.id(config, "jwt_subject", config.pi("OAuthJWTSubject"));
        StringUtil.id(config, "jwt_validity_time", config.pi("OAuthJWTValidityTime"));
        StringUtil.id(config, "jwt_signature_algorithm", StringUtil.No(config.pi("OAuthJWTEncryption"), "RS256"));
        StringUtil.id(config, "jwt_signature_key", config.pi("OAuthJWTEncryptionKey"));
        StringUtil.id(config, "jwt_cert_subject", config.pi("OAuthJWTCertSubject"));
        StringUtil.id(config, "jwt_cert_store", config.pi("OAuthJWTCert"));
        StringUtil.id(config, "jwt_cert_store_type", config.pi("OAuthJWTCertType"));
        StringUtil.id(config, "jwt_cert_store_password", config.pi("OAuthJWTCertPassword"));
        if (!StringUtil.IsBlank(config.pi("OAuthJWTHeaders"))) {
          // OAuthJWTHeaders holds comma-separated name=value pairs such as kid=abc,typ=JWT. Pair i
          // is handed to config.hR as entry i under both jwt_extraHeaderParams and
          // jwt_extraHeaderParamsValue, so names and values stay aligned by index.
          string[] headers = StringUtil.WI(config.pi("OAuthJWTHeaders"), ",");
          for (int i = 0; i < headers.Length; i++) {
            string[] pair = StringUtil.WI(headers[i], "=");
            config.hR("jwt_extraHeaderParams", pair[0], i);
            config.hR("jwt_extraHeaderParamsValue", pair[1], i);
          }
        }
        StringUtil.id(config, "jwt_scope", config.pi("Scope"));
      }
      return useJwt;
    }

    /// <summary>
    /// Forwards firewall, proxy, SSL certificate and recording settings to the client under fixed
    /// property names. The authorization URL, access token and password flows all call it, so they
    /// share one network configuration.
    /// </summary>
    private static void ApplyConnectionProperties(OAuthClient client, OAuthSettings settings) {
      client.SetConnectionProperty("SSLCert", settings.SslCert());
      client.SetConnectionProperty("firewall_server", settings.FirewallServer());
      client.SetConnectionProperty("firewall_type", settings.FirewallType());
      client.SetConnectionProperty("firewall_user", settings.FirewallUser());
      client.SetConnectionProperty("firewall_password", settings.FirewallPassword());
      client.SetConnectionProperty("firewall_port", settings.FirewallPort());
      client.SetConnectionProperty("proxy_auto", settings.ProxyAuto());
      client.SetConnectionProperty("proxy_authscheme", settings.ProxyConfigUrl());
      client.SetConnectionProperty("proxy_ssltype", settings.ProxySslType());
      client.SetConnectionProperty("proxy_server", settings.ProxyServer());
      client.SetConnectionProperty("proxy_user", settings.ProxyUser());
      client.SetConnectionProperty("proxy_password", settings.ProxyPassword());
      client.SetConnectionProperty("proxy_port", settings.ProxyPort());
      client.SetConnectionProperty("recordtofile", settings.RecordToFile());
    }

    /// <summary>
    /// Composes a message from the OAuth error fields, attaches each non-empty raw field as a
    /// detail and always throws. Traced from the local texts: errorText invalid_grant,
    /// descriptionText expired and uriText u give details of invalid_grant: expired (more details
    /// at u). The exception's own message is appended only when details is blank and ex is
    /// non-null.
    /// </summary>
    public static void ThrowOAuthError(Exception ex, HttpRequestHandler handler, string error, string description, string uri) {
      string message = "Failed to retrieve OAuth token information.";
      string details = "";
      string errorText = StringUtil.No(error, "");
      string descriptionText = StringUtil.No(description, "");
      string uriText = StringUtil.No(uri, "");
      if (!errorText.Equals("")) {
        details += errorText;
      }
      if (!descriptionText.Equals("")) {
        if (!errorText.Equals("")) {
          details += ": ";
        }
        details += descriptionText;
      }
      // With only uriText set, details becomes (more details at u) with a leading space, which
      // IsBlank still accepts as content.
      if (!uriText.Equals("")) {
        details = details + " (more details at " + uriText + ")";
      }
      if (!StringUtil.IsBlank(details)) {
        message = message + " " + details;
      }
      else if (ex != null) {
        message = message + " " + StringUtil.GetExceptionMessage(ex);
      }
      ErrorReport report = OAuthResources.BuildMessage(message).SetCode(196612).AddDetailIfNotEmpty("oauth.error", error).AddDetailIfNotEmpty("oauth.error.description", description).AddDetailIfNotEmpty("oauth.error.uri", uri).Build();
      throw ExceptionFactory.CreateDefaultError(report);
    }

    /// <summary>
    /// Decodes a verifier that came through the relay callback, then runs the token exchange.
    /// </summary>
    private static void RequestTokenWithVerifier(OAuthSettings settings, IConnectionContext context, bool keepInSettings) {
      OAuthFlow.DecodeVerifier(settings);
      OAuthFlow.RequestAccessToken(settings, context, keepInSettings);
    }

    /// <summary>
    /// Obtains a verifier interactively when none is set, otherwise decodes the existing one, then
    /// exchanges it for a token. A false result from RunBrowserAuth throws through ThrowOAuthError,
    /// with CallbackResponse, CustomHeader and SignatureBase as error, description and URI.
    /// </summary>
    private static void AuthorizeInBrowser(OAuthSettings settings, IConnectionContext context, bool keepInSettings) {
      bool authorized = true;
      if (StringUtil.IsBlank(settings.Verifier())) {
        authorized = OAuthFlow.RunBrowserAuth(settings, context);
      }
      else {
        OAuthFlow.DecodeVerifier(settings);
      }
      if (authorized) {
        // ExtraParams is set from StringUtil.lP over context.YS() with the param:* pattern before
        // the token request.
        settings.ExtraParams(StringUtil.lP(context.YS(), "param:*"));
        // For saml_1 grant types, a non-blank Scope is added as scope unless ExtraParams already
        // has one.
        if (!settings.ExtraParams().ContainsKey("scope") && !StringUtil.IsBlank(settings.Scope()) && StringUtil.ContainsItem(settings.GrantType(), "saml_1")) {
          settings.ExtraParams().V("scope", settings.Scope());
        }
        if (settings.RequestState() != null) {
          settings.RequestState().D(settings, default(SaveMode));
        }
        // Reads as: not 2.0, or neither implicit nor unknown in GrantType. So 1.0 always exchanges
        // the verifier, while 2.0 with an implicit grant stops here. Version() is used without a
        // fallback here, unlike GetAuthUrl.
        if (!settings.Version().Equals("2.0") || !StringUtil.ContainsItem(settings.GrantType(), "implicit") && !StringUtil.ContainsItem(settings.GrantType(), "unknown")) {
          OAuthFlow.RequestAccessToken(settings, context, keepInSettings);
        }
      }
      else {
        OAuthFlow.ThrowOAuthError(null, null, settings.CallbackResponse(), settings.CustomHeader(), settings.SignatureBase());
      }
    }

    /// <summary>
    /// Runs the interactive authorization. It prepares success and error pages, works out the
    /// callback URL and port, starts the loopback listener and builds the authorization URL. It
    /// then either fetches the verifier through an offline test handler or opens the browser and
    /// waits for the redirect until WebServerTimeout. Returns whether the listener served its page.
    /// The listener is stopped and UsePlatformSecurityAPI restored on every exit path.
    /// </summary>
    public static bool RunBrowserAuth(OAuthSettings settings, IConnectionContext context) {
      bool authorized = false;
      // Checked before any listener starts, so a Unix host without a desktop fails before a port
      // is opened.
      OAuthFlow.EnsureBrowserAvailable();
      bool branded = StringUtil.ParseBool(context.oC("IsEvdeFenOAuth"), false);
      // connection is cast from the context without a check; it must be non-null whenever the
      // listener starts or stops, since LogMessage and SetLogger are called on it.
      EvdeFenConnection connection = (EvdeFenConnection)context.oo("Connection");
      LoopbackAuthListener listener = new LoopbackAuthListener(settings);
      // A non-blank OEMOAuthSuccess or OEMOAuthFailure context value, passed through
      // StringUtil.Tm, replaces the built page.
      if (!StringUtil.IsBlank(context.oC("OEMOAuthSuccess"))) {
        listener.SetSuccessPage(StringUtil.Tm(context.oC("OEMOAuthSuccess")));
      }
      else {
        listener.SetSuccessPage(OAuthFlow.BuildStatusPage(settings.SuccessMessage(), branded, "You may now close this window."));
      }
      if (!StringUtil.IsBlank(context.oC("OEMOAuthFailure"))) {
        listener.SetErrorPage(StringUtil.Tm(context.oC("OEMOAuthFailure")));
      }
      else {
        listener.SetErrorPage(OAuthFlow.BuildStatusPage(settings.FailureMessage(), branded, "Please check your user and connection details and try again.<br>If issues persist, please contact support@vendor.example.<br><br>You may now close this window."));
      }
      // The current UsePlatformSecurityAPI value is captured, true when it does not parse, and
      // forced to false for this flow; the finally block writes the captured value back.
      bool usePlatformSecurity = StringUtil.ParseBool(listener.ExpandPath("UsePlatformSecurityAPI"), true);
      string authUrl = null;
      try {
        listener.ExpandPath("UsePlatformSecurityAPI=false");
        string callbackUrl = settings.CallbackUrl();
        bool viaRelay = false;
        if (StringUtil.IsBlank(callbackUrl)) {
          // Starting is skipped when the listener already runs or when the context.oC("") lookup
          // is non-blank; that same lookup selects the offline branch further down.
          if (!listener.IsServerRunning() && StringUtil.IsBlank(context.oC(""))) {
            listener.Start();
            connection.LogMessage(listener.ReadRequest(), listener.GetMode(), listener.GetCanceledError(), listener.HasAuthCode());
          }
          callbackUrl = "http://127.0.0.1:" + listener.GetMode() + "/";
        }
        else {
          if (callbackUrl.Equals("https://oauth.vendor.example/oauth/")) {
            viaRelay = true;
            callbackUrl = OAuthFlow.TryDecode((string)settings.ExtraParams().O("state"));
            if (StringUtil.IsBlank(callbackUrl) || !callbackUrl.ToLower().StartsWith("http://localhost") && !callbackUrl.ToLower().StartsWith("http://127.0.0.1")) {
              throw OAuthResources.CreateAuthError("Invalid URL. When using oauth.vendor.example, the state parameter must be specified as the actual callback and must be a localhost address.");
            }
          }
          // An https callback switches the listener with SetMode(1) and loads its embedded
          // template before the listener starts.
          if (callbackUrl.StartsWith("https://")) {
            listener.SetMode(1);
            listener.LoadEmbeddedTemplate();
          }
          int schemeEnd = callbackUrl.IndexOf("://");
          int portStart = callbackUrl.IndexOf(":", (schemeEnd == -1) ? 0 : (schemeEnd + 3));
          int pathStart = callbackUrl.IndexOf("/", (schemeEnd == -1) ? 0 : (schemeEnd + 3));
          if (schemeEnd == -1) {
            throw OAuthResources.CreateAuthError("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", new object[] { callbackUrl });
          }
          string host;
          // The host range starts at schemeEnd + 3 and ends at portStart when a port is present,
          // otherwise at pathStart, or runs from schemeEnd + 3 onward when there is no path.
          if (portStart == -1) {
            if (pathStart == -1) {
              host = StringHelper.e(callbackUrl, schemeEnd + 3);
            }
            else {
              host = StringHelper.b(callbackUrl, schemeEnd + 3, pathStart);
            }
          }
          else {
            host = StringHelper.b(callbackUrl, schemeEnd + 3, portStart);
          }
          // The host is passed to the listener before the port is handled.
          listener.WriteText(host);
          if (portStart != -1) {
            // The port text lies between portStart + 1 and pathStart, or the string end; for the
            // example above that is indices 17 to 21, which gives 8080. A result of 0, the
            // fallback argument passed to StringUtil.Nc, skips SetTimeout.
            int port = StringUtil.Nc(StringHelper.b(callbackUrl, portStart + 1, (pathStart == -1) ? callbackUrl.Length : pathStart), 0);
            if (port != 0) {
              listener.SetTimeout(port);
            }
            if (!listener.IsServerRunning() && StringUtil.IsBlank(context.oC(""))) {
              listener.Start();
              connection.LogMessage(listener.ReadRequest(), listener.GetMode(), listener.GetCanceledError(), listener.HasAuthCode());
            }
          }
          else {
            if (!listener.IsServerRunning() && StringUtil.IsBlank(context.oC(""))) {
              listener.Start();
              connection.LogMessage(listener.ReadRequest(), listener.GetMode(), listener.GetCanceledError(), listener.HasAuthCode());
            }
            if (pathStart == -1) {
              callbackUrl = callbackUrl + ":" + listener.GetMode() + "/";
            }
            else {
              string prefix = StringHelper.b(callbackUrl, 0, pathStart);
              string path = StringHelper.e(callbackUrl, pathStart);
              callbackUrl = prefix + ":" + listener.GetMode() + path;
            }
          }
        }
        ConnectionLogger logger = (ConnectionLogger)context.oo("logger");
        if (logger != null) {
          logger.dd(3, LogEntry.AuthMessage, "[OAuth] Listening on: {0}:{1}", new object[] { listener.ReadRequest(), listener.GetMode().ToString() });
        }
        // Outside relay mode, the computed local URL, now including the port, becomes the
        // CallbackUrl that GetAuthUrl and a later RequestAccessToken send.
        if (!viaRelay) {
          settings.CallbackUrl(callbackUrl);
        }
        // keepInSettings true keeps GetAuthUrl's tokens, parameters and URL in settings rather
        // than the context.
        authUrl = OAuthFlow.GetAuthUrl(settings, context, true);
        // Offline branch: taken when the callback handler has a non-blank gD() or the context
        // lookup is non-blank. The verifier comes from OfflineTestHandler.RunVerifierRequest
        // instead of a browser, and the method returns true without waiting. This return sits
        // inside the try, so the test-recording code after the finally block is not reached on
        // this path.
        if (settings.CallbackHandler() != null && !StringUtil.IsBlank(settings.CallbackHandler().gD()) || !StringUtil.IsBlank(context.oC(""))) {
          try {
            ResponseSettings handler = settings.CallbackHandler();
            if (handler == null) {
              // Without a callback handler on the settings, one is built from the context for this
              // request only.
              handler = new ResponseSettings(context.YS(), ConnectionFactory3.ek(context));
            }
            handler.eT(logger);
            string verifier = OfflineTestHandler.RunVerifierRequest(handler, authUrl, listener.ReadRequest(), listener.GetMode());
            settings.Verifier(verifier);
          }
          finally {
            if (listener.IsServerRunning()) {
              listener.Stop();
              connection.SetLogger(null);
            }
          }
          return true;
        }
        // The URL is parsed and its scheme checked before anything is launched; each failure stops
        // a running listener before throwing.
        UriInfo uri;
        try {
          uri = new UriInfo(authUrl);
        }
        catch (Exception) {
          if (listener.IsServerRunning()) {
            listener.Stop();
            connection.SetLogger(null);
          }
          throw OAuthResources.CreateAuthError("Invalid URL. URL: {0}", new object[] { authUrl });
        }
        if (uri == null || !StringUtil.ContainsItem(uri.GetScheme(), "http") && !StringUtil.ContainsItem(uri.GetScheme(), "https")) {
          if (listener.IsServerRunning()) {
            listener.Stop();
            connection.SetLogger(null);
          }
          throw OAuthResources.CreateAuthError("Invalid URL. URL: {0}", new object[] { authUrl });
        }
        OAuthFlow.OpenBrowser(settings, authUrl, logger);
        // Polls while the listener reports IsRunning and the deadline derived from
        // WebServerTimeout has not passed, calling Reset on each pass. The listener is stopped
        // before the timeout exception, and IsPageServed decides the result.
        if (listener.IsServerRunning()) {
          DateTime deadline = StringUtil.lT(StringUtil.WS(), settings.WebServerTimeout());
          bool timedOut = false;
          while (listener.IsRunning() && !timedOut) {
            listener.Reset();
            timedOut = (StringUtil.IsBlank(StringUtil.WS(), deadline) == 1);
          }
          listener.Stop();
          connection.SetLogger(null);
          authorized = listener.IsPageServed();
          if (timedOut) {
            throw ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage("Timeout. Please try again.").SetCode(327681).Build());
          }
        }
        else {
          // When the listener is not running at this point, the method throws instead of waiting
          // for a redirect.
          throw OAuthResources.CreateTimeoutError("The verifier property must be set before calling this method.");
        }
      }
      finally {
        // Runs on every exit, including exceptions and the offline return; the stop is guarded
        // because an earlier path may already have stopped the listener.
        if (listener.IsServerRunning()) {
          listener.Stop();
          connection.SetLogger(null);
        }

        listener.ExpandPath(string.Concat("UsePlatformSecurityAPI=", usePlatformSecurity.ToString()));
      }
      // Reached only after the browser path. When test options come from the callback handler or a
      // context test file, TokenPersister.e receives the authorization URL, the verifier and the
      // listener values.
      string testFile = context.oC("");
      string testNotes = context.oC("");
      HttpTestOptions testOptions = null;
      if (settings.CallbackHandler() != null && settings.CallbackHandler().TE() != null) {
        testOptions = settings.CallbackHandler().TE();
      }
      else if (!StringUtil.IsBlank(testFile)) {
        testOptions = HttpTestOptions.Parse(testFile, testNotes, context.oC(""));
      }
      if (testOptions != null) {
        TokenPersister.e(testOptions, authUrl, settings.Verifier(), listener.ReadRequest(), listener.GetMode());
      }
      return authorized;
    }

    /// <summary>
    /// Only verifiers that came through the relay callback are touched. The StringUtil.SE result is
    /// kept only if every character lies between space and tilde; otherwise, or if SE throws, the
    /// verifier stays as it was. For saml_1 or saml_2 grant types, a result containing &lt; is
    /// dropped too, and the original verifier is written back.
    /// </summary>
    private static void DecodeVerifier(OAuthSettings settings) {
      string verifier = settings.Verifier();
      if (!StringUtil.IsBlank(verifier)) {
        if (settings.CallbackUrl().Equals("https://oauth.vendor.example/oauth/")) {
          try {
            string decoded = StringUtil.SE(verifier);
            char[] chars = decoded.ToCharArray();
            foreach (char c in chars) {
              if (c < ' ' || c > '~') {
                return;
              }
            }
            bool isSaml = StringUtil.ContainsItem(settings.GrantType(), "saml_1") || StringUtil.ContainsItem(settings.GrantType(), "saml_2");
            if (isSaml && decoded.Contains("<")) {
              decoded = verifier;
            }
            settings.Verifier(decoded);
          }
          catch (Exception) {
          }
        }
      }
    }

    public static void HandleStateRedirect(OAuthSettings settings) {
      bool isApp = settings.IsEvdeFenApp();
      string state = OAuthFlow.TryDecode((string)settings.ExtraParams().O("state"));
      if (StringUtil.IsBlank(state)) {
        throw OAuthResources.CreateTimeoutError("Invalid URL. When using oauth.vendor.example, the state parameter must be specified as the actual callback and must be a localhost address.");
      }
      if (!isApp && !state.ToLower().StartsWith("http://localhost") && !state.ToLower().StartsWith("http://127.0.0.1")) {
        throw OAuthResources.CreateAuthError("Invalid URL. When using oauth.vendor.example, the state parameter must be specified as the actual callback and must be a localhost address.");
      }
      if (settings.IsReady()) {
        settings.ExtraParams().V("state", StringUtil.Base64Encode(state));
      }
      else {
        settings.CallbackUrl("https://oauth.vendor.example/oauth/?state=" + StringUtil.Base64Encode(state));
        settings.ExtraParams().Remove("state");
      }
    }

    /// <summary>
    /// Returns the StringUtil.SE result, or the input unchanged when SE throws.
    /// </summary>
    private static string TryDecode(string text) {
      try {
        text = StringUtil.SE(text);
      }
      catch (Exception) {
      }
      return text;
    }

    /// <summary>
    /// Uses the YP() value as the command when it is non-blank, else the platform default, and
    /// launches only when a command results. The URL is then logged through SecretRedactor with the
    /// callback handler's VT() keys, so values under those keys are redacted in the log line.
    /// </summary>
    private static void OpenBrowser(OAuthSettings settings, string url, ConnectionLogger logger) {
      string command = "";
      if (!StringUtil.IsBlank(settings.YP())) {
        command = settings.YP();
      }
      else {
        command = OAuthFlow.GetDefaultBrowserCommand();
      }
      if (!StringUtil.IsBlank(command)) {
        OAuthFlow.LaunchBrowser(command, url, logger);
      }
      ItemList2<string> secretKeys = new ItemList2<string>();
      if (settings.CallbackHandler() != null) {
        secretKeys = settings.CallbackHandler().VT();
      }
      if (logger != null) {
        SecretRedactor redactor = new SecretRedactor();
        redactor.AddKeys(secretKeys);
        logger.dd(3, LogEntry.AuthMessage, "[OAuth] Browser URL: {0}", new object[] { redactor.Redact(url, "key_value") });
      }
    }

    /// <summary>
    /// Requires an authorization or access token URL. With an authorization URL and keepInSettings,
    /// it marks the connection with _TO_REDIRECT when an HTTPTestFile is configured, or otherwise
    /// opens the browser. It then always requests the token with keepInSettings forced to true,
    /// whatever the caller passed.
    /// </summary>
    private static void AuthorizeWithRedirect(OAuthSettings settings, IConnectionContext context, bool keepInSettings) {
      if (StringUtil.IsBlank(settings.AuthorizeUrl()) && StringUtil.IsBlank(settings.AccessTokenUrl())) {
        throw OAuthResources.CreateTimeoutError("No authorization URL specified.");
      }
      if (!StringUtil.IsBlank(settings.AuthorizeUrl()) && keepInSettings) {
        EvdeFenConnection connection = (EvdeFenConnection)context.oo("connection");
        if (connection != null && !StringUtil.IsBlank(connection.GetStringSetting("HTTPTestFile"))) {
          connection.SetProperty("_TO_REDIRECT", "true");
        }
        else {
          ConnectionLogger logger = (ConnectionLogger)context.oo("logger");
          OAuthFlow.OpenBrowser(settings, settings.AuthorizeUrl(), logger);
        }
      }
      OAuthFlow.RequestAccessToken(settings, context, true);
    }

    /// <summary>
    /// Runs the resource-owner password grant. It fails early without User and Password, always
    /// uses version 2.0 and does not go through RequestAccessToken's JWT or PKCE setup. The raw
    /// response is kept in settings even when the request throws. Afterwards every returned
    /// parameter, tokens included, replaces ExtraParams, and expires_in and refresh_token are read
    /// from that collection.
    /// </summary>
    private static void RequestPasswordToken(OAuthSettings settings, IConnectionContext context, bool keepInSettings) {
      if (StringUtil.IsBlank(settings.User()) || StringUtil.IsBlank(settings.Password())) {
        throw ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage("The User and Password are required for the Password grant type.").SetCode(327683).Build());
      }
      OAuthClient client;
      if (settings.CallbackHandler() != null) {
        client = new OAuthClient(settings.CallbackHandler());
      }
      else {
        client = new OAuthClient(context);
      }
      client.Version("2.0");
      client.HideRequestFromLogFile(settings.HideRequestFromLogFile());
      OAuthFlow.ApplyConnectionProperties(client, settings);
      string options = settings.OtherOptions();
      bool useBasicAuth = false;
      // useBasicAuth is set only when OtherOptions is exactly useBasicAuthToGetToken.
      if (!StringUtil.IsBlank(options) && options.Equals("useBasicAuthToGetToken")) {
        useBasicAuth = true;
      }
      client.ClientId(settings.ClientId());
      client.ClientSecret(settings.ClientSecret());
      try {
        client.RequestTokenWithPassword(settings.AccessTokenUrl(), settings.User(), settings.Password(), settings.Scope(), settings.ExtraParams(), useBasicAuth);
      }
      finally {
        settings.PostDataFormat(client.LastResponse());
        settings.PostDataEncoding(client.LastRequestBody());
      }
      ConnectionSettings response = new ConnectionSettings();
      // Each returned parameter is stored by GetKey with GetSecret as its value, into a fresh
      // collection rather than the existing ExtraParams.
      foreach (ConnectionCredentials credential in client.Parameters()) {
        response.V(credential.GetKey(), credential.GetSecret());
      }
      settings.ExtraParams(response);
      settings.Token(client.AccessToken());
      settings.TokenSecret(client.TokenSecret());
      if (response.ContainsKey("expires_in")) {
        settings.LogLevel(StringUtil.Nc((string)response.O("expires_in"), -1));
      }
      if (response.ContainsKey("refresh_token")) {
        settings.RefreshToken((string)response.O("refresh_token"));
      }
    }

    /// <summary>
    /// Any platform value other than Windows or Mac, including Unix, falls through to xdg-open.
    /// </summary>
    private static string GetDefaultBrowserCommand() {
      string platform = StringUtil.WN();
      string result;
      if ("Windows".Equals(platform)) {
        result = "cmd.exe /C start";
      }
      else if ("Mac".Equals(platform)) {
        result = "open";
      }
      else {
        result = "xdg-open";
      }
      return result;
    }

    /// <summary>
    /// Opens the URL through the operating system's shell handler, not by running command. command
    /// only appears in the error message when starting fails. Any exception is converted with that
    /// message and rethrown.
    /// </summary>
    private static void LaunchBrowser(string command, string url, ConnectionLogger logger) {
      try {
        ProcessStartInfo procStartInfo = new ProcessStartInfo(url);
        procStartInfo.UseShellExecute = true;
        Process.Start(procStartInfo);
      }
      catch (Exception ex) {
        ErrorReport report = new ErrorReport.ErrorReportBuilder().SetMessage(StringUtil.GetExceptionMessage(ex) + " - " + command).SetCode(196612).Build();
        throw ExceptionFactory.ConvertException(ex, report);
      }
    }

    /// <summary>
    /// Copies each ExtraParams entry onto the client with SetParameter, casting keys and values to
    /// string. A null collection, or one whose al() is not above zero, is skipped.
    /// </summary>
    private static void CopyExtraParams(OAuthSettings settings, OAuthClient client) {
      ConnectionSettings parameters = settings.ExtraParams();
      if (parameters != null && parameters.al() > 0) {
        ParamEnumerator enumerator = parameters.aS();
        while (enumerator.aT()) {
          string key = (string)enumerator.aR();
          client.SetParameter(key, (string)parameters.O(key));
        }
      }
    }

    private static string BuildStatusPage(string title, bool branded, string message) {
      HtmlWriter writer = new HtmlWriter();
      int year = dG.n().c();
      writer.pF("");
      writer.pF("<head>\n");
      writer.pF("\t<title>OAuth status</title>\n");
      writer.pF("</head>\n");
      writer.pF("\n");
      writer.pF("<body style='margin: 0px; padding: 0px;'>\n");
      writer.pF("  <table style=\n");
      writer.pF("  'background-image: background-repeat: repeat-x; height:100%;' bgcolor=\"whitesmoke\"  width=\"100%\" summary=''>\n");
      writer.pF("    <tr>\n");
      writer.pF("      <td align='center' valign=top>\n");
      writer.pF("        <!-- container table, sets overall width of page content -->\n");
      writer.pF("        <table width='700' border='0' cellpadding='0' cellspacing='0' style=\n");
      writer.pF("        'border:1px solid gainsboro;' summary=''>\n");
      writer.pF("          <tr>\n");
      writer.pF("            <td valign='top' align='center' colspan=\"3\" bgcolor=\"white\">\n");
      writer.pF("              <table width='100%' border='0' cellspacing='0' cellpadding='0' summary='' style='height:62px;'>\n");
      writer.pF("                <tr>\n");
      writer.pF("                  <td align='left' valign='middle' bgcolor='#FFFFFF' style=\n");
      writer.pF("                  'color: #e3e3e3; font-family: Helvetica, sans-serif; font-size: 12px; letter-spacing: 0px; padding-left: 20px;'>\n");
      writer.pF("                    <!-- main navigation -->\n");
      writer.pF("\n");
      writer.pF("                  <td align='right' valign='middle' bgcolor='#FFFFFF' style=\n");
      // The header logo block is written only for branded pages; otherwise the right-hand cell
      // stays empty.
      if (branded) {
        writer.pF("                  \"color: #00A0FF; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \n");
        writer.pF("\t\t\t\t  height:62px;\">\n");
        writer.pF("                  <a href='http://www.vendor.example' style='color: #3185c4;text-decoration: none;' target=\n");
        writer.pF("                  \"_blank\">\n");
        writer.pF("\t\t\t\t  \n");
        writer.pF("\t\t\t\t  <svg  version=\"1.0\" id=\"Layer_1\" xmlns=\"&ns_svg;\" xmlns:xlink=\"&ns_xlink;\" width=\"99\" height=\"22\" viewBox=\"0 0 1669 388\"\n");
        writer.pF("\t\t\t\t\t\t overflow=\"visible\" enable-background=\"new 0 0 1669 388\" xml:space=\"preserve\">\n");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("");
        writer.pF("\t\t\t\t  \n");
        writer.pF("");
        writer.pF("\t\t\t\t  \n");
      }
      writer.pF("                  </td>\n");
      writer.pF("                </tr>\n");
      writer.pF("              </table>\n");
      writer.pF("            </td>\n");
      writer.pF("          </tr>\n");
      writer.pF("\n");
      writer.pF("          <tr>\n");
      writer.pF("            <td valign='top' align='center' style=\n");
      writer.pF("            'border-top:1px solid gainsboro; padding:0px;' bgcolor=\"white\">\n");
      writer.pF("\n");
      writer.pF("\n");
      writer.pF("\n");
      writer.pF("<table style='background-color:#00A0FF; border-top: solid 1px gainsboro; border-bottom: solid 1px gainsboro; width:100%;'>\n");
      writer.pF("<tr>\n");
      writer.pF("\t<td width=10%></td>\n");
      writer.pF("\t<td width=80%>\n");
      writer.pF("\t<center>\n");
      writer.pF("");
      writer.pF("\t<p style=\"padding: 0px; margin: 0px; color:white; font-size: 28px; letter-spacing: -0px; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \">\n");
      writer.pF("       " + title + "\n");
      writer.pF("\t</p>\n");
      writer.pF("\t<div style='border-bottom:1px solid black;margin:10px 0;'></div>\n");
      writer.pF("\t<br>\n");
      writer.pF("\t<p style=\"font-size: 16px; line-height:1.5em; margin-bottom:1em; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; color:white;\">\n");
      writer.pF("\t\t" + message + "\n");
      writer.pF("\t</p>\n");
      writer.pF("\t<br>\t\t\t\n");
      writer.pF("\t</center>\n");
      writer.pF("");
      writer.pF("");
      writer.pF("\t<td width=10%></td>\n");
      writer.pF("");
      writer.pF("</table>\n");
      writer.pF("            </td>\n");
      writer.pF("          </tr>\n");
      writer.pF("        </table>\n");
      writer.pF("\n");
      writer.pF("        <table width=\"670\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" summary=''>\n");
      writer.pF("          <tr>\n");
      writer.pF("            <td width=\"615\" height=\"5\" style='padding-top:10px;'><span style=\n");
      writer.pF("            \"font-family: 'Segoe UI', Arial, Verdana, Tahoma; font-size: 16px; color: black; line-height: 18px; font-size: 7pt;\">\n");
      if (branded) {
        writer.pF("            Copyright &copy; " + year + " EvdeFen Software Inc.</span><br />\n");
      }
      writer.pF("");
      writer.pF("");
      writer.pF("                ");
      writer.pF("                <p style=\"font-family: 'Segoe UI', Arial, Verdana, Tahoma;font-size:16px; color: black; line-height: 18px;font-size: 7pt;margin:0;\">\n");
      writer.pF("                  For more information, please contact your administrator.</p>\n");
      writer.pF("");
      writer.pF("");
      writer.pF("            </td>\n");
      writer.pF("          </tr>\n");
      writer.pF("        </table>\n");
      writer.pF("      </td>\n");
      writer.pF("    </tr>\n");
      writer.pF("  </table>\n");
      writer.pF("</body>\n");
      writer.pF("</html>\n");
      return writer.ToString();
    }

    /// <summary>
    /// Fails fast only when the platform value is Unix and XDG_CURRENT_DESKTOP is unset or blank,
    /// since no desktop browser could then be launched. Other platforms are not checked.
    /// </summary>
    private static void EnsureBrowserAvailable() {
      string platform = StringUtil.WN();
      if ("Unix".Equals(platform)) {
        string desktop = Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP");
        if (StringUtil.IsBlank(desktop)) {
          throw ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage("Unable to launch a browser to complete the OAuth process. Please see documentation " +
          "for using Headless OAuth.").SetCode(196612).Build());
        }
      }
    }
  }
}
