/*
 * Holds the settings for one outgoing HTTP request and fills them from an AttributeCollection2.
 * Initialize runs a fixed series of private Apply steps that read keys through a.Lf, a.LS and a.Xi
 * and store values through the public setters, so a later step can depend on a field an earlier
 * one set. Any exception raised during setup reaches the caller as a ParseException. Callers then
 * read the state back through getters; BuildRequestHeaders merges custom headers with typed
 * fields, and IsTextContentType consults the content-type table built during setup. Scalar
 * settings are overwritten on each Initialize, while collections filled through Add grow instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataProvider;

namespace DataProvider
{
	/// <summary>
	/// Mostly get/set pairs over private fields. The non-trivial logic is in the Initialize
	/// pipeline, header building, content-type classification, HTTP version and proxy validation,
	/// and retry-rule construction.
	/// </summary>
	internal class HttpRequest2
	{
		/// <summary>
		/// Set by Initialize from its second argument, after the SSL and auth steps have run.
		/// </summary>
		private Logger handler;

		private ISerializer trustStore;

		/// <summary>
		/// Raw configuration lines such as "UsePlatformHTTPClient=true". They are appended, never
		/// replaced, so calling Initialize twice repeats entries.
		/// </summary>
		private IList<string> internalConfig = new RecordList2<string>();

		/// <summary>
		/// Replaced wholesale by SetSensitiveUrlParams. ApplyLoggingSettings may then append
		/// "Authorization" to it.
		/// </summary>
		private RecordList2<string> sensitiveUrlParams = new RecordList2<string>();

		private RecordList2<string> sensitiveResponseAttributes = new RecordList2<string>();

		private RecordList2<string> encodingSensitiveKeys = new RecordList2<string>();

		private RecordList2<string> sensitiveFormFields = new RecordList2<string>();

		private RecordList2<string> sensitiveQueryKeys = new RecordList2<string>();

		/// <summary>
		/// Set only through SetAttachedFile, which also raises hasFileBody.
		/// </summary>
		private DataStream attachedFile = null;

		private DataStream requestBody = null;

		private CookieJar headers = new CookieJar();

		/// <summary>
		/// Filled from the cookiename/cookievalue attribute pairs in ApplyHeaders.
		/// </summary>
		private ConnectionProperties<string, string> responseHeaders = new ConnectionProperties<string, string>();

		/// <summary>
		/// Maps a lower-cased content type to a kind string. Only "binary" is written in this
		/// class; IsTextContentType treats any type not listed here as text.
		/// </summary>
		private ConnectionProperties<string, string> contentTypeKinds = new ConnectionProperties<string, string>();

		private string accept = null;

		private string authorization = null;

		private string authScheme = null;

		private string charset = "utf-8";

		private string contentEncoding = null;

		private string connectionPoolKey = null;

		private string connectionId = null;

		private string userQueryId = null;

		/// <summary>
		/// Default form content type, kept unless a contenttype attribute passes the StringUtil.vO
		/// test.
		/// </summary>
		private string contentType = "application/x-www-form-urlencoded";

		private string httpVersion = null;

		private string ifModifiedSince = null;

		private string kerberosSpn = null;

		private string kerberosRealm = null;

		private string kerberosKdc = null;

		private string kerberosServiceRealm = null;

		private string kerberosServiceKdc = null;

		private string kerberosToken = null;

		private string kerberosTicketCache = null;

		private string kerberosKeytabFile = null;

		private string kerberosEncryptionTypes = null;

		private bool kerberosUseTcp = true;

		private bool preAuthenticate = false;

		private string localHost = null;

		private string localFile = null;

		private string password = null;

		private string referer = null;

		private string sslCert = null;

		private string sslClientCert = null;

		private string sslClientCertPassword = null;

		private string sslClientCertSubject = null;

		private string sslClientCertType = null;

		/// <summary>
		/// Starts at -1 and changes only through SetRedirectLimit.
		/// </summary>
		private int redirectLimit = -1;

		/// <summary>
		/// Initialize reads a url attribute only while this stays null, so a value set earlier
		/// takes precedence.
		/// </summary>
		protected internal string url = null;

		private bool hasFileBody = false;

		private string method = "POST";

		private string user = null;

		private string userAgent = null;

		/// <summary>
		/// Integer form of the followredirects setting: ParseFollowRedirects maps "True" to 1 and
		/// "False" to 0.
		/// </summary>
		private int followRedirects = 1;

		private bool useCookies = true;

		private bool allowRawResponse = true;

		/// <summary>
		/// Also serves as the fallback passed to StringUtil.tk when Initialize reads the timeout
		/// attribute.
		/// </summary>
		private int timeout = 60;

		private int retryLimit = -1;

		/// <summary>
		/// Used as the fallback in ParseTransferDataLimit.
		/// </summary>
		private int transferDataLimit = 102400;

		/// <summary>
		/// Used as the fallback when the HttpInBufferSize attribute is read.
		/// </summary>
		private int httpInBufferSize = 262144;

		private bool encodeSensitivePostData = false;

		private bool encodeSensitiveAttributes = false;

		private bool hidingRequest = false;

		private bool hidingResponse = false;

		private bool forcePostBody = false;

		private bool allowGetWithPostData = false;

		private string logFile = null;

		/// <summary>
		/// Stays -1 until SetVerbosity runs, which happens only when the verbosity attribute passes
		/// the StringUtil.vO test.
		/// </summary>
		private int verbosity = -1;

		/// <summary>
		/// Filled from the contenttransferencoding attribute in ApplyFileAndErrorSettings.
		/// </summary>
		private string requestData = null;

		private bool testFileIsByteData = false;

		/// <summary>
		/// Built by HttpTestOptions.Parse from the formfilename, formfiletype and formfilevalue
		/// attributes.
		/// </summary>
		private HttpTestOptions externalAuth = null;

		private string errorMessageEncoding = null;

		private ResultList<string> errorCodePaths = new ResultList<string>();

		private ResultList<string> errorMessagePaths = new ResultList<string>();

		/// <summary>
		/// One ParseErrorDetails per errorretrypath entry, built by ApplyRetrySettings or
		/// ApplyRetrySettingsFromMap.
		/// </summary>
		private ResultList<ParseErrorDetails> retryRules = new ResultList<ParseErrorDetails>();

		private string[] platformErrors = new string[0];

		private bool retryOnCommonError = true;

		private int[] retryStatusCodes = new int[0];

		private int[] keyNotFoundStatusCodes = new int[0];

		private string proxyServer = null;

		private string proxyAuto = "false";

		/// <summary>
		/// ApplyProxySettings overwrites this -1 default with a value read using 0 as the fallback.
		/// </summary>
		private int proxyPort = -1;

		private string proxyUser = null;

		private string proxyPassword = null;

		/// <summary>
		/// Filled from the proxy_auth_scheme attribute.
		/// </summary>
		private string proxyTarget = null;

		private string proxyAuthToken = null;

		/// <summary>
		/// Kept at "auto" unless the proxy_ssltype attribute returns non-null.
		/// </summary>
		private string proxySslType = "auto";

		private string proxyExceptions = null;

		private string firewallPassword = null;

		private int firewallPort = 0;

		private string firewallServer = null;

		private string firewallType = null;

		private string firewallUser = null;
		/// <summary>
		/// Runs the full Initialize pipeline on construction.
		/// </summary>
		public HttpRequest2(AttributeCollection2 a, Logger i)
		{
			Initialize(a, i);
		}

		/// <summary>
		/// Leaves every field at its default; callers can run Initialize later or use the setters
		/// directly.
		/// </summary>
		public HttpRequest2()
		{
		}
		/// <summary>
		/// Steps run in a fixed order, and ApplyLoggingSettings reads the authScheme that
		/// ApplyAuthSettings stored, so keep auth before logging. Wrapping the whole body means
		/// that even ParseExceptions thrown inside, such as an unknown protocol version, are
		/// rewrapped with StringUtil.xB's message.
		/// </summary>
		public void Initialize(AttributeCollection2 a, Logger i)
		{
			try
			{
				// The useCookies flag is taken from the IncludeURLParameters key, with true as the
				// second argument to StringUtil.tX.
				useCookies = StringUtil.tX(a.Lf("IncludeURLParameters"), true);
				if (this.url == null)
				{
					string text = ReadUrl(a);
					if (text != null && text.Length > 0)
					{
						SetUrl(text);
					}
				}
				this.connectionPoolKey = a.Lf("connectionpoolkey");
				SetUserAgent(a.Lf("useragent"));
				ApplyHeaders(a);
				ApplySslAndContentSettings(a);
				ApplyAuthSettings(a);
				SetHandler(i);
				ApplyLoggingSettings(a);
				ApplyFileAndErrorSettings(a);
				// The current timeout (60 unless changed) is passed as StringUtil.tk's second
				// argument.
				SetTimeout(StringUtil.tk(a.Lf("timeout"), timeout));
				ApplyProxySettings(a);
				ApplyFirewallSettings(a);
				ApplyInternalConfig(a);
			}
			catch (Exception w)
			{
				throw new ParseException(StringUtil.xB(w));
			}
		}

		private void ApplyHeaders(AttributeCollection2 a)
		{
			// Header names and values are paired by index up to the shorter list, so with 3 names
			// and 2 values only two headers are set.
			if (a.LS("header:name") > 0)
			{
				int i = a.LS("header:name");
				int num = a.LS("header:value");
				int num2 = Math.Min(i, num);
				for (int j = 0; j < num2; j++)
				{
					SetHeader(a.Xi("header:name", j), a.Xi("header:value", j));
				}
			}
			// Unlike the header loop above, the cookie loop runs to the larger of the two counts,
			// so indexes beyond the shorter list are still passed to a.Xi.
			int num3 = a.LS("cookiename");
			num3 = Math.Max(num3, a.LS("cookievalue"));
			for (int k = 0; k < num3; k++)
			{
				AddResponseHeader(a.Xi("cookiename", k), a.Xi("cookievalue", k));
			}
		}

		private void ApplySslAndContentSettings(AttributeCollection2 a)
		{
			SetSslCert(a.Lf("sslcert"));
			SetLocalHost(a.Lf("localhost"));
			SetSslClientCert(a.Lf("SSLClientCert"));
			SetSslClientCertPassword(a.Lf("SSLClientCertPassword"));
			// When the SSLClientCertSubject attribute passes the StringUtil.vO test, "*" is stored
			// instead of the attribute value.
			SetSslClientCertSubject(StringUtil.vO(a.Lf("SSLClientCertSubject")) ? "*" : a.Lf("SSLClientCertSubject"));
			SetSslClientCertType(a.Lf("SSLClientCertType"));
			// Any failure from CertificateConfigurator.GetDefaultPolicy is rethrown with a message
			// naming the trust store; Initialize wraps it once more.
			try
			{
				SetTrustStore(CertificateConfigurator.GetDefaultPolicy(a));
			}
			catch (Exception i)
			{
				throw new ParseException("Could not initialize platform trust store. Error: " + StringUtil.xB(i));
			}
			if (!StringUtil.vO(a.Lf("contenttype")))
			{
				SetContentType(a.Lf("contenttype"));
			}
			SetHttpVersion(a.Lf("ProtocolVersion"));
			ParseTransferDataLimit(a.Lf("TransferDataLimit"));
			SetIfModifiedSince(a.Lf("ifmodifiedsince"));
			SetFollowRedirects(ParseFollowRedirects(a.Lf("followredirects")));
			SetAccept(a.Lf("accept"));
			SetReferer(a.Lf("referer"));
			SetLocalFile(a.Lf("localfile"));
			SetContentEncoding(a.Lf("contentencoding"));
			SetHttpInBufferSize(StringUtil.tk(a.Lf("HttpInBufferSize"), httpInBufferSize));
			SetAllowGetWithPostData(StringUtil.tX(a.Lf("AllowGETwithPostData"), allowGetWithPostData));
			// These eleven types are registered as binary, so IsTextContentType returns false for
			// them; for example "application/zip" is not text while "text/html" is.
			string[] array = new string[11]
			{
				"application/x-protobuf",
				"application/grpc",
				"application/vnd.openxmlformats-officedocument.wordprocessingml.document",
				"application/vnd.openxmlformats-officedocument.spreadsheetml.document",
				"application/vnd.openxmlformats-officedocument.presentationml.document",
				"application/octet-stream",
				"application/x-thrift",
				"application/zip",
				"application/x-zip-compressed",
				"application/x-gzip",
				"application/x-tar"
			};
			string[] array2 = array;
			foreach (string text in array2)
			{
				AddBinaryContentType(text);
			}
		}

		private void ApplyAuthSettings(AttributeCollection2 a)
		{
			SetUser(a.Lf("user"));
			SetPassword(a.Lf("password"));
			SetAuthScheme(a.Lf("authorization"));
			// The forcePostBody flag comes from the preauthentication key, with false as the
			// default argument.
			SetForcePostBody(StringUtil.tX(a.Lf("preauthentication"), false));
			// When basicauth is given, the Authorization value is "Basic " followed by
			// StringUtil.IO of "user:password"; otherwise the raw authentication attribute is
			// stored. authScheme, from the authorization key, is a separate field.
			if (!StringUtil.vO(a.Lf("basicauth")))
			{
				SetAuthorization("Basic " + StringUtil.IO(a.Lf("user") + ":" + a.Lf("password")));
			}
			else
			{
				SetAuthorization(a.Lf("authentication"));
			}
			SetKerberosSpn(a.Lf("kerberosspn"));
			SetKerberosRealm(a.Lf("kerberosrealm"));
			SetKerberosKdc(a.Lf("kerberoskdc"));
			SetKerberosServiceRealm(a.Lf("kerberosservicerealm"));
			SetKerberosServiceKdc(a.Lf("kerberosservicekdc"));
			SetKerberosToken(a.Lf("kerberostoken"));
			SetKerberosTicketCache(a.Lf("kerberosTicketCache"));
			SetKerberosKeytabFile(a.Lf("kerberosKeytabFile"));
			SetKerberosEncryptionTypes(a.Lf("kerberosEncryptionTypes"));
			// StringUtil.tF, not tX, parses this flag, with true as its second argument.
			SetKerberosUseTcp(StringUtil.tF(a.Lf("kerberosUseTCP"), true));
		}

		private void ApplyLoggingSettings(AttributeCollection2 a)
		{
			// Every setting in this block, including hiding flags, connection ids and sensitive
			// lists, is applied only when the verbosity attribute passes the StringUtil.vO test;
			// without it they keep their defaults.
			if (!StringUtil.vO(a.Lf("verbosity")))
			{
				SetLogFile(a.Lf("logfile"));
				SetVerbosity(a.Lf("verbosity"));
				SetHidingRequest(StringUtil.tX(a.Lf("hidingrequest"), false));
				SetHidingResponse(StringUtil.tX(a.Lf("hidingresponse"), false));
				SetConnectionId(a.Lf("connectionid"));
				SetUserQueryId(a.Lf("userqueryid"));
				string text = a.Lf("sensitiveurlparams");
				if (!StringUtil.vO(text))
				{
					SetSensitiveUrlParams(text);
					// This relies on ApplyAuthSettings having already stored authScheme.
					// "Authorization" is added only when sensitiveurlparams was given and the
					// scheme matches "basic" through StringUtil.tA.
					if (authScheme != null && StringUtil.tA(authScheme, "basic"))
					{
						sensitiveUrlParams.Add("Authorization");
					}
				}
				string text2 = a.Lf("sensitiveresponseattributes");
				if (!StringUtil.vO(text2))
				{
					SetSensitiveResponseAttributes(text2);
				}
			}
		}

		private void ApplyFileAndErrorSettings(AttributeCollection2 a)
		{
			if (!StringUtil.vO(a.Lf("attachfile")))
			{
				AttachFile(a.Lf("attachfile"));
			}
			if (!StringUtil.vO(a.Lf("charset")))
			{
				SetCharset(a.Lf("charset"));
			}
			if (!StringUtil.vO(a.Lf("retryoncommonerror")))
			{
				SetRetryOnCommonError(StringUtil.tX(a.Lf("retryoncommonerror"), true));
			}
			if (!StringUtil.vO(a.Lf("platformerrors")))
			{
				// The split values are copied element by element into a new array of the same
				// length, replacing the empty default.
				string[] array = StringUtil.UQ(a.Lf("platformerrors"), true);
				platformErrors = new string[array.Length];
				for (int i = 0; i < platformErrors.Length; i++)
				{
					platformErrors[i] = array[i];
				}
			}
			ApplyRetrySettings(a);
			if (!StringUtil.vO(a.Lf("encodingsensitiveattributes")))
			{
				SetEncodeSensitiveAttributes(StringUtil.tX(a.Lf("encodingsensitiveattributes"), false));
			}
			if (!StringUtil.vO(a.Lf("encodingsensitivepostdata")))
			{
				SetEncodeSensitivePostData(StringUtil.tX(a.Lf("encodingsensitivepostdata"), false));
			}
			requestData = a.Lf("contenttransferencoding");
			// The current testFileIsByteData value is the fallback, so an absent attribute leaves
			// it unchanged.
			testFileIsByteData = StringUtil.tX(a.Lf("__httpTestFileIsByteData"), testFileIsByteData);
			string text = a.Lf("formfilename");
			string text2 = a.Lf("formfilevalue");
			string text3 = a.Lf("formfiletype");
			if (!StringUtil.vO(text))
			{
				// Parse receives the name, the type and then the value, an order that differs from
				// the order they are read in.
				externalAuth = HttpTestOptions.Parse(text, text3, text2);
			}
		}

		private void ApplyProxySettings(AttributeCollection2 a)
		{
			SetProxyServer(a.Lf("proxy_server"));
			// Assigned directly from a.Lf, so the "false" default is overwritten by whatever that
			// call returns.
			proxyAuto = a.Lf("proxy_auto");
			// The port fallback here is 0, not the field's -1 default.
			proxyPort = StringUtil.tk(a.Lf("proxy_port"), 0);
			proxyUser = a.Lf("proxy_user");
			proxyPassword = a.Lf("proxy_password");
			// Only a non-null result replaces the "auto" default.
			if (a.Lf("proxy_ssltype") != null)
			{
				proxySslType = a.Lf("proxy_ssltype");
			}
			proxyAuthToken = a.Lf("proxy_authtoken");
			proxyTarget = a.Lf("proxy_auth_scheme");
			proxyExceptions = a.Lf("proxy_exceptions");
		}

		private void ApplyFirewallSettings(AttributeCollection2 a)
		{
			firewallServer = a.Lf("firewall_server");
			firewallPort = StringUtil.tk(a.Lf("firewall_port"), 0);
			firewallUser = a.Lf("firewall_user");
			firewallPassword = a.Lf("firewall_password");
			firewallType = StringUtil.tQ(a.Lf("firewall_type"), "");
		}

		private void ApplyInternalConfig(AttributeCollection2 a)
		{
			// Each internalconfig entry is appended in attribute order before the derived lines
			// below.
			if (a.LS("internalconfig") > 0)
			{
				int i = a.LS("internalconfig");
				for (int j = 0; j < i; j++)
				{
					AddInternalConfigLine(a.Xi("internalconfig", j));
				}
			}
			string text = a.Lf("recordtofile");
			if (!StringUtil.vO(text))
			{
				// The recordtofile value is wrapped in double quotes inside the config line.
				AddInternalConfigLine("RecordToFile=\"" + text + "\"");
			}
			// UseInternalSecurityAPI takes precedence: when both flags are set, only its line is
			// added.
			if (StringUtil.tX(a.Lf("UseInternalSecurityAPI"), false))
			{
				AddInternalConfigLine("UseInternalSecurityAPI=true");
			}
			else if (StringUtil.tX(a.Lf("UseManagedSecurityAPI"), false))
			{
				AddInternalConfigLine("UseManagedSecurityAPI=true");
			}
			if (StringUtil.tX(a.Lf("UsePlatformHTTP"), false))
			{
				AddInternalConfigLine("UsePlatformHTTPClient=true");
			}
			if (!StringUtil.vO(a.Lf("SSLEnabledProtocols")))
			{
				AddInternalConfigLine("SSLEnabledProtocols=" + a.Lf("SSLEnabledProtocols"));
			}
			// Only a config line is added here; the preAuthenticate field is left as it was.
			if (StringUtil.tX(a.Lf("PreAuthenticate"), false))
			{
				AddInternalConfigLine("PreAuthenticate=true");
			}
			if (!StringUtil.vO(a.Lf("PostDataAfterNegotiate")))
			{
				// Concatenating a bool produces "True" or "False", so the line reads, for example,
				// "PostDataAfterNegotiate=True".
				AddInternalConfigLine("PostDataAfterNegotiate=" + StringUtil.tX(a.Lf("PostDataAfterNegotiate"), true));
			}
			// This line is added on every Initialize call, defaulting to
			// "AlwaysFireStartTransfer=True".
			AddInternalConfigLine("AlwaysFireStartTransfer=" + StringUtil.tX(a.Lf("AlwaysFireStartTransfer"), true));
		}

		public string GetAccept()
		{
			return accept;
		}

		public void SetAccept(string a)
		{
			accept = a;
		}

		public DataStream GetAttachedFile()
		{
			return attachedFile;
		}

		/// <summary>
		/// Any exception from constructing FileBody is replaced by a ParseException with a fixed
		/// message, so the original detail is dropped.
		/// </summary>
		public void AttachFile(string a)
		{
			try
			{
				SetAttachedFile(new FileBody(a));
			}
			catch (Exception)
			{
				throw new ParseException("Unable to open the file.");
			}
		}

		/// <summary>
		/// A null argument is ignored, leaving both attachedFile and hasFileBody as they were.
		/// </summary>
		public void SetAttachedFile(DataStream a)
		{
			if (a != null)
			{
				attachedFile = a;
				hasFileBody = true;
			}
		}

		public string GetAuthScheme()
		{
			return authScheme;
		}

		public void SetAuthScheme(string a)
		{
			authScheme = a;
		}

		public string GetAuthorization()
		{
			return authorization;
		}

		public void SetAuthorization(string a)
		{
			authorization = a;
		}

		public string GetCharset()
		{
			return charset;
		}

		public void SetCharset(string a)
		{
			charset = a;
		}

		public ConnectionProperties<string, string> GetResponseHeaders()
		{
			return responseHeaders;
		}

		public void AddResponseHeader(string a, string i)
		{
			responseHeaders.I(a, i);
		}

		/// <summary>
		/// Keys are lower-cased so that IsTextContentType, which lower-cases its input too, matches
		/// regardless of case.
		/// </summary>
		public void AddBinaryContentType(string a)
		{
			contentTypeKinds.I(a.ToLower(), "binary");
		}

		/// <summary>
		/// Input that passes the StringUtil.vO test counts as text. Otherwise the value is
		/// lower-cased and only the first element StringUtil.ti returns for ";" is looked up. A
		/// registered entry is text only if its kind equals "text", and any unregistered type
		/// returns true.
		/// </summary>
		public bool IsTextContentType(string a)
		{
			if (StringUtil.vO(a))
			{
				return true;
			}
			a = StringUtil.ti(a.ToLower(), true, ";")[0];
			if (contentTypeKinds.ContainsKey(a))
			{
				return contentTypeKinds.j(a).Equals("text");
			}
			return true;
		}

		public IList<string> GetInternalConfigLines()
		{
			return internalConfig;
		}

		public void AddInternalConfigLine(string a)
		{
			internalConfig.Add(a);
		}

		/// <summary>
		/// True when any config line matches either security API line through StringUtil.tA; the
		/// order of the lines does not matter.
		/// </summary>
		public bool HasManagedSecurityApi()
		{
			foreach (string item in internalConfig)
			{
				if (StringUtil.tA(item, "UseInternalSecurityAPI=true"))
				{
					return true;
				}
				if (StringUtil.tA(item, "UseManagedSecurityAPI=true"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns on the first line matching through StringUtil.tA, and false for an empty list.
		/// </summary>
		public bool HasInternalConfigLine(string a)
		{
			foreach (string item in internalConfig)
			{
				if (StringUtil.tA(item, a))
				{
					return true;
				}
			}
			return false;
		}

		public string GetConnectionId()
		{
			return connectionId;
		}

		public void SetConnectionId(string a)
		{
			connectionId = a;
		}

		public string GetUserQueryId()
		{
			return userQueryId;
		}

		public void SetUserQueryId(string a)
		{
			userQueryId = a;
		}

		public string GetConnectionPoolKey()
		{
			return connectionPoolKey;
		}

		public void SetConnectionPoolKey(string a)
		{
			connectionPoolKey = a;
		}

		public string GetContentEncoding()
		{
			return contentEncoding;
		}

		public void SetContentEncoding(string a)
		{
			contentEncoding = a;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public void SetContentType(string a)
		{
			contentType = a;
		}

		public string GetMethod()
		{
			return method;
		}

		public bool GetEncodeSensitivePostData()
		{
			return encodeSensitivePostData;
		}

		public void SetEncodeSensitivePostData(bool a)
		{
			encodeSensitivePostData = a;
		}

		public void SetEncodeSensitiveAttributes(bool a)
		{
			encodeSensitiveAttributes = a;
		}

		public bool GetEncodeSensitiveAttributes()
		{
			return encodeSensitiveAttributes;
		}

		/// <summary>
		/// Status-code lists replace the current arrays, while error paths and retry rules are
		/// appended to what is already stored.
		/// </summary>
		public void ApplyRetrySettings(AttributeCollection2 a)
		{
			if (!StringUtil.vO(a.Lf("retrystatuscodes")))
			{
				// Each piece is converted with StringUtil.Sw, so "500,503" yields two entries in
				// source order.
				string[] array = StringUtil.UQ(a.Lf("retrystatuscodes"), true);
				retryStatusCodes = new int[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					retryStatusCodes[i] = StringUtil.Sw(array[i]);
				}
			}
			if (!StringUtil.vO(a.Lf("keynotfoundstatuscodes")))
			{
				string[] array2 = StringUtil.UQ(a.Lf("keynotfoundstatuscodes"), true);
				keyNotFoundStatusCodes = new int[array2.Length];
				for (int j = 0; j < array2.Length; j++)
				{
					keyNotFoundStatusCodes[j] = StringUtil.Sw(array2[j]);
				}
			}
			if (!StringUtil.vO(a.Lf("errormessageencoding")))
			{
				SetErrorMessageEncoding(a.Lf("errormessageencoding"));
			}
			if (a.LS("errorcodepath") > 0)
			{
				int num = a.LS("errorcodepath");
				for (int k = 0; k < num; k++)
				{
					errorCodePaths.Add(a.Xi("errorcodepath", k));
				}
			}
			if (a.LS("errormessagepath") > 0)
			{
				int num2 = a.LS("errormessagepath");
				for (int l = 0; l < num2; l++)
				{
					errorMessagePaths.Add(a.Xi("errormessagepath", l));
				}
			}
			// Without errorretrypath entries nothing further is built, and retrymatch is ignored.
			if (a.LS("errorretrypath") <= 0)
			{
				return;
			}
			// Match mode defaults to EQUALS and becomes CONTAINS only when retrymatch matches
			// "CONTAINS" through StringUtil.tA.
			string text = "EQUALS";
			if (!StringUtil.vO(a.Lf("retrymatch")) && StringUtil.tA(a.Lf("retrymatch"), "CONTAINS"))
			{
				text = "CONTAINS";
			}
			int num3 = a.LS("errorretrypath");
			for (int m = 0; m < num3; m++)
			{
				ParseErrorDetails rule = new ParseErrorDetails("");
				rule.SetDetail(a.Xi("errorretrypath", m));
				rule.SetSource(a.Xi("errorretryvalue", m));
				// The count of errormaxreqretries only gates whether rule m gets a value, and the
				// value comes from a.Lf, not a.Xi. With three paths and two retry entries, rules 0
				// and 1 receive that same a.Lf value and rule 2 keeps its own default.
				if (a.LS("errormaxreqretries") > m)
				{
					rule.SetPosition(StringUtil.tk(a.Lf("errormaxreqretries"), -1));
				}
				if (a.LS("errorretrywaittime") > m)
				{
					rule.SetLength(StringUtil.tk(a.Lf("errorretrywaittime"), -1));
				}
				rule.SetDetails(text);
				retryRules.Add(rule);
			}
		}

		/// <summary>
		/// Same rules as ApplyRetrySettings, but read from a map of string arrays, with arrays
		/// indexed per rule. keynotfoundstatuscodes is not read here.
		/// </summary>
		public void ApplyRetrySettingsFromMap(ConnectionProperties<string, string[]> a)
		{
			string[] array = a.j("retrystatuscodes");
			if (array != null)
			{
				retryStatusCodes = new int[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					retryStatusCodes[i] = StringUtil.Sw(array[i]);
				}
			}
			array = a.j("errormessageencoding");
			if (array != null && a.F() > 0)
			{
				SetErrorMessageEncoding(array[0]);
			}
			array = a.j("errorcodepath");
			if (array != null)
			{
				for (int j = 0; j < array.Length; j++)
				{
					errorCodePaths.Add(array[j]);
				}
			}
			array = a.j("errormessagepath");
			if (array != null)
			{
				for (int k = 0; k < array.Length; k++)
				{
					errorMessagePaths.Add(array[k]);
				}
			}
			string[] array2 = a.j("errorretrypath");
			if (array2 == null || array2.Length <= 0)
			{
				return;
			}
			string text = "EQUALS";
			string[] array3 = a.j("retrymatch");
			// The CONTAINS match is tested with StringUtil.tN here rather than tA, and only the
			// first retrymatch element is considered.
			if (array3 != null && array3.Length > 0 && StringUtil.tN(array3[0], "CONTAINS"))
			{
				text = "CONTAINS";
			}
			string[] array4 = a.j("errorretryvalue");
			string[] array5 = a.j("errormaxreqretries");
			string[] array6 = a.j("errorretrywaittime");
			// Rule l takes path l and value l. Retry count and wait time are set only when their
			// arrays have an entry at l; for example, paths [a,b] with waits ["5"] give a wait
			// only to rule a.
			for (int l = 0; l < array2.Length; l++)
			{
				ParseErrorDetails rule = new ParseErrorDetails("");
				rule.SetDetail(array2[l]);
				rule.SetSource(array4[l]);
				if (array5 != null && array5.Length > l)
				{
					rule.SetPosition(StringUtil.tk(array5[l], -1));
				}
				if (array6 != null && array6.Length > l)
				{
					rule.SetLength(StringUtil.tk(array6[l], -1));
				}
				rule.SetDetails(text);
				retryRules.Add(rule);
			}
		}

		public void AddErrorCodePath(string a)
		{
			errorCodePaths.Add(a);
		}

		public void AddErrorMessagePath(string a)
		{
			errorMessagePaths.Add(a);
		}

		public ResultList<string> GetErrorCodePaths()
		{
			return errorCodePaths;
		}

		public string GetErrorMessageEncoding()
		{
			return errorMessageEncoding;
		}

		public void SetErrorMessageEncoding(string a)
		{
			errorMessageEncoding = a;
		}

		public ResultList<string> GetErrorMessagePaths()
		{
			return errorMessagePaths;
		}

		public string GetFirewallPassword()
		{
			return firewallPassword;
		}

		public void SetFirewallPassword(string a)
		{
			firewallPassword = a;
		}

		public int GetFirewallPort()
		{
			return firewallPort;
		}

		public void SetFirewallPort(int a)
		{
			firewallPort = a;
		}

		public string GetFirewallServer()
		{
			return firewallServer;
		}

		public void SetFirewallServer(string a)
		{
			firewallServer = a;
		}

		public string GetFirewallType()
		{
			return firewallType;
		}

		public void SetFirewallType(string a)
		{
			firewallType = a;
		}

		public string GetFirewallUser()
		{
			return firewallUser;
		}

		public void SetFirewallUser(string a)
		{
			firewallUser = a;
		}

		public CookieJar GetHeaders()
		{
			return headers;
		}

		/// <summary>
		/// Starts from headers.Clone() and adds each typed field through U only when it passes the
		/// StringUtil.vO test. contentEncoding is sent as Accept-Encoding, and contentType's form
		/// default means a Content-Type entry is considered even when no contenttype attribute was
		/// given.
		/// </summary>
		public CookieJar BuildRequestHeaders()
		{
			CookieJar result = (CookieJar)headers.Clone();
			if (!StringUtil.vO(GetAuthorization()))
			{
				result.U("Authorization", GetAuthorization());
			}
			if (!StringUtil.vO(GetUserAgent()))
			{
				result.U("User-Agent", GetUserAgent());
			}
			if (!StringUtil.vO(GetAccept()))
			{
				result.U("Accept", GetAccept());
			}
			if (!StringUtil.vO(GetContentEncoding()))
			{
				result.U("Accept-Encoding", GetContentEncoding());
			}
			if (!StringUtil.vO(GetContentType()))
			{
				result.U("Content-Type", GetContentType());
			}
			if (!StringUtil.vO(GetIfModifiedSince()))
			{
				result.U("If-Modified-Since", GetIfModifiedSince());
			}
			if (!StringUtil.vO(GetReferer()))
			{
				result.U("Referer", GetReferer());
			}
			return result;
		}

		/// <summary>
		/// Returns null when the name is absent, and otherwise casts the stored value from
		/// headers.Y to string.
		/// </summary>
		public string GetHeader(string a)
		{
			if (headers.ContainsKey(a))
			{
				return (string)headers.Y(a);
			}
			return null;
		}

		public void SetHeader(string a, string i)
		{
			headers.U(a, i);
		}

		public int GetFollowRedirects()
		{
			return followRedirects;
		}

		public void SetFollowRedirects(int a)
		{
			followRedirects = a;
		}

		public bool GetHidingRequest()
		{
			return hidingRequest;
		}

		public void SetHidingRequest(bool a)
		{
			hidingRequest = a;
		}

		public bool GetHidingResponse()
		{
			return hidingResponse;
		}

		public void SetHidingResponse(bool a)
		{
			hidingResponse = a;
		}

		public string GetRequestData()
		{
			return requestData;
		}

		public void SetRequestData(string a)
		{
			requestData = a;
		}

		public bool GetTestFileIsByteData()
		{
			return testFileIsByteData;
		}

		public void SetTestFileIsByteData(bool a)
		{
			testFileIsByteData = a;
		}

		public string GetHttpVersion()
		{
			return httpVersion;
		}

		/// <summary>
		/// "1" and "1.0" both become "1.0", "1.1" and "2.0" are kept, and a value passing the
		/// StringUtil.vO test becomes "1.1". Anything else, such as "2", throws a ParseException.
		/// </summary>
		public void SetHttpVersion(string a)
		{
			if (!StringUtil.vO(a))
			{
				string text = a;
				if (text.Equals("1.0") || text.Equals("1"))
				{
					httpVersion = "1.0";
				}
				else if (text.Equals("1.1"))
				{
					httpVersion = "1.1";
				}
				else if (text.Equals("2.0"))
				{
					httpVersion = "2.0";
				}
				else
				{
					throw new ParseException("Unknown HTTP Protocol version: " + text);
				}
			}
			else
			{
				httpVersion = "1.1";
			}
		}

		public string GetIfModifiedSince()
		{
			return ifModifiedSince;
		}

		public void SetIfModifiedSince(string a)
		{
			ifModifiedSince = a;
		}

		public bool GetForcePostBody()
		{
			return forcePostBody;
		}

		public void SetForcePostBody(bool a)
		{
			forcePostBody = a;
		}

		public bool GetAllowGetWithPostData()
		{
			return allowGetWithPostData;
		}

		public void SetAllowGetWithPostData(bool a)
		{
			allowGetWithPostData = a;
		}

		public string GetKerberosSpn()
		{
			return kerberosSpn;
		}

		public void SetKerberosSpn(string a)
		{
			kerberosSpn = a;
		}

		public string GetKerberosRealm()
		{
			return kerberosRealm;
		}

		public void SetKerberosRealm(string a)
		{
			kerberosRealm = a;
		}

		public string GetKerberosKdc()
		{
			return kerberosKdc;
		}

		public void SetKerberosKdc(string a)
		{
			kerberosKdc = a;
		}

		public string GetKerberosServiceRealm()
		{
			return kerberosServiceRealm;
		}

		public void SetKerberosServiceRealm(string a)
		{
			kerberosServiceRealm = a;
		}

		public string GetKerberosServiceKdc()
		{
			return kerberosServiceKdc;
		}

		public void SetKerberosServiceKdc(string a)
		{
			kerberosServiceKdc = a;
		}

		public string GetKerberosToken()
		{
			return kerberosToken;
		}

		public void SetKerberosToken(string a)
		{
			kerberosToken = a;
		}

		public string GetKerberosTicketCache()
		{
			return kerberosTicketCache;
		}

		public void SetKerberosTicketCache(string a)
		{
			kerberosTicketCache = a;
		}

		public string GetKerberosKeytabFile()
		{
			return kerberosKeytabFile;
		}

		public void SetKerberosKeytabFile(string a)
		{
			kerberosKeytabFile = a;
		}

		public string GetKerberosEncryptionTypes()
		{
			return kerberosEncryptionTypes;
		}

		public void SetKerberosEncryptionTypes(string a)
		{
			kerberosEncryptionTypes = a;
		}

		public bool GetKerberosUseTcp()
		{
			return kerberosUseTcp;
		}

		public void SetKerberosUseTcp(bool a)
		{
			kerberosUseTcp = a;
		}

		public bool GetPreAuthenticate()
		{
			return preAuthenticate;
		}

		public void SetPreAuthenticate(bool a)
		{
			preAuthenticate = a;
		}

		public int[] GetKeyNotFoundStatusCodes()
		{
			return keyNotFoundStatusCodes;
		}

		public void SetKeyNotFoundStatusCodes(int[] a)
		{
			keyNotFoundStatusCodes = a;
		}

		public string GetLocalFile()
		{
			return localFile;
		}

		public void SetLocalFile(string a)
		{
			localFile = a;
		}

		public DataStream GetRequestBody()
		{
			return requestBody;
		}

		public void SetRequestBody(DataStream a)
		{
			requestBody = a;
		}

		public string GetLocalHost()
		{
			return localHost;
		}

		public void SetLocalHost(string a)
		{
			localHost = a;
		}

		public Logger GetHandler()
		{
			return handler;
		}

		public void SetHandler(Logger a)
		{
			handler = a;
		}

		public ISerializer GetTrustStore()
		{
			return trustStore;
		}

		public void SetTrustStore(ISerializer a)
		{
			trustStore = a;
		}

		public void SetLogFile(string a)
		{
			logFile = a;
		}

		public HttpTestOptions GetExternalAuth()
		{
			return externalAuth;
		}

		public void SetExternalAuth(HttpTestOptions a)
		{
			externalAuth = a;
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string a)
		{
			password = a;
		}

		public string GetProxyAuto()
		{
			return proxyAuto;
		}

		public void SetProxyAuto(string a)
		{
			proxyAuto = a;
		}

		public string GetProxyTarget()
		{
			return proxyTarget;
		}

		public void SetProxyTarget(string a)
		{
			proxyTarget = a;
		}

		public string GetProxyAuthToken()
		{
			return proxyAuthToken;
		}

		public string GetProxyExceptions()
		{
			return proxyExceptions;
		}

		public void SetProxyExceptions(string a)
		{
			proxyExceptions = a;
		}

		public string GetProxyPassword()
		{
			return proxyPassword;
		}

		public void SetProxyPassword(string a)
		{
			proxyPassword = a;
		}

		public int GetProxyPort()
		{
			return proxyPort;
		}

		public void SetProxyPort(int a)
		{
			proxyPort = a;
		}

		public string GetProxyServer()
		{
			return proxyServer;
		}

		/// <summary>
		/// Values that pass the StringUtil.vO test skip validation and are stored as given.
		/// </summary>
		public void SetProxyServer(string a)
		{
			if (!StringUtil.vO(a))
			{
				if (!StringUtil.tU(a, "", true))
				{
					throw LocalizedMessages.CreateError("HttpException", "The ProxyServer property is invalid. Please remove http:// from the value.");
				}
				if (!StringUtil.tU(a, "", true))
				{
					throw LocalizedMessages.CreateError("HttpException", "The ProxyServer property is invalid. Please remove https:// from the value.");
				}
				// A value containing ":" whose text after the last ":" passes StringUtil.xR is
				// rejected as carrying a port; for example, a host followed by ":8080" would reach
				// this check.
				if (StringUtil.tC(a, ":", true) && StringUtil.xR(StringSlicer.j(a, a.LastIndexOf(":") + 1)))
				{
					throw LocalizedMessages.CreateError("HttpException", "The ProxyServer property is invalid. Please remove the port from the value.");
				}
			}
			proxyServer = a;
		}

		public string GetProxySslType()
		{
			return proxySslType;
		}

		public void SetProxySslType(string a)
		{
			proxySslType = a;
		}

		public string GetProxyUser()
		{
			return proxyUser;
		}

		public void SetProxyUser(string a)
		{
			proxyUser = a;
		}

		public string GetReferer()
		{
			return referer;
		}

		public void SetReferer(string a)
		{
			referer = a;
		}

		public bool GetRetryOnCommonError()
		{
			return retryOnCommonError;
		}

		public void SetRetryOnCommonError(bool a)
		{
			retryOnCommonError = a;
		}

		public ResultList<ParseErrorDetails> GetRetryRules()
		{
			return retryRules;
		}

		public string[] GetPlatformErrors()
		{
			return platformErrors;
		}

		public void SetPlatformErrors(string[] a)
		{
			platformErrors = a;
		}

		public int[] GetRetryStatusCodes()
		{
			return retryStatusCodes;
		}

		public void SetRetryStatusCodes(int[] a)
		{
			retryStatusCodes = a;
		}

		/// <summary>
		/// Replaces the whole list with the StringUtil.Iw result for the StringUtil.UQ pieces,
		/// discarding earlier entries, including an appended "Authorization".
		/// </summary>
		public void SetSensitiveUrlParams(string a)
		{
			sensitiveUrlParams = StringUtil.Iw(StringUtil.UQ(a, true));
		}

		public RecordList2<string> GetSensitiveUrlParams()
		{
			return sensitiveUrlParams;
		}

		public void SetSensitiveResponseAttributes(string a)
		{
			sensitiveResponseAttributes = StringUtil.Iw(StringUtil.UQ(a, true));
		}

		public RecordList2<string> GetSensitiveResponseAttributes()
		{
			return sensitiveResponseAttributes;
		}

		public RecordList2<string> GetEncodingSensitiveKeys()
		{
			return encodingSensitiveKeys;
		}

		public RecordList2<string> GetSensitiveFormFields()
		{
			return sensitiveFormFields;
		}

		public RecordList2<string> GetSensitiveQueryKeys()
		{
			return sensitiveQueryKeys;
		}

		public string GetSslCert()
		{
			return sslCert;
		}

		public void SetSslCert(string a)
		{
			sslCert = a;
		}

		public string GetSslClientCert()
		{
			return sslClientCert;
		}

		public void SetSslClientCert(string a)
		{
			sslClientCert = a;
		}

		public string GetSslClientCertPassword()
		{
			return sslClientCertPassword;
		}

		public void SetSslClientCertPassword(string a)
		{
			sslClientCertPassword = a;
		}

		public string GetSslClientCertSubject()
		{
			return sslClientCertSubject;
		}

		public void SetSslClientCertSubject(string a)
		{
			sslClientCertSubject = a;
		}

		public string GetSslClientCertType()
		{
			return sslClientCertType;
		}

		public int GetRedirectLimit()
		{
			return redirectLimit;
		}

		public void SetSslClientCertType(string a)
		{
			sslClientCertType = a;
		}

		public void SetRedirectLimit(int a)
		{
			redirectLimit = a;
		}

		public int GetTransferDataLimit()
		{
			return transferDataLimit;
		}

		/// <summary>
		/// The current transferDataLimit is the fallback for StringUtil.tk, so an unparsable
		/// argument leaves the limit at its previous value.
		/// </summary>
		public void ParseTransferDataLimit(string a)
		{
			SetTransferDataLimit(StringUtil.tk(a, transferDataLimit));
		}

		public void SetTransferDataLimit(int a)
		{
			transferDataLimit = a;
		}

		public int GetHttpInBufferSize()
		{
			return httpInBufferSize;
		}

		public void SetHttpInBufferSize(int a)
		{
			httpInBufferSize = a;
		}

		public int GetTimeout()
		{
			return timeout;
		}

		public void SetTimeout(int a)
		{
			timeout = a;
		}

		public int GetRetryLimit()
		{
			return retryLimit;
		}

		public string GetUrl()
		{
			return url;
		}

		public void SetUrl(string a)
		{
			url = a;
		}

		public bool HasFileBody()
		{
			return hasFileBody;
		}

		public void SetHasFileBody(bool a)
		{
			hasFileBody = a;
		}

		public string GetUser()
		{
			return user;
		}

		public void SetUser(string a)
		{
			user = a;
		}

		public string GetUserAgent()
		{
			return userAgent;
		}

		public void SetUserAgent(string a)
		{
			userAgent = a;
		}

		public bool GetUseCookies()
		{
			return useCookies;
		}

		public void SetUseCookies(bool a)
		{
			useCookies = a;
		}

		public bool GetAllowRawResponse()
		{
			return allowRawResponse;
		}

		/// <summary>
		/// StringUtil.tk is given 1 as its second argument, not the field's -1 default.
		/// </summary>
		public void SetVerbosity(string a)
		{
			verbosity = StringUtil.tk(a, 1);
		}

		private string ReadUrl(AttributeCollection2 a)
		{
			string text = a.Lf("url");
			if (text != null && !text.ToLower().StartsWith("http://") && !text.ToLower().StartsWith("https://"))
			{
				throw LocalizedMessages.CreateError("HttpException", "The url must begin with http:// or https://");
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// "True" and "False", matched through StringUtil.tA, map to 1 and 0. Any other input goes
		/// to StringUtil.tk with the current followRedirects as the second argument.
		/// </summary>
		private int ParseFollowRedirects(string a)
		{
			if (StringUtil.tA(a, "True"))
			{
				return 1;
			}
			if (StringUtil.tA(a, "False"))
			{
				return 0;
			}
			return StringUtil.tk(a, followRedirects);
		}
	}
}
