/*
 * Gets a SAML response for single sign-on from one of three identity providers, and reads the SSO
 * settings those providers need. The OKTA authenticator posts the user's credentials to the authn
 * API. If the reply carries a state token instead of a session token, it completes a multi-factor
 * step. It then fetches the app embed link with the session token and takes the SAMLResponse form
 * value from the returned HTML. The OneLogin authenticator trades client credentials for an access
 * token before asking for an assertion, and the PingFederate one posts a WS-Trust SOAP request and
 * reads the BinarySecurityToken. SsoSettingsReader parses the SSOProperties option into a
 * case-insensitive map, trying each setting key before the matching connection option.
 */
using System;
using System.Security;

namespace QueryEngine {
  /// <summary>
  /// Keeps one HttpRequest per login, so cookies and redirects carry over through the authn call,
  /// any factor verification and the embed-link fetch.
  /// </summary>
  internal class OktaAuthenticator : AuthenticatorBase {
    private readonly string host;
    /// <summary>
    /// Optional; when non-empty, SendRequest adds it to every call as an SSWS authorization header.
    /// </summary>
    private readonly string apiToken;
    private readonly string loginUrl;
    private readonly string password;
    private readonly string user;
    private readonly DataConnection connection;
    /// <summary>
    /// Holds the expiresAt value from a direct-success authn response when that field is present;
    /// it is left unchanged on the MFA path.
    /// </summary>
    private TimeValueBox expiresAt;
    /// <summary>
    /// Chosen factor name, defaulting to OktaVerify; FindFactor maps it to an OKTA factor type and
    /// provider pair.
    /// </summary>
    private readonly string mfaType;
    /// <summary>
    /// Empty string when no pass code is configured, never null, because GetMfaPassCode coalesces
    /// to "".
    /// </summary>
    private readonly string mfaPassCode;
    /// <summary>
    /// Defaults to true when neither the settings nor the connection option name it; it adds a
    /// device token to the authn body and may append rememberDevice to the verify URL.
    /// </summary>
    private readonly bool rememberDevice;

    /// <summary>
    /// Resolves the login URL from the OKTA key list (OktaAppEmbedLink, AppEmbedLink, IdpUrl, then
    /// SSOLoginUrl) and hands it to the main constructor.
    /// </summary>
    public OktaAuthenticator(DataConnection connection)
      : this(SsoSettingsReader.GetLoginUrl(connection, SsoSettingsReader.GetSettings((IResultSource)connection), SsoProviderType.OKTA), connection) { }

    /// <summary>
    /// Validates in a fixed order, URL first and then user and password, so the first missing value
    /// decides which error is thrown.
    /// </summary>
    public OktaAuthenticator(string url, DataConnection connection) {
      this.connection = connection;
      CaseInsensitiveSettings settings = SsoSettingsReader.GetSettings((IResultSource)connection);
      loginUrl = url;
      bool ok = !StringUtil.IsNullOrEmpty(loginUrl);
      if (!ok) {
        throw new CdcException("OKTA", 
                       "The SSO Login URL must be specified when using OKTA.");
      }
      try {
        // Any parse failure of the URL is rethrown as a WrappedException carrying only the
        // original message text.
        host = new UrlParser(loginUrl).GetHost();
      } catch (Exception ex) {
        throw new WrappedException(StringUtil.GetMessage(ex));
      }
      // OktaApiToken wins over APIToken; when both are empty the token stays empty and requests go
      // out without an authorization header.
      apiToken = StringUtil.Coalesce(settings.Get("OktaApiToken"), settings.Get("APIToken"));
      user = SsoSettingsReader.GetUserName((IResultSource)connection, settings);
      password = SsoSettingsReader.GetPassword((IResultSource)connection, settings);
      ok = !StringUtil.IsNullOrEmpty(user);
      if (!ok) {
        throw ErrorMessageProvider.CreateError("OKTA", 
                     "User is required when using OKTA authentication scheme!");
      }
      ok = !StringUtil.IsNullOrEmpty(password);
      if (!ok) {
        throw ErrorMessageProvider.CreateError("OKTA", 
                     "Password is required when using OKTA authentication scheme!");
      }
      mfaType = StringUtil.Coalesce(settings.Get("MFAType"), "OktaVerify");
      mfaPassCode = SsoSettingsReader.GetMfaPassCode((IResultSource)connection, settings);
      this.rememberDevice = SsoSettingsReader.GetRememberDevice(connection, settings);
    }

    /// <summary>
    /// Returns a cached SAML response when the resource manager has a non-empty one under
    /// OKTA_SAML_RESPONSE; otherwise it runs the full login.
    /// </summary>
    public string GetSamlResponse(IDocumentEditor editor) {
      HttpRequest request;
      OktaAuthenticator.AuthnState state;
      string sessionToken;
      bool verified;
      string samlResponse;
      string result;
      // The cache is read twice, once for the emptiness test and once for the value, both with the
      // same key.
      bool flag = StringUtil.IsNullOrEmpty((string)OktaAuthenticator.GetCachedValue(connection.GetResourceManager(), "OKTA_SAML_RESPONSE"));
      if (!flag) {
        result = (string)OktaAuthenticator.GetCachedValue(connection.GetResourceManager(), "OKTA_SAML_RESPONSE");
      }
      else {
        request = this.CreateRequest();
        // A null session token in the returned state means the authn call ended in an MFA state,
        // which VerifyFactor must finish.
        state = this.Authenticate(request);
        verified = false;
        flag = !(state.SessionToken == null);
        if (!flag) {
          sessionToken = this.VerifyFactor(request, state);
          verified = true;
        }
        else {
          sessionToken = state.SessionToken;
        }
        // The embed link is the configured login URL itself, with the session token added as a
        // query parameter.
        samlResponse = StringUtil.Sanitize(GetSamlFromEmbedLink(request, sessionToken, loginUrl));
        flag = !verified;
        // Only logins that went through factor verification are cached, so a direct-success login
        // runs the authn call again next time.
        if (!flag) {
          OktaAuthenticator.SetCachedValue(connection.GetResourceManager(), "OKTA_SAML_RESPONSE", samlResponse);
        }
        result = samlResponse;
      }
      return result;
    }

    /// <summary>
    /// Returns the wrapped value of the cached item, or null when nothing is stored under the key.
    /// </summary>
    private static object GetCachedValue(IFileCache cache, string key) {
      OktaAuthenticator.SessionStateItem item = (OktaAuthenticator.SessionStateItem)cache.Fetch(key);
      object value;
      bool missing = item == null;
      if (!missing) {
        value = item.Value;
      }
      else {
        value = null;
      }
      return value;
    }

    /// <summary>
    /// Reuses the existing item when there is one, so the value is replaced inside it before it is
    /// stored again.
    /// </summary>
    private static void SetCachedValue(IFileCache cache, string key, object value) {
      OktaAuthenticator.SessionStateItem item = (OktaAuthenticator.SessionStateItem)cache.Fetch(key);
      bool exists = !(item == null);
      if (!exists) {
        item = new OktaAuthenticator.SessionStateItem();
      }
      item.Value = value;
      cache.Store(key, item);
    }
    /// <summary>
    /// Holder stored in the file cache so that any object can be kept under a key; Clear drops the
    /// held value.
    /// </summary>
    private sealed class SessionStateItem : Disposable {
      public object Value;

      public void Clear() {
        this.Value = null;
      }
    }

    /// <summary>
    /// Parses the authn reply as JSON. If reading the success fields throws, the reply is read as
    /// an MFA response: its state token, enrolled factors and policy go into the returned state.
    /// </summary>
    private OktaAuthenticator.AuthnState Authenticate(HttpRequest request) {
      OktaAuthenticator.AuthnState state;
      // Posts username, password and options as JSON; the shared request carries the error paths,
      // so service errors surface as exceptions from SendRequest.
      string response = SendRequest("https://" + host + "/api/v1/authn", this.BuildAuthnBody(), "POST", request);
      JsonTokenReader reader = new JsonTokenReader();
      reader.SetBuildDom(true);
      reader.SetInput(response);
      reader.Parse();
      try {
        reader.SetXPath("/json/sessionToken");
        string sessionToken = StringUtil.ToText(reader.GetValue(), true);
        reader.SetXPath("/json/expiresAt");
        // expiresAt is parsed only when the text is non-empty, so a missing field leaves the field
        // as it was.
        bool noExpiry = StringUtil.IsNullOrEmpty(StringUtil.ToText(reader.GetValue(), true));
        if (!noExpiry) {
          expiresAt = TimeValueBox.Parse(StringUtil.ToText(reader.GetValue(), true));
        }
        // Success state: the state token is null and the session token is whatever was read, which
        // may itself be empty.
        state = new OktaAuthenticator.AuthnState(null, sessionToken);
      } catch (Exception) {
        reader.SetXPath("/json/stateToken");
        string stateToken = StringUtil.ToText(reader.GetValue(), true);
        state = new OktaAuthenticator.AuthnState(stateToken, null);
        ReadFactors(state, reader);
        ReadPolicy(state, reader);
      }
      return state;
    }

    /// <summary>
    /// Result of the authn call; exactly one of SessionToken and StateToken is set by Authenticate,
    /// and Factors and Policy are only filled on the MFA path.
    /// </summary>
    internal sealed class AuthnState {
      public readonly string SessionToken;
      public readonly string StateToken;
      public ItemList<OktaAuthenticator.MfaFactor> Factors;
      public SyncHashtable<string, string> Policy;

      public AuthnState(string stateToken, string sessionToken) {
        StateToken = stateToken;
        SessionToken = sessionToken;
        Factors = new ItemList<OktaAuthenticator.MfaFactor>();
        Policy = new SyncHashtable<string, string>();
      }
    }

    /// <summary>
    /// Builds a compact JSON body; the two option flags are always sent as booleans, and the device
    /// token is added only when remember-device is on.
    /// </summary>
    private string BuildAuthnBody() {
      ExpressionBuilder builder = new ExpressionBuilder();
      builder.SetPrettyPrint(false);
      builder.Add("/json/username", this.user, TypeMap<TypeKind>.StringType);
      builder.Add("/json/password", this.password, TypeMap<TypeKind>.StringType);
      builder.Add("/json/options/multiOptionalFactorEnroll", "true", TypeMap<TypeKind>.BooleanType);
      builder.Add("/json/options/warnBeforePasswordExpired", "true", TypeMap<TypeKind>.BooleanType);
      if (this.rememberDevice) {
        builder.Add("/json/context/deviceToken", this.GetDeviceToken(), TypeMap<TypeKind>.StringType);
      }
      return builder.ToString();
    }
    /// <summary>
    /// With HTTPTestFile empty, hashes the machine id, or the fixed initial string if reading the
    /// id throws. With a test file set, it returns the fixed string unhashed so the request body
    /// stays stable.
    /// </summary>
    private string GetDeviceToken() {
      string machineId = "00000000";
      if (StringUtil.IsNullOrEmpty(connection.GetOptionString("HTTPTestFile"))) {
        try {
          machineId = DeviceIdentity.GetMachineId();
        } catch (Exception) { }
        return DeviceIdentity.HashId(machineId);
      }
      return machineId;
    }

    /// <summary>
    /// Throws when the MFA reply lists no factors; otherwise it records provider, type and verify
    /// link for each factor, in reply order.
    /// </summary>
    private void ReadFactors(OktaAuthenticator.AuthnState state, JsonTokenReader reader) {
      reader.SetXPath("/json/_embedded/factors");
      int count = reader.GetChildCount();
      if (count == 0) {
        throw new CdcException("[OKTA MFA Login]", "No factor is enrolled in OKTA.");
      }
      // Reader paths here are 1-based, so a reply with three factors is read at [1], [2] and [3].
      for (int index = 1; index < count + 1; index++) {
        reader.SetXPath("/json/_embedded/factors/[" + index + "]/provider");
        string provider = StringUtil.ToText(reader.GetValue(), true);
        reader.SetXPath("/json/_embedded/factors/[" + index + "]/factorType");
        string factorType = StringUtil.ToText(reader.GetValue(), true);
        reader.SetXPath("/json/_embedded/factors/[" + index + "]/_links/verify/href");
        string verifyUrl = StringUtil.ToText(reader.GetValue(), true);
        state.Factors.Add(new OktaAuthenticator.MfaFactor(provider, factorType, verifyUrl));
      }
    }

    /// <summary>
    /// VerifyUrl is left writable because ApplyRememberDevice may add a query parameter to it
    /// before the verify call.
    /// </summary>
    internal sealed class MfaFactor {
      public readonly string Provider;
      public readonly string FactorType;
      public string VerifyUrl;

      public MfaFactor(string provider, string factorType, string verifyUrl) {
        this.Provider = provider;
        FactorType = factorType;
        VerifyUrl = verifyUrl;
      }
    }
    /// <summary>
    /// Copies each child of the embedded policy object by element name, for example
    /// allowRememberDevice, into the state's Policy map; a reply without a policy leaves the map
    /// empty.
    /// </summary>
    private void ReadPolicy(OktaAuthenticator.AuthnState state, JsonTokenReader reader) {
      if (reader.HasXPath("/json/_embedded/policy")) {
        reader.SetXPath("/json/_embedded/policy");
        int count = reader.GetChildCount();
        for (int index = 1; index < count + 1; index++) {
          reader.SetXPath("/json/_embedded/policy/[" + index + "]/");
          string name = reader.GetElementName();
          string value = StringUtil.ToText(reader.GetValue(), true);
          state.Policy.Put(name, value);
        }
      }
    }

    /// <summary>
    /// Posts the state token and configured pass code to the chosen factor's verify link and
    /// returns the session token from the reply. An MFA_CHALLENGE status, or a missing session
    /// token, ends in an exception.
    /// </summary>
    private string VerifyFactor(HttpRequest request, OktaAuthenticator.AuthnState state) {
      string sessionToken = null;
      OktaAuthenticator.MfaFactor factor = FindFactor(state);
      if (factor == null) {
        throw new CdcException("[OKTA MFA Login]", "Unable to find the specified MFAType:" + mfaType);
      }
      string response = "";
      // Must run before the request is sent because it may rewrite the factor's verify link; it
      // runs once per call, so the parameter is added once.
      ApplyRememberDevice(factor, state);
      try {
        response = this.SendRequest(factor.VerifyUrl, this.BuildVerifyBody(state, mfaPassCode), "POST", request);
      } catch (CdcException ex) {
        // If the error message contains the code E0000068, the verify call is sent again with an
        // empty pass code; any other CdcException is rethrown unchanged.
        if (ex.GetErrorMessage().Contains("E0000068")) {
          response = SendRequest(factor.VerifyUrl, BuildVerifyBody(state, ""), "POST", request);
        }
        else {
          throw ex;
        }
      }
      JsonTokenReader reader = new JsonTokenReader();
      try {
        reader.SetBuildDom(true);
        reader.SetInput(response);
        reader.Parse();
        // When the reply has no status field, the session token stays null and the empty-token
        // check below throws.
        if (reader.TryXPath("/json/status")) {
          string status = StringUtil.ToText(reader.GetValue(), true);
          // A challenge status means the factor sent a code but no session exists yet, so the user
          // has to reconnect with MFAPassCode set.
          if (StringUtil.EqualsIgnoreCase(status, "MFA_CHALLENGE")) {
            throw ErrorMessageProvider.CreateError("[OKTA MFA Login]", 
                        "MFA challenge initiated. " +
                        "We could not retrieve an access token, but we have executed a request for" +
                        " your MFA code. Please check your MFA device, extract the pass code and " +
                        "re-initiate the connection with pass code provided via MFAPassCode " +
                        "connection property.");
          }
          if (reader.TryXPath("/json/sessionToken")) {
            sessionToken = StringUtil.ToText(reader.GetValue(), true);
          }
        }
        if (StringUtil.IsNullOrEmpty(sessionToken)) {
          throw new CdcException("[OKTA MFA Login]", "Unable to initiate MFA challenge.");
        }
      } finally {
        // Disposed in finally so the parsed DOM is released on the throwing paths as well.
        reader.Dispose();
      }
      return sessionToken;
    }

    /// <summary>
    /// The pass code is always included, even when it is empty, as on the retry path above.
    /// </summary>
    private string BuildVerifyBody(OktaAuthenticator.AuthnState state, string passCode) {
      ExpressionBuilder builder = new ExpressionBuilder();
      builder.SetPrettyPrint(false);
      builder.Add("/json/stateToken", state.StateToken, TypeMap<TypeKind>.StringType);
      builder.Add("/json/passCode", passCode, TypeMap<TypeKind>.StringType);
      return builder.ToString();
    }

    /// <summary>
    /// Adds rememberDevice=true only when both the setting and the server policy allow it; a
    /// missing policy entry parses as false.
    /// </summary>
    private void ApplyRememberDevice(OktaAuthenticator.MfaFactor factor, OktaAuthenticator.AuthnState state) {
      bool allowed = StringUtil.ParseBool(state.Policy.Get("allowRememberDevice"), false);
      if (this.rememberDevice && allowed) {
        // Chooses the separator from the existing URL: .../verify becomes
        // .../verify?rememberDevice=true, and .../verify?a=1 becomes
        // .../verify?a=1&rememberDevice=true.
        factor.VerifyUrl = factor.VerifyUrl + (StringUtil.ContainsText(factor.VerifyUrl, "?", true) ? "&" : "?") + "rememberDevice=true";
      }
    }

    /// <summary>
    /// Sends a GET with no body to the embed link plus the session token, then pulls the
    /// SAMLResponse input value from the HTML; that step throws if the HTML has none.
    /// </summary>
    private string GetSamlFromEmbedLink(HttpRequest request, string sessionToken, string embedLink) {
      string format = "{0}?sessionToken={1}";
      string samlResponse = SsoSettingsReader.ExtractSamlFromHtml(SendRequest(StringUtil.Format(format, new string[] { embedLink, sessionToken }), (string)null, "GET", request));
      return samlResponse;
    }
    /// <summary>
    /// Reconfigures the shared request for each call by setting the URL, turning off built-in auth
    /// and adding SSWS only when a token exists. A JSON content type is set only when there is a
    /// body.
    /// </summary>
    private string SendRequest(string url, string body, string method, HttpRequest request) {
      request.SetUrl(url);
      request.SetAuthScheme("None");
      if (!StringUtil.IsNullOrEmpty(apiToken)) {
        request.SetAuthorization("SSWS " + apiToken);
      }
      // Because the same request object is reused, a content type set by an earlier POST stays on
      // it for the later GET.
      ScriptRequest payload = new ScriptRequest(request, true);
      if (!StringUtil.IsNullOrEmpty(body)) {
        payload.SetBody(body);
        request.SetContentType("application/json");
      }
      string result;
      try {
        result = new HttpClient2().Send(payload, method);
      } finally {
        // Close failures are swallowed so they cannot replace the send result or the exception
        // from Send.
        try {
          payload.Close();
        } catch (Exception) { }
      }
      return result;
    }

    /// <summary>
    /// Maps the configured MFAType to a factor type and provider and returns the first enrolled
    /// factor matching both, case-insensitively, or null. An unrecognized MFAType leaves both
    /// strings empty, so it can only match a factor whose fields also compare equal to empty.
    /// </summary>
    private OktaAuthenticator.MfaFactor FindFactor(OktaAuthenticator.AuthnState state) {
      string factorType = "";
      string provider = "";
      // OktaVerify and GoogleAuthenticator share the TOTP factor type and differ only in provider.
      if (StringUtil.EqualsIgnoreCase(mfaType, "OktaVerify")) {
        factorType = "token:software:totp";
        provider = "OKTA";
      }
      else if (StringUtil.EqualsIgnoreCase(mfaType, "GoogleAuthenticator")) {
        factorType = "token:software:totp";
        provider = "GOOGLE";
      }
      else if (StringUtil.EqualsIgnoreCase(mfaType, "Email")) {
        factorType = "email";
        provider = "OKTA";
      }
      else if (StringUtil.EqualsIgnoreCase(mfaType, "SMS")) {
        factorType = "sms";
        provider = "OKTA";
      }
      for (int index = 0; index < state.Factors.CountItems(); index++) {
        OktaAuthenticator.MfaFactor factor = state.Factors.GetAt(index);
        if (StringUtil.EqualsIgnoreCase(factorType, factor.FactorType) && StringUtil.EqualsIgnoreCase(factor.Provider, provider)) {
          return factor;
        }
      }
      return null;
    }

    /// <summary>
    /// Starts from the connection's HTTP options and tells the request where JSON error summaries
    /// and codes appear, so failed calls raise readable errors.
    /// </summary>
    private HttpRequest CreateRequest() {
      HttpRequest request = DbUtilities.GetHttpOptions(connection);
      SyncHashtable<string, string[]> errorPaths = new SyncHashtable<string, string[]>();
      errorPaths.Put("errormessagepath", new string[] { "/json/errorSummary" });
      errorPaths.Put("errorcodepath", new string[] { "/json/errorCode" });
      request.SetErrorPaths(errorPaths);
      // Token and session names are redacted from both logged parameters and headers.
      string[] sensitive = new string[] { 
        "sessionToken", "JSESSIONID", "stateToken", "X-UserToken", "deviceToken"};
      StringUtil.AddRange<string>(request.GetRedactedParameters(), sensitive);
      StringUtil.AddRange<string>(request.GetRedactedHeaders(), sensitive);
      // Cookies and redirects are enabled because the same request object is shared across every
      // call of one login.
      request.SetCookiesEnabled(true);
      request.SetRedirectsEnabled(true);
      return request;
    }
  }

  /// <summary>
  /// Two-step login: a client-credentials call yields an access token, which then authorizes a
  /// request for a SAML assertion for the configured user, app and subdomain.
  /// </summary>
  internal class OneLoginAuthenticator : AuthenticatorBase {
    private readonly string samlUrl;
    private readonly string tokenUrl;
    private readonly string user;
    private readonly string password;
    private readonly string subdomain;
    private readonly string appId;
    private readonly string clientId;
    private readonly string clientSecret;
    private readonly DataConnection connection;

    /// <summary>
    /// Order matters: GetAccessToken sets Basic client credentials on the shared request, and
    /// GetSamlAssertion then replaces them with the bearer token.
    /// </summary>
    public string GetSamlResponse(IDocumentEditor editor) {
      HttpRequest request = CreateRequest();
      string assertion = GetSamlAssertion(request, GetAccessToken(request));
      return assertion;
    }

    /// <summary>
    /// Error paths list two locations each, so both flat and nested error bodies are read; access
    /// and refresh tokens are redacted from logged parameters.
    /// </summary>
    private HttpRequest CreateRequest() {
      HttpRequest request = DbUtilities.GetHttpOptions(connection);
      request.GetRedactedParameters().AddAll(StringUtil.AsCollection(new string[] { "access_token", "refresh_token" }));
      request.SetCookiesEnabled(true);
      request.SetRedirectsEnabled(true);
      SyncHashtable<string, string[]> errorPaths = new SyncHashtable<string, string[]>();
      errorPaths.Put("errormessagepath", new string[] { "/json/message", "/json/status/message" });
      errorPaths.Put("errorcodepath", new string[] { "/json/statusCode", "/json/status/code" });
      request.SetErrorPaths(errorPaths);
      return request;
    }

    /// <summary>
    /// Posts user credentials, app id and subdomain as JSON under the bearer token and returns the
    /// text at /json/data; the payload is closed whether or not the call succeeds.
    /// </summary>
    private string GetSamlAssertion(HttpRequest request, string accessToken) {
      request.SetUrl(samlUrl);
      request.SetContentType("application/json");
      request.SetAccept("application/json");
      // The authorization value is built as bearer: followed directly by the token.
      request.SetAuthorization("bearer:" + accessToken);
      ScriptRequest payload = new ScriptRequest(request);
      try {
        ExpressionBuilder builder = new ExpressionBuilder();
        builder.SetPrettyPrint(false);
        builder.Add("/json/username_or_email", user, TypeMap<TypeKind>.StringType);
        builder.Add("/json/password", password, TypeMap<TypeKind>.StringType);
        builder.Add("/json/app_id", appId, TypeMap<TypeKind>.StringType);
        builder.Add("/json/subdomain", subdomain, TypeMap<TypeKind>.StringType);
        payload.SetBody(builder.ToString());
        string response = new HttpClient2().Post(payload);
        JsonTokenReader reader = new JsonTokenReader();
        reader.SetBuildDom(true);
        reader.SetInput(response);
        reader.Parse();
        reader.SetXPath("/json/data");
        return StringUtil.ToText(reader.GetValue(), true);
      } finally {
        payload.Close();
      }
    }

    /// <summary>
    /// Encodes clientId:clientSecret as Base64 Basic credentials and posts a fixed
    /// client_credentials grant; the returned value is the access_token field as text.
    /// </summary>
    private string GetAccessToken(HttpRequest request) {
      request.SetAuthorization("Basic " + StringUtil.Base64Encode(clientId + ":" + clientSecret));
      request.SetContentType("application/json");
      request.SetAccept("application/json");
      request.SetUrl(tokenUrl);
      ScriptRequest payload = new ScriptRequest(request);
      try {
        payload.SetBody("{\"grant_type\":\"client_credentials\"}");
        string response = new HttpClient2().Post(payload);
        JsonTokenReader reader = new JsonTokenReader();
        reader.SetBuildDom(true);
        reader.SetInput(response);
        reader.Parse();
        reader.SetXPath("/json/access_token");
        return StringUtil.ToText(reader.GetValue(), true);
      } finally {
        payload.Close();
      }
    }
  }

  /// <summary>
  /// Requests a SAML token from a WS-Trust endpoint with a SOAP envelope carrying the user's name
  /// and password, optionally using Basic auth and a client certificate on the HTTP request.
  /// </summary>
  internal class PingFederateAuthenticator : AuthenticatorBase {
    private readonly string loginUrl;
    private readonly string user;
    private readonly string password;
    /// <summary>
    /// Target endpoint address, placed in both the envelope's To header and its AppliesTo
    /// reference.
    /// </summary>
    private readonly string address;
    private readonly DataConnection connection;
    private readonly string scheme;
    private readonly string clientCert;
    private readonly string clientCertType;
    private readonly string clientCertSubject;
    private readonly string clientCertPassword;

    /// <summary>
    /// Each client-certificate value prefers the SSLClientCert* key and falls back to its
    /// IdPSystemSSLClientCert* form.
    /// </summary>
    public PingFederateAuthenticator(DataConnection connection, string address) {
      this.connection = connection;
      this.address = address;
      CaseInsensitiveSettings settings = SsoSettingsReader.GetSettings((IResultSource)connection);
      loginUrl = SsoSettingsReader.GetLoginUrl(connection, settings, SsoProviderType.PingFederate);
      scheme = StringUtil.Coalesce(settings.Get(""), settings.Get("IdPSystemScheme"));
      clientCert = StringUtil.Coalesce(settings.Get("SSLClientCert"), settings.Get("IdPSystemSSLClientCert"));
      clientCertType = StringUtil.Coalesce(settings.Get("SSLClientCertType"), settings.Get("IdPSystemSSLClientCertType"));
      clientCertSubject = StringUtil.Coalesce(settings.Get("SSLClientCertSubject"), settings.Get("IdPSystemSSLClientCertSubject"));
      clientCertPassword = StringUtil.Coalesce(settings.Get("SSLClientCertPassword"), settings.Get("IdPSystemSSLClientCertPassword"));
      user = SsoSettingsReader.GetUserName((IResultSource)connection, settings);
      password = SsoSettingsReader.GetPassword((IResultSource)connection, settings);
    }

    /// <summary>
    /// Fills the envelope template, posts it to the login URL and returns the BinarySecurityToken
    /// text. Failures become a CdcException that includes the SOAP fault code and reason when the
    /// reply can be parsed.
    /// </summary>
    public string GetSamlResponse(IDocumentEditor editor) {
      string tokenType = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser";
      string[] timestamps = PingFederateAuthenticator.GetTimestamps();
      // With HTTPTestFile set, fixed timestamps and an all-zero message id are used so every
      // envelope is identical.
      bool live = StringUtil.IsNullOrEmpty(connection.GetOptionString("HTTPTestFile"));
      string template = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">\n  <soap:Header>\n    <wsa:Action xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iF2x9uA9W1rO8zVxnV_6X4bWGckk\">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</wsa:Action>\n    <wsa:MessageID>urn:uuid:{5}</wsa:MessageID>\n    <wsa:To soap:mustUnderstand=\"1\">{6}</wsa:To>\n    <wsse:Security xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" soap:mustUnderstand=\"1\">\n      <wsu:Timestamp xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iHHqo9RfGQqZXBhuXUxTZGZoEvlc\">\n        <wsu:Created>{0}Z</wsu:Created>\n        <wsu:Expires>{1}Z</wsu:Expires>\n      </wsu:Timestamp>\n      <wsse:UsernameToken xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iA7TPCWEdE5l38Q0z1SNSU8z_zSg\">\n        <wsse:Username>{2}</wsse:Username>\n        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{3}</wsse:Password>\n      </wsse:UsernameToken>\n    </wsse:Security>\n  </soap:Header>\n  <soap:Body xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"i8ZlrxQI7mKby70RpUUoo6JDA8rk\">\n    <wst:RequestSecurityToken xmlns:wst=\"http://docs.oasis-open.org/ws-sx/ws-trust/200512/\">\n      <wst:TokenType>{7}</wst:TokenType>\n      <wst:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</wst:RequestType>\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n        <wsa:EndpointReference xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">\n          <wsa:Address>{4}</wsa:Address>\n        </wsa:EndpointReference>\n      </wsp:AppliesTo>\n      <wst:OnBehalfOf>\n        <wsse:SecurityTokenReference xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n          <wsse:Reference URI=\"#iA7TPCWEdE5l38Q0z1SNSU8z_zSg\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#UsernameToken\" />\n        </wsse:SecurityTokenReference>\n      </wst:OnBehalfOf>\n    </wst:RequestSecurityToken>\n  </soap:Body>\n</soap:Envelope>";
      // Placeholders: {0} and {1} are the created and expires times, which the template suffixes
      // with Z; {2} and {3} are the escaped user and password; {4} and {6} are the address; {5} is
      // the message id and {7} the token type.
      string envelope = string.Format(template, 
                    live ? timestamps[0] : "1970-01-01T00:00:00.000", 
                    live ? timestamps[1] : "1970-01-01T00:05:00.000", 
                    SecurityElement.Escape(user), 
                    SecurityElement.Escape(password), 
                    address, 
                    live ? StringUtil.NewGuid() : "00000000-0000-0000-0000-000000000000", 
                    address, 
                    tokenType);
      HttpRequest request = DbUtilities.GetHttpOptions(connection);
      request.SetUrl(loginUrl);
      request.SetContentType("application/soap+xml");
      request.SetCookiesEnabled(true);
      // Only the Basic scheme sends credentials in the HTTP header; any other value clears both
      // the scheme and the authorization.
      if (StringUtil.EqualsIgnoreCase(scheme, "Basic")) {
        request.SetAuthScheme("Basic");
        request.SetAuthorization("Basic " + StringUtil.Base64Encode(user + ":" + password));
      }
      else {
        request.SetAuthScheme("None");
        request.SetAuthorization(null);
      }
      if (!StringUtil.IsNullOrEmpty(clientCert)) {
        request.SetClientCert(clientCert);
        request.SetClientCertPassword(clientCertPassword);
        // An empty certificate subject becomes *, so the certificate lookup is not narrowed by
        // subject.
        request.SetClientCertSubject(StringUtil.IsNullOrEmpty(clientCertSubject) ? "*" : clientCertSubject);
        request.SetClientCertType(clientCertType);
      }
      string response = null;
      string assertion = "";
      try {
        response = SendSoapRequest(envelope, request);
        SamlDocument doc = new SamlDocument();
        doc.Parse(response);
        // A reply without the token path leaves the assertion empty, which the check after the try
        // block turns into an error.
        if (doc.HasXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken")) {
          doc.SetXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken");
          assertion = doc.GetText();
        }
      } catch (Exception ex) {
        string detail = "";
        // With no reply text, the exception message is the detail; with a reply, only a SOAP fault
        // fills the detail, otherwise it stays empty.
        if (StringUtil.IsNullOrEmpty(response)) {
          detail = StringUtil.GetMessage(ex);
        }
        else {
          SamlDocument doc = new SamlDocument();
          doc.Parse(response);
          if (doc.HasXPath("/Envelope/Body/Fault/Code/Value")) {
            doc.SetXPath("/Envelope/Body/Fault/Code/Value");
            detail = "Code: " + doc.GetText();
            doc.SetXPath("/Envelope/Body/Fault/Reason/Text");
            detail = detail + ", Message:" + doc.GetText();
          }
        }
        throw new CdcException("PingFederate", "Failed to get SAMLResponse Assertion: '" + detail + "'");
      }
      if (StringUtil.IsNullOrEmpty(assertion)) {
        throw new CdcException("PingFederate", 
                       "Failed to get SAMLResponse Assertion: 'Assertion is null.'");
      }
      return assertion;
    }
    /// <summary>
    /// Returns the current time and an expiry a fixed tick offset later, converted to UTC, both
    /// formatted with millisecond precision and no zone suffix.
    /// </summary>
    protected internal static string[] GetTimestamps() {
      string[] timestamps = new string[2];
      TimeValueBox now = TimeValueBox.Now();
      TimeValueBox expires = new TimeValueBox(now.GetTicks() + 3000000000L, false, false).ToUtc();
      timestamps[0] = now.Format("yyyy-MM-dd'T'HH:mm:ss.fff");
      timestamps[1] = expires.Format("yyyy-MM-dd'T'HH:mm:ss.fff");
      return timestamps;
    }

    /// <summary>
    /// Posts the envelope and returns the raw reply; the payload is closed even when the post
    /// throws, and the exception then propagates.
    /// </summary>
    protected internal string SendSoapRequest(string envelope, HttpRequest request) {
      ScriptRequest payload = new ScriptRequest(request, false);
      string response = null;
      try {
        payload.SetBody(envelope);
        response = new HttpClient2().Post(payload);
      } finally {
        payload.Close();
      }
      return response;
    }
  }

  /// <summary>
  /// Private constructor with no members, so the type cannot be created from outside.
  /// </summary>
  internal class AuthenticationHelpers {
    private AuthenticationHelpers() { }
  }

  /// <summary>
  /// Message source for localized errors; the single shared Instance is what CreateError passes on.
  /// </summary>
  internal class ErrorMessageProvider : ConfigBase {
    public static ErrorMessageProvider Instance = new ErrorMessageProvider();
    private SyncHashtable<string, string> translations = null;
    protected internal ErrorMessageProvider() {
      translations = new SyncHashtable<string, string>();
    }

    /// <summary>
    /// Replaces the message only for the Japanese language when a non-empty translation exists for
    /// the exact text; every other case returns the input unchanged.
    /// </summary>
    public string Localize(string language, string message) {
      string result = message;
      if (language.Equals(LocalizedMessages.JapaneseLanguage)) {
        string translated = translations.Get(message);
        if (!StringUtil.IsNullOrEmpty(translated)) {
          result = translated;
        }
      }
      return result;
    }

    public static CdcException CreateError(string source, string message, params object[] args) {
      CdcException error = LocalizedMessages.CreateError(ErrorMessageProvider.Instance, source, message, args);
      return error;
    }
  }

  internal class SsoSettingsReader {
    private SsoSettingsReader() { }

    /// <summary>
    /// Finds the provider name by trying IdpName, IdProvider, SSOProvider and IdPType in turn,
    /// checking the parsed settings before the connection option for each key. SSOProvider is
    /// consulted only when the usesso option parses as true.
    /// </summary>
    public static SsoProviderType GetAuthType(IResultSource source) {
      CaseInsensitiveSettings settings = SsoSettingsReader.GetSettings(source);
      string name = null;
      string[] keys = new string[] { "IdpName", "IdProvider", "SSOProvider", "IdPType" };
      foreach (string key in keys) {
        if (key.Equals("SSOProvider")) {
          bool useSso = StringUtil.ParseBool(source.GetOptionString("usesso"), false);
          if (!useSso) continue;
        }
        if (!StringUtil.IsNullOrEmpty(settings.Get(key))) {
          name = settings.Get(key);
          break;
        }
        if (!StringUtil.IsNullOrEmpty(source.GetOptionString(key))) {
          name = source.GetOptionString(key);
          break;
        }
      }
      // Fallback when no key produced a name; an unrecognized name still ends as NONE, for example
      // "Okta" gives OKTA but "Okta2" gives NONE.
      if (StringUtil.IsNullOrEmpty(name)) {
        name = source.GetOptionString("");
      }
      SsoProviderType type = SsoProviderType.NONE;
      if (!StringUtil.IsNullOrEmpty(name)) {
        if (StringUtil.EqualsIgnoreCase(name, "OKTA")) {
          type = SsoProviderType.OKTA;
        } else if (StringUtil.EqualsIgnoreCase(name, "ADFS")) {
          type = SsoProviderType.ADFS;
        } else if (StringUtil.EqualsIgnoreCase(name, "AzureAD")) {
          type = SsoProviderType.AzureAD;
        } else if (StringUtil.EqualsIgnoreCase(name, "OneLogin")) {
          type = SsoProviderType.OneLogin;
        } else if (StringUtil.EqualsIgnoreCase(name, "PingFederate")) {
          type = SsoProviderType.PingFederate;
        }
      }
      return type;
    }

    /// <summary>
    /// Reverse of GetAuthType's name mapping; NONE and any unlisted value give an empty string.
    /// </summary>
    public static string GetAuthTypeName(SsoProviderType type) {
      string name = "";
      if (type == SsoProviderType.OKTA) {
        name = "OKTA";
      } else if (type == SsoProviderType.ADFS) {
        name = "ADFS";
      } else if (type == SsoProviderType.AzureAD) {
        name = "AzureAD";
      } else if (type == SsoProviderType.OneLogin) {
        name = "OneLogin";
      } else if (type == SsoProviderType.PingFederate) {
        name = "PingFederate";
      }
      return name;
    }

    /// <summary>
    /// Copies each SSOProperties entry onto the node as an attribute, using CatalogName as the name
    /// and TableName as the value. Any parse error is rethrown as a CdcException with the original
    /// as inner exception.
    /// </summary>
    public static void LoadSsoProperties(IResultSource source, IDocumentNode node) {
      if (!StringUtil.IsNullOrEmpty(source.GetOptionString("SSOProperties"))) {
        try {
          var reader = new SettingsStringReader(source.GetOptionString("SSOProperties"));
          QualifiedObjectName entry;
          while ((entry = reader.ReadNext()) != null) {
            node.SetAttribute(entry.CatalogName, entry.TableName);
          }
        } catch (Exception ex) {
          throw new CdcException("", StringUtil.GetMessage(ex), ex);
        }
      }
    }

    /// <summary>
    /// Tries each key in settings first and then as a connection option, returning the first
    /// non-empty value; if none is set, it returns the plain user option.
    /// </summary>
    public static string GetUserName(IResultSource source, CaseInsensitiveSettings settings) {
      string[] keys = new string[] { "IdpSystemUserName", "SSOUser", "IdpUser" };
      foreach (string key in keys) {
        if (!StringUtil.IsNullOrEmpty(settings.Get(key))) {
          return settings.Get(key);
        }
        if (!StringUtil.IsNullOrEmpty(source.GetOptionString(key))) {
          return source.GetOptionString(key);
        }
      }
      return source.GetOptionString("user");
    }

    /// <summary>
    /// Same lookup order as GetUserName, falling back to the plain password option.
    /// </summary>
    public static string GetPassword(IResultSource source, CaseInsensitiveSettings settings) {
      string[] keys = new string[] { "IdpSystemPassword", "SSOPassword", "IdPPassword" };
      foreach (string key in keys) {
        if (!StringUtil.IsNullOrEmpty(settings.Get(key))) {
          return settings.Get(key);
        }
        if (!StringUtil.IsNullOrEmpty(source.GetOptionString(key))) {
          return source.GetOptionString(key);
        }
      }
      return source.GetOptionString("password");
    }

    /// <summary>
    /// OKTA also accepts embed-link keys before IdpUrl; other providers use only IdpUrl.
    /// SSOLoginUrl is the last resort in both cases.
    /// </summary>
    public static string GetLoginUrl(IResultSource source, CaseInsensitiveSettings settings, SsoProviderType type) {
      string[] keys;
      if (type == SsoProviderType.OKTA) {
        keys = new string[] { "OktaAppEmbedLink", "AppEmbedLink", "IdpUrl" };
      } else {
        keys = new string[] { "IdpUrl" };
      }
      foreach (string key in keys) {
        if (!StringUtil.IsNullOrEmpty(settings.Get(key))) {
          return settings.Get(key);
        }
        if (!StringUtil.IsNullOrEmpty(source.GetOptionString(key))) {
          return source.GetOptionString(key);
        }
      }
      return source.GetOptionString("SSOLoginUrl");
    }

    /// <summary>
    /// Delegates to a new parser each call, so no parser state carries between calls; it throws
    /// when the HTML holds no SAMLResponse value.
    /// </summary>
    public static string ExtractSamlFromHtml(string html) {
      string samlResponse = new SamlFormParser().ParseSamlFromHtml(html);
      return samlResponse;
    }

    /// <summary>
    /// The settings entry wins over the connection option, and an unset value becomes an empty
    /// string rather than null.
    /// </summary>
    public static string GetMfaPassCode(IResultSource source, CaseInsensitiveSettings settings) {
      string passCode = StringUtil.Coalesce(settings.Get("MFAPassCode"), StringUtil.Coalesce(source.GetOptionString("MFAPassCode"), ""));
      return passCode;
    }

    /// <summary>
    /// The option's parsed value, default true, is the default for the settings value. Neither set
    /// gives true; option false with no setting gives false.
    /// </summary>
    public static bool GetRememberDevice(IResultSource source, CaseInsensitiveSettings settings) {
      bool remember = StringUtil.ParseBool(settings.Get("MFARememberDevice"), StringUtil.ParseBool(source.GetOptionString("MFARememberDevice"), true));
      return remember;
    }

    /// <summary>
    /// Parses SSOProperties into a case-insensitive map keyed by SchemaName, skipping entries with
    /// no key or one that ContainsKey already finds. Values have all whitespace removed, so "a b"
    /// is stored as "ab" and a missing value as "".
    /// </summary>
    internal static CaseInsensitiveSettings GetSettings(IResultSource source) {
      try {
        string properties = source.GetOptionString("SSOProperties");
        CaseInsensitiveSettings settings = new CaseInsensitiveSettings();
        if (!StringUtil.IsNullOrEmpty(properties)) {
          var reader = new SettingsStringReader(properties);
          QualifiedObjectName entry;
          while ((entry = reader.ReadNext()) != null) {
            if (entry.SchemaName != null && !settings.ContainsKey(entry.SchemaName)) {
              string value = entry.TableName == null ? "" : entry.TableName;
              value = StringUtil.RegexReplace(value, "\\s+", "");
              settings.Put(entry.SchemaName, value);
            }
          }
        }
        return settings;
      } catch (Exception ex) {
        throw new CdcException("", StringUtil.GetMessage(ex), ex);
      }
    }
  }

  /// <summary>
  /// Parses HTML without validation and records the value attribute of an input element whose name
  /// attribute is SAMLResponse.
  /// </summary>
  internal sealed class SamlFormParser : IMarkupHandler {
    private string samlResponse = "";
    private readonly SamlDocument document = new SamlDocument();

    /// <summary>
    /// Resets and reconfigures the document before each parse and registers itself as the handler,
    /// so parse events reach this instance.
    /// </summary>
    public string ParseSamlFromHtml(string html) {
      document.Reset();
      document.SetValidate(false);
      document.SetKeepWhitespace(false);
      document.SetHandler(this);
      document.Parse(html);
      if (StringUtil.IsNullOrEmpty(samlResponse)) {
        throw new WrappedException("No SAML found in the HTML server response!");
      }
      return samlResponse;
    }

    /// <summary>
    /// Reads attributes from the document's current element, so it must be called while the parser
    /// is positioned on that element. A matching name attribute is found first, then the value
    /// attribute.
    /// </summary>
    public void ReadSamlInput(string ns, string element, string qualifiedName, bool isEmpty) {
      if (element.Equals("input")) {
        bool found = false;
        for (int index = 0; index < document.GetAttributeCount(); index++) {
          // Attribute names and the SAMLResponse marker are compared case-insensitively, while the
          // element name must be exactly lowercase input.
          if (StringUtil.EqualsIgnoreCase(document.GetAttributeName(index), "name") && StringUtil.EqualsIgnoreCase(document.GetAttributeValue(index), "SAMLResponse")) {
            found = true;
            break;
          }
        }
        if (found) {
          for (int index = 0; index < document.GetAttributeCount(); index++) {
            if (StringUtil.EqualsIgnoreCase(document.GetAttributeName(index), "value")) {
              samlResponse = document.GetAttributeValue(index);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// The remaining handler callbacks do nothing, so comments, text and other events are ignored.
    /// </summary>
    public void OnComment(string text) { }
    public void OnProcessingInstruction(string text) { }
    public void OnDocType(string text) { }
    public void OnAttributeValue(int index, string value) { }
    public void OnStartElement(string name, string[] attributes) { }
    public void OnEndElement(string name) { }
    public void OnCharacters(string text) { }
    public void OnEvdefen(string text) { }
    public void OnAttribute(string name, string value) { }
    public void OnElementStart(string ns, string element, string qualifiedName, bool isEmpty) { }
    public void OnEntity(string name, string value) { }
  }

  /// <summary>
  /// Lowercases keys on both Put and Get, so OktaApiToken and oktaapitoken reach the same entry; a
  /// null key throws when ToLower is called.
  /// </summary>
  internal class CaseInsensitiveSettings : SyncHashtable<string, string> {
    public override string Put(string key, string value) {
      string previous = base.Put(key.ToLower(), value);
      return previous;
    }
    /// <summary>
    /// Hides the base Get rather than overriding it, so a call made through a base-typed reference
    /// skips the lowercasing.
    /// </summary>
    public new string Get(string key) {
      string value = base.Get(key.ToLower());
      return value;
    }
  }
}
