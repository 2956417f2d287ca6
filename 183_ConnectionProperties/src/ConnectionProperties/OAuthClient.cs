/*
 * Obtains OAuth access tokens over HTTP for several grant flows and returns them as a Bearer
 * authorization header value. GetOAuthToken is the cached entry point: it checks an in-memory
 * cache that can be backed by a file, and otherwise calls GetAuthorizationHeader.
 * GetAuthorizationHeader dispatches on authMode and authorizationType to the browser,
 * supplied-code, device, password, client-credentials, JWT or admin-consent path. Each token path
 * builds a form body and posts it through PostTokenRequest, which parses the JSON reply into
 * queryParams and the token fields. Browser paths start the embedded web server and loop until
 * HandleRedirect records the code or token from the redirect. Settings arrive through
 * processConfigOption keys and the public setters, and must be in place before a token is
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace ConnectionProperties
{
	/// <summary>
	/// All state is per instance and changes between calls; every request reuses the inherited
	/// setUrl, setPostData and performAction plumbing of HttpRequestClient.
	/// </summary>
	internal class OAuthClient : HttpRequestClient
	{
		/// <summary>
		/// Empty means no token yet. Most grant paths return early while it is non-empty, so a
		/// stale value must be cleared, for example through reset, before a new token can be
		/// requested.
		/// </summary>
		private string accessToken;
		/// <summary>
		/// Holds either the code taken from the redirect or, in device mode, the device_code from
		/// RequestDeviceCode, which PollDeviceToken then posts as code.
		/// </summary>
		private string authorizationCode;
		private string scope;
		private string authorizationUrl;
		private string clientId;
		private string clientSecret;
		private string refreshToken;
		private string redirectUri;
		private string serverAuthUrl;
		private string serverTokenUrl;
		private JsonWebKeyReader jsonParser;
		private JsonWebKeyReader jwtParser;
		private string jwtAssertion;
		/// <summary>
		/// Set only when the constructor's owner is an lfy; every event override and callback below
		/// does nothing while it is null.
		/// </summary>
		private lfy listener = null;
		/// <summary>
		/// When false, the next browser launch uses authorizationUrl as stored instead of calling
		/// BuildAuthorizationUrl. Each launch sets it back to true, so an override lasts for one
		/// launch only.
		/// </summary>
		private bool rebuildAuthorizationUrl = true;
		private string username = "";
		/// <summary>
		/// Selects the flow in GetAuthorizationHeader: 0 and 3 defer to authorizationType, 1 needs
		/// a supplied code, 2 polls for a device token and 4 posts a signed JWT. Mode 3 also blanks
		/// the browser command, so no browser is started.
		/// </summary>
		private int authMode = 0;
		/// <summary>
		/// Holds both the outgoing authorization-URL parameters and the parsed server or redirect
		/// replies. PostTokenRequest and HandleRedirect clear it, so parameters added for the URL
		/// do not survive a token request.
		/// </summary>
		private ObjectList queryParams = new ObjectList();
		private rQw webServer = null;
		private rQv sessionLock = null;
		private bool reuseWebServer = true;
		private bool allowLaunchBrowser = true;
		private string webServerHost = "localhost";
		/// <summary>
		/// 0 is Bearer and 1 is MAC; GetAuthorizationHeader rejects any value other than 0.
		/// </summary>
		private int tokenType = 0;
		private string successResponse = "";
		private string failureResponse = "";
		/// <summary>
		/// Seconds between device-token polls; RequestDeviceCode replaces it when the server sends
		/// an interval.
		/// </summary>
		private int pollingInterval = 5;
		/// <summary>
		/// Seconds reported by the server. PollDeviceToken also counts it down as its polling
		/// budget, so after device polling it no longer holds the server's original figure.
		/// </summary>
		private int expiresIn = 1000;
		private int browserTimeout = 0;
		/// <summary>
		/// Absolute end of the browser wait, set from browserTimeout when a wait loop starts; it is
		/// only consulted while browserTimeout is positive.
		/// </summary>
		private long browserDeadline = 0L;
		/// <summary>
		/// Set by CancelRequest and cleared at the start of GetAuthorizationHeader; every wait and
		/// polling loop checks it.
		/// </summary>
		private bool cancelled = false;
		/// <summary>
		/// Per GetAuthorizationHeader: 0 web-server code, 1 implicit, 2 password, 3 client
		/// credentials, 4 admin consent. SetAuthorizationType turns any other value into 0.
		/// </summary>
		private int authorizationType = 0;
		private string state = "";
		private string responseType = "";
		private string tokenInfoUrl = "";
		/// <summary>
		/// tokenInfoNames and tokenInfoValues are parallel lists that ValidateTokenInfo fills from
		/// the token-info reply.
		/// </summary>
		private ObjectList tokenInfoNames = new ObjectList();
		private ObjectList tokenInfoValues = new ObjectList();
		private string jwtPayload = "";
		private int jwtCertStoreType = 0;
		private string jwtCertStore = "";
		private string jwtCertStorePassword = "";
		private string jwtCertSubject = "*";
		private string jwtSubject = "";
		private string jwtIssuer = "";
		private string jwtAudience = "";
		private string jwtAlgorithm = "";
		private int jwtValidityTime = 3600;
		private string privateKey = "";
		/// <summary>
		/// Chooses the JWT body layout in RequestToken: 0 sends the assertion with the jwt-bearer
		/// grant, 1 sends it as client_assertion with client_credentials. With 1, CreateJwt also
		/// adds the x5t header and falls back to clientId for issuer and subject.
		/// </summary>
		private int jwtServiceProvider = 0;
		/// <summary>
		/// formVarNames and formVarValues are parallel lists of extra fields appended to token
		/// bodies; an entry named grant_type suppresses the default grant_type.
		/// </summary>
		private StringList formVarNames = new StringList();
		private StringList formVarValues = new StringList();
		private string office365Capability = "";
		private string office365ApiVersion = "";
		private string office365Endpoint = "";
		private string adminConsentTenant = "";
		private string adminConsentError = "";
		private string adminConsentErrorDescription = "";
		private bool includeEmptyRedirectUri = true;
		private bool expectToken = true;
		/// <summary>
		/// 1 makes RequestToken send clientId and clientSecret through setUser and setPassword
		/// instead of as body fields.
		/// </summary>
		private int authMethod = 0;
		/// <summary>
		/// 0 disables PKCE, 1 sends the verifier itself as the challenge, 2 sends a SHA-256
		/// challenge with method S256.
		/// </summary>
		private int pkceMethod = 0;
		private string pkceVerifier = "";
		private string tokenCacheFile = "";
		private bool useRedirectOverride = false;
		/// <summary>
		/// cacheValues keeps four entries per key, in the order token, refresh token, timestamp,
		/// expires-in, so the key at index i owns cacheValues[4i] through cacheValues[4i+3].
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
		/// Builds the helper objects, enables redirect following, renders the default success and
		/// failure pages and then calls ResetFields. The image and link fields are still empty when
		/// the pages are rendered, so the default pages carry no images or links.
		/// </summary>
		public OAuthClient(object owner, object context) : base(owner, context)
		{
			if (owner is lfy)
			{
				listener = (lfy)owner;
			}
			webServer = new rQw(this, context);
			sessionLock = new rQv(this, context);
			jsonParser = new JsonWebKeyReader(this, context);
			jwtParser = new JsonWebKeyReader(this, context);
			setFollowRedirects(1);
			successHeading = "Authorization Successful";
			successMessage = "Access to your account was successfully authorized. You may now close this window.";
			failureHeading = "Authorization Failed";
			failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
			successResponse = BuildResponseHtml(successHeading, successMessage);
			failureResponse = BuildResponseHtml(failureHeading, failureMessage);
			ResetFields();
		}

		public string GetAccessToken()
		{
			return accessToken;
		}

		public void SetAccessToken(string value)
		{
			accessToken = value;
		}

		/// <summary>
		/// Reports the same expiresIn value as GetAccessTokenExpiresIn.
		/// </summary>
		public int GetExpiresIn()
		{
			return GetAccessTokenExpiresIn();
		}

		public string GetAuthorizationCode()
		{
			return authorizationCode;
		}

		/// <summary>
		/// Stores the value as authorizationCode; HandleRedirect calls it for a code parameter in
		/// an implicit redirect.
		/// </summary>
		public void SetSubprotocol(string value)
		{
			authorizationCode = value;
		}

		public string GetScope()
		{
			return scope;
		}

		public void SetScope(string value)
		{
			scope = value;
		}

		/// <summary>
		/// Returns clientId; GetOAuthToken and GetCacheKey use it as the client id part of the
		/// cache key.
		/// </summary>
		public string removeExpiredCookies()
		{
			return clientId;
		}

		public void SetClientId(string value)
		{
			clientId = value;
		}

		public int GetAuthMode()
		{
			return authMode;
		}

		public void SetAuthMode(int value)
		{
			authMode = value;
		}

		/// <summary>
		/// Returns pkceVerifier; the PKCEVerifier setting reads it through this method.
		/// </summary>
		public string getLastChunkSize()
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

		/// <summary>
		/// Returns authorizationType; the cache key uses it as the grant type.
		/// </summary>
		public virtual int getHost()
		{
			return authorizationType;
		}

		/// <summary>
		/// Out-of-range values fall back to 0, so 7 or -1 both select the web-server code flow.
		/// </summary>
		public virtual void SetAuthorizationType(int value)
		{
			authorizationType = value;
			if (authorizationType < 0 || authorizationType > 4)
			{
				authorizationType = 0;
			}
		}

		public ObjectList GetQueryParams()
		{
			return queryParams;
		}

		/// <summary>
		/// Returns refreshToken; GetOAuthToken caches and saves this value as the refresh token.
		/// </summary>
		public string getResponseState()
		{
			return refreshToken;
		}

		public void SetRefreshToken(string value)
		{
			refreshToken = value;
		}

		/// <summary>
		/// Returns redirectUri; GetOAuthToken uses it to decide whether to start the embedded
		/// server.
		/// </summary>
		public string getUrl()
		{
			return redirectUri;
		}

		public void SetRedirectUri(string value)
		{
			redirectUri = value;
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

		/// <summary>
		/// Matches case-insensitively; any value other than bearer or mac leaves tokenType
		/// unchanged, and a null value throws from ToLower.
		/// </summary>
		public void SetTokenType(string value)
		{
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

		public int GetAccessTokenExpiresIn()
		{
			return expiresIn;
		}

		/// <summary>
		/// Null or empty leaves the previous value in place; otherwise the ParseInt result replaces
		/// it.
		/// </summary>
		private void SetExpiresIn(string value)
		{
			if (!IsEmpty(value))
			{
				expiresIn = ParseInt(value);
			}
		}

		public string GetPrivateKey()
		{
			return privateKey;
		}

		/// <summary>
		/// Accepts either a file path or the JSON text itself. When file.L() is true, the file's
		/// bytes are read, decoded and used as the text. Only non-empty private_key, client_email,
		/// client_id, token_uri and auth_uri values overwrite the matching fields, and token_uri
		/// also becomes the JWT audience. An exception stops the loading and leaves fields already
		/// assigned in place; privateKey always keeps the raw argument.
		/// </summary>
		public void LoadServiceAccountKey(string value)
		{
			privateKey = value;
			string json = value;
			FileByteSource reader = null;
			try
			{
				FilePath file = new FilePath(json);
				if (file.L())
				{
					reader = new FileByteSource(file);
					byte[] data = new byte[reader.Ymn()];
					reader.pm(data, 0, data.Length);
					json = StringUtil.ny(data);
				}
				// A separate parser leaves the document loaded in jsonParser untouched.
				JsonWebKeyReader parser = new JsonWebKeyReader(null, new object());
				parser.c(true);
				parser.U(true);
				parser.xf(json);
				string key = ReadJsonValue(parser, "/json/private_key");
				if (key.Length > 0)
				{
					jwtCertStore = key;
					jwtCertStoreType = 7;
					jwtCertStorePassword = "";
					jwtCertSubject = "*";
				}
				string email = ReadJsonValue(parser, "/json/client_email");
				if (email.Length > 0)
				{
					jwtIssuer = email;
				}
				string id = ReadJsonValue(parser, "/json/client_id");
				if (id.Length > 0)
				{
					clientId = id;
				}
				string tokenUri = ReadJsonValue(parser, "/json/token_uri");
				if (tokenUri.Length > 0)
				{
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
				// The reader is closed here whether or not parsing succeeded, and a failure while
				// closing is ignored.
				if (reader != null)
				{
					try
					{
						reader.Yml();
					}
					catch (Exception)
					{
					}
					reader = null;
				}
			}
		}

		/// <summary>
		/// These accessors forward to webServer; StartWebServer and the redirect URI read the port
		/// back through Jz.
		/// </summary>
		public bool IsWebServerSecure()
		{
			return webServer.Gc();
		}

		public void SetWebServerSecure(bool value)
		{
			webServer.qv(value);
		}

		public int GetWebServerPort()
		{
			return webServer.Jz();
		}

		public void SetWebServerPort(int value)
		{
			webServer.et(value);
		}

		public void SetSigningCertificate(Certificate certificate)
		{
			webServer.rE(certificate);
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

		public bool IsTokenExpected()
		{
			return expectToken;
		}

		public string GetSuccessResponse()
		{
			return successResponse;
		}

		public void SetSuccessResponse(string value)
		{
			successResponse = value;
		}

		public string GetFailureResponse()
		{
			return failureResponse;
		}

		public void SetFailureResponse(string value)
		{
			failureResponse = value;
		}

		/// <summary>
		/// May return null when the configured image is a path that FilePath's L() rejects; see
		/// BuildImageHtml.
		/// </summary>
		public string GetProductImageHtml()
		{
			return BuildImageHtml(productImage);
		}

		public string GetCompanyImageHtml()
		{
			return BuildImageHtml(companyImage);
		}

		public bool UsesPkce()
		{
			return pkceMethod != 0;
		}

		/// <summary>
		/// true selects method 2, the S256 challenge; method 1 needs SetPkceMethod or the
		/// CodeChallengeMethod setting.
		/// </summary>
		public void SetUsePkce(bool value)
		{
			pkceMethod = value ? 2 : 0;
		}

		protected internal int GetBrowserTimeout()
		{
			return browserTimeout;
		}

		protected internal void SetBrowserTimeout(int value)
		{
			browserTimeout = value;
		}

		protected internal bool IsEmptyRedirectUriIncluded()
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

		/// <summary>
		/// These accessors read jwtParser, which PostTokenRequest loads with the payload decoded
		/// from a JWT-shaped access token.
		/// </summary>
		protected internal string GetXmlText()
		{
			return jwtParser.uK();
		}

		protected internal string GetXmlPath()
		{
			return jwtParser.us();
		}

		protected internal void SetXmlPath(string value)
		{
			jwtParser.xq(value);
		}

		protected internal int GetXmlChildCount()
		{
			return jwtParser.ub();
		}

		protected internal string GetXmlChildName(int index)
		{
			return ((JsonItem)jwtParser.uv()[index]).c();
		}

		protected internal string GetXmlChildText(int index)
		{
			return ((JsonItem)jwtParser.uv()[index]).Z();
		}

		protected internal string GetXmlElement()
		{
			return jwtParser.uP();
		}

		protected internal string GetXmlParent()
		{
			return jwtParser.ug();
		}

		protected internal string GetXmlSubTree()
		{
			return jwtParser.uF();
		}

		protected internal string GetUsername()
		{
			return username;
		}

		protected internal void SetUsername(string value)
		{
			username = value;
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
			return ((rTQ)webServer).s();
		}

		public string BuildImageHtml(string image)
		{
			if (image.StartsWith("http://", StringComparison.Ordinal) || image.StartsWith("https://", StringComparison.Ordinal))
			{
				return "<img src=\"" + image + "\" />";
			}
			FilePath file = new FilePath(image);
			if (!file.L())
			{
				return null;
			}
			ByteBuffer content = new ByteBuffer();
			byte[] chunk = new byte[65536];
			int count;
			FileByteSource reader = null;
			try
			{
				reader = new FileByteSource(file);
				while ((count = reader.Bz(chunk)) > 0)
				{
					content.AppendRange(chunk, 0, count);
				}
				reader.Yml();
			}
			catch (Exception)
			{
				throw new PgpException(305, "Could not read file (" + file.y() + ").");
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Yml();
					}
					catch (Exception)
					{
					}
				}
			}
			if (image.EndsWith(".svg", StringComparison.Ordinal))
			{
				return StringUtil.ny(content.ToArray());
			}
			string encoded = StringUtil.U(content.ToArray());
			return "<img src=\"data:image/png;base64," + encoded + "\" />";
		}

		/// <summary>
		/// Restores per-request state to its defaults. It leaves clientId, clientSecret, both
		/// server URLs, authMode, username, tokenType, expiresIn, the web server settings and the
		/// response page texts as they are.
		/// </summary>
		private void ResetFields()
		{
			accessToken = "";
			authorizationCode = "";
			scope = "";
			authorizationUrl = "";
			rebuildAuthorizationUrl = true;
			queryParams.Clear();
			refreshToken = "";
			redirectUri = "";
			cancelled = false;
			browserTimeout = 0;
			browserDeadline = 0L;
			tokenInfoNames.Clear();
			tokenInfoValues.Clear();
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
			jwtAlgorithm = "RS256";
			jwtPayload = "";
			jwtAssertion = "";
			jwtServiceProvider = 0;
			formVarNames.Clear();
			formVarValues.Clear();
			office365Capability = "";
			office365ApiVersion = "";
			office365Endpoint = "";
			authorizationType = 0;
			state = "";
			responseType = "";
			expectToken = true;
			encodeBearerToken = true;
			allowLaunchBrowser = true;
			pkceMethod = 0;
			pkceVerifier = "";
			tokenCacheFile = "";
			cacheKeys.Clear();
			cacheValues.Clear();
		}

		/// <summary>
		/// True only when the type matches and authMode is 0 or 3, the two modes that use
		/// authorizationType.
		/// </summary>
		private bool IsAuthorizationType(int type)
		{
			return type == authorizationType && (authMode == 0 || authMode == 3);
		}

		private static bool IsEmpty(string value)
		{
			return value == null || value.Length <= 0;
		}

		/// <summary>
		/// Two null or empty values compare unequal, so ("", "") gives false; PollDeviceToken
		/// relies on this to stop once the error field is empty.
		/// </summary>
		private static bool EqualsIgnoreCase(string first, string second)
		{
			if (IsEmpty(first) || IsEmpty(second))
			{
				return false;
			}
			return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Returns "" when no entry is found, so callers cannot tell a missing field from an empty
		/// one.
		/// </summary>
		private string GetParamValue(string name)
		{
			int index = FindParam(name, false);
			if (index < 0)
			{
				return "";
			}
			rQy param = (rQy)queryParams[index];
			return param.R();
		}

		/// <summary>
		/// Lowercases the name being looked for but compares it with U() exactly as stored, so only
		/// entries stored under a lowercase name can match.
		/// </summary>
		private int FindParam(string name, bool isRequestParam)
		{
			name = name.ToLower(CultureInfo.InvariantCulture);
			for (int i = 0; i < queryParams.Count; i++)
			{
				rQy param = (rQy)queryParams[i];
				if (param.y() == isRequestParam && param.U().Equals(name))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Adds nothing when a request entry of that name already exists or the value is empty. A
		/// parameter the caller placed first therefore wins, and an empty redirect_uri, scope or
		/// state is left out of the URL.
		/// </summary>
		private void AddParam(string name, string value)
		{
			if (FindParam(name, true) < 0 && !IsEmpty(value))
			{
				queryParams.Add(new rQy(name, value));
			}
		}

		/// <summary>
		/// A Unix platform with both /Applications and /System counts as macOS and gets open; other
		/// Unix systems get xdg-open, and all other platforms get cmd.exe /C start.
		/// </summary>
		private static string GetBrowserLaunchCommand()
		{
			string platform = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				if (Directory.Exists("/Applications") && Directory.Exists("/System"))
				{
					platform = "mac";
				}
				else
				{
					platform = "linux";
				}
			}
			if (platform.IndexOf("win", StringComparison.Ordinal) >= 0)
			{
				return "cmd.exe /C start";
			}
			if (platform.IndexOf("mac", StringComparison.Ordinal) >= 0)
			{
				return "open";
			}
			return "xdg-open";
		}

		/// <summary>
		/// Joins command and arguments, then splits again at the first space, so "cmd.exe /C start"
		/// plus a URL runs cmd.exe with " /C start &lt;url&gt;" as its arguments. With waitForExit,
		/// anything written to standard error raises an exception after the process exits. Without
		/// it the process is started and left running, and only IOException is wrapped in
		/// PgpException.
		/// </summary>
		private static void RunCommand(string command, string arguments, bool waitForExit, bool hideWindow)
		{
			string platform = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				if (Directory.Exists("/Applications") && Directory.Exists("/System"))
				{
					platform = "mac";
				}
				else
				{
					platform = "linux";
				}
			}
			try
			{
				if (platform.IndexOf("win", StringComparison.Ordinal) >= 0)
				{
					// Escapes cmd metacharacters so an & in the URL is not read as a command
					// separator: a=1&b=2 becomes a=1^&b=2. Carets are doubled first so the
					// inserted ones are not doubled again.
					arguments = arguments.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
				}
				command = command + " " + arguments;
				arguments = command.Substring(command.IndexOf(' '));
				command = command.Substring(0, command.IndexOf(' '));
				if (waitForExit)
				{
					ErrorCollector collector = new ErrorCollector();
					Process process = new Process();
					collector.errorOutput = new StringBuilder();
					process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.FileName = command;
					process.StartInfo.CreateNoWindow = hideWindow;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.Arguments = arguments;
					process.ErrorDataReceived += new DataReceivedEventHandler(collector.OnErrorDataReceived);
					process.Start();
					process.BeginErrorReadLine();
					process.WaitForExit();
					process.Close();
					if (collector.errorOutput.ToString() != "")
					{
						throw new Exception(collector.errorOutput.ToString());
					}
				}
				else
				{
					Process.Start(command, arguments);
				}
			}
			catch (IOException e)
			{
				throw new PgpException(e);
			}
		}

		/// <summary>
		/// Appends each token of text, split on the delimiter characters, to parts without clearing
		/// it first.
		/// </summary>
		private void Split(string text, string delimiters, StringList parts)
		{
			StringTokenizer tokenizer = new StringTokenizer(text, delimiters, false);
			while (tokenizer.HasMoreTokens())
			{
				parts.Add(tokenizer.NextToken());
			}
		}

		/// <summary>
		/// Loops calling processPending until cancelled is set or the DateFormatter deadline check
		/// fails; it does not sleep between passes itself.
		/// </summary>
		private void WaitSeconds(int seconds)
		{
			DateFormatter deadline = new DateFormatter().E(seconds);
			while (!cancelled && deadline.P(DateFormatter.g()) > 0)
			{
				processPending();
			}
		}

		/// <summary>
		/// Posts client_id and an optional scope to serverAuthUrl rather than the token URL, and
		/// throws on an error reply. It stores device_code as authorizationCode, expires_in as the
		/// polling budget and interval as pollingInterval when present. The other reply fields,
		/// such as user_code and the verification address, stay in queryParams for
		/// BuildAuthorizationUrl and the DeviceUserCode setting.
		/// </summary>
		private void RequestDeviceCode()
		{
			if (IsEmpty(clientId))
			{
				throw new PgpException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(serverAuthUrl))
			{
				throw new PgpException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			ByteBuffer2 body = new ByteBuffer2();
			body.j("client_id=");
			body.Dl(clientId);
			if (!IsEmpty(scope))
			{
				body.j("&scope=");
				body.Dl(scope);
			}
			PostTokenRequest(serverAuthUrl, body.a(), true);
			authorizationCode = GetParamValue("device_code");
			SetExpiresIn(GetParamValue("expires_in"));
			string interval = GetParamValue("interval");
			if (!IsEmpty(interval))
			{
				pollingInterval = ParseInt(interval);
			}
		}

		/// <summary>
		/// Example: with expiresIn 1800 and pollingInterval 5, each pass waits 5 s, subtracts 5 and
		/// posts again, for at most 360 posts. The loop ends sooner once a token arrives, the error
		/// becomes anything other than authorization_pending, or a cancel is requested. Posts pass
		/// throwOnError false, so pending replies do not throw. A failed post with an empty body
		/// still throws from PostTokenRequest.
		/// </summary>
		private void PollDeviceToken()
		{
			if (IsEmpty(clientId))
			{
				throw new PgpException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(serverTokenUrl))
			{
				throw new PgpException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			if (IsEmpty(authorizationCode))
			{
				throw new PgpException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
			}
			ByteBuffer2 body = new ByteBuffer2();
			body.j("code=");
			body.Dl(authorizationCode);
			body.j("&client_id=");
			body.Dl(clientId);
			if (!IsEmpty(clientSecret))
			{
				body.j("&client_secret=");
				body.Dl(clientSecret);
			}
			body.j("&grant_type=");
			body.j(deviceGrantType);
			string error = "authorization_pending";
			while (!cancelled && expiresIn > 0 && IsEmpty(accessToken) && EqualsIgnoreCase(error, "authorization_pending"))
			{
				WaitSeconds(pollingInterval);
				expiresIn -= pollingInterval;
				PostTokenRequest(serverTokenUrl, body.a(), false);
				error = GetParamValue("error");
			}
			// Any non-empty final error becomes PgpException 811, including authorization_pending
			// left over when the budget runs out.
			if (!IsEmpty(error))
			{
				throw new PgpException(811, "Error: " + error);
			}
		}

		/// <summary>
		/// Builds and posts the form body for one token request. JWT mode (authMode 4) needs only
		/// serverTokenUrl and sends jwtAssertion in the layout jwtServiceProvider selects. Other
		/// modes send the refresh token, or the code with redirect_uri, then client authentication,
		/// the PKCE verifier for the code flow and a default grant_type. The form vars are appended
		/// last, each after an &amp;.
		/// </summary>
		private void RequestToken(bool refresh)
		{
			if (authMode != 4)
			{
				if (IsEmpty(clientId))
				{
					throw new PgpException(803, "The ClientId property must be set before calling this method.");
				}
				if (!refresh && IsEmpty(authorizationCode))
				{
					throw new PgpException(809, "No AuthorizationCode specified.");
				}
			}
			if (IsEmpty(serverTokenUrl))
			{
				throw new PgpException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			ByteBuffer2 body = new ByteBuffer2();
			if (authMode == 4)
			{
				if (jwtServiceProvider == 1)
				{
					body.j("scope=");
					body.Dl(scope);
					body.j("&client_id=");
					body.Dl(clientId);
					body.j("&client_assertion_type=");
					body.Dl("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
					body.j("&client_assertion=");
					body.Dl(jwtAssertion);
					if (!HasFormVar("grant_type"))
					{
						body.j("&grant_type=client_credentials");
					}
				}
				else if (jwtServiceProvider == 0)
				{
					body.j("assertion=");
					body.Dl(jwtAssertion);
					if (!HasFormVar("grant_type"))
					{
						body.j("&grant_type=");
						body.Dl("urn:ietf:params:oauth:grant-type:jwt-bearer");
					}
				}
			}
			else
			{
				if (refresh)
				{
					body.j("refresh_token=");
					body.Dl(refreshToken);
				}
				else
				{
					body.j("code=");
					body.Dl(authorizationCode);
					// With includeEmptyRedirectUri true, the default, redirect_uri is sent even
					// when it is empty.
					if (redirectUri.Length > 0 || includeEmptyRedirectUri)
					{
						body.j("&redirect_uri=");
						body.Dl(redirectUri);
					}
				}
				if (authMethod == 1)
				{
					setAuthScheme(0);
					setUser(clientId);
					setPassword(clientSecret);
				}
				else
				{
					body.j("&client_id=");
					body.Dl(clientId);
					if (!IsEmpty(clientSecret))
					{
						body.j("&client_secret=");
						body.Dl(clientSecret);
					}
					else if (jwtServiceProvider == 1 && !StringUtil.qR(jwtCertStore))
					{
						string assertion = "";
						try
						{
							assertion = CreateJwt();
						}
						catch (Exception)
						{
						}
						if (assertion.Length > 0)
						{
							jwtAssertion = assertion;
							body.j("&client_assertion_type=");
							body.Dl("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
							body.j("&client_assertion=");
							body.Dl(assertion);
						}
					}
				}
				// Only the code flow sends the verifier. It must be the one CreateCodeChallenge
				// produced when the authorization URL was built, or one supplied through
				// SetPkceVerifier.
				if (authorizationType == 0 && pkceMethod != 0)
				{
					body.j("&code_verifier=");
					body.Dl(pkceVerifier);
				}
				if (!HasFormVar("grant_type"))
				{
					body.j("&grant_type=" + (refresh ? "refresh_token" : "authorization_code"));
				}
			}
			// When a capability and API version are configured but no resource form var exists,
			// the discovery resource is used for the first token.
			if (!IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion) && IsEmpty(GetResource()))
			{
				SetResource("https://api.office.com/discovery/");
			}
			for (int i = 0; i < formVarNames.Count(); i++)
			{
				body.j("&");
				body.j(formVarNames.GetItem(i));
				body.j("=");
				body.Dl(formVarValues.GetItem(i));
			}
			PostTokenRequest(serverTokenUrl, body.a(), true);
			// After a first, non-refresh token, the discovery step runs and ends with a refresh
			// request for the discovered resource.
			if (!refresh && !IsEmpty(accessToken) && !IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion))
			{
				DiscoverOffice365Service();
			}
		}

		/// <summary>
		/// Sends a request to the discovery service list with the new token, temporarily replacing
		/// the authorization header and restoring it in finally. It takes the first entry in value
		/// whose capability and serviceApiVersion match under DP, and records its endpoint and
		/// resource id. It then sets that resource and calls RequestToken(true). Passing true keeps
		/// RequestToken from running discovery again.
		/// </summary>
		private void DiscoverOffice365Service()
		{
			PgpException error = null;
			string savedAuthorization = getAuthorization();
			string resourceId = null;
			try
			{
				put();
				setAuthorizationHeader("Bearer " + StringUtil.P(3, accessToken));
				setUrl("https://api.office.com/discovery/v2.0/me/services");
				performAction(1);
			}
			catch (PgpException e)
			{
				error = e;
			}
			finally
			{
				setAuthorizationHeader(savedAuthorization);
			}
			string response = base.Config.T(getTransferredData());
			// A transport error is rethrown at once only when no body came back; otherwise the
			// body is examined first and the error is rethrown after the search.
			if (error != null && IsEmpty(response))
			{
				throw error;
			}
			response = response.Trim();
			if (!response.StartsWith("{", StringComparison.Ordinal))
			{
				throw new PgpException(811, "Unexpected response: " + response);
			}
			jsonParser.j();
			jsonParser.c(true);
			jsonParser.U(true);
			jsonParser.xf(response);
			string valuePath = "/json/value";
			if (jsonParser.xn(valuePath))
			{
				jsonParser.xq(valuePath);
				int count = jsonParser.ub();
				// Items are addressed 1-based, /json/value/[1] through /json/value/[count].
				for (int i = 1; i <= count; i++)
				{
					string itemPath = valuePath + "/[" + i + "]";
					jsonParser.xq(itemPath);
					string capability = GetJsonChildText("capability");
					string apiVersion = GetJsonChildText("serviceApiVersion");
					if (StringUtil.DP(capability, office365Capability) && StringUtil.DP(apiVersion, office365ApiVersion))
					{
						office365Endpoint = GetJsonChildText("serviceEndpointUri");
						resourceId = GetJsonChildText("serviceResourceId");
						break;
					}
				}
			}
			if (error != null)
			{
				throw error;
			}
			if (IsEmpty(resourceId))
			{
				throw new PgpException(812, "An Office 365 service matching the specified capability and API version could not be found.");
			}
			SetResource(resourceId);
			RequestToken(true);
		}

		/// <summary>
		/// Returns "" when the child is not found. After reading, it passes ".." to the parser so
		/// the next lookup in DiscoverOffice365Service starts from the same array item.
		/// </summary>
		private string GetJsonChildText(string name)
		{
			string text = "";
			if (jsonParser.xn(name))
			{
				jsonParser.xq(name);
				text = jsonParser.uK();
				jsonParser.xq("..");
			}
			return text;
		}

		/// <summary>
		/// Posts body form-encoded to url and parses the reply even when the transfer threw, as
		/// long as a body came back, since error replies carry JSON. It stores each top-level JSON
		/// member as a reply entry and copies access_token, refresh_token, token_type and
		/// expires_in into the fields. A field missing from the reply keeps its previous value, so
		/// an earlier refreshToken survives a reply without one.
		/// </summary>
		private void PostTokenRequest(string url, string body, bool throwOnError)
		{
			PgpException error = null;
			try
			{
				setPostData(StringUtil.nU(body));
				setContentType("application/x-www-form-urlencoded");
				setUrl(url);
				performAction(2);
			}
			catch (PgpException e)
			{
				error = e;
			}
			string response = base.Config.T(getTransferredData());
			if (error != null && IsEmpty(response))
			{
				throw error;
			}
			queryParams.Clear();
			response = response.Trim();
			// A non-JSON reply raises 811 regardless of throwOnError.
			if (!response.StartsWith("{", StringComparison.Ordinal))
			{
				throw new PgpException(811, "Unexpected response: " + response);
			}
			jsonParser.j();
			jsonParser.c(true);
			jsonParser.U(true);
			jsonParser.xf(response);
			jsonParser.xq("/");
			for (JsonItem item = jsonParser.hcr.N(); item != null; item = item.s())
			{
				queryParams.Add(new rQy(item.c(), item.Z(), false));
			}
			for (int i = 0; i < queryParams.Count; i++)
			{
				rQy param = (rQy)queryParams[i];
				if (param.y())
				{
					continue;
				}
				string name = param.U().ToLower(CultureInfo.InvariantCulture);
				if (name.Equals("access_token"))
				{
					SetAccessToken(param.R());
					// An access token with three dot-separated parts whose middle part passes
					// StringUtil.GU is treated as a JWT. Its payload is decoded into jwtPayload
					// and loaded into jwtParser for the JWTX settings.
					string[] parts = StringUtil.Dm(accessToken, ".");
					if (parts.Length == 3 && StringUtil.GU(StringUtil.nF(parts[1])))
					{
						// Pads the payload to a multiple of four: a 22-character segment (22 % 4
						// == 2) gets "==", a 23-character one gets "=", and a remainder of 0 needs
						// nothing.
						if (parts[1].Length % 4 == 2)
						{
							parts[1] = parts[1] + "==";
						}
						else if (parts[1].Length % 4 == 3)
						{
							parts[1] = parts[1] + "=";
						}
						try
						{
							jwtPayload = StringUtil.nM(StringUtil.x(parts[1]));
						}
						catch (Exception)
						{
							// A payload that fails to decode leaves jwtPayload and jwtParser as
							// they were and moves on to the next entry.
							continue;
						}
						jwtParser.j();
						jwtParser.c(true);
						jwtParser.U(true);
						jwtParser.xf(jwtPayload);
					}
				}
				else if (name.Equals("refresh_token"))
				{
					SetRefreshToken(param.R());
				}
				else if (name.Equals("token_type"))
				{
					SetTokenType(param.R());
				}
				else if (name.Equals("expires_in"))
				{
					SetExpiresIn(param.R());
				}
			}
			// With throwOnError, a saved transport exception is rethrown first. After that, an
			// error member raises 811, with error_description appended only for authorizationType
			// 4.
			if (throwOnError)
			{
				if (error != null)
				{
					throw error;
				}
				string errorCode = GetParamValue("error");
				if (!IsEmpty(errorCode))
				{
					if (authorizationType == 4)
					{
						string description = GetParamValue("error_description");
						throw new PgpException(811, "Error: " + errorCode + (description.Length > 0 ? ", description: " + description : ""));
					}
					throw new PgpException(811, "Error: " + errorCode);
				}
			}
		}

		private void AuthorizeInBrowser(bool allowMissingCode, bool forceWebServer)
		{
			if (!IsLaunchBrowserAllowed())
			{
				throw new PgpException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsEmpty(redirectUri) || forceWebServer)
			{
				if (!((rTQ)webServer).s())
				{
					StartWebServer();
				}
				if (IsEmpty(redirectUri))
				{
					redirectUri = (IsWebServerSecure() ? "https" : "http") + "://" + webServerHost + ":" + webServer.Jz();
				}
			}
			if (rebuildAuthorizationUrl)
			{
				authorizationUrl = BuildAuthorizationUrl();
			}
			rebuildAuthorizationUrl = true;
			string[] command = new string[] { GetBrowserLaunchCommand() };
			if (authMode == 3)
			{
				command[0] = "";
			}
			string[] url = new string[] { authorizationUrl };
			OnAuthorizationUrl(url, command);
			authorizationUrl = url[0];
			if (!IsEmpty(command[0]))
			{
				logInfo("Launching a browser with the authorization URL: " + authorizationUrl);
				// Waits for the launcher to exit; anything it writes to standard error becomes an
				// exception before the server wait starts.
				RunCommand(command[0], authorizationUrl, true, createNoWindow);
			}
			if (((rTQ)webServer).s())
			{
				webServer.M(true);
				if (browserTimeout > 0)
				{
					browserDeadline = IoUtil.GetUnixMillis() + browserTimeout * TickScale;
				}
				// Loops on processPending and Jh until webServer.R() turns false or a cancel is
				// seen. A cancel calls M(false) on the server before the loop condition ends the
				// wait.
				while (webServer.R() && !cancelled)
				{
					processPending();
					webServer.Jh();
					if (cancelled)
					{
						webServer.M(false);
					}
					// On timeout the server is stopped whatever reuseWebServer says, and error 201
					// is raised.
					if (browserTimeout > 0 && IoUtil.GetUnixMillis() > browserDeadline)
					{
						webServer.M(false);
						StopWebServer();
						throw new PgpException(201, "Timeout.");
					}
				}
				if (!reuseWebServer)
				{
					StopWebServer();
				}
			}
			else if (!allowMissingCode)
			{
				throw new PgpException(809, "The AuthorizationCode property must be set before calling this method.");
			}
		}

		/// <summary>
		/// Does nothing while a token is held, and opens the browser only when no code is known, so
		/// a code set by the caller goes straight to the exchange.
		/// </summary>
		private void GetTokenWithWebServer()
		{
			if (IsEmpty(accessToken))
			{
				if (IsEmpty(authorizationCode))
				{
					AuthorizeInBrowser(false, false);
				}
				RequestToken(false);
			}
		}

		/// <summary>
		/// Never opens a browser. Without a code it builds authorizationUrl, readable through the
		/// AuthorizationURL setting, and throws 809 so the caller can visit the URL and supply the
		/// code.
		/// </summary>
		private void GetTokenWithCode()
		{
			if (IsEmpty(accessToken))
			{
				if (IsEmpty(authorizationCode))
				{
					if (rebuildAuthorizationUrl)
					{
						authorizationUrl = BuildAuthorizationUrl();
					}
					rebuildAuthorizationUrl = true;
					throw new PgpException(809, "The AuthorizationCode property must be set before calling this method.");
				}
				RequestToken(false);
			}
		}

		private void GetTokenWithJwt()
		{
			if (IsEmpty(accessToken))
			{
				jwtAssertion = CreateJwt();
				RequestToken(false);
			}
		}

		/// <summary>
		/// Builds the header and claims as compact JSON, encodes each with StringUtil.P(14, …) and
		/// joins them with a dot, then appends SignJwt's signature over that text as the third
		/// segment. iat is the current time in seconds and exp adds jwtValidityTime, so iat 1000
		/// with 3600 gives exp 4600. The RS256-only algorithm check runs after both segments are
		/// built and before signing.
		/// </summary>
		private string CreateJwt()
		{
			string issuer = jwtIssuer;
			string subject = jwtSubject;
			if (jwtServiceProvider == 1)
			{
				if (StringUtil.qR(issuer))
				{
					issuer = clientId;
				}
				if (StringUtil.qR(subject))
				{
					subject = clientId;
				}
			}
			TextBuilder json = new TextBuilder();
			BeginJsonObject(json);
			AppendJsonField("typ", "JWT", json);
			AppendJsonField("alg", jwtAlgorithm, json);
			if (jwtServiceProvider == 1)
			{
				Certificate certificate = new Certificate(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
				AppendJsonField("x5t", StringUtil.O(StringUtil.nw(certificate.hb())), json);
			}
			EndJsonObject(json);
			string jwt = StringUtil.P(14, json.g());
			long now = DateFormatter.g().w() / 1000L;
			json = new TextBuilder();
			BeginJsonObject(json);
			AppendJsonField("iss", issuer, json);
			AppendJsonField("scope", scope, json);
			AppendJsonField("aud", jwtAudience, json);
			AppendJsonField("iat", now, json);
			AppendJsonField("exp", now + jwtValidityTime, json);
			AppendJsonField("sub", subject, json);
			EndJsonObject(json);
			jwt = jwt + "." + StringUtil.P(14, json.g());
			if (IsEmpty(jwtAlgorithm) || !StringUtil.DP(jwtAlgorithm, "RS256"))
			{
				throw new PgpException(814, "Invalid JWT signature algorithm.");
			}
			jwt = jwt + "." + StringUtil.ny(StringUtil.E(14, SignJwt(jwt, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
			return jwt;
		}

		/// <summary>
		/// Uses the same launch-and-wait sequence as AuthorizeInBrowser, but the launcher is not
		/// waited on and the token comes in the redirect itself, so no token request follows. If no
		/// server is running it returns quietly, leaving GetAuthorizationHeader to report the
		/// missing token.
		/// </summary>
		private void GetImplicitToken()
		{
			if (!IsEmpty(accessToken))
			{
				return;
			}
			if (!IsLaunchBrowserAllowed())
			{
				throw new PgpException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsEmpty(redirectUri))
			{
				if (!((rTQ)webServer).s())
				{
					StartWebServer();
				}
				redirectUri = (IsWebServerSecure() ? "https" : "http") + "://" + webServerHost + ":" + webServer.Jz();
			}
			if (rebuildAuthorizationUrl)
			{
				authorizationUrl = BuildAuthorizationUrl();
			}
			rebuildAuthorizationUrl = true;
			string[] command = new string[] { GetBrowserLaunchCommand() };
			if (authMode == 3)
			{
				command[0] = "";
			}
			string[] url = new string[] { authorizationUrl };
			OnAuthorizationUrl(url, command);
			authorizationUrl = url[0];
			if (!IsEmpty(command[0]))
			{
				logInfo("Launching a browser with the authorization URL: " + authorizationUrl);
				RunCommand(command[0], authorizationUrl, false, createNoWindow);
			}
			if (((rTQ)webServer).s())
			{
				webServer.M(true);
				if (browserTimeout > 0)
				{
					browserDeadline = IoUtil.GetUnixMillis() + browserTimeout * TickScale;
				}
				while (webServer.R() && !cancelled)
				{
					processPending();
					webServer.Jh();
					if (cancelled)
					{
						webServer.M(false);
					}
					if (browserTimeout > 0 && IoUtil.GetUnixMillis() > browserDeadline)
					{
						webServer.M(false);
						StopWebServer();
						throw new PgpException(201, "Timeout.");
					}
				}
				if (!reuseWebServer)
				{
					StopWebServer();
				}
			}
		}

		/// <summary>
		/// With a username, clientId goes as client_id and username as username; without one,
		/// clientId itself is sent as the username. clientSecret is sent as password and also set
		/// as request credentials for the post, which are cleared in finally even on failure.
		/// </summary>
		private void GetPasswordToken()
		{
			ByteBuffer2 body = new ByteBuffer2();
			if (username.Length > 0)
			{
				body.j("client_id=");
				body.Dl(clientId);
				body.j("&username=");
				body.Dl(username);
			}
			else
			{
				body.j("username=");
				body.Dl(clientId);
			}
			body.j("&password=");
			body.Dl(clientSecret);
			if (scope.Length > 0)
			{
				body.j("&scope=");
				body.Dl(scope);
			}
			if (!HasFormVar("grant_type"))
			{
				body.j("&grant_type=password");
			}
			for (int i = 0; i < formVarNames.Count(); i++)
			{
				body.j("&");
				body.j(formVarNames.GetItem(i));
				body.j("=");
				body.Dl(formVarValues.GetItem(i));
			}
			try
			{
				setUser(username.Length > 0 ? username : clientId);
				setPassword(clientSecret);
				PostTokenRequest(serverTokenUrl, body.a(), true);
			}
			finally
			{
				setUser("");
				setPassword("");
			}
		}

		/// <summary>
		/// A separator is written before scope and each form var only while body.E() is positive,
		/// so a grant_type form var does not produce a leading &amp;. The body credentials are
		/// always added after an &amp;. Otherwise the credentials go through setUser and
		/// setPassword, which are cleared in finally.
		/// </summary>
		private void GetClientCredentialsToken()
		{
			ByteBuffer2 body = new ByteBuffer2();
			if (!HasFormVar("grant_type"))
			{
				body.j("grant_type=client_credentials");
			}
			if (scope.Length > 0)
			{
				if (body.E() > 0)
				{
					body.j("&");
				}
				body.j("scope=");
				body.Dl(scope);
			}
			for (int i = 0; i < formVarNames.Count(); i++)
			{
				if (body.E() > 0)
				{
					body.j("&");
				}
				body.j(formVarNames.GetItem(i));
				body.j("=");
				body.Dl(formVarValues.GetItem(i));
			}
			try
			{
				if (includeClientCredsInBody)
				{
					body.j("&client_id=");
					body.Dl(clientId);
					body.j("&client_secret=");
					body.Dl(clientSecret);
				}
				else
				{
					setUser(clientId);
					setPassword(clientSecret);
				}
				PostTokenRequest(serverTokenUrl, body.a(), true);
			}
			finally
			{
				setUser("");
				setPassword("");
			}
		}

		/// <summary>
		/// Matches names exactly and case-sensitively.
		/// </summary>
		private bool HasFormVar(string name)
		{
			for (int i = 0; i < formVarNames.Count(); i++)
			{
				if (formVarNames.GetItem(i).Equals(name))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the consent URL once, then has AuthorizeInBrowser use it unchanged and run the
		/// embedded server even when redirectUri is set, so the tenant reply reaches
		/// HandleRedirect. The earlier rebuild flag is restored in finally. An empty tenant after
		/// the wait raises 812.
		/// </summary>
		private void GetAdminConsent()
		{
			authorizationUrl = BuildAuthorizationUrl();
			bool savedRebuild = rebuildAuthorizationUrl;
			try
			{
				rebuildAuthorizationUrl = false;
				AuthorizeInBrowser(false, true);
			}
			finally
			{
				rebuildAuthorizationUrl = savedRebuild;
			}
			if (adminConsentTenant.Length == 0)
			{
				throw new PgpException(812, "Failed to get tenant");
			}
		}

		/// <summary>
		/// Loads the certificate from the given store on every call and signs the bytes of data
		/// with its RSA key using sha256; any failure becomes PgpException 815 wrapping the cause.
		/// </summary>
		private static byte[] SignJwt(string data, int storeType, string store, string password, string subject)
		{
			byte[] signature = null;
			try
			{
				Certificate certificate = new Certificate(storeType, store, password, subject);
				signature = BlobHelper.L(CertificateChainValidator2.ExtractRsaKey(certificate), StringUtil.nU(data), "sha256");
			}
			catch (Exception e)
			{
				throw new PgpException(e, 815, "The JWT signature operation failed: " + PgpException.c(e));
			}
			return signature;
		}

		/// <summary>
		/// Skips null and empty strings. Strings are quoted and escaped, other values are written
		/// bare, and every field ends in a comma: ("iat", 1000L) appends "iat":1000, .
		/// </summary>
		private static void AppendJsonField(string name, object value, TextBuilder builder)
		{
			if (value == null || (value is string && "".Equals(value)))
			{
				return;
			}
			builder.YIA("\"").YIA(name).YIA("\":");
			if (value is string)
			{
				builder.YIA("\"");
			}
			builder.YIA(EscapeJson(value.ToString()));
			if (value is string)
			{
				builder.YIA("\"");
			}
			builder.YIA(",");
		}

		private static void BeginJsonObject(TextBuilder builder)
		{
			builder.YIA("{");
		}

		/// <summary>
		/// Drops one trailing comma before closing, so {"typ":"JWT", becomes {"typ":"JWT"}, and an
		/// object with no fields becomes {}.
		/// </summary>
		private static void EndJsonObject(TextBuilder builder)
		{
			if (builder.P() > 0 && builder.s(builder.P() - 1) == ',')
			{
				builder.v(builder.P() - 1);
			}
			builder.YIA("}");
		}

		/// <summary>
		/// Escapes the quote, the backslash, the listed control characters and also the forward
		/// slash; every other character is copied unchanged.
		/// </summary>
		private static string EscapeJson(string text)
		{
			string result = "";
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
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
		/// Returns "" when the path is absent or when anything throws.
		/// </summary>
		private static string ReadJsonValue(JsonWebKeyReader parser, string path)
		{
			try
			{
				if (parser.xn(path))
				{
					parser.xq(path);
					return parser.uK();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// RS256 is reported as RSA-SHA256 and RSA-SHA256 is accepted on input in any case; other
		/// names pass through unchanged and CreateJwt then rejects them.
		/// </summary>
		private string GetJwtAlgorithmName()
		{
			if (EqualsIgnoreCase(jwtAlgorithm, "RS256"))
			{
				return "RSA-SHA256";
			}
			return jwtAlgorithm;
		}

		private void SetJwtAlgorithmName(string value)
		{
			if (EqualsIgnoreCase(value, "RSA-SHA256"))
			{
				jwtAlgorithm = "RS256";
			}
			else
			{
				jwtAlgorithm = value;
			}
		}

		/// <summary>
		/// Without a device code it calls BuildAuthorizationUrl, which in authMode 2 requests one
		/// and fills authorizationCode and user_code, then throws 809 so the user can be shown the
		/// code. The next call finds authorizationCode set and goes on to poll.
		/// </summary>
		private void GetDeviceToken()
		{
			if (IsEmpty(accessToken))
			{
				if (IsEmpty(authorizationCode))
				{
					authorizationUrl = BuildAuthorizationUrl();
					throw new PgpException(809, "DeviceUserCode must be set before calling this method.");
				}
				PollDeviceToken();
			}
		}

		/// <summary>
		/// Appends a resource form var when none exists; otherwise it passes the value to InsertAt
		/// at the existing index in formVarValues.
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
		/// Makes a new verifier on each call: BlobHelper.IP(32) is encoded with StringUtil.O, cut
		/// at the first "=", and "+" and "/" are mapped to "-" and "_". Method 1 returns the
		/// verifier itself, and method 2 returns the StringUtil.O form of its SHA256 hash, or "" if
		/// hashing throws. Because the verifier changes on every call, the token request must
		/// follow the URL build that produced it.
		/// </summary>
		private string CreateCodeChallenge()
		{
			pkceVerifier = StringUtil.O(BlobHelper.IP(32));
			pkceVerifier = StringUtil.Dm(pkceVerifier, "=")[0];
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
					byte[] hash = BlobHelper.U("SHA256", StringUtil.nx(pkceVerifier));
					challenge = StringUtil.O(hash);
				}
				catch (Exception)
				{
				}
				return challenge;
			}
			return "";
		}

		/// <summary>
		/// A stored refresh token always wins and goes to RequestToken(true) whatever the mode.
		/// Otherwise authMode picks the flow, and for modes 0 and 3 authorizationType picks the
		/// grant. An unknown authMode runs nothing and then fails the missing-token check when a
		/// token is expected. The result is "Bearer " plus the token, passed through
		/// StringUtil.P(3, …) when encodeBearerToken is set.
		/// </summary>
		public virtual string GetAuthorizationHeader()
		{
			cancelled = false;
			if (IsEmpty(refreshToken))
			{
				switch (authMode)
				{
					case 0:
					case 3:
						switch (authorizationType)
						{
							case 1:
								GetImplicitToken();
								break;
							case 2:
								GetPasswordToken();
								break;
							case 3:
								GetClientCredentialsToken();
								break;
							case 4:
								GetAdminConsent();
								// Admin consent yields no token, so it returns "" before the token
								// checks.
								return "";
							default:
								GetTokenWithWebServer();
								break;
						}
						break;
					case 1:
						GetTokenWithCode();
						break;
					case 2:
						GetDeviceToken();
						break;
					case 4:
						GetTokenWithJwt();
						break;
				}
			}
			else
			{
				RequestToken(true);
			}
			if (IsTokenExpected() && IsEmpty(accessToken))
			{
				throw new PgpException(801, "The server did not return an access token.");
			}
			if (tokenType != 0)
			{
				throw new PgpException(806, "Unsupported token type. Only the Bearer token type is allowed.");
			}
			return "Bearer " + (encodeBearerToken ? StringUtil.P(3, accessToken) : accessToken);
		}

		/// <summary>
		/// Returns one of three things. Admin consent uses the fixed consent endpoint with
		/// client_id, redirect_uri and state, and device mode requests a device code and returns
		/// the verification address. Otherwise it returns serverAuthUrl with the standard
		/// parameters. Every request entry in queryParams is emitted as name=value followed by
		/// &amp;, and the last &amp; is removed.
		/// </summary>
		public string BuildAuthorizationUrl()
		{
			if (IsEmpty(clientId))
			{
				throw new PgpException(803, "The ClientId property must be set before calling this method.");
			}
			ByteBuffer2 url = new ByteBuffer2();
			if (authorizationType == 4)
			{
				url.O("https://login.microsoftonline.com/common/adminconsent?");
				AddParam("client_id", clientId);
				AddParam("redirect_uri", redirectUri);
				AddParam("state", state);
				for (int i = 0; i < queryParams.Count; i++)
				{
					rQy param = (rQy)queryParams[i];
					if (param.y())
					{
						url.Dl(param.U());
						url.T('=');
						url.Dl(param.R());
						url.T('&');
					}
				}
				url.DQ(url.E() - 1);
				return url.a();
			}
			if (IsEmpty(serverAuthUrl))
			{
				throw new PgpException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			if (authMode == 2)
			{
				RequestDeviceCode();
				// Falls back to verification_uri when qR is true for verification_url.
				if (StringUtil.qR(GetParamValue("verification_url")))
				{
					return GetParamValue("verification_uri");
				}
				return GetParamValue("verification_url");
			}
			url.O(serverAuthUrl);
			// A serverAuthUrl that already contains "?" gets & as the joiner, so the existing
			// query is kept.
			url.T(serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&');
			AddParam("client_id", clientId);
			if (StringUtil.qR(responseType))
			{
				// Without an explicit responseType, only the implicit grant in modes 0 or 3 asks
				// for token; everything else asks for code.
				AddParam("response_type", IsAuthorizationType(1) ? "token" : "code");
			}
			else
			{
				AddParam("response_type", responseType);
			}
			AddParam("redirect_uri", redirectUri);
			AddParam("scope", scope);
			AddParam("state", state);
			// PKCE is added only for the code flow, and code_challenge_method is sent only for
			// method 2; method 1 sends the plain challenge with no method parameter.
			if (authorizationType == 0 && pkceMethod != 0)
			{
				AddParam("code_challenge", CreateCodeChallenge());
				if (pkceMethod == 2)
				{
					AddParam("code_challenge_method", "S256");
				}
			}
			for (int i = 0; i < queryParams.Count; i++)
			{
				rQy param = (rQy)queryParams[i];
				if (param.y())
				{
					url.Dl(param.U());
					url.T('=');
					url.Dl(param.R());
					url.T('&');
				}
			}
			url.DQ(url.E() - 1);
			return url.a();
		}

		public bool GetUseRedirectOverride()
		{
			return useRedirectOverride;
		}

		public bool IsLaunchBrowserAllowed()
		{
			return allowLaunchBrowser;
		}

		public void SetLaunchBrowserAllowed(bool value)
		{
			allowLaunchBrowser = value;
		}

		/// <summary>
		/// Serialized on SyncRoot. It looks up the cache, reading the file while the cache is
		/// empty, and lets OnLoadToken override the result. A cached token is returned until 90% of
		/// its lifetime has passed: with timestamp T ms and expires 3600 s, it is reused until T +
		/// 3240000 ms. Otherwise a new token is obtained, stored with the current time, written to
		/// the cache file and passed to OnSaveToken.
		/// </summary>
		public string GetOAuthToken(bool useWebServer)
		{
			lock (SyncRoot)
			{
				string[] token = new string[] { "" };
				string[] refresh = new string[] { "" };
				long[] timestamp = new long[1];
				long[] expires = new long[1];
				FindCachedToken(token, refresh, timestamp, expires);
				OnLoadToken(getHost(), removeExpiredCookies(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope(), token, refresh, timestamp, expires);
				if (token[0].Length > 0 && IoUtil.GetUnixMillis() < timestamp[0] + expires[0] * 1000L * 0.9)
				{
					return token[0];
				}
				if (useWebServer)
				{
					if (GetUseRedirectOverride())
					{
						SetRedirectUri("https://oauth.nsoftware.example/oauth");
						StartWebServer();
						string redirectState = StringUtil.U(StringUtil.nU("http://localhost:" + GetWebServerPort()));
						SetState(redirectState);
					}
					else if (getUrl().Equals(""))
					{
						StartWebServer();
						string redirectState = StringUtil.U(StringUtil.nU("http://localhost:" + GetWebServerPort()));
						SetState(redirectState);
					}
				}
				// Because of the early return above, a token seen here is already past 90% of its
				// lifetime, so any cached refresh token is used.
				if (refresh[0].Length > 0 && (token[0].Length == 0 || IoUtil.GetUnixMillis() >= timestamp[0] + expires[0] * 1000L * 0.9))
				{
					logInfo("Refreshing OAuth token.");
					SetRefreshToken(refresh[0]);
				}
				else
				{
					logInfo("Getting OAuth token.");
				}
				string newToken = GetAuthorizationHeader();
				// The cache stores whatever follows the prefix, which is the StringUtil.P(3, …)
				// form when encodeBearerToken is on.
				if (newToken.StartsWith("Bearer ", StringComparison.Ordinal))
				{
					newToken = StringUtil.DB(newToken, "Bearer ".Length);
				}
				timestamp[0] = IoUtil.GetUnixMillis();
				// If the server sent no expires_in, this is the previous or initial expiresIn
				// value.
				expires[0] = GetAccessTokenExpiresIn();
				string message = ByteBuffer2.UN("OAuth token obtained. (timestamp=%lld, expire=%lld)", new object[] { timestamp[0], expires[0] });
				logInfo(message);
				CacheToken(GetCacheKey(), newToken, getResponseState(), timestamp[0], expires[0], true);
				OnSaveToken(getHost(), removeExpiredCookies(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope(), newToken, getResponseState(), timestamp[0], expires[0]);
				// Only a run that asked for the web server stops it here; the server stays up
				// otherwise.
				if (useWebServer && ((rTQ)webServer).s())
				{
					StopWebServer();
				}
				return newToken;
			}
		}

		/// <summary>
		/// Replaces any entry with the same key, then appends the new one at the end. Example: a
		/// key at index 1 owns values 4 to 7, removed from 7 down to 4 so earlier removals do not
		/// shift later indices. The file is written only when save is true; ReadTokenCache passes
		/// false so it does not rewrite the file it just read.
		/// </summary>
		private void CacheToken(string key, string token, string refresh, long timestamp, long expiresInSeconds, bool save)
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
			cacheValues.Add(timestamp.ToString());
			cacheValues.Add(expiresInSeconds.ToString());
			if (save)
			{
				WriteTokenCache(key);
			}
		}

		/// <summary>
		/// Does nothing when no cache file is configured. Otherwise it writes only the entry for
		/// key: the key block followed by four Oauth* lines, for example
		/// "OauthToken=…\r\nOauthRefreshToken=…". The write happens between LockFile and
		/// UnlockFile, the lock is released in finally if writing failed, and any error becomes
		/// PgpException 304.
		/// </summary>
		private void WriteTokenCache(string key)
		{
			if (tokenCacheFile.Length == 0)
			{
				return;
			}
			bool locked = false;
			logInfo("Writing OAuth token information to file '" + tokenCacheFile + "'.");
			try
			{
				int index = cacheKeys.IndexOf(key);
				string content = key
					+ "OauthToken=" + cacheValues[index * 4]
					+ "\r\nOauthRefreshToken=" + cacheValues[index * 4 + 1]
					+ "\r\nOauthTokenTimestamp=" + cacheValues[index * 4 + 2]
					+ "\r\nOauthTokenExpiresIn=" + cacheValues[index * 4 + 3];
				LockFile(tokenCacheFile);
				locked = true;
				WriteFile(StringUtil.nF(content), tokenCacheFile);
				UnlockFile(tokenCacheFile);
				locked = false;
			}
			catch (Exception e)
			{
				throw new PgpException(304, "Failed to write OAuth token information to file '" + tokenCacheFile + "'. " + PgpException.c(e));
			}
			finally
			{
				if (locked)
				{
					UnlockFile(tokenCacheFile);
				}
			}
		}

		/// <summary>
		/// If file.L() is true, a() is called on the file first; the data is then written through a
		/// new llZ opened with "w", closed in finally with IOException ignored.
		/// </summary>
		private static void WriteFile(byte[] data, string path)
		{
			llZ stream = null;
			try
			{
				FilePath file = new FilePath(path);
				if (file.L())
				{
					file.a();
				}
				stream = new llZ(path, "w");
				stream.b(data, 0, data.Length);
			}
			catch (Exception e)
			{
				throw new PgpException(e);
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.g();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Uses a sibling "&lt;path&gt;.lock" file as a lock across processes. For up to 2000 ms it
		/// tries to create it through w() and returns on success. When an existing lock's j() value
		/// lies more than 2000 ms before now, a() is called on it with errors ignored, and the loop
		/// retries. The first error seen goes into the final PgpException(0).
		/// </summary>
		private void LockFile(string path)
		{
			string lockPath = path + ".lock";
			long deadline = IoUtil.GetUnixMillis() + 2000L;
			string error = null;
			while (IoUtil.GetUnixMillis() < deadline)
			{
				FilePath lockFile = new FilePath(lockPath);
				if (!lockFile.L())
				{
					try
					{
						if (lockFile.w())
						{
							logInfo("Locked file '" + path + "' successfully.");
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
							error = PgpException.c(e);
						}
					}
				}
				else if (lockFile.j() < IoUtil.GetUnixMillis() - 2000L)
				{
					try
					{
						lockFile.a();
					}
					catch (Exception)
					{
					}
				}
				processPending();
			}
			if (error == null)
			{
				error = "The file '" + path + "' is already locked by another process.";
			}
			throw new PgpException(0, error);
		}

		/// <summary>
		/// Returns at once when the .lock file fails L(); otherwise it retries a() for up to 2000
		/// ms and then throws with the first error seen.
		/// </summary>
		private void UnlockFile(string path)
		{
			string lockPath = path + ".lock";
			string error = null;
			long deadline = IoUtil.GetUnixMillis() + 2000L;
			while (IoUtil.GetUnixMillis() < deadline)
			{
				FilePath lockFile = new FilePath(lockPath);
				if (!lockFile.L())
				{
					return;
				}
				try
				{
					if (lockFile.a())
					{
						logInfo("Unlocked file '" + path + "' successfully.");
						return;
					}
				}
				catch (Exception e)
				{
					if (error == null)
					{
						error = PgpException.c(e);
					}
				}
				processPending();
			}
			if (error == null)
			{
				error = "Unlocking file '" + path + "' failed.";
			}
			throw new PgpException(0, error);
		}

		private string GetCacheKey()
		{
			return BuildCacheKey(getHost(), removeExpiredCookies(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope());
		}

		/// <summary>
		/// The key is six CRLF-terminated Oauth* lines, so two configurations share an entry only
		/// when grant type, client id, secret, both URLs and scope all match exactly. The same text
		/// starts the cache file.
		/// </summary>
		private string BuildCacheKey(int grantType, string id, string secret, string authUrl, string tokenUrl, string authorizationScope)
		{
			return "OauthGrantType=" + grantType
				+ "\r\nOauthClientID=" + id
				+ "\r\nOauthClientSecret=" + secret
				+ "\r\nOauthServerAuthURL=" + authUrl
				+ "\r\nOauthServerTokenURL=" + tokenUrl
				+ "\r\nOauthAuthorizationScope=" + authorizationScope
				+ "\r\n";
		}

		/// <summary>
		/// Reads the file only while the in-memory cache is empty. A miss leaves the caller's
		/// arrays at their defaults, "" and 0, and a malformed stored number makes long.Parse
		/// throw.
		/// </summary>
		private void FindCachedToken(string[] token, string[] refresh, long[] timestamp, long[] expires)
		{
			if (cacheKeys.Count == 0)
			{
				ReadTokenCache();
			}
			int index = cacheKeys.IndexOf(GetCacheKey());
			if (index >= 0)
			{
				token[0] = cacheValues[index * 4];
				refresh[0] = cacheValues[index * 4 + 1];
				timestamp[0] = long.Parse(cacheValues[index * 4 + 2]);
				expires[0] = long.Parse(cacheValues[index * 4 + 3]);
			}
		}

		/// <summary>
		/// Clears the in-memory cache, then parses the file as CRLF-separated name=value lines. Any
		/// error, including a missing required field, goes to raiseFailure with 305 rather than
		/// being thrown, which leaves the cache empty. Only one entry is kept, and a repeated name
		/// overwrites the earlier value.
		/// </summary>
		private void ReadTokenCache()
		{
			cacheKeys.Clear();
			cacheValues.Clear();
			if (tokenCacheFile.Length == 0)
			{
				return;
			}
			bool locked = false;
			logInfo("Reading OAuth token information from file '" + tokenCacheFile + "'.");
			try
			{
				FilePath file = new FilePath(tokenCacheFile);
				if (!file.L() || !file.Gy())
				{
					logInfo("File '" + tokenCacheFile + "' doesn't exist.");
					return;
				}
				LockFile(tokenCacheFile);
				locked = true;
				byte[] data = CertificateChainValidator2.gy(tokenCacheFile);
				UnlockFile(tokenCacheFile);
				locked = false;
				string content = StringUtil.nM(data);
				string grantType = "";
				string id = "";
				string secret = "";
				string authUrl = "";
				string tokenUrl = "";
				string authorizationScope = "";
				string token = "";
				string refresh = "";
				string timestamp = "";
				string expires = "";
				string[] lines = StringUtil.g(content, "\r\n", true);
				for (int i = 0; i < lines.Length; i++)
				{
					string line = lines[i];
					// A line ending in "=" gets a trailing space so the split still gives two
					// parts for an empty value.
					if (lines[i].Length > 0 && line.EndsWith("=", StringComparison.Ordinal))
					{
						lines[i] = line + " ";
					}
					string[] pair = StringUtil.P(lines[i], "=", true, true);
					if (pair.Length != 2)
					{
						logInfo("Invalid OAuth cache file line '" + lines[i] + "', ignoring it.");
						continue;
					}
					if (pair[0].Equals("OauthGrantType"))
					{
						grantType = pair[1];
					}
					if (pair[0].Equals("OauthClientID"))
					{
						id = pair[1];
					}
					if (pair[0].Equals("OauthClientSecret"))
					{
						secret = pair[1];
					}
					if (pair[0].Equals("OauthServerAuthURL"))
					{
						authUrl = pair[1];
					}
					if (pair[0].Equals("OauthServerTokenURL"))
					{
						tokenUrl = pair[1];
					}
					if (pair[0].Equals("OauthAuthorizationScope"))
					{
						authorizationScope = pair[1];
					}
					if (pair[0].Equals("OauthToken"))
					{
						token = pair[1];
					}
					if (pair[0].Equals("OauthRefreshToken"))
					{
						refresh = pair[1];
					}
					if (pair[0].Equals("OauthTokenTimestamp"))
					{
						timestamp = pair[1];
					}
					if (pair[0].Equals("OauthTokenExpiresIn"))
					{
						expires = pair[1];
					}
				}
				if (grantType.Length == 0)
				{
					throw new Exception("'OauthGrantType' is missing.");
				}
				if (id.Length == 0)
				{
					throw new Exception("'OauthClientID' is missing.");
				}
				if (secret.Length == 0)
				{
					throw new Exception("'OauthClientSecret' is missing.");
				}
				if (authUrl.Length == 0)
				{
					throw new Exception("'OauthServerAuthURL' is missing.");
				}
				if (tokenUrl.Length == 0)
				{
					throw new Exception("'OauthServerTokenURL' is missing.");
				}
				if (timestamp.Length == 0)
				{
					throw new Exception("'OauthTokenTimestamp' is missing.");
				}
				if (expires.Length == 0)
				{
					throw new Exception("'OauthTokenExpiresIn' is missing.");
				}
				// Scope may be empty, but at least one of token and refresh token must be present.
				if (token.Length == 0 && refresh.Length == 0)
				{
					throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");
				}
				string key = BuildCacheKey(int.Parse(grantType), id, secret, authUrl, tokenUrl, authorizationScope);
				CacheToken(key, token, refresh, long.Parse(timestamp), long.Parse(expires), false);
				logInfo("Loaded OAuth cache file '" + tokenCacheFile + "' successfully.");
			}
			catch (Exception e)
			{
				raiseFailure(305, "Failed to read OAuth token information from file '" + tokenCacheFile + "'. " + PgpException.c(e));
			}
			finally
			{
				if (locked)
				{
					UnlockFile(tokenCacheFile);
				}
			}
		}

		/// <summary>
		/// Hook that may fill or replace the cached values in the one-element arrays before
		/// GetOAuthToken decides whether to reuse them; the base does nothing.
		/// </summary>
		public virtual void OnLoadToken(int grantType, string id, string secret, string authUrl, string tokenUrl, string authorizationScope, string[] token, string[] refresh, long[] timestamp, long[] expires)
		{
		}

		/// <summary>
		/// Hook called with each newly obtained token after it is cached; the base does nothing.
		/// </summary>
		public virtual void OnSaveToken(int grantType, string id, string secret, string authUrl, string tokenUrl, string authorizationScope, string token, string refresh, long timestamp, long expires)
		{
		}

		public void StartWebServer()
		{
			webServer.a(webServerHost, GetWebServerPort());
		}

		public void StopWebServer()
		{
			webServer.U();
		}

		/// <summary>
		/// Clears the per-request fields, empties the post data and then calls
		/// base.performAction(4).
		/// </summary>
		public override void reset()
		{
			ResetFields();
			setPostData(ConfigurableBase.EmptyBytes);
			base.performAction(4);
		}

		/// <summary>
		/// Sets the flag before the base cancel, so the browser, polling and wait loops see it on
		/// their next pass.
		/// </summary>
		public override void CancelRequest()
		{
			cancelled = true;
			base.CancelRequest();
		}

		/// <summary>
		/// Sends the token as an access_token query parameter to tokenInfoUrl and records each
		/// top-level member of the JSON reply, with its name lowercased. A transport failure with
		/// an empty body is rethrown. With a JSON body, the fields are stored first, then a
		/// PgpException is thrown with the code from error.w() and the error member's text.
		/// </summary>
		public void ValidateTokenInfo()
		{
			tokenInfoValues.Clear();
			tokenInfoNames.Clear();
			PgpException error = null;
			try
			{
				setPostData(ConfigurableBase.EmptyBytes);
				setUrl(tokenInfoUrl + "?access_token=" + GetAccessToken());
				performAction(1);
			}
			catch (PgpException e)
			{
				error = e;
			}
			string response = base.Config.T(getTransferredData());
			if (error != null && IsEmpty(response))
			{
				throw error;
			}
			string errorText = "";
			response = response.Trim();
			if (!response.StartsWith("{", StringComparison.Ordinal))
			{
				throw new PgpException(811, "Unexpected response: " + response);
			}
			jsonParser.j();
			jsonParser.c(true);
			jsonParser.U(true);
			jsonParser.xf(response);
			jsonParser.xq("/");
			for (JsonItem item = jsonParser.hcr.N(); item != null; item = item.s())
			{
				string name = item.c().ToLower(CultureInfo.InvariantCulture);
				string value = item.Z();
				if (name.Equals("error"))
				{
					errorText = value;
				}
				tokenInfoNames.Add(name);
				tokenInfoValues.Add(value);
			}
			if (error != null)
			{
				throw new PgpException(error.w(), errorText);
			}
		}

		/// <summary>
		/// Each branch handles one key: a name-only query returns the current value as text, and an
		/// assignment stores the value and reaches the final return "". Keys that are only read
		/// here ignore assignments, and unknown keys go to the base class.
		/// </summary>
		protected internal override string processConfigOption(SettingEntry setting)
		{
			int index;
			if (setting.MatchesKey("AuthorizationURL"))
			{
				if (setting.IsNameOnly())
				{
					return authorizationUrl;
				}
				authorizationUrl = setting.GetValue();
				// A non-empty value makes the next launch open exactly this URL; an empty value
				// turns automatic building back on.
				rebuildAuthorizationUrl = IsEmpty(authorizationUrl);
			}
			else if (setting.MatchesKey("WebServerHost"))
			{
				if (setting.IsNameOnly())
				{
					return webServerHost;
				}
				webServerHost = setting.GetValue();
			}
			else if (setting.MatchesKey("ReUseWebServer"))
			{
				if (setting.IsNameOnly())
				{
					return reuseWebServer.ToString();
				}
				reuseWebServer = setting.GetBool();
			}
			else if (setting.MatchesKey("AuthorizationTokenType"))
			{
				if (setting.IsNameOnly())
				{
					return GetTokenTypeName();
				}
				SetTokenType(setting.GetValue());
			}
			else if (setting.MatchesKey("WebServerResponse"))
			{
				if (setting.IsNameOnly())
				{
					return GetSuccessResponse();
				}
				SetSuccessResponse(setting.GetValue());
			}
			else if (setting.MatchesKey("WebServerFailedResponse"))
			{
				if (setting.IsNameOnly())
				{
					return GetFailureResponse();
				}
				SetFailureResponse(setting.GetValue());
			}
			else if (setting.MatchesKey("PollingInterval"))
			{
				if (setting.IsNameOnly())
				{
					return pollingInterval.ToString();
				}
				pollingInterval = setting.GetInteger();
			}
			else if (setting.MatchesKey("BrowserResponseTimeout"))
			{
				if (setting.IsNameOnly())
				{
					return browserTimeout.ToString();
				}
				browserTimeout = setting.GetInteger();
			}
			else if (setting.MatchesKey("DeviceUserCode") && setting.IsNameOnly())
			{
				// Read from the last device-code reply still held in queryParams.
				return GetParamValue("user_code");
			}
			else if (setting.MatchesKey("TokenInfoURL"))
			{
				if (setting.IsNameOnly())
				{
					return tokenInfoUrl ?? "";
				}
				tokenInfoUrl = setting.GetValueAsString();
			}
			else if (setting.MatchesKey("ValidateToken"))
			{
				// Any access to this key, read or assignment, runs ValidateTokenInfo and returns
				// "".
				ValidateTokenInfo();
			}
			else if (setting.MatchesKey("TokenInfoFieldCount"))
			{
				if (setting.IsNameOnly())
				{
					return tokenInfoNames.Count.ToString();
				}
			}
			else if (setting.MatchesKey("TokenInfoFieldName"))
			{
				if (setting.IsNameOnly())
				{
					return string.Concat(tokenInfoNames[setting.GetIndex()]);
				}
			}
			else if (setting.MatchesKey("TokenInfoFieldValue"))
			{
				if (setting.IsNameOnly())
				{
					return string.Concat(tokenInfoValues[setting.GetIndex()]);
				}
			}
			else if (setting.MatchesKey("JWTCertStoreType"))
			{
				if (setting.IsNameOnly())
				{
					return jwtCertStoreType.ToString();
				}
				jwtCertStoreType = setting.GetInteger();
			}
			else if (setting.MatchesKey("JWTCertStore"))
			{
				if (setting.IsNameOnly())
				{
					return jwtCertStore;
				}
				jwtCertStore = setting.GetValue();
			}
			else if (setting.MatchesKey("JWTCertStorePassword"))
			{
				if (setting.IsNameOnly())
				{
					return jwtCertStorePassword;
				}
				jwtCertStorePassword = setting.GetValue();
			}
			else if (setting.MatchesKey("JWTCertSubject"))
			{
				if (setting.IsNameOnly())
				{
					return jwtCertSubject;
				}
				jwtCertSubject = setting.GetValue();
			}
			else if (setting.MatchesKey("JWTIssuer"))
			{
				if (setting.IsNameOnly())
				{
					return jwtIssuer;
				}
				jwtIssuer = setting.GetValue();
			}
			else if (setting.MatchesKey("JWTAudience"))
			{
				if (setting.IsNameOnly())
				{
					return jwtAudience;
				}
				jwtAudience = setting.GetValue();
			}
			else if (setting.MatchesKey("JWTSubject"))
			{
				if (setting.IsNameOnly())
				{
					return jwtSubject;
				}
				jwtSubject = setting.GetValue();
			}
			else if (setting.MatchesKey("JWTSignatureAlgorithm"))
			{
				if (setting.IsNameOnly())
				{
					return GetJwtAlgorithmName();
				}
				SetJwtAlgorithmName(setting.GetValue());
			}
			else if (setting.MatchesKey("JWTValidityTime"))
			{
				if (setting.IsNameOnly())
				{
					return jwtValidityTime.ToString();
				}
				jwtValidityTime = setting.GetInteger();
			}
			else if (setting.MatchesKey(""))
			{
				if (setting.IsNameOnly())
				{
					return GetPrivateKey();
				}
				LoadServiceAccountKey(setting.GetValue());
			}
			else if (setting.MatchesKey("JWTServiceProvider"))
			{
				if (setting.IsNameOnly())
				{
					return jwtServiceProvider.ToString();
				}
				jwtServiceProvider = setting.GetInteger();
			}
			else if (setting.MatchesKey("JWTPayload"))
			{
				if (setting.IsNameOnly())
				{
					return jwtPayload;
				}
			}
			else if (setting.MatchesKey("JWTXPath"))
			{
				if (setting.IsNameOnly())
				{
					return jwtParser.us();
				}
				jwtParser.xq(setting.GetValue());
			}
			else if (setting.MatchesKey("JWTXText"))
			{
				if (setting.IsNameOnly())
				{
					return jwtParser.uK();
				}
			}
			else if (setting.MatchesKey("JWTXChildCount"))
			{
				if (setting.IsNameOnly())
				{
					return jwtParser.ub().ToString();
				}
			}
			else if (setting.MatchesKey("JWTXChildName"))
			{
				if (setting.IsNameOnly())
				{
					index = setting.GetIndex();
					// An out-of-range index falls through and returns "".
					if (index >= 0 && index < jwtParser.ub())
					{
						return ((JsonItem)jwtParser.uv()[index]).c();
					}
				}
			}
			else if (setting.MatchesKey("JWTXChildXText"))
			{
				if (setting.IsNameOnly())
				{
					index = setting.GetIndex();
					if (index >= 0 && index < jwtParser.ub())
					{
						return ((JsonItem)jwtParser.uv()[index]).Z();
					}
				}
			}
			else if (setting.MatchesKey("JWTXElement"))
			{
				if (setting.IsNameOnly())
				{
					return jwtParser.uP();
				}
			}
			else if (setting.MatchesKey("JWTXParent"))
			{
				if (setting.IsNameOnly())
				{
					return jwtParser.ug();
				}
			}
			else if (setting.MatchesKey("JWTXSubTree"))
			{
				if (setting.IsNameOnly())
				{
					return jwtParser.uF();
				}
			}
			else if (setting.MatchesKey("FormVarCount"))
			{
				if (setting.IsNameOnly())
				{
					return formVarNames.Count().ToString();
				}
				// Assigning a number passes it to RemoveItemAt on both form-var lists.
				int count = setting.GetInteger();
				formVarNames.RemoveItemAt(count);
				formVarValues.RemoveItemAt(count);
			}
			else if (setting.MatchesKey("FormVarValue"))
			{
				index = setting.GetIndex();
				// An index at or past the end returns "" for both reads and writes, so new form
				// vars cannot be added through this key; FormVarName behaves the same.
				if (index >= formVarValues.Count())
				{
					return "";
				}
				if (setting.IsNameOnly())
				{
					return formVarValues.GetItem(index);
				}
				formVarValues.InsertAt(index, setting.GetValue());
				return "";
			}
			else if (setting.MatchesKey("FormVarName"))
			{
				index = setting.GetIndex();
				if (index >= formVarNames.Count())
				{
					return "";
				}
				if (setting.IsNameOnly())
				{
					return formVarNames.GetItem(index);
				}
				formVarNames.InsertAt(index, setting.GetValue());
				return "";
			}
			else if (setting.MatchesKey("Office365Resource"))
			{
				if (setting.IsNameOnly())
				{
					return GetResource();
				}
				SetResource(setting.GetValue());
				return "";
			}
			else if (setting.MatchesKey("Office365ServiceCapability"))
			{
				if (setting.IsNameOnly())
				{
					return office365Capability;
				}
				office365Capability = setting.GetValue();
				return "";
			}
			else if (setting.MatchesKey("Office365ServiceAPIVersion"))
			{
				if (setting.IsNameOnly())
				{
					return office365ApiVersion;
				}
				office365ApiVersion = setting.GetValue();
				return "";
			}
			else if (setting.MatchesKey("Office365ServiceEndpoint"))
			{
				if (setting.IsNameOnly())
				{
					return office365Endpoint;
				}
				return "";
			}
			else if (setting.MatchesKey("IncludeEmptyRedirectURI"))
			{
				if (setting.IsNameOnly())
				{
					return includeEmptyRedirectUri ? "True" : "False";
				}
				includeEmptyRedirectUri = setting.GetBool();
			}
			else if (setting.MatchesKey("AccessTokenExp") && setting.IsNameOnly())
			{
				return GetAccessTokenExpiresIn().ToString();
			}
			else if (setting.MatchesKey("AuthMethod"))
			{
				if (setting.IsNameOnly())
				{
					return authMethod.ToString();
				}
				authMethod = setting.GetInteger();
			}
			else if (setting.MatchesKey("CodeChallengeMethod") || setting.MatchesKey("PKCEChallengeEncoding"))
			{
				if (setting.IsNameOnly())
				{
					return pkceMethod.ToString();
				}
				pkceMethod = setting.GetInteger();
			}
			else if (setting.MatchesKey("DeviceGrantType"))
			{
				if (setting.IsNameOnly())
				{
					return deviceGrantType;
				}
				deviceGrantType = setting.GetValue();
			}
			else if (setting.MatchesKey("CreateNoWindow"))
			{
				if (setting.IsNameOnly())
				{
					return createNoWindow.ToString();
				}
				createNoWindow = setting.GetBool();
			}
			else if (setting.MatchesKey("EncodeBearerToken"))
			{
				if (setting.IsNameOnly())
				{
					return encodeBearerToken ? "True" : "False";
				}
				encodeBearerToken = setting.GetBool();
			}
			else if (setting.MatchesKey("ResponseSuccessHeading"))
			{
				if (setting.IsNameOnly())
				{
					return successHeading;
				}
				// Clearing the cached page makes HandleRedirect rebuild it from the new text on
				// the next redirect; the URL and image settings below clear both pages.
				successHeading = setting.GetValueAsString();
				successResponse = "";
			}
			else if (setting.MatchesKey("ResponseSuccessMessage"))
			{
				if (setting.IsNameOnly())
				{
					return successMessage;
				}
				successMessage = setting.GetValueAsString();
				successResponse = "";
			}
			else if (setting.MatchesKey("ResponseFailureHeading"))
			{
				if (setting.IsNameOnly())
				{
					return failureHeading;
				}
				failureHeading = setting.GetValueAsString();
				failureResponse = "";
			}
			else if (setting.MatchesKey("ResponseFailureMessage"))
			{
				if (setting.IsNameOnly())
				{
					return failureMessage;
				}
				failureMessage = setting.GetValueAsString();
				failureResponse = "";
			}
			else if (setting.MatchesKey("ResponseHelpURL"))
			{
				if (setting.IsNameOnly())
				{
					return helpUrl;
				}
				helpUrl = setting.GetValueAsString();
				ClearResponses();
			}
			else if (setting.MatchesKey("ResponseLicenseURL"))
			{
				if (setting.IsNameOnly())
				{
					return licenseUrl;
				}
				licenseUrl = setting.GetValueAsString();
				ClearResponses();
			}
			else if (setting.MatchesKey("ResponseCompanyURL"))
			{
				if (setting.IsNameOnly())
				{
					return companyUrl;
				}
				companyUrl = setting.GetValueAsString();
				ClearResponses();
			}
			else if (setting.MatchesKey("ResponseProductURL"))
			{
				if (setting.IsNameOnly())
				{
					return productUrl;
				}
				productUrl = setting.GetValueAsString();
				ClearResponses();
			}
			else if (setting.MatchesKey("ResponseProductImage"))
			{
				if (setting.IsNameOnly())
				{
					return productImage;
				}
				productImage = setting.GetValueAsString();
				ClearResponses();
			}
			else if (setting.MatchesKey("ResponseCompanyImage"))
			{
				if (setting.IsNameOnly())
				{
					return companyImage;
				}
				companyImage = setting.GetValueAsString();
				ClearResponses();
			}
			else if (setting.MatchesKey("Microsoft365AdminConsentTenant") && setting.IsNameOnly())
			{
				return adminConsentTenant;
			}
			else if (setting.MatchesKey("Microsoft365AdminConsentError") && setting.IsNameOnly())
			{
				return adminConsentError;
			}
			else if (setting.MatchesKey("Microsoft365AdminConsentErrorDesc") && setting.IsNameOnly())
			{
				return adminConsentErrorDescription;
			}
			else if (setting.MatchesKey("Username") || setting.MatchesKey("PasswordGrantUsername"))
			{
				if (setting.IsNameOnly())
				{
					return username;
				}
				username = setting.GetValueAsString();
			}
			else if (setting.MatchesKey("IncludeClientCredsInBody"))
			{
				if (setting.IsNameOnly())
				{
					return includeClientCredsInBody.ToString();
				}
				includeClientCredsInBody = setting.GetBool();
			}
			else if (setting.MatchesKey("PKCEVerifier"))
			{
				if (setting.IsNameOnly())
				{
					return getLastChunkSize();
				}
				SetPkceVerifier(setting.GetValue());
			}
			else
			{
				return base.processConfigOption(setting);
			}
			return "";
		}

		/// <summary>
		/// After every base wait, even one that throws, the master thread calls sessionLock.c()
		/// whenever sessionLock.K() is false; WaitForSessionRelease on other threads waits for K()
		/// to become true.
		/// </summary>
		internal override void WaitMilliseconds(int milliseconds)
		{
			try
			{
				base.WaitMilliseconds(milliseconds);
			}
			finally
			{
				if (SystemUtil.GetCurrentThread() == MasterThread && !sessionLock.K())
				{
					sessionLock.c();
				}
			}
		}

		/// <summary>
		/// Runs on a non-master thread after the request has been handed to sessionLock.U. It
		/// pulses SyncRoot, waits in 20 ms steps until sessionLock.K() is true, then pulses again.
		/// </summary>
		private void WaitForSessionRelease()
		{
			lock (SyncRoot)
			{
				SystemUtil.PulseAll(SyncRoot);
				while (!sessionLock.K())
				{
					SystemUtil.WaitMonitor(SyncRoot, 20);
				}
				SystemUtil.PulseAll(SyncRoot);
			}
		}

		private void ClearResponses()
		{
			successResponse = "";
			failureResponse = "";
		}

		/// <summary>
		/// Builds the page the browser shows after a redirect. Heading, message, URLs and image
		/// HTML are inserted as given, so they may contain markup. Help and license links and the
		/// product and company blocks appear only when their fields are non-empty. A null from
		/// BuildImageHtml adds nothing, since string concatenation treats null as empty.
		/// </summary>
		private string BuildResponseHtml(string heading, string message)
		{
			string productIcon = "";
			string companyLogo = "";
			string helpLink = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
			string licenseLink = licenseUrl.Length > 0 ? "            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n" : "";
			if (productImage.Length > 0)
			{
				productIcon = "            <div class=\"product-icon\">\n              <a href=\"" + productUrl + "\">\n                " + GetProductImageHtml() + "\n              </a>\n            </div>\n";
			}
			if (companyImage.Length > 0)
			{
				companyLogo = "            <div class=\"logo\">\n              <a href=\"" + companyUrl + "\">\n                " + GetCompanyImageHtml() + "\n              </a>\n            </div>\n";
			}
			return "<!DOCTYPE html>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n  <title>"
				+ heading
				+ "</title>\n  <style>\n      body {\n        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n        color: #373f43;\n        margin: 0;\n        padding: 0;\n        width: 100%;\n        height: 100%;\n      }\n      img {\n        width: 100%;\n      }\n      #header_container {\n        height: 70px;\n        position: fixed;\n        top: 0;\n        border-bottom: solid 1px gainsboro;\n        background-color: #fff;\n        z-index: 900;\n      }\n      #main .container {\n        width: 100vw;\n        height: 100vh;\n        text-align: center;\n      }\n      .menu-row {\n        display: flex;\n        align-items: center;\n        justify-content: space-between;\n        flex-flow: wrap;\n        min-height: 70px;\n        padding: 0 15px;\n        position: relative;\n      }\n      .row *,\n      .row ::after,\n      .row ::before {\n        -webkit-box-sizing: border-box;\n        -moz-box-sizing: border-box;\n        box-sizing: border-box;\n      }\n      .section-menu {\n        width: 100%;\n      }\n      .section-menu .row,\n      #submenu_container .row {\n        margin: 0;\n      }\n      .menu-logo-column {\n        width: 20% \\9;\n      }\n      a {\n        color: #177cb8;\n        text-decoration: none;\n      }\n      #footer {\n        position: absolute;\n        bottom: 0;\n        width: 100%;\n        height: 2.5rem;\n      }\n      .fixed-footer {\n        width: 100%;\n        position: fixed;\n        bottom: 0;\n        border-top: solid 1px #f1f1f1;\n        padding: 1em 0;\n      }\n      .result {\n        width: calc(100% - 40px);\n        max-width: 500px;\n        left: 0;\n        right: 0;\n        margin-left: auto;\n        margin-right: auto;\n        position: absolute;\n        top: calc(50% - 50px);\n        -ms-transform: translateY(-50%);\n        transform: translateY(-50%);\n        padding: 20px;\n      }\n      @media screen and (max-width: 901px) {\n        .result {\n          top: 50%;\n        }\n      }\n      .result-container {\n        width: 100%;\n        height: 100%;\n        border-radius: 5px;\n        border: 1px #cecece solid;\n      }\n      .result-header {\n        padding: 15px 30px;\n        border-bottom: 1px #cecece solid;\n        text-align: center;\n        font-weight: bolder;\n      }\n      .result-body {\n        padding: 50px 30px 30px;\n      }\n      .product-icon {\n        width: 150px;\n        height: auto;\n        margin: 30px auto 60px;\n      }\n      .result-body p {\n        font-size: 15px;\n        text-align: center;\n        margin: 0 0 5px 0;\n      }\n      .result-legal {\n        padding: 10px;\n        font-size: 13px;\n      }\n      .result-legal .left {\n        float: left;\n      }\n      .result-legal .left .logo {\n        width: 120px;\n        display: block;\n      }\n      .result-legal .left .logo > svg {\n        width: 100%;\n      }\n      .result-legal .right {\n        text-align: right;\n      }\n      .result-legal .right a {\n        color: #aeaeae;\n        margin: 0 5px;\n      }\n    </style>\n</head>\n<body>\n  <div id=\"main\">\n    <div class=\"container\">\n      <div class=\"result\">\n        <div class=\"result-container\">\n          <div class=\"result-header\">"
				+ heading
				+ "</div>\n          <div class=\"result-body\">\n"
				+ productIcon
				+ "            <div class=\"result-text\">\n              <p>"
				+ message
				+ "</p>\n            </div>\n          </div>\n        </div>\n        <div class=\"result-legal\">\n          <div class=\"left\">\n"
				+ companyLogo
				+ "          </div>\n          <div class=\"right\">\n"
				+ helpLink
				+ licenseLink
				+ "          </div>\n        </div>\n      </div>\n    </div>\n  </div>\n</body>\n</html>";
		}

		/// <summary>
		/// Serves one request to the embedded server; a request arriving off the master thread is
		/// queued on sessionLock and the call waits instead. It splits path and query, passes each
		/// value through StringUtil.a, and extracts the tenant and consent fields, the implicit
		/// token fields or the first code. It answers with the success or failure page, or 404 for
		/// any path other than "/", after OnWebServerRequest may rewrite headers and body.
		/// </summary>
		internal void HandleRedirect(string connectionId, string requestPath)
		{
			if (MasterThread != null && SystemUtil.GetCurrentThread() != MasterThread)
			{
				sessionLock.U(connectionId, requestPath);
				WaitForSessionRelease();
				return;
			}
			string path = requestPath;
			string query = "";
			int queryStart = requestPath.IndexOf("?", StringComparison.Ordinal);
			// A "?" at position 0 is not taken as the start of a query.
			if (queryStart > 0)
			{
				path = StringUtil.wt(requestPath, 0, queryStart);
				query = StringUtil.DB(requestPath, queryStart + 1);
			}
			bool authorized = false;
			StringList pairs = new StringList();
			Split(query, "&", pairs);
			queryParams.Clear();
			StringList pair = new StringList();
			for (int i = 0; i < pairs.Count(); i++)
			{
				pair.Clear();
				Split(pairs.GetItem(i), "=", pair);
				// Only pairs with exactly two tokens are kept, so "a=b=c" and "a=" are both
				// dropped.
				if (pair.Count() == 2)
				{
					pair.InsertAt(1, StringUtil.a(pair.GetItem(1)));
					queryParams.Add(new rQy(pair.GetItem(0), pair.GetItem(1), false));
				}
			}
			if (authorizationType == 4)
			{
				for (int i = 0; i < queryParams.Count; i++)
				{
					string name = ((rQy)queryParams[i]).U().ToLower(CultureInfo.InvariantCulture);
					string value = ((rQy)queryParams[i]).R();
					if (name.Equals("tenant"))
					{
						adminConsentTenant = value;
					}
					else if (name.Equals("admin_consent"))
					{
						authorized = StringUtil.DP(value, "true");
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
			else if (IsAuthorizationType(1))
			{
				// Browsers do not send the URL fragment that carries an implicit token. The first
				// request therefore gets a script page that sends the fragment back as the query
				// of the resolver path, and only that second request is processed, with its path
				// reset to "/".
				if (!path.Equals("/nsoftwareURLFragmentResolver"))
				{
					string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '"
						+ (webServer.Gc() ? "https://" : "http://")
						+ webServer.JV()
						+ ":"
						+ webServer.Jz()
						+ "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
					string reply = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nContent-Type: text/html\r\n";
					reply = reply + "\r\n" + page;
					webServer.F((object)connectionId, StringUtil.nF(reply));
					return;
				}
				path = "/";
				for (int i = 0; i < queryParams.Count; i++)
				{
					string name = ((rQy)queryParams[i]).U().ToLower(CultureInfo.InvariantCulture);
					string value = ((rQy)queryParams[i]).R();
					if (name.Equals("access_token"))
					{
						SetAccessToken(value);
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
						SetExpiresIn(value);
					}
					else if (name.Equals("code"))
					{
						SetSubprotocol(value);
					}
				}
			}
			else
			{
				// Names are matched case-insensitively and the first code parameter wins.
				for (int i = 0; i < queryParams.Count; i++)
				{
					if (EqualsIgnoreCase(((rQy)queryParams[i]).U(), "code"))
					{
						authorizationCode = ((rQy)queryParams[i]).R();
						authorized = true;
						break;
					}
				}
			}
			bool notFound = false;
			if (path != null && !path.Equals("/"))
			{
				notFound = true;
			}
			if (successResponse.Length == 0)
			{
				successResponse = BuildResponseHtml(successHeading, successMessage);
			}
			if (failureResponse.Length == 0)
			{
				failureResponse = BuildResponseHtml(failureHeading, failureMessage);
			}
			string[] headers = new string[] { "Content-Type: text/html\r\n" };
			string[] body = new string[] { authorized ? successResponse : failureResponse };
			if (notFound)
			{
				headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				body[0] = "Not Found";
			}
			logInfo("Redirecting to the embedded web server at path: " + path);
			OnWebServerRequest(path, query, headers, body);
			// Example: the default "Content-Type: text/html\r\n" becomes "HTTP/1.1 200
			// OK\r\nContent-Type: text/html\r\nContent-Length: N\r\n" followed by a blank line and
			// the body, where N is the body's length in characters.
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
			webServer.F((object)connectionId, StringUtil.nU(response));
			webServer.R(connectionId);
			// A 404 leaves the wait running; any other path calls M(false), the same call the wait
			// loops make on cancel.
			if (!notFound)
			{
				webServer.M(false);
				((rTQ)webServer).v();
			}
		}

		/// <summary>
		/// The string arrays let the listener replace the headers and body before they are sent.
		/// </summary>
		public virtual void OnWebServerRequest(string path, string query, string[] headers, string[] body)
		{
			if (listener != null)
			{
				listener.e(path, query, headers, body);
			}
		}

		/// <summary>
		/// The one-element arrays let the listener change both the URL and the launch command; an
		/// empty command stops the browser launch.
		/// </summary>
		public virtual void OnAuthorizationUrl(string[] url, string[] command)
		{
			if (listener != null)
			{
				listener.O(url, command);
			}
		}

		/// <summary>
		/// These overrides forward events to the listener when there is one; raiseHeaderEvent
		/// leaves out the raw argument.
		/// </summary>
		public override void raiseStatusEvent(int code, string message)
		{
			if (listener != null)
			{
				listener.g(code, message);
			}
		}

		public override void raiseHeaderEvent(string field, int index, string value, string raw)
		{
			if (listener != null)
			{
				listener.a(field, index, value);
			}
		}

		public override void raiseRedirectEvent(string location, bool[] accept)
		{
			if (listener != null)
			{
				listener.Q(location, accept);
			}
		}

		/// <summary>
		/// The only forwarder here that also calls the base implementation.
		/// </summary>
		public override void raiseErrorEvent(int code, string description)
		{
			base.raiseErrorEvent(code, description);
			if (listener != null)
			{
				listener.E(code, description);
			}
		}

		public override void raiseHeaderLog(string field, string value)
		{
			if (listener != null)
			{
				listener.m(field, value);
			}
		}

		public override void raiseCookieEvent(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (listener != null)
			{
				listener.O(name, value, expires, domain, path, secure);
			}
		}

		/// <summary>
		/// The transfer events are forwarded only for direction 1.
		/// </summary>
		public override void raiseStartTransfer(int direction)
		{
			if (direction == 1 && listener != null)
			{
				listener.g(direction);
			}
		}

		public override void raiseTransferDataRange(int direction, long bytesTransferred, int percentDone, byte[] data)
		{
			if (direction == 1 && listener != null)
			{
				listener.K(direction, bytesTransferred, percentDone, data);
			}
		}

		public override void raiseEndTransfer(int direction)
		{
			if (direction == 1 && listener != null)
			{
				listener.O(direction);
			}
		}

		/// <summary>
		/// Does not call the base, so failures such as a bad cache file reach only the listener.
		/// </summary>
		public override void raiseFailure(int code, string message)
		{
			if (listener != null)
			{
				listener.y(code, message);
			}
		}

		public override void ForwardNamedValue(string name, int code, string value)
		{
			if (listener != null)
			{
				listener.r(name, code, value);
			}
		}

		public override void raiseLogEvent(int level, string message, string type)
		{
			if (listener != null)
			{
				listener.M(level, message, type);
			}
		}

		/// <summary>
		/// Collects each non-empty standard-error line with a newline; RunCommand throws with the
		/// collected text once the process exits.
		/// </summary>
		private sealed class ErrorCollector
		{
			public StringBuilder errorOutput;

			public void OnErrorDataReceived(object sender, DataReceivedEventArgs e)
			{
				if (!string.IsNullOrEmpty(e.Data))
				{
					errorOutput.Append(e.Data + Environment.NewLine);
				}
			}
		}
	}
}
