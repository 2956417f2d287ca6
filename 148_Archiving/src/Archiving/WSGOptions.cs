/*
 * Holds the OAuth, JWT, logging, firewall and proxy options for one authorization run, and turns
 * English error messages into coded exceptions with optional Japanese text. FromSettings reads the
 * options from an IConnectionContext and FromConfig reads them from an IConfigSource; both create
 * a fresh OAuthSettings and push every value through its setters in a fixed order. The setters
 * normalize input as they store it: null strings become "" or "1.0", null collections become empty
 * ones, and sign-method and JWT algorithm names are mapped. ApplyCallbackSettings must run after
 * ExtraParams has been assigned, because it adds a "state" entry to that collection. Invalid
 * certificate store types are reported through OAuthResources.CreateAuthError, which tags the
 * error with the OAuth category and a numeric code.
 */
using System;

namespace Archiving {
  /// <summary>
  /// Getters and setters share one name and differ only by overload. Many string setters turn null
  /// into "", but AuthMode, AssertionName, OtherOptions, RefreshToken, LogFile, Verbosity, SslCert,
  /// RecordToFile and the firewall and proxy setters store null as given, so their getters can
  /// return null.
  /// </summary>
  internal class OAuthSettings {


    public string StateValue() {
      string value = this.stateValue;
      return (value);
    }
    public string AccessTokenUrl() {
      string value = this.accessTokenUrl;
      return (value);
    }



    public void AccessTokenUrl(string value) { if (value == null) { value = ""; } this.accessTokenUrl = value; }
    public string RequestTokenUrl() {
      string value = this.requestTokenUrl;
      return (value);
    }



    public void RequestTokenUrl(string value) { if (value == null) { value = ""; } this.requestTokenUrl = value; }
    public string AuthorizeUrl() {
      string value = this.authorizeUrl;
      return (value);
    }



    public void AuthorizeUrl(string value) { if (value == null) { value = ""; } this.authorizeUrl = value; }
    public string Verifier() {
      string value = this.verifier;
      return (value);
    }



    public void Verifier(string value) { if (value == null) { value = ""; } this.verifier = value; }

    /// <summary>
    /// Picks the query or form field name for the verifier. For example, after Version("2.0") this
    /// returns "code", and after Version(null) the version is "1.0", so it returns
    /// "oauth_verifier".
    /// </summary>
    public string VerifierParameterName() {
      string name;

      // A non-empty explicit name wins. The field starts as "" and nothing in this class assigns
      // it, so in practice the version decides.
      if (!this.verifierParameterName.Equals("")) {
        name = this.verifierParameterName;
      }
      else if (this.version.Equals("1.0")) {
        name = "oauth_verifier";
      }
      else {
        name = "code";
      }
      return name;
    }

    public string Version() {
      string value = this.version;
      return (value);
    }



    /// <summary>
    /// Null falls back to "1.0", not "", matching the field initializer. Any other string, ""
    /// included, makes VerifierParameterName choose "code".
    /// </summary>
    public void Version(string value) { if (value == null) { value = "1.0"; } this.version = value; }
    public void User(string value) { if (value == null) { value = ""; } this.user = value; }


    public string User() {
      string value = this.user;
      return value;
    }


    public void Password(string value) { if (value == null) { value = ""; } this.password = value; }


    public string Password() {
      string value = this.password;
      return value;
    }


    public void Scope(string value) { if (value == null) { value = ""; } this.scope = value; }


    public string Scope() {
      string value = this.scope;
      return value;
    }
    public string ClientId() {
      string value = this.clientId;
      return (value);
    }



    public void ClientId(string value) { if (value == null) { value = ""; } this.clientId = value; }
    public string ClientSecret() {
      string value = this.clientSecret;
      return (value);
    }



    public void ClientSecret(string value) { if (value == null) { value = ""; } this.clientSecret = value; }
    public string LaunchBrowserCommand() {
      string value = this.launchBrowserCommand;
      return (value);
    }



    public void LaunchBrowserCommand(string value) { if (value == null) { value = ""; } this.launchBrowserCommand = value; }
    public string CallbackUrl() {
      string value = this.callbackUrl;
      return (value);
    }



    public void CallbackUrl(string value) { if (value == null) { value = ""; } this.callbackUrl = value; }
    /// <summary>
    /// Settles callbackUrl and the "state" extra parameter. The values come from the config keys
    /// "callback_url" and "state", each passed through StringUtil2.No with "" as the second
    /// argument. The result goes into the ExtraParams instance that is current at the time of the
    /// call, so the factories call this only after ExtraParams has been assigned.
    /// </summary>
    public void ApplyCallbackSettings(IConfigSource config) {


      string requestedCallbackUrl = StringUtil2.No(config.pi("callback_url"), "");
      string state = StringUtil2.No(config.pi("state"), "");
      if (StringUtil2.ContainsItem(config.pi("EvdeFenApp"), "CloudHub") && !StringUtil2.ContainsItem(requestedCallbackUrl, "https://oauth.vendor.example/oauth/")) {
        if (!StringUtil2.IsBlank(requestedCallbackUrl)) {
          // In this branch the requested callback URL, not the config "state" value, is passed to
          // extraParams.V under "state", and the config "state" value is ignored. A blank request
          // adds nothing.
          this.extraParams.V("state", requestedCallbackUrl);
        }
        // The field is assigned directly. The literal is never null, so skipping the setter's null
        // check loses nothing.
        this.callbackUrl = "https://oauth.vendor.example/oauth/";
      }
      else {
        // In the normal branch the requested URL is stored as given through the setter, and a
        // non-blank config "state" goes to extraParams under the "state" key.
        this.CallbackUrl(requestedCallbackUrl);
        if (!StringUtil2.IsBlank(state)) {
          this.extraParams.V("state", state);
        }
      }

    }


    public string Token() {
      string value = this.token;
      return (value);
    }



    public void Token(string value) { if (value == null) { value = ""; } this.token = value; }
    public string TokenSecret() {
      string value = this.tokenSecret;
      return (value);
    }



    public void TokenSecret(string value) { if (value == null) { value = ""; } this.tokenSecret = value; }
    public int SignMethodCode() { int value = this.signMethodCode; return value; }
    /// <summary>
    /// Maps a signature method name to signMethodCode: HMAC-SHA1 gives 0, RSA-SHA1 gives 1,
    /// PLAINTEXT gives 2 and HMAC-SHA256 gives 3. Null, blank and unrecognized names leave the
    /// previous code unchanged and raise no error. With the initial code 0, a missing sign_method
    /// therefore behaves like HMAC-SHA1.
    /// </summary>
    public void SignMethod(string value) {

      if (value == null) { value = ""; }
      if (!StringUtil2.IsBlank(value)) {

        // Upper-casing makes matching case-insensitive, so "hmac-sha256" becomes "HMAC-SHA256" and
        // yields code 3.
        value = value.ToUpper();
        if (value.Equals("HMAC-SHA1")) {

          this.signMethodCode = 0;
        }
        else if (value.Equals("HMAC-SHA256")) {

          this.signMethodCode = 3;

        }
        else if (value.Equals("RSA-SHA1")) {

          this.signMethodCode = 1;
        }
        else if (value.Equals("PLAINTEXT")) {

          this.signMethodCode = 2;
        }
      }


    }

    public bool SkipSignature() { bool value = this.skipSignature; return value; }
    public void SkipSignature(bool value) { this.skipSignature = value; }
    public string AuthMode() {
      string value = this.authMode;
      return (value);
    }



    /// <summary>
    /// Unlike most setters here, null is kept as null.
    /// </summary>
    public void AuthMode(string value) { this.authMode = value; }
    /// <summary>
    /// retryCount starts at 1, and neither factory changes it.
    /// </summary>
    public int RetryCount() { int value = this.retryCount; return value; }
    public string GrantType() {
      string value = this.grantType;
      return (value);
    }



    public void GrantType(string value) { if (value == null) { value = ""; } this.grantType = value; }
    public string PostData() {
      string value = this.postData;
      return (value);
    }



    public void PostData(string value) { if (value == null) { value = ""; } this.postData = value; }
    public void PostDataFormat(string value) { if (value == null) { value = ""; } this.postDataFormat = value; }
    public void PostDataEncoding(string value) { if (value == null) { value = ""; } this.postDataEncoding = value; }
    /// <summary>
    /// Returns the live collection, not a copy, so entries added by callers or by
    /// ApplyCallbackSettings show up for every later reader.
    /// </summary>
    public ConnectionSettings ExtraParams() {
      ConnectionSettings settings = this.extraParams;
      return (settings);
    }



    /// <summary>
    /// Replacing the instance drops any entries that were added to the previous collection, which
    /// is why ApplyCallbackSettings must come after this call.
    /// </summary>
    public void ExtraParams(ConnectionSettings settings) { if (settings == null) { settings = new ConnectionSettings(); } this.extraParams = settings; }
    /// <summary>
    /// paramsBackup starts as an empty collection, and neither factory fills it.
    /// </summary>
    public ConnectionSettings ParamsBackup() {
      ConnectionSettings settings = this.paramsBackup;
      return (settings);
    }
    public ConnectionSettings PostDataParams() {
      ConnectionSettings settings = this.postDataParams;
      return (settings);
    }



    public void PostDataParams(ConnectionSettings settings) { if (settings == null) { settings = new ConnectionSettings(); } this.postDataParams = settings; }
    /// <summary>
    /// Null is stored as given. FromConfig calls this only with a non-blank value, so otherwise the
    /// default "assertion" stays.
    /// </summary>
    public void AssertionName(string value) { this.assertionName = value; }
    public string AssertionName() {
      string value = this.assertionName;
      return (value);
    }
    /// <summary>
    /// isInitialized starts false, and the factories do not change it.
    /// </summary>
    public bool IsInitialized() { bool value = this.isInitialized; return value; }
    public void IncludeCallbackUrl(bool value) { this.includeCallbackUrl = value; }
    public bool IncludeCallbackUrl() { bool value = this.includeCallbackUrl; return value; }
    public ConnectionSettings UrlParams() {
      ConnectionSettings settings = this.urlParams;
      return (settings);
    }



    public void UrlParams(ConnectionSettings settings) { if (settings == null) { settings = new ConnectionSettings(); } this.urlParams = settings; }
    public bool UseJwt() { bool value = this.useJwt; return value; }
    public void UseJwt(bool value) { this.useJwt = value; }
    public string JwtIssuer() {
      string value = this.jwtIssuer;
      return (value);
    }



    public void JwtIssuer(string value) { if (value == null) { value = ""; } this.jwtIssuer = value; }
    public string JwtSubject() {
      string value = this.jwtSubject;
      return (value);
    }



    public void JwtSubject(string value) { if (value == null) { value = ""; } this.jwtSubject = value; }
    public ConnectionSettings JwtExtraClaims() {
      ConnectionSettings settings = this.jwtExtraClaims;
      return (settings);
    }



    public void JwtExtraClaims(ConnectionSettings settings) { if (settings == null) { settings = new ConnectionSettings(); } this.jwtExtraClaims = settings; }
    public ConnectionSettings JwtExtraHeaders() {
      ConnectionSettings settings = this.jwtExtraHeaders;
      return (settings);
    }



    public void JwtExtraHeaders(ConnectionSettings settings) { if (settings == null) { settings = new ConnectionSettings(); } this.jwtExtraHeaders = settings; }
    public bool UseJwtCertStore() { bool value = this.useJwtCertStore; return value; }
    public void UseJwtCertStore(bool value) { this.useJwtCertStore = value; }
    public string JwtAudience() {
      string value = this.jwtAudience;
      return (value);
    }



    public void JwtAudience(string value) { if (value == null) { value = ""; } this.jwtAudience = value; }
    public string JwtScope() {
      string value = this.jwtScope;
      return (value);
    }



    public void JwtScope(string value) { if (value == null) { value = ""; } this.jwtScope = value; }
    public string JwtSignatureAlgorithm() {
      string value = this.jwtSignatureAlgorithm;
      return (value);
    }



    /// <summary>
    /// Upper-cases the name, then translates "RSA-SHA256" into "RS256". Every other value is kept
    /// upper-cased, so "rs512" becomes "RS512". Null becomes "".
    /// </summary>
    public void JwtSignatureAlgorithm(string value) {

      if (value == null) { value = ""; }
      value = value.ToUpper();
      if (value.Equals("RSA-SHA256")) {
        this.jwtSignatureAlgorithm = "RS256";
      }
      else {
        this.jwtSignatureAlgorithm = value;
      }

    }


    public string JwtSignatureKey() {
      string value = this.jwtSignatureKey;
      return (value);
    }



    public void JwtSignatureKey(string value) { if (value == null) { value = ""; } this.jwtSignatureKey = value; }
    /// <summary>
    /// Both factories default this to 3600 when reading "jwt_validity_time", which matches the
    /// field initializer.
    /// </summary>
    public int JwtValidityTime() { int value = this.jwtValidityTime; return value; }
    public void JwtValidityTime(int value) { this.jwtValidityTime = value; }
    public long MaxTokenAge() { long value = this.maxTokenAge; return value; }
    public string JwtCertStore() {
      string value = this.jwtCertStore;
      return (value);
    }



    public void JwtCertStore(string value) { if (value == null) { value = ""; } this.jwtCertStore = value; }
    /// <summary>
    /// The numeric store type code. FromConfig can set it directly, and JwtCertStoreType sets it
    /// after validation.
    /// </summary>
    public int JwtCertStoreTypeCode() { int value = this.jwtCertStoreTypeCode; return value; }
    public void JwtCertStoreTypeCode(int value) { this.jwtCertStoreTypeCode = value; }
    /// <summary>
    /// Converts a store type name into jwtCertStoreTypeCode using the result of StringUtil2.BY. A
    /// null value leaves the code unchanged, -1 throws an auth error, and any other result is
    /// stored.
    /// </summary>
    public void JwtCertStoreType(string value) {

      // BY is called before the null check, so it also receives null values. Its result is used
      // only when value is non-null.
      int typeCode = StringUtil2.BY(value);
      if (value == null) {
      }
      else if (typeCode == -1) {

        // The rejected text is formatted into the {0} placeholder of the message. Because
        // FromSettings calls this directly, a bad "jwt_cert_store_type" aborts that factory.
        throw OAuthResources.CreateAuthError("The OAuthJWTCertType value '{0}' is invalid.", value);
      }
      else { this.JwtCertStoreTypeCode(typeCode); }
    }
    public string JwtCertStorePassword() {
      string value = this.jwtCertStorePassword;
      return (value);
    }



    public void JwtCertStorePassword(string value) { if (value == null) { value = ""; } this.jwtCertStorePassword = value; }
    public string JwtCertSubject() {
      string value = this.jwtCertSubject;
      return (value);
    }



    public void JwtCertSubject(string value) { if (value == null) { value = ""; } this.jwtCertSubject = value; }
    /// <summary>
    /// Fixed messages. The class has no setter for them, so they keep their initial text.
    /// </summary>
    public string SuccessMessage() {
      string value = this.successMessage;
      return (value);
    }
    public string FailureMessage() {
      string value = this.failureMessage;
      return (value);
    }
    public string OtherOptions() {
      string value = this.otherOptions;
      return (value);
    }



    public void OtherOptions(string value) { this.otherOptions = value; }
    public string RefreshToken() {
      string value = this.refreshToken;
      return (value);
    }



    public void RefreshToken(string value) { this.refreshToken = value; }
    /// <summary>
    /// Starts at -1. Neither factory reads a log level, so it stays -1 unless LogLevel(int) is
    /// called.
    /// </summary>
    public int LogLevel() { int value = this.logLevel; return value; }
    public void LogLevel(int value) { this.logLevel = value; }
    public string LogFile() {
      string value = this.logFile;
      return (value);
    }



    public void LogFile(string value) { this.logFile = value; }
    public string Verbosity() {
      string value = this.verbosity;
      return (value);
    }



    public void Verbosity(string value) { this.verbosity = value; }
    public bool HideRequestFromLogFile() { bool value = this.hideRequestFromLogFile; return value; }
    public void HideRequestFromLogFile(bool value) { this.hideRequestFromLogFile = value; }
    /// <summary>
    /// Both factories default this to 120 when reading "webservertimeout", which matches the field
    /// initializer.
    /// </summary>
    public int WebServerTimeout() { int value = this.webServerTimeout; return value; }
    public void WebServerTimeout(int value) { this.webServerTimeout = value; }
    public string SslCert() {
      string value = this.sslCert;
      return (value);
    }



    public void SslCert(string value) { this.sslCert = value; }
    public string FirewallServer() {
      string value = this.firewallServer;
      return (value);
    }



    public void FirewallServer(string value) { this.firewallServer = value; }
    public string FirewallType() {
      string value = this.firewallType;
      return (value);
    }



    public void FirewallType(string value) { this.firewallType = value; }
    public string FirewallUser() {
      string value = this.firewallUser;
      return (value);
    }



    public void FirewallUser(string value) { this.firewallUser = value; }
    public string FirewallPassword() {
      string value = this.firewallPassword;
      return (value);
    }



    public void FirewallPassword(string value) { this.firewallPassword = value; }
    public string FirewallPort() {
      string value = this.firewallPort;
      return (value);
    }



    public void FirewallPort(string value) { this.firewallPort = value; }
    public string ProxyAuto() {
      string value = this.proxyAuto;
      return (value);
    }



    public void ProxyAuto(string value) { this.proxyAuto = value; }
    public string ProxyConfigUrl() {
      string value = this.proxyConfigUrl;
      return (value);
    }



    public void ProxyConfigUrl(string value) { this.proxyConfigUrl = value; }
    public string ProxySslType() {
      string value = this.proxySslType;
      return (value);
    }



    public void ProxySslType(string value) { this.proxySslType = value; }
    public string ProxyServer() {
      string value = this.proxyServer;
      return (value);
    }



    public void ProxyServer(string value) { this.proxyServer = value; }
    public string ProxyUser() {
      string value = this.proxyUser;
      return (value);
    }



    public void ProxyUser(string value) { this.proxyUser = value; }
    public string ProxyPassword() {
      string value = this.proxyPassword;
      return (value);
    }



    public void ProxyPassword(string value) { this.proxyPassword = value; }
    public string ProxyPort() {
      string value = this.proxyPort;
      return (value);
    }



    public void ProxyPort(string value) { this.proxyPort = value; }
    public string RecordToFile() {
      string value = this.recordToFile;
      return (value);
    }



    public void RecordToFile(string value) { this.recordToFile = value; }

    /// <summary>
    /// Stores the handler reference as given, null included.
    /// </summary>
    public void CallbackHandler(ResponseSettings handler) {
      this.callbackHandler = handler;
    }
    public ResponseSettings CallbackHandler() {
      ResponseSettings handler = this.callbackHandler;
      return (handler);
    }
    public bool IsEnabled() { bool value = this.isEnabled; return value; }
    /// <summary>
    /// Builds settings from an IConnectionContext. Most values are read with context.oC, and the
    /// prefixed parameter collections and callback handling use context.YS(). Unlike FromConfig, it
    /// does not read the assertion name, JWT extra headers or JWT extra claims, so those keep their
    /// defaults. It also records the context through SettingsSource.
    /// </summary>
    public static OAuthSettings FromSettings(IConnectionContext context) {


      OAuthSettings settings = new OAuthSettings();
      settings.AccessTokenUrl(context.oC("access_token_url"));
      settings.Verifier(context.oC("verifier"));
      settings.Version(context.oC("version"));
      settings.User(context.oC("user"));
      settings.Password(context.oC("password"));
      settings.Scope(context.oC("scope"));
      settings.ClientId(context.oC("client_id"));
      settings.ClientSecret(context.oC("client_secret"));
      settings.LaunchBrowserCommand(context.oC("launch_browser_cmd"));
      // True is passed as the second argument here, matching the true initializer of
      // includeCallbackUrl. The other boolean options pass false.
      settings.IncludeCallbackUrl(StringUtil2.ParseBool(context.oC("include_callback_url"), true));
      settings.Token(context.oC("token"));
      settings.TokenSecret(context.oC("token_secret"));
      settings.SignMethod(context.oC("sign_method"));
      settings.GrantType(context.oC("grant_type"));
      settings.PostData(context.oC("post_data"));
      // The three parameter collections are selected by the patterns "param:*", "postdataparam:*"
      // and "urlparam:*". Each goes through a setter that substitutes an empty collection for
      // null.
      settings.ExtraParams(StringUtil2.lP(context.YS(), "param:*"));
      settings.PostDataParams(StringUtil2.lP(context.YS(), "postdataparam:*"));
      settings.UrlParams(StringUtil2.lP(context.YS(), "urlparam:*"));
      // Must follow ExtraParams so that the "state" entry lands in the collection that stays
      // assigned.
      settings.ApplyCallbackSettings(context.YS());
      settings.AuthorizeUrl(context.oC("authorize_url"));
      settings.RequestTokenUrl(context.oC("request_token_url"));
      settings.OtherOptions(context.oC("other_options"));
      settings.RefreshToken(context.oC("refresh_token"));
      settings.LogFile(context.oC("logfile"));
      settings.Verbosity(context.oC("verbosity"));
      settings.HideRequestFromLogFile(StringUtil2.ParseBool(context.oC("hiderequestfromlogfile"), false));
      settings.UseJwt(StringUtil2.ParseBool(context.oC("oauth_use_jwt"), false));
      settings.JwtIssuer(context.oC("jwt_issuer"));
      settings.JwtSubject(context.oC("jwt_subject"));
      settings.JwtAudience(context.oC("jwt_audience"));
      settings.JwtScope(context.oC("jwt_scope"));
      settings.JwtSignatureAlgorithm(context.oC("jwt_signature_algorithm"));
      settings.JwtSignatureKey(context.oC("jwt_signature_key"));
      // Goes straight through the validating setter, so an invalid type throws here. FromConfig
      // sometimes skips this validation.
      settings.JwtCertStoreType(context.oC("jwt_cert_store_type"));
      settings.JwtCertStore(context.oC("jwt_cert_store"));
      settings.UseJwtCertStore(StringUtil2.ParseBool(context.oC("oauth_use_jwt_cert_store"), false));
      settings.JwtCertStorePassword(context.oC("jwt_cert_store_password"));
      settings.JwtCertSubject(context.oC("jwt_cert_subject"));
      settings.JwtValidityTime(StringUtil2.Nc(context.oC("jwt_validity_time"), 3600));
      settings.WebServerTimeout(StringUtil2.Nc(context.oC("webservertimeout"), 120));
      // Read from "is_external". The "iscdataapp" key near the end fills IsEvdeFenApp, which is
      // separate from the "EvdeFenApp" key checked by ApplyCallbackSettings.
      settings.IsExternal(StringUtil2.ParseBool(context.oC("is_external"), false));
      settings.SslCert(context.oC("SSLCert"));
      settings.FirewallServer(context.oC("firewall_server"));
      settings.FirewallType(context.oC("firewall_type"));
      settings.FirewallUser(context.oC("firewall_user"));
      settings.FirewallPassword(context.oC("firewall_password"));
      settings.FirewallPort(context.oC("firewall_port"));
      settings.ProxyAuto(context.oC("proxy_auto"));
      settings.ProxyConfigUrl(context.oC(""));
      settings.ProxySslType(context.oC("proxy_ssltype"));
      settings.ProxyServer(context.oC("proxy_server"));
      settings.ProxyUser(context.oC("proxy_user"));
      settings.ProxyPassword(context.oC("proxy_password"));
      settings.ProxyPort(context.oC("proxy_port"));
      settings.RecordToFile(context.oC("recordtofile"));
      settings.IsEvdeFenApp(StringUtil2.ParseBool(context.oC("iscdataapp"), false));
      // Only this factory records its source. Settings from FromConfig keep a null SettingsSource.
      settings.SettingsSource(context);
      return settings;
    }




    /// <summary>
    /// Builds settings from an IConfigSource with config.pi. It reads the same keys as FromSettings
    /// and, in the same order, ExtraParams comes before ApplyCallbackSettings. It also fills the
    /// assertion name and the indexed JWT header and claim lists, and handles the certificate store
    /// type with a branch of its own.
    /// </summary>
    public static OAuthSettings FromConfig(IConfigSource config) {


      OAuthSettings settings = new OAuthSettings();
      settings.AccessTokenUrl(config.pi("access_token_url"));
      settings.Verifier(config.pi("verifier"));
      settings.Version(config.pi("version"));
      settings.User(config.pi("user"));
      settings.Password(config.pi("password"));
      settings.Scope(config.pi("scope"));
      settings.ClientId(config.pi("client_id"));
      settings.ClientSecret(config.pi("client_secret"));
      settings.LaunchBrowserCommand(config.pi("launch_browser_cmd"));
      settings.IncludeCallbackUrl(StringUtil2.ParseBool(config.pi("include_callback_url"), true));
      settings.Token(config.pi("token"));
      settings.TokenSecret(config.pi("token_secret"));
      settings.SignMethod(config.pi("sign_method"));
      settings.GrantType(config.pi("grant_type"));
      settings.PostData(config.pi("post_data"));
      settings.ExtraParams(StringUtil2.lP(config, "param:*"));
      settings.PostDataParams(StringUtil2.lP(config, "postdataparam:*"));
      settings.UrlParams(StringUtil2.lP(config, "urlparam:*"));
      settings.ApplyCallbackSettings(config);
      settings.AuthorizeUrl(config.pi("authorize_url"));
      settings.RequestTokenUrl(config.pi("request_token_url"));
      settings.OtherOptions(config.pi("other_options"));
      settings.RefreshToken(config.pi("refresh_token"));
      settings.LogFile(config.pi("logfile"));
      settings.Verbosity(config.pi("verbosity"));
      settings.HideRequestFromLogFile(StringUtil2.ParseBool(config.pi("hiderequestfromlogfile"), false));
      settings.UseJwt(StringUtil2.ParseBool(config.pi("oauth_use_jwt"), false));
      settings.JwtIssuer(config.pi("jwt_issuer"));
      settings.JwtSubject(config.pi("jwt_subject"));
      settings.JwtAudience(config.pi("jwt_audience"));
      settings.JwtScope(config.pi("jwt_scope"));
      settings.JwtSignatureAlgorithm(config.pi("jwt_signature_algorithm"));
      settings.JwtSignatureKey(config.pi("jwt_signature_key"));



      // A blank or missing "jwt_assertion_name" keeps the default "assertion" instead of clearing
      // it.
      if (!StringUtil2.IsBlank(config.pi("jwt_assertion_name"))) {
        settings.AssertionName(config.pi("jwt_assertion_name"));
      }

      // Headers are paired by index. Each name comes from "jwt_extraHeaderParams" and the value
      // from "jwt_extraHeaderParamsValue" at the same position. The loop count comes from the
      // names key alone, through config.pg.
      ConnectionSettings headers = new ConnectionSettings();


      for (int i = 0; i < config.pg("jwt_extraHeaderParams"); i++) {
        string name = config.ST("jwt_extraHeaderParams", i);
        string value = config.ST("jwt_extraHeaderParamsValue", i);
        headers.V(name, value);
      }


      // A fresh collection is always passed, so any earlier headers are replaced rather than
      // merged.
      settings.JwtExtraHeaders(headers);

      ConnectionSettings claims = new ConnectionSettings();
      // Claims follow the same index pairing as the headers, using "jwt_extraClaimParams" and
      // "jwt_extraClaimParamsValue".
      for (int i = 0; i < config.pg("jwt_extraClaimParams"); i++) {

        string name = config.ST("jwt_extraClaimParams", i);
        string value = config.ST("jwt_extraClaimParamsValue", i);
        claims.V(name, value);
      }

      settings.JwtExtraClaims(claims);
      // A missing store type becomes "0" through StringUtil2.No, which gives the same result as
      // the initial code 0.
      string storeType = StringUtil2.No(config.pi("jwt_cert_store_type"), "0");
      // Depending on StringUtil2.TF, the value either goes through Nc into the numeric code
      // without the -1 check, or goes through JwtCertStoreType, which can throw for an unknown
      // name.
      if (!StringUtil2.TF(storeType)) {
        settings.JwtCertStoreTypeCode(StringUtil2.Nc(storeType, 0));
      }
      else {
        settings.JwtCertStoreType(storeType);
      }

      settings.JwtCertStore(config.pi("jwt_cert_store"));
      settings.UseJwtCertStore(StringUtil2.ParseBool(config.pi("oauth_use_jwt_cert_store"), false));
      settings.JwtCertStorePassword(config.pi("jwt_cert_store_password"));
      settings.JwtCertSubject(config.pi("jwt_cert_subject"));
      settings.JwtValidityTime(StringUtil2.Nc(config.pi("jwt_validity_time"), 3600));
      settings.WebServerTimeout(StringUtil2.Nc(config.pi("webservertimeout"), 120));
      settings.IsExternal(StringUtil2.ParseBool(config.pi("is_external"), false));
      settings.SslCert(config.pi("SSLCert"));
      settings.FirewallServer(config.pi("firewall_server"));
      settings.FirewallType(config.pi("firewall_type"));
      settings.FirewallUser(config.pi("firewall_user"));
      settings.FirewallPassword(config.pi("firewall_password"));
      settings.FirewallPort(config.pi("firewall_port"));
      settings.ProxyAuto(config.pi("proxy_auto"));
      settings.ProxyConfigUrl(config.pi(""));
      settings.ProxySslType(config.pi("proxy_ssltype"));
      settings.ProxyServer(config.pi("proxy_server"));
      settings.ProxyUser(config.pi("proxy_user"));
      settings.ProxyPassword(config.pi("proxy_password"));
      settings.ProxyPort(config.pi("proxy_port"));
      settings.RecordToFile(config.pi("recordtofile"));
      settings.IsEvdeFenApp(StringUtil2.ParseBool(config.pi("iscdataapp"), false));
      return settings;

    }

    public string ServerName() {
      string value = this.serverName;
      return (value);
    }
    public string Realm() {
      string value = this.realm;
      return (value);
    }
    public string Nonce() {
      string value = this.nonce;
      return (value);
    }
    public string Timestamp() {
      string value = this.timestamp;
      return (value);
    }

    /// <summary>
    /// Null unless FromSettings or the setter assigned it.
    /// </summary>
    public IConnectionContext SettingsSource() {
      IConnectionContext source = this.settingsSource;
      return (source);
    }

    public void SettingsSource(IConnectionContext source) {
      this.settingsSource = source;
    }
    /// <summary>
    /// isReady starts true, and no setter in this class changes it.
    /// </summary>
    public bool IsReady() {
      bool value = this.isReady;
      return (value);
    }
    public OAuthRequest RequestState() {
      OAuthRequest request = this.requestState;
      return (request);
    }
    /// <summary>
    /// Both factories fill this from the "iscdataapp" key.
    /// </summary>
    public bool IsEvdeFenApp() { bool value = this.isEvdeFenApp; return value; }
    public void IsEvdeFenApp(bool value) { this.isEvdeFenApp = value; }

    /// <summary>
    /// CallbackResponse, CustomHeader and SignatureBase store "" for null, so their getters never
    /// return null.
    /// </summary>
    public void CallbackResponse(string value) { if (value == null) { value = ""; } this.callbackResponse = value; }
    public string CallbackResponse() {
      string value = this.callbackResponse;
      return (value);
    }



    public void CustomHeader(string value) { if (value == null) { value = ""; } this.customHeader = value; }
    public string CustomHeader() {
      string value = this.customHeader;
      return (value);
    }



    public void SignatureBase(string value) { if (value == null) { value = ""; } this.signatureBase = value; }
    public string SignatureBase() {
      string value = this.signatureBase;
      return (value);
    }



    public void IsExternal(bool value) { this.isExternal = value; }
    public bool IsExternal() { bool value = this.isExternal; return value; }




    /// <summary>
    /// These reference and string fields have no initializer, so they start as null. Callers of the
    /// matching getters must allow for null.
    /// </summary>
    private IConnectionContext settingsSource;
    private string serverName;
    private string realm;
    private string nonce;
    private string timestamp;
    private ResponseSettings callbackHandler;
    private OAuthRequest requestState;
    /// <summary>
    /// Non-null defaults here keep the getters from returning null, so calls such as Equals on
    /// verifierParameterName and version need no null check.
    /// </summary>
    private string accessTokenUrl = "";
    private string requestTokenUrl = "";
    private string authorizeUrl = "";
    private string verifier = "";
    private string verifierParameterName = "";
    private string version = "1.0";
    private string user = "";
    private string password = "";
    private string scope = "";
    private string clientId = "";
    private string clientSecret = "";
    private string callbackUrl = "";
    private string token = "";
    private string tokenSecret = "";
    private bool useJwt = false;
    private bool useJwtCertStore = false;
    private bool isReady = true;
    private bool isEvdeFenApp = false;
    private string jwtIssuer = "";
    private string jwtSubject = "";
    private string jwtAudience = "";
    private string jwtScope = "";
    private int jwtCertStoreTypeCode = 0;


    private string jwtCertStore = "";
    private string jwtCertStorePassword = "";
    private string jwtCertSubject = "";
    private string jwtSignatureKey = "";
    private string jwtSignatureAlgorithm = "";
    private int jwtValidityTime = 3600;
    private long maxTokenAge = 0;
    /// <summary>
    /// Code 0 is the same value SignMethod assigns for HMAC-SHA1.
    /// </summary>
    private int signMethodCode = 0;
    private string authMode = "";
    private int retryCount = 1;
    private bool skipSignature = false;
    private string grantType = "";
    private string postData = "";
    /// <summary>
    /// Every collection starts non-empty-safe as a fresh instance, and the setters keep it
    /// non-null, so callers can use the getters without null checks.
    /// </summary>
    private ConnectionSettings extraParams = new ConnectionSettings();
    private ConnectionSettings paramsBackup = new ConnectionSettings();
    private ConnectionSettings postDataParams = new ConnectionSettings();
    private ConnectionSettings jwtExtraClaims = new ConnectionSettings();
    private ConnectionSettings jwtExtraHeaders = new ConnectionSettings();
    private ConnectionSettings urlParams = new ConnectionSettings();
    private string successMessage = "OAuth Authorization Successful!";
    private string failureMessage = "OAuth Authorization Failed!";
    private string otherOptions = "";
    private string refreshToken = "";
    private string logFile = "";
    private string verbosity = "";
    /// <summary>
    /// -1 is the initial level, and the factories leave it untouched.
    /// </summary>
    private int logLevel = -1;
    private string launchBrowserCommand = "";
    private bool hideRequestFromLogFile = false;
    private string stateValue = "";
    private string postDataFormat = "";
    private string postDataEncoding = "";
    private int webServerTimeout = 120;
    private bool isEnabled = true;
    private bool isExternal = false;
    private string sslCert = "";
    private string firewallServer = "";
    private string firewallType = "";
    private string firewallUser = "";
    private string firewallPassword = "";
    private string firewallPort = "";
    private string proxyAuto = "";
    private string proxyConfigUrl = "";
    private string proxySslType = "";
    private string proxyServer = "";
    private string proxyUser = "";
    private string proxyPassword = "";
    private string proxyPort = "";
    private string recordToFile = "";
    private bool isInitialized = false;
    /// <summary>
    /// Matches the default that both factories pass when parsing "include_callback_url".
    /// </summary>
    private bool includeCallbackUrl = true;
    /// <summary>
    /// The default name used when "jwt_assertion_name" is blank.
    /// </summary>
    private string assertionName = "assertion";
    private string callbackResponse = "";
    private string customHeader = "";
    private string signatureBase = "";



  }
  /// <summary>
  /// Message resources for the OAuth code. The static factories shadow the base class versions with
  /// new, so only calls made through OAuthResources get the OAuth category and codes.
  /// </summary>
  internal class OAuthResources : ErrorMessageBase {

    /// <summary>
    /// Fills the translation table once per instance. Each e call pairs an English message with its
    /// Japanese text, and the English text is the key that Translate later looks up.
    /// </summary>
    protected internal OAuthResources() : base() {


      translations = new KeyedStore<string, string>();
      translations.e("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
      translations.e("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
      translations.e("Unknown signature method.", "不明な署名方法。");
      translations.e("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
      translations.e("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
      translations.e("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
      translations.e("No access token URL specified.", "アクセストークンURLは指定されていません。");
      translations.e("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
      translations.e("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。");
      translations.e("Invalid authorization grant type.", "無効な承認許可タイプ。");
      translations.e("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
      translations.e("No request token URL specified.", "リクエストトークンURLは指定されていません。");
      translations.e("No authorization URL specified.", "承認URLは指定されていません。");
      translations.e("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。");
      translations.e("Invalid URL.", "無効なURL。");
      translations.e("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。");
      translations.e("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
      translations.e("The OAuthJWTIssuer property must be specified.", "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。");
      translations.e("The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.", "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。");
      translations.e("Invalid URL.", "無効なURL。");
      translations.e("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
      translations.e("Unable to set the oauth signature.", "OAuth署名を設定できません。");
      translations.e("No AuthorizationCode specified.", "No AuthorizationCode specified.");
      translations.e("Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", "The DISPLAY environment is need for OAuth process.");
      translations.e("Invalid URL. URL: {0}", "Invalid URL. URL: {0}");



    }

    /// <summary>
    /// Stays null until the constructor assigns it, so Translate relies on construction having
    /// finished.
    /// </summary>
    private KeyedStore<string, string> translations = null;
    /// <summary>
    /// Returns the message unchanged unless language equals HttpConstants.t. In that case, a
    /// non-blank result from translations.e(message) replaces it, so messages without a translation
    /// pass through in English. language must not be null, because Equals is called on it.
    /// </summary>
    public string Translate(string language, string message) {


      string result = message;
      if (language.Equals(HttpConstants.t)) {
        string translated = this.translations.e(message);
        if (!StringUtil2.IsBlank(translated)) {
          result = translated;
        }


      }
      return result;
    }


    /// <summary>
    /// No code is set here. CreateProtocolError, CreateTimeoutError and CreateAuthError differ only
    /// in the number passed to SetCode.
    /// </summary>
    public static new LogException CreateError(string message, params object[] args) {
      return ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage(message, args).Build());
    }
    /// <summary>
    /// Like CreateError, but it hands the original exception to ExceptionFactory.ConvertException
    /// together with the built message.
    /// </summary>
    public static new LogException WrapError(System.Exception ex, string message, params object[] args) {
      return ExceptionFactory.ConvertException(ex, OAuthResources.BuildMessage(message, args).Build());
    }
    public static new LogException CreateProtocolError(string message, params object[] args) {
      return ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage(message, args).SetCode(196610).Build());
    }
    public static new LogException CreateTimeoutError(string message, params object[] args) {
      return ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage(message, args).SetCode(196611).Build());
    }
    public static new LogException CreateAuthError(string message, params object[] args) {
      return ExceptionFactory.CreateDefaultError(OAuthResources.BuildMessage(message, args).SetCode(196614).Build());
    }
    /// <summary>
    /// Shared by every factory above. It binds the message and its format arguments to Instance and
    /// sets the OAuth category before each caller adds its optional code and builds.
    /// </summary>
    public static new ErrorReport.ErrorReportBuilder BuildMessage(string message, params object[] args) {
      return (new ErrorReport.ErrorReportBuilder().SetResourceMessage(OAuthResources.Instance, message, args)).SetCategory(ErrorCode.OAuth);
    }
    /// <summary>
    /// Assigned by the static constructor, which the runtime runs before any static member of this
    /// class is first used. BuildMessage therefore never sees it as null.
    /// </summary>
    public static OAuthResources Instance = null;
    static OAuthResources() {
      Instance = new OAuthResources();
    }
  }
}
