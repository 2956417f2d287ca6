/*
 * Holds the state of one HTTP request for subclasses, which supply Execute and the response
 * accessors. Callers set headers, query and form parameters, proxy and timeout values through the
 * setters, then call a verb method. Each verb method stores the verb in lower case, runs Execute
 * and returns GetResponseBody. Fields persist between calls on the same instance, and ResetState
 * clears only some of them.
 */
using System;
using System.IO;
namespace AmazonSimpleDbProvider
{
	internal abstract class HttpRequestBase : IHttpRequest
	{
		protected internal RequestContext RequestContext;
		/// <summary>
		/// Subclasses perform the request here from the fields below. The verb methods read
		/// GetResponseBody right after this returns, so the response must be ready by then.
		/// </summary>
		protected internal abstract void Execute();
		public abstract void SetRequestHeader(string p0, string p1);
		public abstract string GetResponseText();
		public abstract string GetResponseUrl();
		public abstract int GetStatusCode();
		public abstract string GetContentType();
		public abstract string GetResponseBody();
		public abstract byte[] GetResponseBytes();
		public abstract Stream GetResponseStream();

		protected internal string Url = null;
		protected internal KeyValueStore Headers = new KeyValueStore();
		protected internal string[] Accept = null;
		protected internal string[] CookieNames = null;
		protected internal string[] Certificates = null;
		protected internal string UserAgent = null;
		protected internal string Referer = null;
		protected internal string Username = "";
		protected internal string Password = "";
		protected internal string Body = "";
		protected internal string ContentEncoding = "";
		protected internal string Authorization = null;
		/// <summary>
		/// Stored as the string "false" rather than a bool.
		/// </summary>
		protected internal string FollowRedirects = "false";
		/// <summary>
		/// RedirectLimit and ConnectTimeout both default to -1. This class only stores and returns
		/// them, and their meaning is left to subclasses.
		/// </summary>
		protected internal int RedirectLimit = -1;
		protected internal string ProxyHost = null;
		protected internal string ProxyUser = null;
		protected internal string ProxyPassword = null;
		protected internal string ProxyDomain = null;
		protected internal string DecompressionMode = "auto";
		protected internal string CacheControl = null;
		protected internal int ConnectTimeout = -1;
		protected internal string AcceptCharset = null;
		protected internal string Encoding = null;
		protected internal string Boundary = null;
		protected internal KeyValueStore QueryParameters = new KeyValueStore();
		/// <summary>
		/// Default of 60 seconds, changed only through SetTimeoutSeconds or by subclasses.
		/// </summary>
		protected internal int TimeoutSeconds = 60;
		protected internal string Scheme = null;
		protected internal string FilePath = null;
		protected internal string SoapAction = null;
		protected internal string Verb = null;
		protected internal string ResponseFormat = null;
		protected internal byte[] RequestBody = null;
		protected internal bool KeepAlive = true;
		protected internal KeyValueStore FormFields = new KeyValueStore();
		protected internal KeyValueStore FormFiles = new KeyValueStore();
		protected internal byte[] Payload = new byte[0];
		protected internal byte[] ResponseBuffer = new byte[0];
		protected internal KeyValueStore FormParameters = new KeyValueStore();
		protected internal string Location = null;
		protected internal byte[] PostData = null;
		/// <summary>
		/// Once set through SetHttpVersion, it is always "1.0" or "1.1".
		/// </summary>
		protected internal string HttpVersion = "1.1";
		protected internal string TargetType = "URL";
		protected internal string MimeType = null;
		protected internal bool AllowCompression = true;
		protected internal string TextEncoding = "utf-8";
		protected internal string ProxyAuthorization = null;
		protected internal string LocalAddress = "";
		protected internal string Hostname = "";
		protected internal string Cookie = null;
		protected internal IResponseHandler ResponseHandler = null;
		protected internal string Identity = null;
		protected internal int MaxAttempts = 1;
		protected internal string Realm = null;
		protected internal string Domain = null;
		protected internal bool IgnoreErrors = false;
		/// <summary>
		/// Joins every entry as key=value with "&amp;" between pairs. The key is written as is, and
		/// the value is passed through RequestHelper.Uo. For example, entries a→"1" and b→"2" give
		/// "a=" + Uo("1") + "&amp;b=" + Uo("2"). The pair order follows the store's enumeration. An
		/// empty store gives an empty string.
		/// </summary>
		protected internal string EncodeForm(KeyValueStore c)
		{
			StringBuilderWrapper _lJsbln = new StringBuilderWrapper();

			{
				KeyEnumerator _lIe = c.h();
				while (_lIe.kW())
				{
					string st = (string)_lIe.ks();

					if (_lJsbln.a() > 0)
					{
						_lJsbln.le("&");
					}

					_lJsbln.le(st);
					_lJsbln.le("=");
					_lJsbln.le(RequestHelper.Uo((string)c.E((object)st)));
				}
			}

			string _lStr = _lJsbln.ToString();

			return _lStr;
		}



		/// <summary>
		/// GetBody encodes these parameters only when no file path is set.
		/// </summary>
		public void AddFormParameter(string c, string d)
		{
			FormParameters.w(c, d);
		}

		public void SetResponseHandler(IResponseHandler c)
		{
			ResponseHandler = c;
		}

		/// <summary>
		/// 
		/// Add a header property.
		/// 
		/// </summary>
		/// <param name="c">Property name.</param>
		/// <param name="d">Property value.</param>
		public void AddHeader(string c, string d)
		{
			Headers.w(c, d);
		}

		/// <summary>
		/// Every verb method follows the same steps: set Verb, run Execute, return GetResponseBody.
		/// The overloads that take a URL first replace Url, and that URL stays in place for later
		/// calls on the same instance.
		/// </summary>
		public string Get() {
			Verb = "get";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Get(string c) {
			Url = c;
			Verb = "get";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Post() {
			Verb = "post";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Post(string c) {
			Url = c;
			Verb = "post";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Put() {
			Verb = "put";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Put(string c) {
			Url = c;
			Verb = "put";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Delete() {
			Verb = "delete";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Delete(string c) {
			Url = c;
			Verb = "delete";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Head() {
			Verb = "head";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		public string Head(string c) {
			Url = c;
			Verb = "head";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		/// <summary>
		/// Upload exists only in the form that takes a URL, and it passes the verb "upload" to
		/// Execute.
		/// </summary>
		public string Upload(string c) {
			Url = c;
			Verb = "upload";
			Execute();
			string tmp = GetResponseBody();
			return tmp;
		}
		/// <summary>
		/// Clears headers, Accept, cookie names, query parameters, the file path and form
		/// parameters. URL, credentials, proxy settings, body, timeouts and the verb keep their
		/// values for the next request.
		/// </summary>
		public void ResetState() {
			Headers = new KeyValueStore(); Accept = null; CookieNames = null; QueryParameters = new KeyValueStore(); FilePath = null; FormParameters = new KeyValueStore();
		}
		public KeyValueStore GetFormFields() {
			KeyValueStore tmp = FormFields;
			return tmp;
		}
		public KeyValueStore GetFormFiles() {
			KeyValueStore tmp = FormFiles;
			return tmp;
		}
		public string GetLocalAddress() {
			string tmp = LocalAddress;
			return tmp;
		}
		public string GetHostname() {
			string tmp = Hostname;
			return tmp;
		}
		public string GetHttpVersion() {
			string tmp = HttpVersion;
			return tmp;
		}
		/// <summary>
		/// Null resets the version to "1.1", and both "1" and "1.0" map to "1.0". Any other value,
		/// such as "2", throws a ConnectorException and leaves the current version unchanged.
		/// </summary>
		public void SetHttpVersion(string c) {
			if (c == null) {
				HttpVersion = "1.1";
			}
			else {
				if (c.Equals("1.0") || c.Equals("1")) {
					HttpVersion = "1.0";
				}
				else {
					if (c.Equals("1.1")) {
						HttpVersion = "1.1";
					}
					else {
						throw new ConnectorException("Unknown HTTP Protocol version: " + c);
					}
				}
			}
		}
		public string GetUrl() {
			string tmp = Url;
			return tmp;
		}
		public void SetUrl(string c) {
			Url = c;
		}
		public void SetHeaders(KeyValueStore c) {
			Headers = c;
		}
		public KeyValueStore GetHeaders() {
			KeyValueStore tmp = Headers;
			return tmp;
		}
		public string GetUserAgent() {
			string tmp = UserAgent;
			return tmp;
		}
		public void SetUserAgent(string c) {
			UserAgent = c;
		}
		public string GetReferer() {
			string tmp = Referer;
			return tmp;
		}
		public void SetReferer(string c) {
			Referer = c;
		}
		public string GetUsername() {
			string tmp = Username;
			return tmp;
		}
		public void SetUsername(string c) {
			Username = c;
		}
		public string GetAuthorization() {
			string tmp = Authorization;
			return tmp;
		}
		public void SetAuthorization(string c) {
			Authorization = c;
		}
		public void SetRedirectLimit(int c) {
			RedirectLimit = c;
		}
		public int GetRedirectLimit() {
			int tmp = RedirectLimit;
			return tmp;
		}
		public void SetProxyHost(string c) {
			ProxyHost = c;
		}
		public string GetProxyHost() {
			string tmp = ProxyHost;
			return tmp;
		}
		public void SetProxyUser(string c) {
			ProxyUser = c;
		}
		public string GetProxyUser() {
			string tmp = ProxyUser;
			return tmp;
		}
		public void SetProxyPassword(string c) {
			ProxyPassword = c;
		}
		public string GetProxyPassword() {
			string tmp = ProxyPassword;
			return tmp;
		}
		public void SetProxyDomain(string c) {
			ProxyDomain = c;
		}
		public string GetProxyDomain() {
			string tmp = ProxyDomain;
			return tmp;
		}
		public void SetDecompressionMode(string c) {
			DecompressionMode = c;
		}
		public string GetDecompressionMode() {
			string tmp = DecompressionMode;
			return tmp;
		}
		public void SetCacheControl(string c) {
			CacheControl = c;
		}
		public string GetCacheControl() {
			string tmp = CacheControl;
			return tmp;
		}
		public void SetConnectTimeout(int c) {
			ConnectTimeout = c;
		}
		public int GetConnectTimeout() {
			int tmp = ConnectTimeout;
			return tmp;
		}
		public void SetAcceptCharset(string c) {
			AcceptCharset = c;
		}
		public string GetAcceptCharset() {
			string tmp = AcceptCharset;
			return tmp;
		}
		public void SetEncoding(string c) {
			Encoding = c;
		}
		public string GetEncoding() {
			string tmp = Encoding;
			return tmp;
		}
		public string GetBoundary() {
			string tmp = Boundary;
			return tmp;
		}
		public void SetBoundary(string c) {
			Boundary = c;
		}
		public KeyValueStore GetQueryParameters() {
			KeyValueStore tmp = QueryParameters;
			return tmp;
		}
		public void SetQueryParameters(KeyValueStore c) {
			QueryParameters = c;
		}
		public void AddQueryParameter(string c, string d) {
			QueryParameters.w(c, d);
		}
		public int GetTimeoutSeconds() {
			int tmp = TimeoutSeconds;
			return tmp;
		}
		public void SetTimeoutSeconds(int c) {
			TimeoutSeconds = c;
		}
		/// <summary>
		/// Scheme has no setter here, so only subclasses can assign it.
		/// </summary>
		public string GetScheme() {
			string tmp = Scheme;
			return tmp;
		}
		public string GetFilePath() {
			string tmp = FilePath;
			return tmp;
		}
		public void SetFilePath(string c) {
			SetBodyFile(c);
		}
		/// <summary>
		/// Encoded form parameters are returned only when FilePath is null or empty and
		/// FormParameters.E() is above zero. In every other case FilePath itself is returned, and
		/// it may be null or empty.
		/// </summary>
		public string GetBody() {
			string st;
			if (!(FilePath != null && !FilePath.Equals("")) && FormParameters.E() > 0) {
				st = EncodeForm(FormParameters);
			}
			else {
				st = FilePath;
			}
			return st;
		}
		public void SetBodyFile(string c) {
			if (!RequestHelper.Us(c)) {
				if (c.StartsWith("file://")) {
					FilePath = (RequestHelper.x(StringHelper.L(c, "file://".Length)));
				}
				else {
					FilePath = c;
				}
			}
		}
		public void SetSoapAction(string c) {
			SoapAction = c;
		}
		public string GetSoapAction() {
			string tmp = SoapAction;
			return tmp;
		}
		public bool IsKeepAlive() {
			bool tmp = KeepAlive;
			return tmp;
		}
		public void SetKeepAlive(bool c) {
			KeepAlive = c;
		}
		public string GetProxyAuthorization() {
			string tmp = ProxyAuthorization;
			return tmp;
		}
		/// <summary>
		/// Stored as given and returned by GetProxyAuthorization. Applying it is left to the
		/// subclass's Execute.
		/// </summary>
		public void SetProxyAuthorization(string c) {
			ProxyAuthorization = c;
		}
	}
}
