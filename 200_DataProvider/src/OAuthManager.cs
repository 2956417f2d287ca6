/*
 * Runs OAuth 2.0 authorization on top of an HTTP transport base class. It builds authorization
 * URLs, opens a browser and waits for a local redirect, and posts token requests whose JSON
 * replies fill the shared parameters list and the token fields. GetAuthorization chooses a flow
 * from clientProfile and grantType and handles the code, implicit, password, client-credentials,
 * admin-consent, web, device and JWT cases; any stored refresh token short-circuits this to a
 * refresh. ObtainAccessToken wraps that call in a lock and a token cache kept in memory and,
 * optionally, in a file. The embedded web server reports each browser redirect to HandleRequest,
 * which ends the wait loops, and most settings are read and written through the string-keyed cJ
 * dispatcher.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
  /// <summary>
  /// Calls inherited members such as pw, pq and fS before each token, discovery or token-info
  /// request. Events go to the owner only when the owner implements IOAuthListener.
  /// </summary>
  internal class OAuthManager : DnsHttpTransportBase
  {
    /// <summary>
    /// Empty until a token is obtained. Most Authorize* methods do nothing when this is already
    /// set. It is filled from token replies, from an implicit-flow redirect, or by SetToken.
    /// </summary>
    private string accessToken;
    /// <summary>
    /// Holds the code taken from the redirect. In the device profile it holds the device_code from
    /// RequestDeviceCode, which PollDeviceToken then sends as 'code'.
    /// </summary>
    private string authorizationCode;
    /// <summary>
    /// Sent as scope in URLs, token bodies and JWT claims. GetAccessToken returns this field, which
    /// makes it the last component of the cache key.
    /// </summary>
    private string authorizationScope;
    /// <summary>
    /// The most recently built authorization URL, exposed through the AuthorizationURL config key.
    /// </summary>
    private string authorizationUrl;
    private string clientId;
    private string clientSecret;
    private string refreshToken;
    private string returnUrl;
    private string serverAuthUrl;
    private string serverTokenUrl;
    /// <summary>
    /// Reused for token, discovery and token-info replies. Each use reloads it, so it reflects only
    /// the most recent reply.
    /// </summary>
    private EdiTokenizer responseJson;
    /// <summary>
    /// Holds the decoded payload of an access token shaped like a JWT. The JWTX* accessors and
    /// config keys navigate it.
    /// </summary>
    private EdiTokenizer jwtJson;
    /// <summary>
    /// Set by CreateJwtAssertion and sent by RequestToken as either 'assertion' or
    /// 'client_assertion'.
    /// </summary>
    private string jwtAssertion;
    private IOAuthListener listener = null;
    /// <summary>
    /// When true, the browser flows rebuild authorizationUrl before launching. A non-blank
    /// AuthorizationURL setting or AuthorizeAdminConsent clears it for one launch, and the flows
    /// set it back to true afterwards.
    /// </summary>
    private bool regenerateAuthUrl = true;
    private string userName = "";
    private int clientProfile = 0;
    /// <summary>
    /// Shared by several paths. GetAuthorizationUrl adds query pairs to it, while PostTokenRequest
    /// and HandleRequest clear it and refill it with the fields of the latest reply, so its
    /// contents depend on which of these ran last.
    /// </summary>
    private ItemList parameters = new ItemList();
    private EmbeddedWebServer webServer = null;
    /// <summary>
    /// Queue for web-server callbacks that arrive on a thread other than base.S (see HandleRequest,
    /// cO and WaitForPendingRequests).
    /// </summary>
    private PendingRequestQueue pendingRequests = null;
    private bool reuseWebServer = true;
    private bool allowLaunchBrowser = true;
    private string webServerHost = "localhost";
    /// <summary>
    /// 0 means Bearer and 1 means MAC. GetAuthorization rejects any value other than 0.
    /// </summary>
    private int tokenType = 0;
    private string webServerResponse = "";
    private string webServerFailedResponse = "";
    /// <summary>
    /// Seconds between device-flow polls. The interval field of a device-code reply overrides it.
    /// </summary>
    private int pollingInterval = 5;
    /// <summary>
    /// Token lifetime in seconds, taken from expires_in. The cache multiplies it by 1000, and the
    /// device poll loop spends it as its time budget. ResetState does not touch it.
    /// </summary>
    private int accessTokenExpiration = 1000;
    /// <summary>
    /// 0 waits for the browser without limit. Otherwise browserDeadline holds the absolute cutoff
    /// on the IoUtil.UtcNowMillis scale.
    /// </summary>
    private int browserResponseTimeout = 0;
    private long browserDeadline = 0L;
    /// <summary>
    /// Set by fh and cleared at the start of GetAuthorization. Every wait loop in this class checks
    /// it on each pass.
    /// </summary>
    private bool interrupted = false;
    /// <summary>
    /// Range 0 to 4, and read by the GetAuthorization dispatch only under profiles 0 and 3: 0 code,
    /// 1 implicit, 2 password, 3 client credentials, 4 admin consent.
    /// </summary>
    private int grantType = 0;
    private string state = "";
    private string responseType = "";
    private string tokenInfoUrl = "";
    private ItemList tokenInfoFieldNames = new ItemList();
    private ItemList tokenInfoFieldValues = new ItemList();
    private string jwtPayload = "";
    /// <summary>
    /// These certificate settings are passed to CertStoreSettings to sign the JWT and, with
    /// provider 1, to compute the x5t header.
    /// </summary>
    private int jwtCertStoreType = 0;
    private string jwtCertStore = "";
    private string jwtCertStorePassword = "";
    private string jwtCertSubject = "*";
    private string jwtSubject = "";
    private string jwtIssuer = "";
    private string jwtAudience = "";
    private string jwtSignatureAlgorithm = "";
    /// <summary>
    /// Seconds added to iat to form the exp claim.
    /// </summary>
    private int jwtValidityTime = 3600;
    private string serviceAccountJson = "";
    /// <summary>
    /// Selects the JWT body layout in RequestToken. 0 sends 'assertion' with the jwt-bearer grant;
    /// 1 sends 'client_assertion' with the client_credentials grant.
    /// </summary>
    private int jwtServiceProvider = 0;
    /// <summary>
    /// Parallel lists of extra form fields appended to token bodies. The same index in both lists
    /// forms one field, so every change must keep their lengths equal.
    /// </summary>
    private StringList formVarNames = new StringList();
    private StringList formVarValues = new StringList();
    private string office365ServiceCapability = "";
    private string office365ServiceApiVersion = "";
    private string office365ServiceEndpoint = "";
    private string adminConsentTenant = "";
    private bool adminConsentGranted = false;
    private string adminConsentError = "";
    private string adminConsentErrorDescription = "";
    private bool includeEmptyRedirectUri = true;
    private bool requireAccessToken = true;
    /// <summary>
    /// 1 makes RequestToken pass clientId and clientSecret through Su and Sb instead of writing
    /// them into the form body.
    /// </summary>
    private int authMethod = 0;
    /// <summary>
    /// 0 means PKCE is off. 1 sends the verifier itself as the challenge. 2 sends a SHA256-based
    /// challenge with code_challenge_method S256.
    /// </summary>
    private int pkceMethod = 0;
    private string pkceVerifier = "";
    /// <summary>
    /// An empty path disables file reads and writes, leaving only the in-memory cache.
    /// </summary>
    private string cacheFile = "";
    private bool useRelayRedirect = false;
    /// <summary>
    /// Flat cache layout: entry i keeps its key in cacheKeys[i] and its token, refresh token,
    /// timestamp and lifetime in cacheValues[4i] through [4i+3]. StoreCacheEntry keeps the two
    /// lists in step.
    /// </summary>
    private IList<string> cacheKeys = new List<string>();
    private IList<string> cacheValues = new List<string>();
    private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
    private bool encodeBearerToken = true;
    private bool createNoWindow = true;
    private string successHeading = "";
    private string successMessage = "";
    private string failureHeading = "";
    private string failureMessage = "";
    private string helpUrl = "";
    private string licenseUrl = "";
    private string productUrl = "";
    private string companyUrl = "";
    private string productImage = "";
    private string companyImage = "";
    private bool includeClientCredsInBody = false;

    /// <summary>
    /// The owner becomes the listener only when it implements IOAuthListener; otherwise every event
    /// override below does nothing.
    /// </summary>
    public OAuthManager(object owner, object sync)
      : base(owner, sync)
    {
      if (owner is IOAuthListener)
      {
        listener = (IOAuthListener)owner;
      }
      webServer = new EmbeddedWebServer(this, sync);
      pendingRequests = new PendingRequestQueue(this, sync);
      responseJson = new EdiTokenizer(this, sync);
      jwtJson = new EdiTokenizer(this, sync);
      pC(1);
      successHeading = "Authorization Successful";
      successMessage = "Access to your account was successfully authorized. You may now close this window.";
      failureHeading = "Authorization Failed";
      failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
      // The default pages are built before any image or link setting exists, so they contain
      // neither. Later config changes blank them, and HandleRequest rebuilds them on demand.
      webServerResponse = BuildResponsePage(successHeading, successMessage);
      webServerFailedResponse = BuildResponsePage(failureHeading, failureMessage);
      // ResetState also sets defaults used later, such as the RS256 algorithm and the token-info
      // URL.
      ResetState();
    }
    public string GetToken()
    {
      return accessToken;
    }
    public void SetToken(string value)
    {
      accessToken = value;
    }
    public int GetExpiresIn()
    {
      return GetAccessTokenExpiration();
    }
    public string GetAuthorizationCode()
    {
      return authorizationCode;
    }
    public void SetAuthorizationCode(string value)
    {
      authorizationCode = value;
    }
    /// <summary>
    /// Returns authorizationScope. GetCacheKey and the cache hooks pass this value as their scope
    /// argument.
    /// </summary>
    public string GetAccessToken()
    {
      return authorizationScope;
    }
    public void SetScope(string value)
    {
      authorizationScope = value;
    }
    public string GetClientId()
    {
      return clientId;
    }
    public void SetClientId(string value)
    {
      clientId = value;
    }
    public int GetClientProfile()
    {
      return clientProfile;
    }
    public void SetClientProfile(int value)
    {
      clientProfile = value;
    }
    public string GetPkceVerifier()
    {
      return pkceVerifier;
    }
    public void SetPkceVerifier(string value)
    {
      pkceVerifier = value;
    }
    public string GetClientSecret()
    {
      return clientSecret;
    }
    public void SetClientSecret(string value)
    {
      clientSecret = value;
    }
    public virtual int GetGrantType()
    {
      return grantType;
    }
    public virtual void SetGrantType(int value)
    {
      grantType = value;
      // Values outside 0 to 4 fall back to 0, so SetGrantType(7) and SetGrantType(-1) both select
      // the authorization-code flow.
      if (grantType < 0 || grantType > 4)
      {
        grantType = 0;
      }
    }
    public ItemList GetParameters()
    {
      return parameters;
    }
    /// <summary>
    /// Returns refreshToken. ObtainAccessToken stores this value in the cache as the refresh entry.
    /// </summary>
    public string HasValidToken()
    {
      return refreshToken;
    }
    public void SetRefreshToken(string value)
    {
      refreshToken = value;
    }
    public string GetReturnUrl()
    {
      return returnUrl;
    }
    public void SetReturnUrl(string value)
    {
      returnUrl = value;
    }
    public string GetServerAuthUrl()
    {
      return serverAuthUrl;
    }
    public void SetServerAuthUrl(string value)
    {
      serverAuthUrl = value;
    }
    public string GetServerTokenUrl()
    {
      return serverTokenUrl;
    }
    public void SetServerTokenUrl(string value)
    {
      serverTokenUrl = value;
    }
    public void SetTokenType(string value)
    {
      // The comparison ignores case, so 'BEARER' selects 0. Any value other than bearer or mac
      // leaves tokenType unchanged.
      value = value.ToLower(CultureInfo.InvariantCulture);
      if (value.Equals("bearer"))
      {
        tokenType = 0;
      }
      else if (value.Equals("mac"))
      {
        tokenType = 1;
      }
    }
    public string GetTokenTypeName()
    {
      switch (tokenType)
      {
        case 0:
          return "Bearer";
        case 1:
          return "MAC";
        default:
          return "Unknown";
      }
    }
    public int GetAccessTokenExpiration()
    {
      return accessTokenExpiration;
    }
    private void SetExpiration(string value)
    {
      // Blank input keeps the previous lifetime, so a reply without expires_in does not reset it.
      if (!IsBlank(value))
      {
        accessTokenExpiration = ((ByteConstants)this).s(value);
      }
    }
    public string GetServiceAccountJson()
    {
      return serviceAccountJson;
    }
    /// <summary>
    /// Accepts either a path or JSON text; when FileHandle.H() holds for the value, the file's
    /// bytes replace it. Each of the five fields sets its target only when present and non-empty.
    /// Any exception, including a parse failure, is swallowed, so fields read before the failure
    /// stay applied and the rest keep their earlier values.
    /// </summary>
    public void SetServiceAccountJson(string value)
    {
      serviceAccountJson = value;
      string json = value;
      FileReadStream reader = null;
      try
      {
        FileHandle file = new FileHandle(json);
        if (file.H())
        {
          reader = new FileReadStream(file);
          byte[] data = new byte[reader.bbD()];
          reader.wa(data, 0, data.Length);
          json = StringHelper.rO(data);
        }
        EdiTokenizer parser = new EdiTokenizer(null, new object());
        parser.buZ(true);
        parser.bbb(true);
        parser.bbk(json);
        string privateKey = ReadJsonValue(parser, "/json/private_key");
        if (privateKey.Length > 0)
        {
          // A private_key field makes the key itself the JWT certificate store, with store type 7,
          // no password and subject '*'.
          jwtCertStore = privateKey;
          jwtCertStoreType = 7;
          jwtCertStorePassword = "";
          jwtCertSubject = "*";
        }
        string clientEmail = ReadJsonValue(parser, "/json/client_email");
        if (clientEmail.Length > 0)
        {
          jwtIssuer = clientEmail;
        }
        string jsonClientId = ReadJsonValue(parser, "/json/client_id");
        if (jsonClientId.Length > 0)
        {
          clientId = jsonClientId;
        }
        string tokenUri = ReadJsonValue(parser, "/json/token_uri");
        if (tokenUri.Length > 0)
        {
          // token_uri is used both as the token endpoint and as the JWT aud claim.
          serverTokenUrl = tokenUri;
          jwtAudience = tokenUri;
        }
        string authUri = ReadJsonValue(parser, "/json/auth_uri");
        if (authUri.Length > 0)
        {
          serverAuthUrl = authUri;
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        if (reader != null)
        {
          try
          {
            reader.bbV();
          }
          catch (Exception)
          {
          }
          reader = null;
        }
      }
    }
    public bool GetWebServerSslEnabled()
    {
      return webServer.mK();
    }
    public void SetWebServerSslEnabled(bool value)
    {
      webServer.St(value);
    }
    public int GetWebServerPort()
    {
      return webServer.fZ();
    }
    public void SetWebServerPort(int value)
    {
      webServer.fe(value);
    }
    public void SetWebServerCert(CertStoreSettings value)
    {
      webServer.vM(value);
    }
    public void SetState(string value)
    {
      state = value;
    }
    public virtual string GetResponseType()
    {
      return responseType;
    }
    public virtual void SetResponseType(string value)
    {
      responseType = value;
    }
    public bool GetRequireAccessToken()
    {
      return requireAccessToken;
    }
    public string GetWebServerResponse()
    {
      return webServerResponse;
    }
    public void SetWebServerResponse(string value)
    {
      webServerResponse = value;
    }
    public string GetWebServerFailedResponse()
    {
      return webServerFailedResponse;
    }
    public void SetWebServerFailedResponse(string value)
    {
      webServerFailedResponse = value;
    }
    public string GetProductImageHtml()
    {
      return LoadImageHtml(productImage);
    }
    public string GetCompanyImageHtml()
    {
      return LoadImageHtml(companyImage);
    }
    /// <summary>
    /// Any non-zero pkceMethod counts as enabled. Enabling selects method 2, so the URL gets
    /// code_challenge_method S256.
    /// </summary>
    public bool GetPkceEnabled()
    {
      return pkceMethod != 0;
    }
    public void SetPkceEnabled(bool value)
    {
      pkceMethod = value ? 2 : 0;
    }
    protected internal int GetBrowserResponseTimeout()
    {
      return browserResponseTimeout;
    }
    protected internal void SetBrowserResponseTimeout(int value)
    {
      browserResponseTimeout = value;
    }
    protected internal bool GetIncludeEmptyRedirectUri()
    {
      return includeEmptyRedirectUri;
    }
    protected internal void SetIncludeEmptyRedirectUri(bool value)
    {
      includeEmptyRedirectUri = value;
    }
    protected internal string GetJwtPayload()
    {
      return jwtPayload;
    }
    protected internal string GetJwtXText()
    {
      return jwtJson.qh();
    }
    protected internal string GetJwtXPath()
    {
      return jwtJson.qj();
    }
    protected internal void SetJwtXPath(string value)
    {
      jwtJson.bbG(value);
    }
    protected internal int GetJwtXChildCount()
    {
      return jwtJson.qg();
    }
    protected internal string GetJwtXChildName(int index)
    {
      return ((JsonNode2)jwtJson.qt()[index]).T();
    }
    protected internal string GetJwtXChildXText(int index)
    {
      return ((JsonNode2)jwtJson.qt()[index]).le();
    }
    protected internal string GetJwtXElement()
    {
      return jwtJson.qw();
    }
    protected internal string GetJwtXParent()
    {
      return jwtJson.qi();
    }
    protected internal string GetJwtXSubTree()
    {
      return jwtJson.qm();
    }
    protected internal string GetUserName()
    {
      return userName;
    }
    protected internal void SetUserName(string value)
    {
      userName = value;
    }
    protected internal int GetPkceMethod()
    {
      return pkceMethod;
    }
    protected internal void SetPkceMethod(int value)
    {
      pkceMethod = value;
    }
    protected internal bool GetReuseWebServer()
    {
      return reuseWebServer;
    }
    protected internal void SetReuseWebServer(bool value)
    {
      reuseWebServer = value;
    }
    protected internal string GetWebServerHost()
    {
      return webServerHost;
    }
    protected internal void SetWebServerHost(string value)
    {
      webServerHost = value;
    }
    protected internal bool IsWebServerRunning()
    {
      return ((PassiveDataConnection)webServer).n();
    }
    /// <summary>
    /// An http or https value becomes an img tag pointing at it. A path for which FileHandle.H() is
    /// false gives null. A path ending in '.svg' is returned as file text so the SVG is inlined.
    /// Any other file, including '.SVG' because the suffix check is case-sensitive, becomes a
    /// base64 PNG data URI whatever its real format. Read errors become code 305.
    /// </summary>
    public string LoadImageHtml(string path)
    {
      if (path.StartsWith("http://", StringComparison.Ordinal) || path.StartsWith("https://", StringComparison.Ordinal))
      {
        return "<img src=\"" + path + "\" />";
      }
      FileHandle file = new FileHandle(path);
      if (!file.H())
      {
        return null;
      }
      ByteBuffer buffer = new ByteBuffer();
      // Reads in 64 KB chunks until the reader returns zero or less, so a file of any size ends up
      // in buffer.
      byte[] chunk = new byte[65536];
      int count;
      FileReadStream reader = null;
      try
      {
        reader = new FileReadStream(file);
        while ((count = reader.ZN(chunk)) > 0)
        {
          buffer.AppendRange(chunk, 0, count);
        }
        reader.bbV();
      }
      catch (Exception)
      {
        throw new ArchiveException(305, "Could not read file (" + file.U() + ").");
      }
      finally
      {
        if (reader != null)
        {
          try
          {
            reader.bbV();
          }
          catch (Exception)
          {
          }
        }
      }
      if (path.EndsWith(".svg", StringComparison.Ordinal))
      {
        return StringHelper.rO(buffer.ToArray());
      }
      string encoded = StringHelper.rr(buffer.ToArray());
      return "<img src=\"data:image/png;base64," + encoded + "\" />";
    }
    /// <summary>
    /// Clears per-authorization state and restores defaults. clientId, clientSecret, both server
    /// URLs, clientProfile, userName, authMethod, pollingInterval, accessTokenExpiration, the web
    /// server and page settings, and the admin consent results are kept as they are.
    /// </summary>
    private void ResetState()
    {
      accessToken = "";
      authorizationCode = "";
      authorizationScope = "";
      authorizationUrl = "";
      regenerateAuthUrl = true;
      parameters.Clear();
      refreshToken = "";
      returnUrl = "";
      interrupted = false;
      browserResponseTimeout = 0;
      browserDeadline = 0L;
      tokenInfoFieldNames.Clear();
      tokenInfoFieldValues.Clear();
      tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
      deviceGrantType = "http://oauth.net/grant_type/device/1.0";
      createNoWindow = true;
      jwtCertStore = "";
      jwtCertStoreType = 0;
      jwtCertStorePassword = "";
      jwtCertSubject = "*";
      jwtSubject = "";
      jwtIssuer = "";
      jwtAudience = "";
      jwtValidityTime = 3600;
      jwtSignatureAlgorithm = "RS256";
      jwtPayload = "";
      jwtAssertion = "";
      jwtServiceProvider = 0;
      formVarNames.Clear();
      formVarValues.Clear();
      office365ServiceCapability = "";
      office365ServiceApiVersion = "";
      office365ServiceEndpoint = "";
      grantType = 0;
      state = "";
      responseType = "";
      requireAccessToken = true;
      encodeBearerToken = true;
      allowLaunchBrowser = true;
      pkceMethod = 0;
      pkceVerifier = "";
      cacheFile = "";
      cacheKeys.Clear();
      cacheValues.Clear();
    }
    private bool IsGrantType(int value)
    {
      // True only when grantType matches and the profile is 0 or 3, the profiles whose dispatch
      // reads grantType. Under the web, device and JWT profiles it is always false.
      return value == grantType && (clientProfile == 0 || clientProfile == 3);
    }
    private static bool IsBlank(string value)
    {
      return value == null || value.Length <= 0;
    }
    private static bool EqualsIgnoreCase(string first, string second)
    {
      // A null or empty argument always gives false, even when both sides are empty.
      // PollDeviceToken relies on this to stop once the error field is absent.
      if (IsBlank(first) || IsBlank(second))
      {
        return false;
      }
      return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Searches with isQuery false, which finds reply fields rather than URL query pairs. Returns
    /// an empty string, never null, when the name is absent.
    /// </summary>
    private string GetParameterValue(string name)
    {
      int index = FindParameter(name, false);
      if (index < 0)
      {
        return "";
      }
      NameValuePair pair = (NameValuePair)parameters[index];
      return pair.r();
    }
    private int FindParameter(string name, bool isQuery)
    {
      // The search name is lowercased before the comparison, which matches stored names
      // case-sensitively.
      name = name.ToLower(CultureInfo.InvariantCulture);
      for (int index = 0; index < parameters.Count; index++)
      {
        NameValuePair pair = (NameValuePair)parameters[index];
        if (pair.C() == isQuery && pair.U().Equals(name))
        {
          return index;
        }
      }
      return -1;
    }
    private void AddQueryParameter(string name, string value)
    {
      // Nothing is added for a blank value or when a query pair with that name already exists. A
      // pair placed in parameters beforehand therefore wins, and repeated URL builds do not add
      // duplicates.
      if (FindParameter(name, true) < 0 && !IsBlank(value))
      {
        parameters.Add(new NameValuePair(name, value));
      }
    }
    /// <summary>
    /// A Unix system that has both /Applications and /System directories counts as macOS and uses
    /// open. Other Unix systems use xdg-open, and every other platform is treated as Windows and
    /// goes through cmd.exe /C start.
    /// </summary>
    private static string GetBrowserCommand()
    {
      string os = "win";
      if (Environment.OSVersion.Platform == PlatformID.Unix)
      {
        if (Directory.Exists("/Applications") && Directory.Exists("/System"))
        {
          os = "mac";
        }
        else
        {
          os = "linux";
        }
      }
      if (os.IndexOf("win", StringComparison.Ordinal) >= 0)
      {
        return "cmd.exe /C start";
      }
      if (os.IndexOf("mac", StringComparison.Ordinal) >= 0)
      {
        return "open";
      }
      return "xdg-open";
    }
    /// <summary>
    /// OS detection repeats the GetBrowserCommand check, so the escaping choice matches the command
    /// that was chosen.
    /// </summary>
    private static void LaunchBrowser(string command, string url, bool captureErrors, bool hideWindow)
    {
      string os = "win";
      System.Diagnostics.Process process;
      ProcessErrorCollector collector;
      if (Environment.OSVersion.Platform == PlatformID.Unix)
      {
        if (Directory.Exists("/Applications") && Directory.Exists("/System"))
        {
          os = "mac";
        }
        else
        {
          os = "linux";
        }
      }
      try
      {
        if (os.IndexOf("win", StringComparison.Ordinal) >= 0)
        {
          // cmd gives ^ & | < > special meaning, so each gets a caret prefix. ^ is handled first
          // so the carets added for the others are not doubled; for example 'a=1&b=2' becomes
          // 'a=1^&b=2'.
          url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
        }
        // Command and URL are joined and then split again at the first space. 'cmd.exe /C start'
        // gives FileName 'cmd.exe' and arguments ' /C start' plus the URL, while 'open' gives
        // FileName 'open' with the URL as argument.
        command = command + " " + url;
        url = command.Substring(command.IndexOf(' '));
        command = command.Substring(0, command.IndexOf(' '));
        // With captureErrors, the call blocks until the launcher exits and turns anything written
        // to standard error into an exception. Without it, the process is started and left
        // running.
        if (captureErrors)
        {
          collector = new ProcessErrorCollector();
          process = new System.Diagnostics.Process();
          collector.Errors = new StringBuilder();
          process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
          process.StartInfo.UseShellExecute = false;
          process.StartInfo.FileName = command;
          process.StartInfo.CreateNoWindow = hideWindow;
          process.StartInfo.RedirectStandardError = true;
          process.StartInfo.Arguments = url;
          process.ErrorDataReceived += collector.OnErrorData;
          process.Start();
          process.BeginErrorReadLine();
          process.WaitForExit();
          process.Close();
          if (collector.Errors.ToString() != "")
          {
            throw new Exception(collector.Errors.ToString());
          }
        }
        else
        {
          System.Diagnostics.Process.Start(command, url);
        }
      }
      catch (IOException e)
      {
        // Only IOException is wrapped as ArchiveException. Other launch errors, including the
        // standard-error exception above, propagate unchanged.
        throw new ArchiveException(e);
      }
    }
    /// <summary>
    /// Appends to target without clearing it, so a caller that reuses target clears it first, as
    /// HandleRequest does.
    /// </summary>
    private void SplitInto(string text, string delimiters, StringList target)
    {
      Tokenizer tokenizer = new Tokenizer(text, delimiters, false);
      while (tokenizer.HasMoreTokens())
      {
        target.Add(tokenizer.NextToken());
      }
    }
    private void WaitSeconds(int seconds)
    {
      // Loops calling fy until the deadline passes or interrupted is set, so fh can cut a
      // device-flow wait short.
      FlexibleDate deadline = new FlexibleDate().AddSeconds(seconds);
      while (!interrupted && deadline.CompareDates(FlexibleDate.Create()) > 0)
      {
        fy();
      }
    }
    /// <summary>
    /// First device-flow step: posts client_id and an optional scope to serverAuthUrl, not the
    /// token URL, with error checking. From the reply it takes device_code as authorizationCode,
    /// expires_in as the poll budget and interval as pollingInterval. The reply stays in
    /// parameters, where verification_url, verification_uri and the DeviceUserCode key read it.
    /// </summary>
    private void RequestDeviceCode()
    {
      if (IsBlank(clientId))
      {
        throw new ArchiveException(803, "The ClientId property must be set before calling this method.");
      }
      if (IsBlank(serverAuthUrl))
      {
        throw new ArchiveException(802, "The ServerAuthURL property must be set before calling this method.");
      }
      TextBuilder body = new TextBuilder();
      body.q("client_id=");
      body.pA(clientId);
      if (!IsBlank(authorizationScope))
      {
        body.q("&scope=");
        body.pA(authorizationScope);
      }
      PostTokenRequest(serverAuthUrl, body.E(), true);
      authorizationCode = GetParameterValue("device_code");
      SetExpiration(GetParameterValue("expires_in"));
      string interval = GetParameterValue("interval");
      if (!IsBlank(interval))
      {
        pollingInterval = ((ByteConstants)this).s(interval);
      }
    }
    /// <summary>
    /// Second device-flow step: posts the device code with deviceGrantType to serverTokenUrl
    /// without error checking, waiting pollingInterval seconds before each post.
    /// </summary>
    private void PollDeviceToken()
    {
      if (IsBlank(clientId))
      {
        throw new ArchiveException(803, "The ClientId property must be set before calling this method.");
      }
      if (IsBlank(serverTokenUrl))
      {
        throw new ArchiveException(810, "The ServerTokenURL property must be set before calling this method.");
      }
      if (IsBlank(authorizationCode))
      {
        throw new ArchiveException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
      }
      TextBuilder body = new TextBuilder();
      body.q("code=");
      body.pA(authorizationCode);
      body.q("&client_id=");
      body.pA(clientId);
      if (!IsBlank(clientSecret))
      {
        body.q("&client_secret=");
        body.pA(clientSecret);
      }
      body.q("&grant_type=");
      body.q(deviceGrantType);
      // Seeding error with authorization_pending makes the loop run at least once.
      string error = "authorization_pending";
      // The loop ends on interrupt, when the budget is spent, when a token arrives, or when error
      // holds anything other than authorization_pending, including nothing. Example: expires_in
      // 600 with interval 5 allows at most 120 polls of about 5 seconds each.
      while (!interrupted && accessTokenExpiration > 0 && IsBlank(accessToken) && EqualsIgnoreCase(error, "authorization_pending"))
      {
        WaitSeconds(pollingInterval);
        accessTokenExpiration -= pollingInterval;
        PostTokenRequest(serverTokenUrl, body.E(), false);
        error = GetParameterValue("error");
      }
      // A missing error field reads as an empty string and passes. If the budget ran out while the
      // server still answered pending, that pending error is thrown as code 811.
      if (!IsBlank(error))
      {
        throw new ArchiveException(811, "Error: " + error);
      }
    }
    /// <summary>
    /// Builds the body for the code, refresh and JWT cases and posts it to serverTokenUrl with
    /// error checking. Profile 4 skips the clientId and code checks and uses only the prepared
    /// jwtAssertion. Other profiles send refresh_token, or code plus redirect_uri, followed by
    /// client credentials and the PKCE verifier. User form variables go last, and a grant_type form
    /// variable replaces the built-in one.
    /// </summary>
    private void RequestToken(bool refresh)
    {
      if (clientProfile != 4)
      {
        if (IsBlank(clientId))
        {
          throw new ArchiveException(803, "The ClientId property must be set before calling this method.");
        }
        if (!refresh && IsBlank(authorizationCode))
        {
          throw new ArchiveException(809, "No AuthorizationCode specified.");
        }
      }
      if (IsBlank(serverTokenUrl))
      {
        throw new ArchiveException(810, "The ServerTokenURL property must be set before calling this method.");
      }
      TextBuilder body = new TextBuilder();
      if (clientProfile == 4)
      {
        // Provider 1 sends scope, client_id and the assertion as client_assertion. Provider 0
        // sends it as assertion with the jwt-bearer grant. Any other provider value leaves only
        // the form variables in the body.
        if (jwtServiceProvider == 1)
        {
          body.q("scope=");
          body.pA(authorizationScope);
          body.q("&client_id=");
          body.pA(clientId);
          body.q("&client_assertion_type=");
          body.pA("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
          body.q("&client_assertion=");
          body.pA(jwtAssertion);
          if (!HasFormVar("grant_type"))
          {
            body.q("&grant_type=client_credentials");
          }
        }
        else if (jwtServiceProvider == 0)
        {
          body.q("assertion=");
          body.pA(jwtAssertion);
          if (!HasFormVar("grant_type"))
          {
            body.q("&grant_type=");
            body.pA("urn:ietf:params:oauth:grant-type:jwt-bearer");
          }
        }
      }
      else
      {
        if (refresh)
        {
          body.q("refresh_token=");
          body.pA(refreshToken);
        }
        else
        {
          body.q("code=");
          body.pA(authorizationCode);
          // An empty returnUrl still produces 'redirect_uri=' unless includeEmptyRedirectUri is
          // false.
          if (returnUrl.Length > 0 || includeEmptyRedirectUri)
          {
            body.q("&redirect_uri=");
            body.pA(returnUrl);
          }
        }
        if (authMethod == 1)
        {
          pe(0);
          Su(clientId);
          Sb(clientSecret);
        }
        else
        {
          body.q("&client_id=");
          body.pA(clientId);
          if (!IsBlank(clientSecret))
          {
            body.q("&client_secret=");
            body.pA(clientSecret);
          }
          else if (jwtServiceProvider == 1 && !StringHelper.yC(jwtCertStore))
          {
            string assertion = "";
            try
            {
              assertion = CreateJwtAssertion();
            }
            catch (Exception)
            {
            }
            if (assertion.Length > 0)
            {
              jwtAssertion = assertion;
              body.q("&client_assertion_type=");
              body.pA("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
              body.q("&client_assertion=");
              body.pA(assertion);
            }
          }
        }
        // The verifier is sent only for grant type 0 with PKCE on, matching where
        // GetAuthorizationUrl adds the challenge. It has to be the same pkceVerifier that
        // CreateCodeChallenge made for the URL the user actually opened.
        if (grantType == 0 && pkceMethod != 0)
        {
          body.q("&code_verifier=");
          body.pA(pkceVerifier);
        }
        if (!HasFormVar("grant_type"))
        {
          body.q("&grant_type=" + (refresh ? "refresh_token" : "authorization_code"));
        }
      }
      // When a capability and API version are configured and no resource form variable exists, the
      // discovery resource is added, so the first token is issued for discovery.
      if (!IsBlank(office365ServiceCapability) && !IsBlank(office365ServiceApiVersion) && IsBlank(GetResource()))
      {
        SetResource("https://api.office.com/discovery/");
      }
      for (int index = 0; index < formVarNames.Count(); index++)
      {
        body.q("&");
        body.q(formVarNames.GetItem(index));
        body.q("=");
        body.pA(formVarValues.GetItem(index));
      }
      PostTokenRequest(serverTokenUrl, body.E(), true);
      // Discovery runs only after a code exchange, never after a refresh. Discovery ends in
      // RequestToken(true), so the recursion stops after one round.
      if (!refresh && !IsBlank(accessToken) && !IsBlank(office365ServiceCapability) && !IsBlank(office365ServiceApiVersion))
      {
        DiscoverOffice365Service();
      }
    }
    /// <summary>
    /// Calls the discovery service with the new token and finds the entry whose capability and
    /// serviceApiVersion match the configured ones. It records that entry's endpoint, makes its
    /// serviceResourceId the resource, and refreshes the token for that resource.
    /// </summary>
    private void DiscoverOffice365Service()                                    // Office365 Discovery
    {
      ArchiveException failure = null;
      // The value read from SN() is restored through Se in finally, so the Bearer value set for
      // this call does not outlast it, whether or not the call fails.
      string savedAuthorization = SN();
      string resourceId = null;
      try
      {
        SJ();
        Se("Bearer " + StringHelper.H(3, accessToken));
        pq("https://api.office.com/discovery/v2.0/me/services");
        fS(1);
      }
      catch (ArchiveException e)
      {
        failure = e;
      }
      finally
      {
        Se(savedAuthorization);
      }
      string response = base.J.B(Np());
      // A failed call that still returned a body is not thrown here. The body is parsed first, and
      // the failure is thrown at the later check, after any match has been recorded.
      if (failure != null && IsBlank(response))
      {
        throw failure;
      }
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal))
      {
        throw new ArchiveException(811, "Unexpected response: " + response);
      }
      responseJson.l();
      responseJson.buZ(true);
      responseJson.bbb(true);
      responseJson.bbk(response);
      string valuePath = "/json/value";
      if (responseJson.bby(valuePath))
      {
        responseJson.bbG(valuePath);
        int count = responseJson.qg();
        // Array items are addressed 1-based as /json/value/[n]. The first match wins and ends the
        // search.
        for (int index = 1; index <= count; index++)
        {
          responseJson.bbG(valuePath + "/[" + index + "]");
          string capability = ReadServiceField("capability");
          string apiVersion = ReadServiceField("serviceApiVersion");
          if (StringHelper.sj(capability, office365ServiceCapability) && StringHelper.sj(apiVersion, office365ServiceApiVersion))
          {
            office365ServiceEndpoint = ReadServiceField("serviceEndpointUri");
            resourceId = ReadServiceField("serviceResourceId");
            break;
          }
        }
      }
      if (failure != null)
      {
        throw failure;
      }
      // Code 812 when nothing matched. Otherwise the refresh runs with the matched resource
      // replacing the discovery resource.
      if (IsBlank(resourceId))
      {
        throw new ArchiveException(812, "An Office 365 service matching the specified capability and API version could not be found.");
      }
      SetResource(resourceId);
      RequestToken(true);
    }
    /// <summary>
    /// Steps into the named child of the current array item, reads it, and steps back with '..',
    /// which keeps the cursor on the item for the next field. A missing field gives an empty
    /// string.
    /// </summary>
    private string ReadServiceField(string name)
    {
      string value = "";
      if (responseJson.bby(name))
      {
        responseJson.bbG(name);
        value = responseJson.qh();
        responseJson.bbG("..");
      }
      return value;
    }
    /// <summary>
    /// Sends body as form-urlencoded to url and turns the reply's top-level fields into parameters,
    /// copying access_token, refresh_token, token_type and expires_in into fields. A transport
    /// failure with an empty reply is thrown at once; with a non-empty reply the body is parsed
    /// first. checkError false, used by device polling, suppresses both the stored failure and the
    /// error field.
    /// </summary>
    private void PostTokenRequest(string url, string body, bool checkError)
    {
      ArchiveException failure = null;
      try
      {
        pw(StringHelper.wC(body));
        fZ("application/x-www-form-urlencoded");
        pq(url);
        fS(2);
      }
      catch (ArchiveException e)
      {
        failure = e;
      }
      string response = base.J.B(Np());
      if (failure != null && IsBlank(response))
      {
        throw failure;
      }
      // Cleared only after a reply has arrived, so an early throw leaves the previous contents in
      // place.
      parameters.Clear();
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal))
      {
        // A non-JSON reply, such as an HTML error page, becomes code 811 carrying the reply text.
        throw new ArchiveException(811, "Unexpected response: " + response);
      }
      responseJson.l();
      responseJson.buZ(true);
      responseJson.bbb(true);
      responseJson.bbk(response);
      responseJson.bbG("/");
      for (JsonNode2 node = responseJson.k.U(); node != null; node = node.n())
      {
        parameters.Add(new NameValuePair(node.T(), node.le(), false));
      }
      for (int index = 0; index < parameters.Count; index++)
      {
        NameValuePair pair = (NameValuePair)parameters[index];
        if (pair.C())
        {
          continue;
        }
        string name = pair.U().ToLower(CultureInfo.InvariantCulture);
        if (name.Equals("access_token"))
        {
          SetToken(pair.r());
          // A token with three dot-separated parts is treated as a JWT: its middle segment is
          // padded, decoded into jwtPayload and loaded into jwtJson. Other tokens leave both
          // unchanged.
          string[] parts = StringHelper.OF(accessToken, ".");
          if (parts.Length == 3 && StringHelper.rV(StringHelper.wr(parts[1])))
          {
            // Base64 text must be a multiple of four characters long. A 22-character segment (22
            // mod 4 = 2) gets '==' and a 23-character one gets '='; lengths that are a multiple of
            // four, or 1 more, are left as they are.
            if (parts[1].Length % 4 == 2)
            {
              parts[1] += "==";
            }
            else if (parts[1].Length % 4 == 3)
            {
              parts[1] += "=";
            }
            try
            {
              jwtPayload = StringHelper.rG(StringHelper.A(parts[1]));
            }
            catch (Exception)
            {
              // A payload that cannot be decoded skips to the next field instead of failing the
              // request, and jwtJson keeps its earlier content.
              continue;
            }
            jwtJson.l();
            jwtJson.buZ(true);
            jwtJson.bbb(true);
            jwtJson.bbk(jwtPayload);
          }
        }
        else if (name.Equals("refresh_token"))
        {
          SetRefreshToken(pair.r());
        }
        else if (name.Equals("token_type"))
        {
          SetTokenType(pair.r());
        }
        else if (name.Equals("expires_in"))
        {
          SetExpiration(pair.r());
        }
      }
      if (checkError)
      {
        if (failure != null)
        {
          throw failure;
        }
        string error = GetParameterValue("error");
        if (!IsBlank(error))
        {
          // Only admin consent (grant type 4) adds error_description to the message.
          if (grantType == 4)
          {
            string description = GetParameterValue("error_description");
            throw new ArchiveException(811, "Error: " + error + (description.Length > 0 ? ", description: " + description : ""));
          }
          throw new ArchiveException(811, "Error: " + error);
        }
      }
    }
    /// <summary>
    /// Opens the authorization URL for a code-type flow and, while the embedded server runs, blocks
    /// until HandleRequest, an interrupt or the timeout ends the wait. forceServer starts the
    /// server even when returnUrl is set. allowMissingServer lets the method return instead of
    /// throwing 809 when no server is running.
    /// </summary>
    private void LaunchBrowserAndWait(bool allowMissingServer, bool forceServer)
    {
      if (!GetAllowLaunchBrowser())
      {
        throw new ArchiveException(816, "AllowLaunchBrowser is false, launch browser failed.");
      }
      // Without a returnUrl, the embedded server becomes the redirect target, built from the http
      // or https scheme, webServerHost and the server's port.
      if (IsBlank(returnUrl) || forceServer)
      {
        if (!((PassiveDataConnection)webServer).n())
        {
          StartWebServer();
        }
        if (IsBlank(returnUrl))
        {
          returnUrl = (GetWebServerSslEnabled() ? "https" : "http") + "://" + webServerHost + ":" + webServer.fZ();
        }
      }
      // The URL is rebuilt unless AuthorizationURL was set or AuthorizeAdminConsent disabled
      // rebuilding. The flag is then reset, so a fixed URL is used for one launch only.
      if (regenerateAuthUrl)
      {
        authorizationUrl = GetAuthorizationUrl();
      }
      regenerateAuthUrl = true;
      string[] command = new string[] { GetBrowserCommand() };
      // Profile 3 starts with no command. The listener can still supply one in OnLaunchBrowser;
      // otherwise no browser starts and only the server wait remains.
      if (clientProfile == 3)
      {
        command[0] = "";
      }
      // Single-element arrays let OnLaunchBrowser replace both the URL and the command. The
      // possibly changed URL is kept in authorizationUrl.
      string[] url = new string[] { authorizationUrl };
      OnLaunchBrowser(url, command);
      authorizationUrl = url[0];
      if (!IsBlank(command[0]))
      {
        HH("Launching a browser with the authorization URL: " + authorizationUrl);
        LaunchBrowser(command[0], authorizationUrl, true, createNoWindow);
      }
      if (((PassiveDataConnection)webServer).n())
      {
        // webServer.v(true) before the loop and v(false) on interrupt or timeout bracket the wait.
        // The loop runs while webServer.U() holds, calling fy and webServer.fy each pass.
        webServer.v(true);
        if (browserResponseTimeout > 0)
        {
          // The deadline is the current time plus browserResponseTimeout * eks. Once it passes,
          // the server is stopped and code 201 is thrown.
          browserDeadline = IoUtil.UtcNowMillis() + browserResponseTimeout * eks;
        }
        while (webServer.U() && !interrupted)
        {
          fy();
          webServer.fy();
          if (interrupted)
          {
            webServer.v(false);
          }
          if (browserResponseTimeout > 0 && IoUtil.UtcNowMillis() > browserDeadline)
          {
            webServer.v(false);
            StopWebServer();
            throw new ArchiveException(201, "Timeout.");
          }
        }
        // Without reuse, the server is stopped after every completed wait. With reuse, it stays up
        // for later flows.
        if (!reuseWebServer)
        {
          StopWebServer();
        }
      }
      else if (!allowMissingServer)
      {
        throw new ArchiveException(809, "The AuthorizationCode property must be set before calling this method.");
      }
    }
    private void AuthorizeApplication()
    {
      // Does nothing when a token exists. A code that is already set skips the browser; otherwise
      // the browser and embedded server supply the code before it is exchanged.
      if (IsBlank(accessToken))
      {
        if (IsBlank(authorizationCode))
        {
          LaunchBrowserAndWait(false, false);
        }
        RequestToken(false);
      }
    }
    private void AuthorizeWeb()
    {
      // The web profile never opens a browser. With no code, it prepares authorizationUrl for the
      // caller to read through the AuthorizationURL key and throws 809. A later call with the code
      // set exchanges it.
      if (IsBlank(accessToken))
      {
        if (IsBlank(authorizationCode))
        {
          if (regenerateAuthUrl)
          {
            authorizationUrl = GetAuthorizationUrl();
          }
          regenerateAuthUrl = true;
          throw new ArchiveException(809, "The AuthorizationCode property must be set before calling this method.");
        }
        RequestToken(false);
      }
    }
    private void AuthorizeJwt()
    {
      // Builds a new assertion on each call that needs a token, then posts it through
      // RequestToken. Signing errors from CreateJwtAssertion propagate.
      if (IsBlank(accessToken))
      {
        jwtAssertion = CreateJwtAssertion();
        RequestToken(false);
      }
    }
    /// <summary>
    /// Produces header.claims.signature. Both JSON objects go through StringHelper.H(14, ...), and
    /// the signature covers the first two parts joined by '.'. With provider 1, a blank issuer and
    /// subject fall back to clientId, and the header gets an x5t value from the certificate.
    /// AppendJsonField drops empty claims such as a blank sub.
    /// </summary>
    private string CreateJwtAssertion()
    {
      string issuer = jwtIssuer;
      string subject = jwtSubject;
      if (jwtServiceProvider == 1)
      {
        if (StringHelper.yC(issuer))
        {
          issuer = clientId;
        }
        if (StringHelper.yC(subject))
        {
          subject = clientId;
        }
      }
      string assertion = "";
      TextBuilder2 json = new TextBuilder2();
      BeginJsonObject(json);
      AppendJsonField("typ", "JWT", json);
      AppendJsonField("alg", jwtSignatureAlgorithm, json);
      if (jwtServiceProvider == 1)
      {
        CertStoreSettings cert = new CertStoreSettings(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
        AppendJsonField("x5t", StringHelper.rw(StringHelper.rS(cert.Xz())), json);
      }
      EndJsonObject(json);
      assertion = StringHelper.H(14, json.d());
      // iat is whole seconds since the Unix epoch, and exp adds jwtValidityTime; iat 1000 with the
      // default 3600 gives exp 4600.
      long issuedAt = FlexibleDate.Create().ToUnixMilliseconds() / 1000L;
      json = new TextBuilder2();
      BeginJsonObject(json);
      AppendJsonField("iss", issuer, json);
      AppendJsonField("scope", authorizationScope, json);
      AppendJsonField("aud", jwtAudience, json);
      AppendJsonField("iat", issuedAt, json);
      AppendJsonField("exp", issuedAt + jwtValidityTime, json);
      AppendJsonField("sub", subject, json);
      EndJsonObject(json);
      assertion = assertion + "." + StringHelper.H(14, json.d());
      // Only RS256, checked with StringHelper.sj, is signed. Any other algorithm throws 814 after
      // both parts have been built.
      if (IsBlank(jwtSignatureAlgorithm) || !StringHelper.sj(jwtSignatureAlgorithm, "RS256"))
      {
        throw new ArchiveException(814, "Invalid JWT signature algorithm.");
      }
      assertion = assertion + "." + StringHelper.rO(StringHelper.q(14, SignJwt(assertion, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
      return assertion;
    }
    /// <summary>
    /// Uses the same launch-and-wait steps as LaunchBrowserAndWait, but launches without error
    /// capture and does not throw when no server runs. The token arrives through HandleRequest, so
    /// no token request is posted. With an external returnUrl and no server, it returns at once and
    /// GetAuthorization then fails with 801 while a token is required.
    /// </summary>
    private void AuthorizeImplicit()
    {
      if (!IsBlank(accessToken))
      {
        return;
      }
      if (!GetAllowLaunchBrowser())
      {
        throw new ArchiveException(816, "AllowLaunchBrowser is false, launch browser failed.");
      }
      if (IsBlank(returnUrl))
      {
        if (!((PassiveDataConnection)webServer).n())
        {
          StartWebServer();
        }
        returnUrl = (GetWebServerSslEnabled() ? "https" : "http") + "://" + webServerHost + ":" + webServer.fZ();
      }
      if (regenerateAuthUrl)
      {
        authorizationUrl = GetAuthorizationUrl();
      }
      regenerateAuthUrl = true;
      string[] command = new string[] { GetBrowserCommand() };
      if (clientProfile == 3)
      {
        command[0] = "";
      }
      string[] url = new string[] { authorizationUrl };
      OnLaunchBrowser(url, command);
      authorizationUrl = url[0];
      if (!IsBlank(command[0]))
      {
        HH("Launching a browser with the authorization URL: " + authorizationUrl);
        LaunchBrowser(command[0], authorizationUrl, false, createNoWindow);
      }
      if (((PassiveDataConnection)webServer).n())
      {
        webServer.v(true);
        if (browserResponseTimeout > 0)
        {
          browserDeadline = IoUtil.UtcNowMillis() + browserResponseTimeout * eks;
        }
        while (webServer.U() && !interrupted)
        {
          fy();
          webServer.fy();
          if (interrupted)
          {
            webServer.v(false);
          }
          if (browserResponseTimeout > 0 && IoUtil.UtcNowMillis() > browserDeadline)
          {
            webServer.v(false);
            StopWebServer();
            throw new ArchiveException(201, "Timeout.");
          }
        }
        if (!reuseWebServer)
        {
          StopWebServer();
        }
      }
    }
    /// <summary>
    /// With a userName set, client_id carries clientId and username carries userName. Without one,
    /// clientId itself is sent as username. clientSecret is the password in both cases. Su and Sb
    /// receive the same user and secret for the post and are reset to empty strings in finally,
    /// even on failure.
    /// </summary>
    private void AuthorizePassword()
    {
      TextBuilder body = new TextBuilder();
      if (userName.Length > 0)
      {
        body.q("client_id=");
        body.pA(clientId);
        body.q("&username=");
        body.pA(userName);
      }
      else
      {
        body.q("username=");
        body.pA(clientId);
      }
      body.q("&password=");
      body.pA(clientSecret);
      if (authorizationScope.Length > 0)
      {
        body.q("&scope=");
        body.pA(authorizationScope);
      }
      if (!HasFormVar("grant_type"))
      {
        body.q("&grant_type=password");
      }
      for (int index = 0; index < formVarNames.Count(); index++)
      {
        body.q("&");
        body.q(formVarNames.GetItem(index));
        body.q("=");
        body.pA(formVarValues.GetItem(index));
      }
      try
      {
        Su(userName.Length > 0 ? userName : clientId);
        Sb(clientSecret);
        PostTokenRequest(serverTokenUrl, body.E(), true);
      }
      finally
      {
        Su("");
        Sb("");
      }
    }
    /// <summary>
    /// grant_type, scope and form variables are joined with '&amp;' separators guarded by body.x(),
    /// so a body that starts with a form variable has no leading separator. Credentials go either
    /// into the body or through Su and Sb, and finally empties Su and Sb in both cases.
    /// </summary>
    private void AuthorizeClientCredentials()
    {
      TextBuilder body = new TextBuilder();
      if (!HasFormVar("grant_type"))
      {
        body.q("grant_type=client_credentials");
      }
      if (authorizationScope.Length > 0)
      {
        if (body.x() > 0)
        {
          body.q("&");
        }
        body.q("scope=");
        body.pA(authorizationScope);
      }
      for (int index = 0; index < formVarNames.Count(); index++)
      {
        if (body.x() > 0)
        {
          body.q("&");
        }
        body.q(formVarNames.GetItem(index));
        body.q("=");
        body.pA(formVarValues.GetItem(index));
      }
      try
      {
        if (includeClientCredsInBody)
        {
          body.q("&client_id=");
          body.pA(clientId);
          body.q("&client_secret=");
          body.pA(clientSecret);
        }
        else
        {
          Su(clientId);
          Sb(clientSecret);
        }
        PostTokenRequest(serverTokenUrl, body.E(), true);
      }
      finally
      {
        Su("");
        Sb("");
      }
    }
    /// <summary>
    /// Matches names exactly and case-sensitively. A user grant_type form variable therefore
    /// suppresses the built-in one instead of sending two.
    /// </summary>
    private bool HasFormVar(string name)
    {
      for (int index = 0; index < formVarNames.Count(); index++)
      {
        if (formVarNames.GetItem(index).Equals(name))
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Builds the URL up front and turns rebuilding off so LaunchBrowserAndWait uses it, forcing
    /// the server on even when returnUrl is set. The flag is restored in finally. Success is judged
    /// only by HandleRequest having recorded a tenant: an empty adminConsentTenant throws 812, and
    /// no token is requested.
    /// </summary>
    private void AuthorizeAdminConsent()
    {
      authorizationUrl = GetAuthorizationUrl();
      bool savedRegenerate = regenerateAuthUrl;
      try
      {
        regenerateAuthUrl = false;
        LaunchBrowserAndWait(false, true);
      }
      finally
      {
        regenerateAuthUrl = savedRegenerate;
      }
      if (adminConsentTenant.Length == 0)
      {
        throw new ArchiveException(812, "Failed to get tenant");
      }
    }

    /// <summary>
    /// Builds the certificate settings, signs data with them using "sha256", and wraps any
    /// exception as code 815 with the inner message appended.
    /// </summary>
    private static byte[] SignJwt(string data, int certStoreType, string certStore, string certStorePassword, string certSubject)
    {
      byte[] signature = null;
      try
      {
        CertStoreSettings cert = new CertStoreSettings(certStoreType, certStore, certStorePassword, certSubject);
        signature = ArrayUtil.E(CertificateChainValidator2.d(cert), StringHelper.wC(data), "sha256");
      }
      catch (Exception e)
      {
        throw new ArchiveException(e, 815, "The JWT signature operation failed: " + ArchiveException.A(e));
      }
      return signature;
    }
    /// <summary>
    /// Writes "name":value followed by a comma, quoting only strings, so long values such as iat
    /// come out as bare numbers. Null values and empty strings are skipped entirely. For example
    /// ('alg', 'RS256') appends "alg":"RS256", and EndJsonObject handles the trailing comma.
    /// </summary>
    private static void AppendJsonField(string name, object value, TextBuilder2 json)
    {
      if (value == null || (value is string && "".Equals(value)))
      {
        return;
      }
      json.byu("\"").byu(name).byu("\":");
      if (value is string)
      {
        json.byu("\"");
      }
      json.byu(EscapeJson(value.ToString()));
      if (value is string)
      {
        json.byu("\"");
      }
      json.byu(",");
    }
    private static void BeginJsonObject(TextBuilder2 json)
    {
      json.byu("{");
    }
    /// <summary>
    /// Drops the comma left by the last field before closing, so {"typ":"JWT", becomes
    /// {"typ":"JWT"}. An object with no fields stays {}.
    /// </summary>
    private static void EndJsonObject(TextBuilder2 json)
    {
      if (json.I() > 0 && json.T(json.I() - 1) == ',')
      {
        json.o(json.I() - 1);
      }
      json.byu("}");
    }
    /// <summary>
    /// Escapes quote, backslash, slash and the five named control characters; other control
    /// characters pass through unchanged. Example: a"b/c becomes a\"b\/c.
    /// </summary>
    private static string EscapeJson(string text)
    {
      string result = "";
      for (int index = 0; index < text.Length; index++)
      {
        char c = text[index];
        switch (c)
        {
          case '"':
            result += "\\\"";
            break;
          case '\n':
            result += "\\n";
            break;
          case '\r':
            result += "\\r";
            break;
          case '\t':
            result += "\\t";
            break;
          case '\b':
            result += "\\b";
            break;
          case '\f':
            result += "\\f";
            break;
          case '/':
            result += "\\/";
            break;
          case '\\':
            result += "\\\\";
            break;
          default:
            result += c;
            break;
        }
      }
      return result;
    }
    /// <summary>
    /// A missing path and any exception both return an empty string, so callers treat errors and
    /// absence alike.
    /// </summary>
    private static string ReadJsonValue(EdiTokenizer parser, string path)
    {
      try
      {
        if (parser.bby(path))
        {
          parser.bbG(path);
          return parser.qh();
        }
      }
      catch (Exception)
      {
      }
      return "";
    }
    /// <summary>
    /// The config key reports RS256 as RSA-SHA256 and accepts either spelling, storing RS256
    /// internally, which is the value CreateJwtAssertion checks for.
    /// </summary>
    private string GetJwtSignatureAlgorithm()
    {
      if (EqualsIgnoreCase(jwtSignatureAlgorithm, "RS256"))
      {
        return "RSA-SHA256";
      }
      return jwtSignatureAlgorithm;
    }
    private void SetJwtSignatureAlgorithm(string value)
    {
      if (EqualsIgnoreCase(value, "RSA-SHA256"))
      {
        jwtSignatureAlgorithm = "RS256";
      }
      else
      {
        jwtSignatureAlgorithm = value;
      }
    }
    /// <summary>
    /// Works over two calls. The first call, with no device code, runs GetAuthorizationUrl, which
    /// posts the device-code request and keeps the reply, then throws 809 so the caller can show
    /// the user code. The next call polls for the token.
    /// </summary>
    private void AuthorizeDevice()
    {
      if (IsBlank(accessToken))
      {
        if (IsBlank(authorizationCode))
        {
          authorizationUrl = GetAuthorizationUrl();
          throw new ArchiveException(809, "DeviceUserCode must be set before calling this method.");
        }
        PollDeviceToken();
      }
    }
    /// <summary>
    /// Keeps formVarNames and formVarValues aligned. An existing resource entry gets its new value
    /// through InsertAt at the same index; otherwise the name and value are appended together.
    /// </summary>
    private void SetResource(string value)
    {
      int index = formVarNames.IndexOf("resource");
      if (index > -1)
      {
        formVarValues.InsertAt(index, value);
      }
      else
      {
        formVarNames.Add("resource");
        formVarValues.Add(value);
      }
    }
    private string GetResource()
    {
      int index = formVarNames.IndexOf("resource");
      if (index > -1)
      {
        return formVarValues.GetItem(index);
      }
      return "";
    }
    /// <summary>
    /// Makes a new pkceVerifier on every call, so each authorization URL carries its own challenge.
    /// The verifier is cut at the first '=', and '+' and '/' become '-' and '_'. Method 1 returns
    /// the verifier itself. Method 2 returns the encoded SHA256 hash of the verifier, or an empty
    /// string if hashing fails, in which case AddQueryParameter omits code_challenge. Any other
    /// method also gives an empty string.
    /// </summary>
    private string CreateCodeChallenge()
    {
      pkceVerifier = StringHelper.rw(ArrayUtil.bp(32));
      pkceVerifier = StringHelper.OF(pkceVerifier, "=")[0];
      pkceVerifier = pkceVerifier.Replace("+", "-");
      pkceVerifier = pkceVerifier.Replace("/", "_");
      if (pkceMethod == 1)
      {
        return pkceVerifier;
      }
      if (pkceMethod == 2)
      {
        string challenge = "";
        try
        {
          byte[] hash = ArrayUtil.z("SHA256", StringHelper.rZ(pkceVerifier));
          challenge = StringHelper.rw(hash);
        }
        catch (Exception)
        {
        }
        return challenge;
      }
      return "";
    }
    /// <summary>
    /// A stored refresh token always means a refresh, whatever the profile; otherwise clientProfile
    /// and grantType pick the flow, and a profile outside 0 to 4 runs nothing. The result is
    /// 'Bearer ' plus the token, passed through StringHelper.H(3, ...) when encodeBearerToken is
    /// true. A missing token (while required) or a non-Bearer type throws.
    /// </summary>
    public virtual string GetAuthorization()
    {
      // Clearing interrupted here lets a new attempt run after an earlier fh call.
      interrupted = false;
      if (IsBlank(refreshToken))
      {
        switch (clientProfile)
        {
          case 0:
          case 3:
            switch (grantType)
            {
              case 1:
                AuthorizeImplicit();
                break;
              case 2:
                AuthorizePassword();
                break;
              case 3:
                AuthorizeClientCredentials();
                break;
              case 4:
                AuthorizeAdminConsent();
                // Admin consent returns an empty string directly, bypassing the token and
                // token-type checks.
                return "";
              case 0:
              default:
                AuthorizeApplication();
                break;
            }
            break;
          case 1:
            AuthorizeWeb();
            break;
          case 2:
            AuthorizeDevice();
            break;
          case 4:
            AuthorizeJwt();
            break;
        }
      }
      else
      {
        RequestToken(true);
      }
      if (GetRequireAccessToken() && IsBlank(accessToken))
      {
        throw new ArchiveException(801, "The server did not return an access token.");
      }
      if (tokenType != 0)
      {
        throw new ArchiveException(806, "Unsupported token type. Only the Bearer token type is allowed.");
      }
      return "Bearer " + (encodeBearerToken ? StringHelper.H(3, accessToken) : accessToken);
    }
    /// <summary>
    /// Builds the URL the user opens. In the device profile it instead performs the device-code
    /// request and returns the server's verification URL. Query values come from parameters, so
    /// pairs added by AddQueryParameter persist between calls and are written in list order, each
    /// as name=value&amp;.
    /// </summary>
    public string GetAuthorizationUrl()
    {
      if (IsBlank(clientId))
      {
        throw new ArchiveException(803, "The ClientId property must be set before calling this method.");
      }
      TextBuilder url = new TextBuilder();
      NameValuePair pair;
      if (grantType == 4)
      {
        // The admin consent endpoint is fixed, so serverAuthUrl is neither required nor used on
        // this path.
        url.C("https://login.microsoftonline.com/common/adminconsent?");
        AddQueryParameter("client_id", clientId);
        AddQueryParameter("redirect_uri", returnUrl);
        AddQueryParameter("state", state);
        for (int index = 0; index < parameters.Count; index++)
        {
          pair = (NameValuePair)parameters[index];
          if (pair.C())
          {
            url.pA(pair.U());
            url.Np('=');
            url.pA(pair.r());
            url.Np('&');
          }
        }
        url.pM(url.x() - 1);
        return url.E();
      }
      if (IsBlank(serverAuthUrl))
      {
        throw new ArchiveException(802, "The ServerAuthURL property must be set before calling this method.");
      }
      if (clientProfile == 2)
      {
        RequestDeviceCode();
        // verification_url is preferred; when it fails the yC check, verification_uri is returned.
        if (StringHelper.yC(GetParameterValue("verification_url")))
        {
          return GetParameterValue("verification_uri");
        }
        return GetParameterValue("verification_url");
      }
      url.C(serverAuthUrl);
      // '&' is used when serverAuthUrl already contains a query, so one ending in '?tenant=x'
      // continues as '?tenant=x&client_id=...'.
      url.Np(serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&');
      AddQueryParameter("client_id", clientId);
      // Without an explicit responseType, the implicit flow (grant 1 under profile 0 or 3) asks
      // for 'token' and every other case asks for 'code'.
      if (StringHelper.yC(responseType))
      {
        AddQueryParameter("response_type", IsGrantType(1) ? "token" : "code");
      }
      else
      {
        AddQueryParameter("response_type", responseType);
      }
      AddQueryParameter("redirect_uri", returnUrl);
      AddQueryParameter("scope", authorizationScope);
      AddQueryParameter("state", state);
      if (grantType == 0 && pkceMethod != 0)
      {
        AddQueryParameter("code_challenge", CreateCodeChallenge());
        if (pkceMethod == 2)
        {
          AddQueryParameter("code_challenge_method", "S256");
        }
      }
      for (int index = 0; index < parameters.Count; index++)
      {
        pair = (NameValuePair)parameters[index];
        if (pair.C())
        {
          url.pA(pair.U());
          url.Np('=');
          url.pA(pair.r());
          url.Np('&');
        }
      }
      url.pM(url.x() - 1);
      return url.E();
    }
    public bool GetUseRelayRedirect()
    {
      return useRelayRedirect;
    }
    public bool GetAllowLaunchBrowser()
    {
      return allowLaunchBrowser;
    }
    public void SetAllowLaunchBrowser(bool value)
    {
      allowLaunchBrowser = value;
    }
    /// <summary>
    /// Under the component lock, reads the cache for the current key and lets OnReadTokenCache
    /// adjust the result. A cached token within 90% of its lifetime is returned. Otherwise the
    /// method prepares the redirect server if asked, runs GetAuthorization, and stores the new
    /// token, refresh token, time and lifetime in memory, in cacheFile and through
    /// OnWriteTokenCache.
    /// </summary>
    public string ObtainAccessToken(bool useWebServer)
    {
      lock (((ByteConstants)this).P)
      {
        string[] tokens = new string[] { "" };
        string[] refreshTokens = new string[] { "" };
        long[] timestamps = new long[1];
        long[] expirations = new long[1];
        ReadCacheEntry(tokens, refreshTokens, timestamps, expirations);
        OnReadTokenCache(GetGrantType(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetAccessToken(), tokens, refreshTokens, timestamps, expirations);
        // Example: a token stored at time T with lifetime 3600 is reused until T + 3,240,000 ms
        // (54 minutes). A lifetime of 0 makes every cached token stale.
        if (tokens[0].Length > 0 && IoUtil.UtcNowMillis() < timestamps[0] + expirations[0] * 1000L * 0.9)
        {
          return tokens[0];
        }
        if (useWebServer)
        {
          // With relay redirect, returnUrl points at a fixed relay service, and the local server
          // address is passed in state after StringHelper encoding.
          if (GetUseRelayRedirect())
          {
            SetReturnUrl("https://oauth.nsoftware.com/oauth");
            StartWebServer();
            SetState(StringHelper.rr(StringHelper.wC("http://localhost:" + GetWebServerPort())));
          }
          else if (!GetReturnUrl().Equals(""))
          {
            StartWebServer();
            SetState(StringHelper.rr(StringHelper.wC("http://localhost:" + GetWebServerPort())));
          }
        }
        // A fresh cached token has already been returned above, so reaching this point with a
        // cached refresh token means the token is missing or past 90%. Setting refreshToken steers
        // GetAuthorization into a refresh.
        if (refreshTokens[0].Length > 0 && (tokens[0].Length == 0 || IoUtil.UtcNowMillis() >= timestamps[0] + expirations[0] * 1000L * 0.9))
        {
          HH("Refreshing OAuth token.");
          SetRefreshToken(refreshTokens[0]);
        }
        else
        {
          HH("Getting OAuth token.");
        }
        string token = GetAuthorization();
        // The 'Bearer ' prefix is stripped so the cache and the caller get the bare, possibly
        // encoded, token.
        if (token.StartsWith("Bearer ", StringComparison.Ordinal))
        {
          token = StringHelper.ss(token, "Bearer ".Length);
        }
        timestamps[0] = IoUtil.UtcNowMillis();
        expirations[0] = GetAccessTokenExpiration();
        string format = "OAuth token obtained. (timestamp=%lld, expire=%lld)";
        object[] values = new object[] { timestamps[0], expirations[0] };
        HH(TextBuilder.HF(format, values));
        // The cache key is computed again after authorization, and HasValidToken supplies the
        // refresh token to store.
        StoreCacheEntry(GetCacheKey(), token, HasValidToken(), timestamps[0], expirations[0], true);
        OnWriteTokenCache(GetGrantType(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetAccessToken(), token, HasValidToken(), timestamps[0], expirations[0]);
        if (useWebServer && ((PassiveDataConnection)webServer).n())
        {
          StopWebServer();
        }
        return token;
      }
    }
    /// <summary>
    /// Replaces any entry for key by removing its four values from the highest index down, so
    /// earlier removals do not shift later ones; key index 1 removes values 7, 6, 5 and 4. The new
    /// entry is appended at the end. persist true also writes it to cacheFile, and LoadCacheFile
    /// passes false so it does not write back what it just read.
    /// </summary>
    private void StoreCacheEntry(string key, string token, string refresh, long timestamp, long expiresIn, bool persist)
    {
      int index = cacheKeys.IndexOf(key);
      if (index >= 0)
      {
        cacheKeys.RemoveAt(index);
        cacheValues.RemoveAt(index * 4 + 3);
        cacheValues.RemoveAt(index * 4 + 2);
        cacheValues.RemoveAt(index * 4 + 1);
        cacheValues.RemoveAt(index * 4);
      }
      cacheKeys.Add(key);
      cacheValues.Add(token);
      cacheValues.Add(refresh);
      cacheValues.Add("" + timestamp);
      cacheValues.Add("" + expiresIn);
      if (persist)
      {
        WriteCacheFile(key);
      }
    }
    /// <summary>
    /// Writes only the entry for key, as the key lines followed by the four value lines, replacing
    /// any earlier content, so the file holds one entry at a time. An empty cacheFile means no
    /// file. The lock file guards the write, and any failure is thrown as code 304.
    /// </summary>
    private void WriteCacheFile(string key)
    {
      if (cacheFile.Length == 0)
      {
        return;
      }
      bool locked = false;
      HH("Writing OAuth token information to file '" + cacheFile + "'.");
      try
      {
        int index = cacheKeys.IndexOf(key);
        string content = key
          + "OauthToken=" + cacheValues[index * 4]
          + "\r\nOauthRefreshToken=" + cacheValues[index * 4 + 1]
          + "\r\nOauthTokenTimestamp=" + cacheValues[index * 4 + 2]
          + "\r\nOauthTokenExpiresIn=" + cacheValues[index * 4 + 3];
        LockFile(cacheFile);
        locked = true;
        WriteFile(StringHelper.wr(content), cacheFile);
        UnlockFile(cacheFile);
        // locked is cleared once unlocking succeeds, so finally unlocks only when the write failed
        // partway.
        locked = false;
      }
      catch (Exception e)
      {
        throw new ArchiveException(304, "Failed to write OAuth token information to file '" + cacheFile + "'. " + ArchiveException.A(e));
      }
      finally
      {
        if (locked)
        {
          UnlockFile(cacheFile);
        }
      }
    }
    /// <summary>
    /// An existing file at path is first passed to j(), then written through a FileSink in mode
    /// 'w'. Errors become ArchiveException, and an IOException on close is ignored.
    /// </summary>
    private static void WriteFile(byte[] data, string path)
    {
      FileSink sink = null;
      try
      {
        FileHandle file = new FileHandle(path);
        if (file.H())
        {
          file.j();
        }
        sink = new FileSink(path, "w");
        sink.m(data, 0, data.Length);
      }
      catch (Exception e)
      {
        throw new ArchiveException(e);
      }
      finally
      {
        if (sink != null)
        {
          try
          {
            sink.bVu();
          }
          catch (IOException)
          {
          }
        }
      }
    }
    /// <summary>
    /// Works on path + '.lock', retrying through ra() for up to 2000 ms. An existing lock file
    /// whose W() lags the clock by more than 2000 ms is passed to j() and the loop retries. After
    /// the deadline, the first recorded error, or an already-locked message, is thrown with code 0.
    /// </summary>
    private void LockFile(string path)
    {
      string lockPath = path + ".lock";
      long deadline = IoUtil.UtcNowMillis() + 2000L;
      string error = null;
      while (IoUtil.UtcNowMillis() < deadline)
      {
        FileHandle lockFile = new FileHandle(lockPath);
        if (!lockFile.H())
        {
          try
          {
            if (lockFile.ra())
            {
              HH("Locked file '" + path + "' successfully.");
              return;
            }
            if (error == null)
            {
              error = "Lock file '" + path + "' failed.";
            }
          }
          catch (IOException e)
          {
            if (error == null)
            {
              error = ArchiveException.A(e);
            }
          }
        }
        else if (lockFile.W() < IoUtil.UtcNowMillis() - 2000L)
        {
          try
          {
            lockFile.j();
          }
          catch (Exception)
          {
          }
        }
        fy();
      }
      if (error == null)
      {
        error = "The file '" + path + "' is already locked by another process.";
      }
      throw new ArchiveException(0, error);
    }
    /// <summary>
    /// Returns at once when H() reports no lock file. Otherwise it retries j() on the lock file for
    /// up to 2000 ms and throws code 0 with the first error if that never succeeds.
    /// </summary>
    private void UnlockFile(string path)
    {
      string lockPath = path + ".lock";
      string error = null;
      long deadline = IoUtil.UtcNowMillis() + 2000L;
      while (IoUtil.UtcNowMillis() < deadline)
      {
        FileHandle lockFile = new FileHandle(lockPath);
        if (!lockFile.H())
        {
          return;
        }
        try
        {
          if (lockFile.j())
          {
            HH("Unlocked file '" + path + "' successfully.");
            return;
          }
        }
        catch (Exception e)
        {
          if (error == null)
          {
            error = ArchiveException.A(e);
          }
        }
        fy();
      }
      if (error == null)
      {
        error = "Unlocking file '" + path + "' failed.";
      }
      throw new ArchiveException(0, error);
    }
    private string GetCacheKey()
    {
      return BuildCacheKey(GetGrantType(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetAccessToken());
    }
    /// <summary>
    /// The key is a block of CRLF-terminated name=value lines. WriteCacheFile writes it as is, and
    /// LoadCacheFile rebuilds it from parsed values, so any change here has to be mirrored there or
    /// stored entries stop matching. Because the secret is part of the key, changing it misses the
    /// cache.
    /// </summary>
    private string BuildCacheKey(int grant, string client, string secret, string authUrl, string tokenUrl, string scopeValue)
    {
      return "OauthGrantType=" + grant
        + "\r\nOauthClientID=" + client
        + "\r\nOauthClientSecret=" + secret
        + "\r\nOauthServerAuthURL=" + authUrl
        + "\r\nOauthServerTokenURL=" + tokenUrl
        + "\r\nOauthAuthorizationScope=" + scopeValue
        + "\r\n";
    }
    /// <summary>
    /// Loads the file only while the memory cache is empty, so after the first load or store, later
    /// calls use memory only. A missing key leaves the caller's arrays as given.
    /// </summary>
    private void ReadCacheEntry(string[] tokens, string[] refreshTokens, long[] timestamps, long[] expirations)
    {
      if (cacheKeys.Count == 0)
      {
        LoadCacheFile();
      }
      int index = cacheKeys.IndexOf(GetCacheKey());
      if (index >= 0)
      {
        tokens[0] = cacheValues[index * 4];
        refreshTokens[0] = cacheValues[index * 4 + 1];
        timestamps[0] = long.Parse(cacheValues[index * 4 + 2]);
        expirations[0] = long.Parse(cacheValues[index * 4 + 3]);
      }
    }
    /// <summary>
    /// Rebuilds the memory cache from cacheFile, holding the lock only while reading the bytes.
    /// Every failure, including a missing required field or an unparsable number, goes to Log(305,
    /// ...) instead of being thrown, so a bad cache file only means there is no cached token.
    /// </summary>
    private void LoadCacheFile()
    {
      cacheKeys.Clear();
      cacheValues.Clear();
      if (cacheFile.Length == 0)
      {
        return;
      }
      bool locked = false;
      HH("Reading OAuth token information from file '" + cacheFile + "'.");
      try
      {
        FileHandle file = new FileHandle(cacheFile);
        // Both file.H() and file.rU() must hold; otherwise the file is treated as absent.
        if (!(file.H() && file.rU()))
        {
          HH("File '" + cacheFile + "' doesn't exist.");
          return;
        }
        LockFile(cacheFile);
        locked = true;
        byte[] data = CertificateChainValidator2.ed(cacheFile);
        UnlockFile(cacheFile);
        locked = false;
        string content = StringHelper.rG(data);
        string grantText = "";
        string clientText = "";
        string secretText = "";
        string authUrlText = "";
        string tokenUrlText = "";
        string scopeText = "";
        string tokenText = "";
        string refreshText = "";
        string timestampText = "";
        string expiresText = "";
        string[] lines = StringHelper.yJ(content, "\r\n", true);
        for (int index = 0; index < lines.Length; index++)
        {
          string line = lines[index];
          // A line ending in '=' gets a space appended before splitting. Any line that does not
          // split into exactly two parts is skipped.
          if (lines[index].Length > 0 && line.EndsWith("=", StringComparison.Ordinal))
          {
            lines[index] = line + " ";
          }
          string[] pair = StringHelper.U(lines[index], "=", true, true);
          if (pair.Length != 2)
          {
            HH("Invalid OAuth cache file line '" + lines[index] + "', ignoring it.");
            continue;
          }
          // A name that appears again overwrites its earlier value, so the file yields at most one
          // entry.
          if (pair[0].Equals("OauthGrantType"))
          {
            grantText = pair[1];
          }
          if (pair[0].Equals("OauthClientID"))
          {
            clientText = pair[1];
          }
          if (pair[0].Equals("OauthClientSecret"))
          {
            secretText = pair[1];
          }
          if (pair[0].Equals("OauthServerAuthURL"))
          {
            authUrlText = pair[1];
          }
          if (pair[0].Equals("OauthServerTokenURL"))
          {
            tokenUrlText = pair[1];
          }
          if (pair[0].Equals("OauthAuthorizationScope"))
          {
            scopeText = pair[1];
          }
          if (pair[0].Equals("OauthToken"))
          {
            tokenText = pair[1];
          }
          if (pair[0].Equals("OauthRefreshToken"))
          {
            refreshText = pair[1];
          }
          if (pair[0].Equals("OauthTokenTimestamp"))
          {
            timestampText = pair[1];
          }
          if (pair[0].Equals("OauthTokenExpiresIn"))
          {
            expiresText = pair[1];
          }
        }
        if (grantText.Length == 0)
        {
          throw new Exception("'OauthGrantType' is missing.");
        }
        if (clientText.Length == 0)
        {
          throw new Exception("'OauthClientID' is missing.");
        }
        if (secretText.Length == 0)
        {
          throw new Exception("'OauthClientSecret' is missing.");
        }
        if (authUrlText.Length == 0)
        {
          throw new Exception("'OauthServerAuthURL' is missing.");
        }
        if (tokenUrlText.Length == 0)
        {
          throw new Exception("'OauthServerTokenURL' is missing.");
        }
        if (timestampText.Length == 0)
        {
          throw new Exception("'OauthTokenTimestamp' is missing.");
        }
        if (expiresText.Length == 0)
        {
          throw new Exception("'OauthTokenExpiresIn' is missing.");
        }
        // Scope is the only key field allowed to be empty, and either the token or the refresh
        // token is enough.
        if (tokenText.Length == 0 && refreshText.Length == 0)
        {
          throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");
        }
        string key = BuildCacheKey(int.Parse(grantText), clientText, secretText, authUrlText, tokenUrlText, scopeText);
        StoreCacheEntry(key, tokenText, refreshText, long.Parse(timestampText), long.Parse(expiresText), false);
        HH("Loaded OAuth cache file '" + cacheFile + "' successfully.");
      }
      catch (Exception e)
      {
        Log(305, "Failed to read OAuth token information from file '" + cacheFile + "'. " + ArchiveException.A(e));
      }
      finally
      {
        if (locked)
        {
          UnlockFile(cacheFile);
        }
      }
    }
    /// <summary>
    /// Receives the key parts and the arrays already filled from the built-in cache, and may
    /// overwrite them in place. The default does nothing.
    /// </summary>
    public virtual void OnReadTokenCache(int grant, string client, string secret, string authUrl, string tokenUrl, string scopeValue, string[] tokens, string[] refreshTokens, long[] timestamps, long[] expirations)
    {
    }
    /// <summary>
    /// Receives the new entry after it has been stored in the built-in cache. The default does
    /// nothing.
    /// </summary>
    public virtual void OnWriteTokenCache(int grant, string client, string secret, string authUrl, string tokenUrl, string scopeValue, string token, string refresh, long timestamp, long expiresIn)
    {
    }
    public void StartWebServer()
    {
      webServer.r(webServerHost, GetWebServerPort());
    }
    public void StopWebServer()
    {
      webServer.r();
    }

    /// <summary>
    /// Restores the authorization defaults through ResetState before the inherited calls run.
    /// </summary>
    public override void Reset()
    {
      ResetState();
      pw(ByteConstants.DefaultKey);
      base.fS(4);
    }
    /// <summary>
    /// Sets interrupted before calling the base, so the wait loops see it on their next pass.
    /// </summary>
    public override void fh()
    {
      interrupted = true;
      base.fh();
    }
    /// <summary>
    /// Queries tokenInfoUrl with the current token as the access_token query value and stores every
    /// top-level field, with its name lowercased, in the token-info lists. A failure without a body
    /// is rethrown. With a body, the fields are stored first and a new exception is thrown with
    /// failure.U() and the text of the reply's error field.
    /// </summary>
    public void ValidateToken()
    {
      tokenInfoFieldValues.Clear();
      tokenInfoFieldNames.Clear();
      ArchiveException failure = null;
      try
      {
        pw(ByteConstants.DefaultKey);
        pq(tokenInfoUrl + "?access_token=" + GetToken());
        fS(1);
      }
      catch (ArchiveException e)
      {
        failure = e;
      }
      string response = base.J.B(Np());
      if (failure != null && IsBlank(response))
      {
        throw failure;
      }
      string error = "";
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal))
      {
        throw new ArchiveException(811, "Unexpected response: " + response);
      }
      responseJson.l();
      responseJson.buZ(true);
      responseJson.bbb(true);
      responseJson.bbk(response);
      responseJson.bbG("/");
      for (JsonNode2 node = responseJson.k.U(); node != null; node = node.n())
      {
        string name = node.T().ToLower(CultureInfo.InvariantCulture);
        string value = node.le();
        if (name.Equals("error"))
        {
          error = value;
        }
        tokenInfoFieldNames.Add(name);
        tokenInfoFieldValues.Add(value);
      }
      if (failure != null)
      {
        throw new ArchiveException(failure.U(), error);
      }
    }
    /// <summary>
    /// A bare key returns the current value; a key with a value sets it and normally returns an
    /// empty string. Unknown keys go to base.cJ. Read-only keys such as TokenInfoFieldCount or
    /// JWTPayload return an empty string when given a value. ValidateToken runs the check in either
    /// form.
    /// </summary>
    protected internal override string cJ(ConfigEntry entry)
    {
      int index;
      if (entry.KeyIs("AuthorizationURL"))
      {
        if (entry.IsBareKey())
        {
          return authorizationUrl;
        }
        authorizationUrl = entry.GetValue();
        // A non-blank value fixes the URL for the next browser launch. A blank value lets the
        // flows rebuild it.
        regenerateAuthUrl = IsBlank(authorizationUrl);
      }
      else if (entry.KeyIs("WebServerHost"))
      {
        if (entry.IsBareKey())
        {
          return webServerHost;
        }
        webServerHost = entry.GetValue();
      }
      else if (entry.KeyIs("ReUseWebServer"))
      {
        if (entry.IsBareKey())
        {
          return "" + reuseWebServer;
        }
        reuseWebServer = entry.GetBoolean();
      }
      else if (entry.KeyIs("AuthorizationTokenType"))
      {
        if (entry.IsBareKey())
        {
          return GetTokenTypeName();
        }
        SetTokenType(entry.GetValue());
      }
      else if (entry.KeyIs("WebServerResponse"))
      {
        if (entry.IsBareKey())
        {
          return GetWebServerResponse();
        }
        SetWebServerResponse(entry.GetValue());
      }
      else if (entry.KeyIs("WebServerFailedResponse"))
      {
        if (entry.IsBareKey())
        {
          return GetWebServerFailedResponse();
        }
        SetWebServerFailedResponse(entry.GetValue());
      }
      else if (entry.KeyIs("PollingInterval"))
      {
        if (entry.IsBareKey())
        {
          return "" + pollingInterval;
        }
        pollingInterval = entry.GetInt();
      }
      else if (entry.KeyIs("BrowserResponseTimeout"))
      {
        if (entry.IsBareKey())
        {
          return "" + browserResponseTimeout;
        }
        browserResponseTimeout = entry.GetInt();
      }
      else if (entry.KeyIs("DeviceUserCode") && entry.IsBareKey())
      {
        return GetParameterValue("user_code");
      }
      else if (entry.KeyIs("TokenInfoURL"))
      {
        if (entry.IsBareKey())
        {
          return tokenInfoUrl ?? "";
        }
        tokenInfoUrl = entry.GetRawValue();
      }
      else if (entry.KeyIs("ValidateToken"))
      {
        ValidateToken();
      }
      else if (entry.KeyIs("TokenInfoFieldCount"))
      {
        if (entry.IsBareKey())
        {
          return "" + tokenInfoFieldNames.Count;
        }
      }
      else if (entry.KeyIs("TokenInfoFieldName"))
      {
        if (entry.IsBareKey())
        {
          return "" + tokenInfoFieldNames[entry.ParseIndex()];
        }
      }
      else if (entry.KeyIs("TokenInfoFieldValue"))
      {
        if (entry.IsBareKey())
        {
          return "" + tokenInfoFieldValues[entry.ParseIndex()];
        }
      }
      else if (entry.KeyIs("JWTCertStoreType"))
      {
        if (entry.IsBareKey())
        {
          return "" + jwtCertStoreType;
        }
        jwtCertStoreType = entry.GetInt();
      }
      else if (entry.KeyIs("JWTCertStore"))
      {
        if (entry.IsBareKey())
        {
          return jwtCertStore;
        }
        jwtCertStore = entry.GetValue();
      }
      else if (entry.KeyIs("JWTCertStorePassword"))
      {
        if (entry.IsBareKey())
        {
          return jwtCertStorePassword;
        }
        jwtCertStorePassword = entry.GetValue();
      }
      else if (entry.KeyIs("JWTCertSubject"))
      {
        if (entry.IsBareKey())
        {
          return jwtCertSubject;
        }
        jwtCertSubject = entry.GetValue();
      }
      else if (entry.KeyIs("JWTIssuer"))
      {
        if (entry.IsBareKey())
        {
          return jwtIssuer;
        }
        jwtIssuer = entry.GetValue();
      }
      else if (entry.KeyIs("JWTAudience"))
      {
        if (entry.IsBareKey())
        {
          return jwtAudience;
        }
        jwtAudience = entry.GetValue();
      }
      else if (entry.KeyIs("JWTSubject"))
      {
        if (entry.IsBareKey())
        {
          return jwtSubject;
        }
        jwtSubject = entry.GetValue();
      }
      else if (entry.KeyIs("JWTSignatureAlgorithm"))
      {
        if (entry.IsBareKey())
        {
          return GetJwtSignatureAlgorithm();
        }
        SetJwtSignatureAlgorithm(entry.GetValue());
      }
      else if (entry.KeyIs("JWTValidityTime"))
      {
        if (entry.IsBareKey())
        {
          return "" + jwtValidityTime;
        }
        jwtValidityTime = entry.GetInt();
      }
      else if (entry.KeyIs(""))
      {
        if (entry.IsBareKey())
        {
          return GetServiceAccountJson();
        }
        SetServiceAccountJson(entry.GetValue());
      }
      else if (entry.KeyIs("JWTServiceProvider"))
      {
        if (entry.IsBareKey())
        {
          return "" + jwtServiceProvider;
        }
        jwtServiceProvider = entry.GetInt();
      }
      else if (entry.KeyIs("JWTPayload"))
      {
        if (entry.IsBareKey())
        {
          return jwtPayload;
        }
      }
      else if (entry.KeyIs("JWTXPath"))
      {
        if (entry.IsBareKey())
        {
          return jwtJson.qj();
        }
        jwtJson.bbG(entry.GetValue());
      }
      else if (entry.KeyIs("JWTXText"))
      {
        if (entry.IsBareKey())
        {
          return jwtJson.qh();
        }
      }
      else if (entry.KeyIs("JWTXChildCount"))
      {
        if (entry.IsBareKey())
        {
          return "" + jwtJson.qg();
        }
      }
      else if (entry.KeyIs("JWTXChildName"))
      {
        if (entry.IsBareKey())
        {
          index = entry.ParseIndex();
          // The child index is checked against qg(), and an out-of-range index falls through to
          // the empty-string return.
          if (index >= 0 && index < jwtJson.qg())
          {
            return ((JsonNode2)jwtJson.qt()[index]).T();
          }
        }
      }
      else if (entry.KeyIs("JWTXChildXText"))
      {
        if (entry.IsBareKey())
        {
          index = entry.ParseIndex();
          if (index >= 0 && index < jwtJson.qg())
          {
            return ((JsonNode2)jwtJson.qt()[index]).le();
          }
        }
      }
      else if (entry.KeyIs("JWTXElement"))
      {
        if (entry.IsBareKey())
        {
          return jwtJson.qw();
        }
      }
      else if (entry.KeyIs("JWTXParent"))
      {
        if (entry.IsBareKey())
        {
          return jwtJson.qi();
        }
      }
      else if (entry.KeyIs("JWTXSubTree"))
      {
        if (entry.IsBareKey())
        {
          return jwtJson.qm();
        }
      }
      else if (entry.KeyIs("FormVarCount"))
      {
        if (entry.IsBareKey())
        {
          return "" + formVarNames.Count();
        }
        int count = entry.GetInt();
        formVarNames.Truncate(count);
        formVarValues.Truncate(count);
      }
      else if (entry.KeyIs("FormVarValue"))
      {
        index = entry.ParseIndex();
        // An index at or beyond the current count is ignored for both reading and writing and
        // returns an empty string. In this class, new names are added only by SetResource.
        if (index >= formVarValues.Count())
        {
          return "";
        }
        if (entry.IsBareKey())
        {
          return formVarValues.GetItem(index);
        }
        formVarValues.InsertAt(index, entry.GetValue());
        return "";
      }
      else if (entry.KeyIs("FormVarName"))
      {
        index = entry.ParseIndex();
        if (index >= formVarNames.Count())
        {
          return "";
        }
        if (entry.IsBareKey())
        {
          return formVarNames.GetItem(index);
        }
        formVarNames.InsertAt(index, entry.GetValue());
        return "";
      }
      else if (entry.KeyIs("Office365Resource"))
      {
        if (entry.IsBareKey())
        {
          return GetResource();
        }
        SetResource(entry.GetValue());
        return "";
      }
      else if (entry.KeyIs("Office365ServiceCapability"))
      {
        if (entry.IsBareKey())
        {
          return office365ServiceCapability;
        }
        office365ServiceCapability = entry.GetValue();
        return "";
      }
      else if (entry.KeyIs("Office365ServiceAPIVersion"))
      {
        if (entry.IsBareKey())
        {
          return office365ServiceApiVersion;
        }
        office365ServiceApiVersion = entry.GetValue();
        return "";
      }
      else if (entry.KeyIs("Office365ServiceEndpoint"))
      {
        if (entry.IsBareKey())
        {
          return office365ServiceEndpoint;
        }
        return "";
      }
      else if (entry.KeyIs("IncludeEmptyRedirectURI"))
      {
        if (entry.IsBareKey())
        {
          return includeEmptyRedirectUri ? "True" : "False";
        }
        includeEmptyRedirectUri = entry.GetBoolean();
      }
      else if (entry.KeyIs("AccessTokenExp") && entry.IsBareKey())
      {
        return "" + GetAccessTokenExpiration();
      }
      else if (entry.KeyIs("AuthMethod"))
      {
        if (entry.IsBareKey())
        {
          return "" + authMethod;
        }
        authMethod = entry.GetInt();
      }
      else if (entry.KeyIs("CodeChallengeMethod") || entry.KeyIs("PKCEChallengeEncoding"))
      {
        if (entry.IsBareKey())
        {
          return "" + pkceMethod;
        }
        pkceMethod = entry.GetInt();
      }
      else if (entry.KeyIs("DeviceGrantType"))
      {
        if (entry.IsBareKey())
        {
          return deviceGrantType;
        }
        deviceGrantType = entry.GetValue();
      }
      else if (entry.KeyIs("CreateNoWindow"))
      {
        if (entry.IsBareKey())
        {
          return "" + createNoWindow;
        }
        createNoWindow = entry.GetBoolean();
      }
      else if (entry.KeyIs("EncodeBearerToken"))
      {
        if (entry.IsBareKey())
        {
          return encodeBearerToken ? "True" : "False";
        }
        encodeBearerToken = entry.GetBoolean();
      }
      else if (entry.KeyIs("ResponseSuccessHeading"))
      {
        if (entry.IsBareKey())
        {
          return successHeading;
        }
        successHeading = entry.GetRawValue();
        // Changing a heading or message blanks the cached page, and HandleRequest rebuilds it with
        // the new text on the next callback.
        webServerResponse = "";
      }
      else if (entry.KeyIs("ResponseSuccessMessage"))
      {
        if (entry.IsBareKey())
        {
          return successMessage;
        }
        successMessage = entry.GetRawValue();
        webServerResponse = "";
      }
      else if (entry.KeyIs("ResponseFailureHeading"))
      {
        if (entry.IsBareKey())
        {
          return failureHeading;
        }
        failureHeading = entry.GetRawValue();
        webServerFailedResponse = "";
      }
      else if (entry.KeyIs("ResponseFailureMessage"))
      {
        if (entry.IsBareKey())
        {
          return failureMessage;
        }
        failureMessage = entry.GetRawValue();
        webServerFailedResponse = "";
      }
      else if (entry.KeyIs("ResponseHelpURL"))
      {
        if (entry.IsBareKey())
        {
          return helpUrl;
        }
        helpUrl = entry.GetRawValue();
        // Links and images appear on both pages, so both cached pages are blanked.
        ClearResponses();
      }
      else if (entry.KeyIs("ResponseLicenseURL"))
      {
        if (entry.IsBareKey())
        {
          return licenseUrl;
        }
        licenseUrl = entry.GetRawValue();
        ClearResponses();
      }
      else if (entry.KeyIs("ResponseCompanyURL"))
      {
        if (entry.IsBareKey())
        {
          return companyUrl;
        }
        companyUrl = entry.GetRawValue();
        ClearResponses();
      }
      else if (entry.KeyIs("ResponseProductURL"))
      {
        if (entry.IsBareKey())
        {
          return productUrl;
        }
        productUrl = entry.GetRawValue();
        ClearResponses();
      }
      else if (entry.KeyIs("ResponseProductImage"))
      {
        if (entry.IsBareKey())
        {
          return productImage;
        }
        productImage = entry.GetRawValue();
        ClearResponses();
      }
      else if (entry.KeyIs("ResponseCompanyImage"))
      {
        if (entry.IsBareKey())
        {
          return companyImage;
        }
        companyImage = entry.GetRawValue();
        ClearResponses();
      }
      else if (entry.KeyIs("Microsoft365AdminConsentTenant") && entry.IsBareKey())
      {
        return adminConsentTenant;
      }
      else if (entry.KeyIs("Microsoft365AdminConsentError") && entry.IsBareKey())
      {
        return adminConsentError;
      }
      else if (entry.KeyIs("Microsoft365AdminConsentErrorDesc") && entry.IsBareKey())
      {
        return adminConsentErrorDescription;
      }
      else if (entry.KeyIs("Username") || entry.KeyIs("PasswordGrantUsername"))
      {
        if (entry.IsBareKey())
        {
          return userName;
        }
        userName = entry.GetRawValue();
      }
      else if (entry.KeyIs("IncludeClientCredsInBody"))
      {
        if (entry.IsBareKey())
        {
          return "" + includeClientCredsInBody;
        }
        includeClientCredsInBody = entry.GetBoolean();
      }
      else if (entry.KeyIs("PKCEVerifier"))
      {
        if (entry.IsBareKey())
        {
          return GetPkceVerifier();
        }
        SetPkceVerifier(entry.GetValue());
      }
      else
      {
        return base.cJ(entry);
      }
      return "";
    }
    /// <summary>
    /// Calls the base first. In finally, so it also runs when the base throws, it calls
    /// pendingRequests.T() if on thread base.S and pendingRequests.U() is false.
    /// </summary>
    internal override void cO(int code)
    {
      try
      {
        base.cO(code);
      }
      finally
      {
        if ((object)SystemUtils.CurrentThread() == (object)base.S && !pendingRequests.U())
        {
          pendingRequests.T();
        }
      }
    }
    /// <summary>
    /// Blocks a callback thread that is not the owner on the component lock. It pulses waiters,
    /// waits in 20 ms slices until pendingRequests.U() is true, then pulses once more to wake
    /// anything else waiting.
    /// </summary>
    private void WaitForPendingRequests()
    {
      object syncRoot = ((ByteConstants)this).P;
      lock (syncRoot)
      {
        SystemUtils.PulseAll(syncRoot);
        while (!pendingRequests.U())
        {
          SystemUtils.WaitMonitor(syncRoot, 20);
        }
        SystemUtils.PulseAll(syncRoot);
      }
    }
    private void ClearResponses()
    {
      webServerResponse = "";
      webServerFailedResponse = "";
    }
    /// <summary>
    /// Places heading in both the title and the header, followed by the message. The product icon
    /// and company logo appear only when an image is set, and the help and license links only when
    /// their URLs are set. Image HTML comes from LoadImageHtml, so the image file is read each time
    /// a page is built.
    /// </summary>
    private string BuildResponsePage(string heading, string message)
    {
      string productIcon = "";
      string companyLogo = "";
      string helpLink = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
      string licenseLink = licenseUrl.Length > 0 ? "            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n" : "";
      if (productImage.Length > 0)
      {
        productIcon = "            <div class=\"product-icon\">\n              <a href=\""
          + productUrl
          + "\">\n                "
          + GetProductImageHtml()
          + "\n              </a>\n            </div>\n";
      }
      if (companyImage.Length > 0)
      {
        companyLogo = "            <div class=\"logo\">\n              <a href=\""
          + companyUrl
          + "\">\n                "
          + GetCompanyImageHtml()
          + "\n              </a>\n            </div>\n";
      }
      string[] parts = new string[14];
      parts[0] = "<!DOCTYPE html>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n  <title>";
      parts[1] = heading;
      parts[2] = "</title>\n  <style>\n      body {\n        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n        color: #373f43;\n        margin: 0;\n        padding: 0;\n        width: 100%;\n        height: 100%;\n      }\n      img {\n        width: 100%;\n      }\n      #header_container {\n        height: 70px;\n        position: fixed;\n        top: 0;\n        border-bottom: solid 1px gainsboro;\n        background-color: #fff;\n        z-index: 900;\n      }\n      #main .container {\n        width: 100vw;\n        height: 100vh;\n        text-align: center;\n      }\n      .menu-row {\n        display: flex;\n        align-items: center;\n        justify-content: space-between;\n        flex-flow: wrap;\n        min-height: 70px;\n        padding: 0 15px;\n        position: relative;\n      }\n      .row *,\n      .row ::after,\n      .row ::before {\n        -webkit-box-sizing: border-box;\n        -moz-box-sizing: border-box;\n        box-sizing: border-box;\n      }\n      .section-menu {\n        width: 100%;\n      }\n      .section-menu .row,\n      #submenu_container .row {\n        margin: 0;\n      }\n      .menu-logo-column {\n        width: 20% \\9;\n      }\n      a {\n        color: #177cb8;\n        text-decoration: none;\n      }\n      #footer {\n        position: absolute;\n        bottom: 0;\n        width: 100%;\n        height: 2.5rem;\n      }\n      .fixed-footer {\n        width: 100%;\n        position: fixed;\n        bottom: 0;\n        border-top: solid 1px #f1f1f1;\n        padding: 1em 0;\n      }\n      .result {\n        width: calc(100% - 40px);\n        max-width: 500px;\n        left: 0;\n        right: 0;\n        margin-left: auto;\n        margin-right: auto;\n        position: absolute;\n        top: calc(50% - 50px);\n        -ms-transform: translateY(-50%);\n        transform: translateY(-50%);\n        padding: 20px;\n      }\n      @media screen and (max-width: 901px) {\n        .result {\n          top: 50%;\n        }\n      }\n      .result-container {\n        width: 100%;\n        height: 100%;\n        border-radius: 5px;\n        border: 1px #cecece solid;\n      }\n      .result-header {\n        padding: 15px 30px;\n        border-bottom: 1px #cecece solid;\n        text-align: center;\n        font-weight: bolder;\n      }\n      .result-body {\n        padding: 50px 30px 30px;\n      }\n      .product-icon {\n        width: 150px;\n        height: auto;\n        margin: 30px auto 60px;\n      }\n      .result-body p {\n        font-size: 15px;\n        text-align: center;\n        margin: 0 0 5px 0;\n      }\n      .result-legal {\n        padding: 10px;\n        font-size: 13px;\n      }\n      .result-legal .left {\n        float: left;\n      }\n      .result-legal .left .logo {\n        width: 120px;\n        display: block;\n      }\n      .result-legal .left .logo > svg {\n        width: 100%;\n      }\n      .result-legal .right {\n        text-align: right;\n      }\n      .result-legal .right a {\n        color: #aeaeae;\n        margin: 0 5px;\n      }\n    </style>\n</head>\n<body>\n  <div id=\"main\">\n    <div class=\"container\">\n      <div class=\"result\">\n        <div class=\"result-container\">\n          <div class=\"result-header\">";
      parts[3] = heading;
      parts[4] = "</div>\n          <div class=\"result-body\">\n";
      parts[5] = productIcon;
      parts[6] = "            <div class=\"result-text\">\n              <p>";
      parts[7] = message;
      parts[8] = "</p>\n            </div>\n          </div>\n        </div>\n        <div class=\"result-legal\">\n          <div class=\"left\">\n";
      parts[9] = companyLogo;
      parts[10] = "          </div>\n          <div class=\"right\">\n";
      parts[11] = helpLink;
      parts[12] = licenseLink;
      parts[13] = "          </div>\n        </div>\n      </div>\n    </div>\n  </div>\n</body>\n</html>";
      return string.Concat(parts);
    }
    /// <summary>
    /// Parses the query into parameters, takes the code, token or consent result according to the
    /// flow, and answers with the success or failure page, or 404 for any path other than '/'. A
    /// request on a thread other than base.S is queued, and the caller waits until pendingRequests
    /// reports it handled.
    /// </summary>
    internal void HandleRequest(string connectionId, string requestUri)
    {           // Localhost Web Server & OAuth Response Handling
      if (base.S != null && (object)SystemUtils.CurrentThread() != (object)base.S)
      {
        pendingRequests.B(connectionId, requestUri);
        WaitForPendingRequests();
        return;
      }
      string path = requestUri;
      string query = "";
      int queryStart = requestUri.IndexOf("?", StringComparison.Ordinal);
      // queryStart > 0 means a URI that begins with '?' is kept whole as the path and yields no
      // parameters.
      if (queryStart > 0)
      {
        path = StringHelper.yN(requestUri, 0, queryStart);
        query = StringHelper.ss(requestUri, queryStart + 1);
      }
      bool authorized = false;
      StringList pairs = new StringList();
      SplitInto(query, "&", pairs);
      parameters.Clear();
      StringList pair = new StringList();
      for (int index = 0; index < pairs.Count(); index++)
      {
        pair.Clear();
        // Each piece is split on '=' and kept only when it gives exactly two tokens, so a bare
        // 'flag' or 'a=b=c' is dropped. The value goes through StringHelper.rC before being
        // stored.
        SplitInto(pairs.GetItem(index), "=", pair);
        if (pair.Count() == 2)
        {
          pair.InsertAt(1, StringHelper.rC(pair.GetItem(1)));
          parameters.Add(new NameValuePair(pair.GetItem(0), pair.GetItem(1), false));
        }
      }
      string name, value;
      // Admin consent counts as authorized only when admin_consent equals 'true' under
      // StringHelper.sj. Tenant and error fields are recorded either way.
      if (grantType == 4)
      {
        for (int index = 0; index < parameters.Count; index++)
        {
          name = ((NameValuePair)parameters[index]).U().ToLower(CultureInfo.InvariantCulture);
          value = ((NameValuePair)parameters[index]).r();
          if (name.Equals("tenant"))
          {
            adminConsentTenant = value;
          }
          else if (name.Equals("admin_consent"))
          {
            authorized = StringHelper.sj(value, "true");
            adminConsentGranted = authorized;
          }
          else if (name.Equals("error"))
          {
            adminConsentError = value;
          }
          else if (name.Equals("error_description"))
          {
            adminConsentErrorDescription = value;
          }
        }
      }
      else if (IsGrantType(1))
      {
        // In an implicit redirect the token sits in the URL fragment, which browsers do not send
        // to the server. The first request therefore gets a page whose script re-requests the
        // resolver path with the fragment as the query. The method returns without ending the
        // wait, so the loop keeps running for that second request.
        if (!path.Equals("/nsoftwareURLFragmentResolver"))
        {
          string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '"
            + (webServer.mK() ? "https://" : "http://")
            + webServer.fS()
            + ":"
            + webServer.fZ()
            + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
          string reply = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nContent-Type: text/html\r\n";
          reply = reply + "\r\n" + page;
          webServer.q((object)connectionId, StringHelper.wr(reply));
          return;
        }
        // The resolver request is then handled as '/', so it gets the normal page and ends the
        // wait.
        path = "/";
        for (int index = 0; index < parameters.Count; index++)
        {
          name = ((NameValuePair)parameters[index]).U().ToLower(CultureInfo.InvariantCulture);
          value = ((NameValuePair)parameters[index]).r();
          if (name.Equals("access_token"))
          {
            SetToken(value);
            authorized = true;
          }
          else if (name.Equals("refresh_token"))
          {
            SetRefreshToken(value);
          }
          else if (name.Equals("token_type"))
          {
            SetTokenType(value);
          }
          else if (name.Equals("expires_in"))
          {
            SetExpiration(value);
          }
          else if (name.Equals("code"))
          {
            SetAuthorizationCode(value);
          }
        }
      }
      else
      {
        // Other flows take only the first 'code' pair, matched without regard to case.
        for (int index = 0; index < parameters.Count; index++)
        {
          if (EqualsIgnoreCase(((NameValuePair)parameters[index]).U(), "code"))
          {
            authorizationCode = ((NameValuePair)parameters[index]).r();
            authorized = true;
            break;
          }
        }
      }
      bool notFound = false;
      // Any other path gets a 404 and leaves the wait running.
      if (path != null && !path.Equals("/"))
      {
        notFound = true;
      }
      // Pages blanked by config changes are rebuilt here from the current settings.
      if (webServerResponse.Length == 0)
      {
        webServerResponse = BuildResponsePage(successHeading, successMessage);
      }
      if (webServerFailedResponse.Length == 0)
      {
        webServerFailedResponse = BuildResponsePage(failureHeading, failureMessage);
      }
      string[] headers = new string[] { "Content-Type: text/html\r\n" };
      string[] body = new string[] { authorized ? webServerResponse : webServerFailedResponse };
      if (notFound)
      {
        headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
        body[0] = "Not Found";
      }
      HH("Redirecting to the embedded web server.");
      // OnReturnUrl may replace the headers and body. The steps below complete whatever it leaves:
      // a status line is added if missing, a final CRLF is ensured, and Content-Length is set from
      // the body length, e.g. 9 for 'Not Found'.
      OnReturnUrl(path, query, headers, body);
      string response = headers[0];
      if (!response.StartsWith("HTTP/", StringComparison.Ordinal))
      {
        response = "HTTP/1.1 200 OK\r\n" + response;
      }
      if (!response.EndsWith("\r\n", StringComparison.Ordinal))
      {
        response += "\r\n";
      }
      if (response.IndexOf("Content-Length", StringComparison.Ordinal) < 0)
      {
        response = response + "Content-Length: " + body[0].Length + "\r\n";
      }
      response = response + "\r\n" + body[0];
      webServer.q((object)connectionId, StringHelper.wC(response));
      webServer.r(connectionId);
      // Only a request to '/' ends the wait, using the same v(false) call the wait loops use on
      // interrupt and timeout.
      if (!notFound)
      {
        webServer.v(false);
        webServer.I();
      }
    }
    /// <summary>
    /// By default passes the path, query and the one-element header and body arrays to the
    /// listener, which may change them in place.
    /// </summary>
    public virtual void OnReturnUrl(string path, string query, string[] headers, string[] body)
    {
      if (listener != null)
      {
        listener.I(path, query, headers, body);
      }
    }
    /// <summary>
    /// By default forwards to the listener, which may replace the URL or command, or blank the
    /// command so no browser starts.
    /// </summary>
    public virtual void OnLaunchBrowser(string[] url, string[] command)
    {
      if (listener != null)
      {
        listener.d(url, command);
      }
    }
    /// <summary>
    /// These overrides forward inherited events to the listener when there is one and otherwise do
    /// nothing. y, b and a forward only when their first argument is 1, and yL runs the base
    /// version first.
    /// </summary>
    public override void yJ(int aa, string ab)
    {
      if (listener != null)
      {
        listener.W(aa, ab);
      }
    }
    public override void DV(string aa, int ab, string ac, string ae)
    {
      if (listener != null)
      {
        listener.S(aa, ab, ac);
      }
    }
    public override void yN(string aa, bool[] ab)
    {
      if (listener != null)
      {
        listener.u(aa, ab);
      }
    }
    public override void yL(int aa, string ab)
    {
      base.yL(aa, ab);
      if (listener != null)
      {
        listener.l(aa, ab);
      }
    }
    public override void aw(string aa, string ab)
    {
      if (listener != null)
      {
        listener.m(aa, ab);
      }
    }
    public override void k(string aa, string ab, string ac, string ae, string ag, bool ah)
    {
      if (listener != null)
      {
        listener.K(aa, ab, ac, ae, ag, ah);
      }
    }
    public override void y(int aa)
    {
      if (aa == 1 && listener != null)
      {
        listener.v(aa);
      }
    }
    public override void b(int aa, long ab, int ac, byte[] ae)
    {
      if (aa == 1 && listener != null)
      {
        listener.W(aa, ab, ac, ae);
      }
    }
    public override void a(int aa)
    {
      if (aa == 1 && listener != null)
      {
        listener.J(aa);
      }
    }
    /// <summary>
    /// This overload also receives cache-file read errors from LoadCacheFile, which are dropped
    /// when there is no listener.
    /// </summary>
    public override void Log(int code, string message)
    {
      if (listener != null)
      {
        listener.Y(code, message);
      }
    }
    public override void we(string aa, int ab, string ac)
    {
      if (listener != null)
      {
        listener.m(aa, ab, ac);
      }
    }
    public override void Log(int code, string message, string detail)
    {
      if (listener != null)
      {
        listener.I(code, message, detail);
      }
    }
    /// <summary>
    /// Collects standard-error lines from the launcher process, ignoring empty ones. Errors has to
    /// be set before the process starts, as LaunchBrowser does.
    /// </summary>
    private sealed class ProcessErrorCollector
    {
      public StringBuilder Errors;

      public void OnErrorData(object sender, System.Diagnostics.DataReceivedEventArgs e)
      {
        if (!string.IsNullOrEmpty(e.Data))
        {
          Errors.Append(e.Data + Environment.NewLine);
        }
      }
    }
  }
}
