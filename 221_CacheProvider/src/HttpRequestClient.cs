/*
 * Wraps a native HTTP connection to send GET, POST, PATCH, DELETE and multipart upload requests
 * built from connection settings, and to capture the status, headers, cookies and decoded body of
 * each response. A client built with a non-empty domain and a non-null port shares its connection
 * with other clients through a static pool keyed "domain:port", guarded by a monitor on the pool;
 * ReleasePoolEntries closes entries idle for more than 20 minutes. Other clients own a private
 * connection. The constructor applies the settings, and a public verb method calls Request, which
 * either replays a recorded test file through checkRequest or really sends; GetResponseBody then
 * returns the stored text. Connection events reach the client through a nested forwarder that
 * updates status and cookie state and keeps the pool entry alive.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CacheProvider
{
	/// <summary>
	/// An instance holds one request/response cycle at a time; each real Request replaces the
	/// previous response headers, cookies and body before sending.
	/// </summary>
	internal class HttpRequestClient {
		# region Static Fields
		/// <summary>
		/// Index of the NextData block that checkRequest replays next; being static, the position
		/// is shared by every client in the process until ResetSequence sets it back to 0.
		/// </summary>
		static int generatedFileLineStamp = 0;
		/// <summary>
		/// Pool of shared connections keyed "domain:port"; every lookup, insertion and removal
		/// happens while holding the monitor on this object, and entries leave it only through
		/// ReleaseSingleCachedResource.
		/// </summary>
		static LookupTable<string, PoolEntry> connCache = new LookupTable<string, PoolEntry>();
		# endregion

		# region Private Fields

		string queryURL = null;
		/// <summary>
		/// The native connection, either private to this client or shared with other clients of the
		/// same host when pooled, which is why Request locks on it.
		/// </summary>
		NativeConnection m_clientlib = null;
		EventForwarder m_eventHandler = null;
		/// <summary>
		/// Optional outside listener that the forwarder and checkRequest pass events to; when null,
		/// events only update this client's own state.
		/// </summary>
		INativeListener m_listener = null;
		string m_host = null;
		/// <summary>
		/// Pool entry of the shared connection; null when the client is not pooled or after
		/// clearSelf, in which case TouchPoolEntry does nothing.
		/// </summary>
		PoolEntry m_cachedConnection = null;

		String m_charset = "utf-8";
		string m_reqText = null;
		/// <summary>
		/// Raw request body; when null, Request encodes m_reqText with m_charset instead.
		/// </summary>
		byte[] m_bodybytes = null;
		
		/// <summary>
		/// Chooses how a POST is built: "querystring" sends the parameters in the URL as a GET,
		/// "multipartformdata" builds a multipart body, and any other value, including this
		/// default, sends the raw body or url-encoded parameters.
		/// </summary>
		string m_reqmethod = "URL";

		string m_responsestring = null;
		byte[] m_respbytes = null;
		/// <summary>
		/// Extra bytes that only the "upload" branch of Request appends, after the form parts and
		/// before the closing dashes.
		/// </summary>
		byte[] m_uploadData = new byte[0];
		/// <summary>
		/// Multipart boundary, created lazily by createBoundary and reused for every later
		/// multipart request of this client; boundaryBytes holds it with the leading "--", encoded
		/// in m_charset.
		/// </summary>
		string boundary = null;
		byte[] boundaryBytes = null;

		DefaultValueInfo m_requestHeaders = new DefaultValueInfo();
		/// <summary>
		/// Form or query parameters, turned into "key=value&amp;..." by getQueryString or into
		/// multipart parts by getUploadTextFromByteArray.
		/// </summary>
		DefaultValueInfo m_reqParams = new DefaultValueInfo();
		string m_queryParams = "";
		string logfile = null;
		/// <summary>
		/// Logging detail, mapped to the library log level by MapHTTPLogLevel; at 1 or more Request
		/// also writes request and response bodies to the log unless the hide flags below are set.
		/// </summary>
		int verbosity = 1;
		bool m_hideRequestFromLog = false;
		bool m_hideResponseFromLog = false;
		string connectionid = null;
		/// <summary>
		/// When set, Request replays a recorded exchange from this file instead of sending; when
		/// the generate field is set, each real exchange is appended to a file in the same format.
		/// </summary>
		string m_testFile = null;
		string m_generateTestFile = null;
		string m_generateTestFileParams = null;
		string m_sslcertstore = null;
		bool m_usesConnectionPooling = false;
		string m_statusText = "";
		string m_httpVersion = "1.1";
		int m_statusCode = 0;
		/// <summary>
		/// Cookies and response headers of the last response; Request replaces both with new empty
		/// sets before each send, and header names are stored lower-case.
		/// </summary>
		DefaultValueInfo m_cookies = new DefaultValueInfo();
		DefaultValueInfo m_respHeaders = new DefaultValueInfo();
		byte[] m_serverCert = null;
		string m_serverCertIssuer = "";
		string m_serverCertSubject = "";
		/// <summary>
		/// Paths and values handed to ErrorMessageBuilder when a send fails; they stay null unless
		/// the settings provide them.
		/// </summary>
		ValueList<string> m_errorMessagePaths = null;
		ValueList<string> m_errorCodePaths = null;
		ValueList<string> m_errorRetryPaths = null;
		ValueList<string> m_errorRetryValues = null;
		string m_errorMessageDataFormat = null;
		string m_errorRetryMatchType = null;
		# endregion

		/// <summary>
		/// Constructor for the class.
		/// </summary>
		public HttpRequestClient()
		:this(null) {}

		public HttpRequestClient(ConnectionSettings conn) 
		: this(conn, null, null) {}

		/// <summary>
		/// The connection is pooled only when the domain is non-empty and a port is given, e.g.
		/// ("srv", "443") gives the key "srv:443", while a null port or an empty domain gives a
		/// private connection.
		/// </summary>
		public HttpRequestClient(ConnectionSettings conn, string host_domain, string host_port) {
            this.m_eventHandler = new EventForwarder(this);

            String host = null;
            if (!StringUtil.IsEmptyOrNull(host_domain) && host_port != null)
                host = string.Format("{0}:{1}", host_domain, host_port);


            // Private connection: the full setConfig runs on a fresh connection that no other
            // client sees.
            if (StringUtil.IsEmptyOrNull(host)) {
                m_usesConnectionPooling = false;
                m_host = null;
                this.m_clientlib = new NativeConnection(this.m_eventHandler);

                if (conn != null) {
                    this.setConfig(conn);
                }
            }
            else {
                m_usesConnectionPooling = true;
                m_host = host;
                // The pool lookup, the reuse and the insertion all happen under one lock, so two
                // clients for the same key cannot both create an entry.
                bool lockTaken = false;
                try {
                    Monitor.Enter(connCache, ref lockTaken);
                    // Reuse: the connection already carries the settings applied by the client
                    // that created it, so only setConfigConn runs, and touching the entry resets
                    // its idle time.
                    if (connCache.ContainsKey(host)) {
                        m_cachedConnection = connCache.Get(host);
                        m_cachedConnection.Touch();
                        this.m_clientlib = m_cachedConnection.Connection;
                        // Registers this client's forwarder so its status and cookie fields
                        // receive events from the shared connection.
                        this.m_clientlib.AddListener(this.m_eventHandler);
                        if (conn != null) {
                            this.setConfigConn(conn);
                        }
                    }
                    else {
                        // New pool entry: KeepAlive is enabled before the full configuration, and
                        // the entry is added only after setConfig returns, so settings that throw
                        // leave nothing in the pool.
                        this.m_clientlib = new NativeConnection(this.m_eventHandler);
                        m_clientlib.Config("KeepAlive=True");
                        m_cachedConnection = new PoolEntry(m_clientlib);
                        if (conn != null) {
                            this.setConfig(conn);
                        }

                        connCache.Add(host, m_cachedConnection);
                    }
                }
                finally {
                    if (lockTaken) {
                        Monitor.Exit(connCache);
                    }
                }
            }
            // Applied in every case, including to a reused pooled connection.
            this.m_clientlib.Config("AllowNTLMFallback=True");
        }

		/// <summary>
		/// Performs an HTTP GET request to the specified URL.
		/// </summary>
		public string Get() {
			// Request stores the decoded body in m_responsestring, which is read back here; if
			// Request throws, nothing is returned.
			this.Request("get");

			String respString = this.GetResponseBody();
			return respString;

		}

		/// <summary>
		/// Performs an HTTP POST request to the specified URL.
		/// </summary>
		public string Post() {
			this.Request("post");
			String respString = this.GetResponseBody();
			return respString;
		}


		/// <summary>
		/// Performs an HTTP PATCH request to the specified URL.
		/// </summary>
		public string Patch() {
			this.Request("patch");
			String respString = this.GetResponseBody();
			return respString;
		}

		/// <summary>
		/// Performs an HTTP DELETE request to the specified URL.
		/// </summary>
		public string Delete() {
			this.Request("delete");
			String respString = this.GetResponseBody();
			return respString;
		}

		/// <summary>
		/// Returns the response from the server as a string using the configured character encoding.
		/// </summary>
		/// <returns> - a string containing the server response.</returns>
		public string GetResponseBody() {
			// Holds the text of the last Request: the decoded body, the error body stored before
			// an exception, or the replayed ResponseLines in test mode; null before any request.
			string respStr = this.m_responsestring;
			return respStr;
		}

		/// <summary>
		/// Returns the Content-Type response header.
		/// </summary>
		/// <returns>Value of the Content-Type response header.</returns>
		public string GetContentType() {
			// Request and checkRequest store header names lower-case, so this name matches
			// whatever casing the server sent; a missing or non-string value gives null.
			object tmp = m_respHeaders.Get("content-type");
			string tmp_str;
			if (tmp is string) {
				tmp_str = (string)tmp;
			} else {
				tmp_str = null;
			}
			return tmp_str;
		}

		/// <summary>
		/// Returns the HTTP status code from the server.
		/// </summary>
		/// <returns>- the status code.</returns>
		public int GetStatusCode() {
			int statusCode = this.m_statusCode;
			return statusCode;
		}

		/// <summary>
		/// Returns whether the connection to the server is open.
		/// </summary>
		public bool IsOpen() {
			// The library reports the connection state as an integer, and only 1 counts as open.
			bool isOpen = (this.m_clientlib.GetIsConnected() == 1);
			return isOpen;
		}

        /// <summary>
        /// Returns the request text submitted to the server if applicable.
        /// </summary>
        public string GetPostText()
        {
            string text;
            // Prefers the raw request text; only when it is null or empty and parameters exist
            // does it return them url-encoded, e.g. parameters a=1 and b=2 give "a=1&b=2".
            if ((m_reqText == null || m_reqText.Equals("")) && m_reqParams.GetCount() > 0)
                text = getQueryString(m_reqParams);
            else
                text = m_reqText;
            return text;
        }

        public void LoadPostFile(String reqText)
        {
            m_reqText = reqText;
            if (!StringUtil.IsEmptyOrNull(reqText) && reqText.StartsWith("file://"))
            {
                try
                {
                    SetPostBytes(StringUtil.ReadAllBytes(new FileByteSource(TextUtil.Substring(reqText, "file://".Length))));
                }
                catch (Exception e)
                {
                    // Any read failure surfaces as a ConnectionException wrapping the original
                    // exception.
                    throw new ConnectionException(e);
                }
                finally
                {
                    this.m_reqText = "";
                }
            }
        }

		/// <summary>
		/// Sets the body of the HTTP request.
		/// </summary>
		public void SetPostBytes(byte[] bytes) {
            this.m_bodybytes = bytes;
		}

		/// <summary>
		/// Sets the REST API auth token for use in the request. The value specified will be sent as an HTTP Header.
        /// For example, setting SetAuthorization("blahblahblah") will result in an "Authorization: blahblahblah" header be sent.
		/// </summary>
		public void SetAuthorization(String token) {
            // A non-empty token is quoted into the Authorization setting; an empty or null token
            // sets it to empty, clearing a token that an earlier call left on the same connection.
            if(!StringUtil.IsEmptyOrNull(token)) {
                m_clientlib.Config("Authorization=\"" + token + "\"");
            }
            else {
                m_clientlib.Config("Authorization=");
            }
        }

        public void SetSessionFile(String token) {
            m_clientlib.SetOAuthToken(token);
        }

		/// <summary>
		/// Specifies the value of the Content-Type header to include in an outbound request.
		/// </summary>
		public void AddRawHeader(String value) {
			this.m_clientlib.SetContentType(value);
		}

		/// <summary>
		/// Get the parsed out character set from a content type.
		/// </summary>
		public static String ParseCharset(String contenttype) {
			// Returns "" when no charset parameter is found. E.g. "text/xml; Charset = UTF-16"
			// splits into "text/xml" and "Charset = UTF-16"; the second part starts with "charset"
			// ignoring case, splits on "=" into exactly two pieces, and gives "UTF-16".
			String charset = "";

			if (contenttype != null && !contenttype.Equals("")) {
				string[] parts = contenttype.Split(';');

				for (int i = 0; i < parts.Length; i++) {
					string part = parts[i].Trim();
					if (part.ToLower().StartsWith("charset")) {
						string[] charsetparts = part.Split('=');
						// A part with no "=" or with more than one is skipped, and the search
						// continues with the next part.
						if (charsetparts.Length == 2) {
							charset = charsetparts[1].Trim();
							break;
						}
					}
				}
			}

			return charset;
		}

		/// <summary>
		/// Closes every pooled connection whose key starts with host + ":" and every entry idle
		/// past its expiry, whatever its host; e.g. host "srv" matches "srv:443" but not
		/// "srv2:443".
		/// </summary>
		public static void ReleasePoolEntries(string host) {
			Queue<string> closeQueue = new Queue<string>();
			bool lockTaken = false;
			// Keys are only collected while the lock is held; the closes happen afterwards through
			// ReleaseSingleCachedResource, which takes the lock again for each key.
			try {
				Monitor.Enter(connCache, ref lockTaken);
				KeyEnumerator connections = connCache.GetKeys();
				string host_key = host + ":";
				while (connections.MoveNext()) {
					string key = (string)connections.GetCurrent();
					PoolEntry conn = connCache.Get(key);
					if (key.StartsWith(host_key) || conn.IsExpired()) {
						closeQueue.Enqueue(key);
					}
				}
			}
			finally {
				if (lockTaken) {
					Monitor.Exit(connCache);
				}
			}

			foreach (string key in closeQueue) {
				ReleaseSingleCachedResource(key);

			}
		}

		/// <summary>
		/// Makes the next checkRequest start again from the first block of the test file.
		/// </summary>
		public static void ResetSequence() {
			generatedFileLineStamp = 0;
		}

		private void readUrl(ConnectionSettings conn) {
			this.queryURL = conn.GetProperty("url");
			if (queryURL != null && !queryURL.ToLower().StartsWith("http://") && !queryURL.ToLower().StartsWith("https://")) {
				throw ErrorFactory.Create("HttpException", "The url must begin with http:// or https://", new object[0]);
			}
		}

		/// <summary>
		/// Scheme names map case-insensitively to library codes (basic 0, digest 1, none 3, ntlm 4,
		/// negotiate 5); an unrecognized name leaves the connection's scheme unchanged. User and
		/// password are only set when they are non-empty.
		/// </summary>
		private void setAuth(ConnectionSettings conn) {
			string user = conn.GetProperty("user");
			string password = conn.GetProperty("password");
			string httpauthscheme = conn.GetProperty("");

			//Kerberos options
			string kerbspn = conn.GetProperty("kerberosspn");
			string kerbrealm = conn.GetProperty("kerberosrealm");
			string kerbkdc = conn.GetProperty("kerberoskdc");
			string kerbToken = conn.GetProperty("kerberostoken");


			if (!StringUtil.IsEmptyOrNull(httpauthscheme)) {
				if (TextUtil.EqualsIgnoreCase(httpauthscheme, "basic")) {
					m_clientlib.SetHTTPAuthScheme(0);
				}
				else if (TextUtil.EqualsIgnoreCase(httpauthscheme, "digest")) {
					m_clientlib.SetHTTPAuthScheme(1);
				}
				else if (TextUtil.EqualsIgnoreCase(httpauthscheme, "none")) {
					m_clientlib.SetHTTPAuthScheme(3);
				}
				else if (TextUtil.EqualsIgnoreCase(httpauthscheme, "ntlm")) {
					m_clientlib.SetHTTPAuthScheme(4);
				}
				else if (TextUtil.EqualsIgnoreCase(httpauthscheme, "negotiate")) {
					m_clientlib.SetHTTPAuthScheme(5);
				}
			}

			if (!StringUtil.IsEmptyOrNull(kerbspn)) {
				m_clientlib.Config("KerberosSPN=\"" + kerbspn + "\"");
			}
			if (!StringUtil.IsEmptyOrNull(kerbToken)) {
				m_clientlib.Config("KerberosToken=\"" + kerbToken + "\"");
			}

			if (!StringUtil.IsEmptyOrNull(user)) {
				m_clientlib.SetHTTPAuthUser(user);
			}

			if (!StringUtil.IsEmptyOrNull(password)) {
				m_clientlib.SetHTTPAuthPassword(password);
			}
		}

		private void setInternalConfig(ConnectionSettings conn) {
			// Each internalconfig value is passed verbatim to Config in the order given, before
			// the named flags below, so a later flag can override the same setting.
			if (conn.NumberOfParams("internalconfig") > 0) {
				int internalconfig = conn.NumberOfParams("internalconfig");
				for (int i = 0; i < internalconfig; i++) {
					m_clientlib.Config(conn.GetProperty("internalconfig", i));
				}
			}

			string recordtofile = conn.GetProperty("recordtofile");
			if (!StringUtil.IsEmptyOrNull(recordtofile)) {
				m_clientlib.Config("RecordToFile=\"" + recordtofile + "\"");
			}
			// The two security API flags exclude each other: when UseInternalSecurityAPI is true,
			// UseManagedSecurityAPI is not read.
			if (StringUtil.ParseBoolean(conn.GetProperty("UseInternalSecurityAPI"), false)) {
				m_clientlib.Config("UseInternalSecurityAPI=true");
			}
			else if (StringUtil.ParseBoolean(conn.GetProperty("UseManagedSecurityAPI"), false)) {
				m_clientlib.Config("UseManagedSecurityAPI=true");
			}

			// Using the platform HTTP client also forces KeepAlive on.
			if (StringUtil.ParseBoolean(conn.GetProperty("UsePlatformHTTP"), false)) {
				m_clientlib.Config("UsePlatformHTTPClient=true");
				m_clientlib.Config("KeepAlive=True");
			}

            if (!StringUtil.IsEmptyOrNull(conn.GetProperty("SSLEnabledProtocols"))) {
                m_clientlib.Config("SSLEnabledProtocols=" + conn.GetProperty("SSLEnabledProtocols"));
            }
		}

		/// <summary>
		/// Collects the paths that ErrorMessageBuilder uses to pull a message, a code and a retry
		/// decision out of a failed response body. The data format comes from the first
		/// errormessagepath, or, when there is none, from the first errorretrypath: a path starting
		/// with "/json" in any case means JSON, anything else XML.
		/// </summary>
		private void SetRetryRequestErrors(ConnectionSettings conn) {
			if (conn != null) {
				if (conn.NumberOfParams("errormessagepath") > 0) {
					m_errorMessagePaths = new ValueList<string>();
					for (int i = 0; i < conn.NumberOfParams("errormessagepath"); i++) {
						if (i == 0) {
							if (conn.GetProperty("errormessagepath", i).ToLower().StartsWith("/json")) {
								m_errorMessageDataFormat = "JSON";
							}
							else {
								m_errorMessageDataFormat = "XML";
							}
						}
						m_errorMessagePaths.Add(conn.GetProperty("errormessagepath", i));
					}
				}

				if (conn.NumberOfParams("errorcodepath") > 0) {
					m_errorCodePaths = new ValueList<string>();
					for (int i = 0; i < conn.NumberOfParams("errorcodepath"); i++) {
						m_errorCodePaths.Add(conn.GetProperty("errorcodepath", i));
					}
				}

				// Retry paths and values are paired by index, so they are kept only when both
				// lists are non-empty and of equal length; otherwise both stay null and no match
				// type is set.
				if (conn.NumberOfParams("errorretrypath") > 0 && conn.NumberOfParams("errorretryvalue") > 0 && conn.NumberOfParams("errorretrypath") == conn.NumberOfParams("errorretryvalue")) {
					m_errorRetryPaths = new ValueList<string>();
					m_errorRetryValues = new ValueList<string>();
					for (int i = 0; i < conn.NumberOfParams("errorretrypath"); i++) {
						m_errorRetryPaths.Add(conn.GetProperty("errorretrypath", i));
						m_errorRetryValues.Add(conn.GetProperty("errorretryvalue", i));
						if (i == 0 && m_errorMessageDataFormat == null) {
							if (conn.GetProperty("errorretrypath", i).ToLower().StartsWith("/json")) {
								m_errorMessageDataFormat = "JSON";
							}
							else {
								m_errorMessageDataFormat = "XML";
							}
						}
					}
					// Matching defaults to EQUALS; only a retrymatch value equal to CONTAINS
					// switches it.
					this.m_errorRetryMatchType = "EQUALS";
					if (!StringUtil.IsEmptyOrNull(conn.GetProperty("retrymatch")) && StringUtil.ValueEquals(conn.GetProperty("retrymatch"), "CONTAINS")) {
						this.m_errorRetryMatchType = "CONTAINS";
					}
				}
			}
		}

		private void SetHttpHeaders(ConnectionSettings conn) {
			// Names and values are paired by index, so unequal counts throw before any header is
			// stored.
			if (conn.NumberOfParams("header:name") > 0) {
				int nameCount = conn.NumberOfParams("header:name");
				int valueCount = conn.NumberOfParams("header:value");
				if (nameCount != valueCount) {
					throw new ConnectionException("Mismatch between header:name and header:value parameters");
				}
				for (int i = 0; i < nameCount; i++) {
					string name = conn.GetProperty("header:name", i);
					string value = conn.GetProperty("header:value", i);
					m_requestHeaders.Set(name, value);
				}
			}
		}

		/// <summary>
		/// Proxy settings apply when a proxy server is named or proxy_auto is "true" in any case. A
		/// missing or unparsable port becomes 0, the SSL type defaults to auto, and scheme and SSL
		/// type names map case-insensitively to library codes; an unknown name leaves that setting
		/// unchanged.
		/// </summary>
		private void setProxy(ConnectionSettings conn) {
			string proxy_server = null;
			string proxy_auto = "false";
			int proxy_port = -1;
			string proxy_user = null;
			string proxy_password = null;
			string proxy_authscheme = null;
			string proxy_authtoken = null;
			string proxy_ssltype = "auto";
			proxy_server = conn.GetProperty("proxy_server");
			proxy_auto = conn.GetProperty("proxy_auto");
			if (StringUtil.IsEmptyOrNull(proxy_auto)) {
				proxy_auto = "false";
			}
			else {
				proxy_auto = proxy_auto.ToLower();
			}
			if (!StringUtil.IsEmptyOrNull(proxy_server) || proxy_auto.Equals("true")) {
				proxy_port = StringUtil.ParseInt(conn.GetProperty("proxy_port"), 0);
				proxy_user = conn.GetProperty("proxy_user");
				proxy_password = conn.GetProperty("proxy_password");
				proxy_authtoken = conn.GetProperty("proxy_authtoken");
				proxy_authscheme = conn.GetProperty("");
				string ssltype = conn.GetProperty("proxy_ssltype");
				if (ssltype != null)
					proxy_ssltype = ssltype;
			}

			if (!StringUtil.IsEmptyOrNull(proxy_server) || proxy_auto.Equals("true")) {
				// In auto mode without a server name, this passes a null server together with the
				// port.
				m_clientlib.SetProxyServer(proxy_server, proxy_port);
				if (!StringUtil.IsEmptyOrNull(proxy_authscheme)) {
					if (TextUtil.EqualsIgnoreCase(proxy_authscheme, "basic")) {
						m_clientlib.SetProxyAuthScheme(0);
					}
					else if (TextUtil.EqualsIgnoreCase(proxy_authscheme, "digest")) {
						m_clientlib.SetProxyAuthScheme(1);
					}
					else if (TextUtil.EqualsIgnoreCase(proxy_authscheme, "proprietary")) {
						m_clientlib.SetProxyAuthScheme(2);
					}
					else if (TextUtil.EqualsIgnoreCase(proxy_authscheme, "none")) {
						m_clientlib.SetProxyAuthScheme(3);
					}
					else if (TextUtil.EqualsIgnoreCase(proxy_authscheme, "ntlm")) {
						m_clientlib.SetProxyAuthScheme(4);
					}
					else if (TextUtil.EqualsIgnoreCase(proxy_authscheme, "negotiate")) {
						m_clientlib.SetProxyAuthScheme(5);
					}
				}
				if (!StringUtil.IsEmptyOrNull(proxy_user)) {
					m_clientlib.SetProxyUser(proxy_user);
				}
				if (!StringUtil.IsEmptyOrNull(proxy_password)) {
					m_clientlib.SetProxyPassword(proxy_password);
				}
				if (!StringUtil.IsEmptyOrNull(proxy_authtoken)) {
					m_clientlib.Config("ProxyAuthorization=" + proxy_authtoken);
				}

				// client library expects: auto | always | never | tunnel
				if (TextUtil.EqualsIgnoreCase(proxy_ssltype, "auto")) {
					m_clientlib.SetProxySSLType(0);
				}
				else if (TextUtil.EqualsIgnoreCase(proxy_ssltype, "always")) {
					m_clientlib.SetProxySSLType(1);
				}
				else if (TextUtil.EqualsIgnoreCase(proxy_ssltype, "never")) {
					m_clientlib.SetProxySSLType(2);
				}
				else if (TextUtil.EqualsIgnoreCase(proxy_ssltype, "tunnel")) {
					m_clientlib.SetProxySSLType(3);
				}
			}

			// Auto proxy detection also turns off the library's proxy read errors.
			if (proxy_auto.Equals("true")) {
				m_clientlib.Config("RaiseProxyReadErrors=false");
				m_clientlib.SetUseIEProxy(true);
			}
		}

		/// <summary>
		/// Nothing changes unless firewall_server is set; then earlier firewall settings are
		/// cleared first. The port defaults to 0, the password is only applied together with a
		/// user, and the type maps none 0, tunnel 1, socks4 2, socks5 3, with any other value
		/// setting no type.
		/// </summary>
		private void setFirewall(ConnectionSettings conn) {
			String firewall_server = conn.GetProperty("firewall_server");
			if (!StringUtil.IsEmptyOrNull(firewall_server)) {
				String firewall_user, firewall_password, firewall_type;

				int firewall_port = StringUtil.ParseInt(conn.GetProperty("firewall_port"), 0);
				firewall_user = conn.GetProperty("firewall_user");
				firewall_password = conn.GetProperty("firewall_password");
				firewall_type =  StringUtil.FilterOptionalValue(conn.GetProperty("firewall_type"), "");

				m_clientlib.ClearFirewall();
				m_clientlib.SetFirewallHost(firewall_server);
				m_clientlib.SetFirewallPort(firewall_port);
				if (!StringUtil.IsEmptyOrNull(firewall_user)) {
					m_clientlib.SetFirewallUser(firewall_user);
					m_clientlib.SetFirewallPassword(firewall_password);
				}
				if (TextUtil.EqualsIgnoreCase(firewall_type, "none")) {
					m_clientlib.SetFirewallType(0);
				}
				else if (TextUtil.EqualsIgnoreCase(firewall_type, "tunnel")) {
					m_clientlib.SetFirewallType(1);
				}
				else if (TextUtil.EqualsIgnoreCase(firewall_type, "socks4")) {
					m_clientlib.SetFirewallType(2);
				}
				else if (TextUtil.EqualsIgnoreCase(firewall_type, "socks5")) {
					m_clientlib.SetFirewallType(3);
				}
			}
		}

		private void setOptions(ConnectionSettings conn) {
			string charSet = conn.GetProperty("charset");
			if (!StringUtil.IsEmptyOrNull(charSet)) {
				this.m_charset = charSet;
			}

			// The log file, hide flags and connection id are only read when verbosity is present;
			// otherwise logfile stays null and Request writes no log. A failure to set the library
			// log level is ignored.
			if (!StringUtil.IsEmptyOrNull(conn.GetProperty("verbosity"))) {
				this.logfile = conn.GetProperty("logfile");
				this.verbosity = StringUtil.ParseInt(conn.GetProperty("verbosity"), 1);
				this.m_hideRequestFromLog = StringUtil.ParseBoolean(conn.GetProperty("hiderequestfromlogfile"), false);
				this.m_hideResponseFromLog = StringUtil.ParseBoolean(conn.GetProperty("hideresponsefromlogfile"), false);
				this.connectionid = conn.GetProperty("connectionid");
				try {
					m_clientlib.Config("LogLevel=" + MapHTTPLogLevel(this.verbosity));
				}
				catch (Exception) {
				}
			}

			this.m_testFile = conn.GetProperty("");
			this.m_generateTestFile = conn.GetProperty("");
			this.m_generateTestFileParams = conn.GetProperty("");

			this.m_sslcertstore = conn.GetProperty("sslcert");
			if (!StringUtil.IsEmptyOrNull(conn.GetProperty("localhost"))) {
				m_clientlib.SetLocalhost(conn.GetProperty("localhost"));
			}
			if (!StringUtil.IsEmptyOrNull(conn.GetProperty("SSLClientCert"))) {
				// A client certificate is used only when SSLClientCert is set; the password
				// defaults to "" and the subject to "*", and a store type for which
				// MapCertStoreType returns -1 rejects the settings with an exception.
				int SSLClientCertType = StringUtil.MapCertStoreType(conn.GetProperty("SSLClientCertType"));
				string SSLClientCertStore = conn.GetProperty("SSLClientCert");
				string SSLClientCertPassword = StringUtil.IsEmptyOrNull(conn.GetProperty("SSLClientCertPassword")) ? "" : conn.GetProperty("SSLClientCertPassword");
				string SSLClientCertSubject = StringUtil.IsEmptyOrNull(conn.GetProperty("SSLClientCertSubject")) ? "*" : conn.GetProperty("SSLClientCertSubject");

				if (SSLClientCertType == -1) {
					throw new ConnectionException("The OAuthJWTCertType value '" + conn.GetProperty("SSLClientCertType") + "' is invalid.");
				}

				m_clientlib.SetSSLClientCert(SSLClientCertType, SSLClientCertStore, SSLClientCertPassword, SSLClientCertSubject);
			}
		}

		/// <summary>
		/// Baseline settings for a connection this client creates; setConfig runs them first, so
		/// the timeout read from the settings right after replaces the 60 set here.
		/// </summary>
		private void clientLibSetup() {
			m_clientlib.Config("SynchronizeEvents=false");
			m_clientlib.Config("OutBufferSize=0x10100");
			m_clientlib.Config("InBufferSize=0x10100");
			m_clientlib.Config("SSLIncludeCertChain=True");
			m_clientlib.Config("UserAgent=EvdeFen Data Provider Engine - www.provider.example - Accepts: gzip");
			m_clientlib.Config("HTTPVersion=1.1");
			m_clientlib.SetUseChunkedEncoding(true);
			m_clientlib.SetHowToSendChunks(1);
			m_clientlib.SetTimeout(60);
		}

		/// <summary>
		/// Full configuration, used only for a connection this client created. The order matters:
		/// defaults first, then URL and auth, cookies, headers, timeout, proxy, firewall, raw
		/// internal settings, error paths and options, so later steps overwrite earlier ones on the
		/// same library setting.
		/// </summary>
		private void setConfig(ConnectionSettings conn) {
			clientLibSetup();
			readUrl(conn);
			setAuth(conn);

			int cookieCount = conn.NumberOfParams("cookiename");
			// The cookie count is the larger of the name and value counts, so every name and every
			// value is passed even when the two lists differ in length.
			cookieCount = cookieCount < conn.NumberOfParams("cookievalue") ? conn.NumberOfParams("cookievalue") : cookieCount;
			for (int i = 0; i < cookieCount; i++) {
				m_clientlib.AddCookie(conn.GetProperty("cookiename", i), conn.GetProperty("cookievalue", i));
			}

			this.SetHttpHeaders(conn);
			this.m_clientlib.SetTimeout(StringUtil.ParseInt(conn.GetProperty("timeout"), 60));
			setProxy(conn);
			setFirewall(conn);
			this.setInternalConfig(conn);
			this.SetRetryRequestErrors(conn);
			setOptions(conn);
		}

		/// <summary>
		/// Configuration for a reused pooled connection: it applies the URL, headers and options,
		/// and leaves the auth, cookie, proxy and firewall settings as the creating client set
		/// them.
		/// </summary>
		private void setConfigConn(ConnectionSettings conn) {
			readUrl(conn);
			this.SetHttpHeaders(conn);
			setOptions(conn);
		}

		# region Private HTTP methods

		/// <summary>
		/// Performs an HTTP request to the specified URL.
		/// </summary>
		private void Request(string method) {
			// A configured test file bypasses the network: the response is replayed from the file
			// and nothing is sent.
			if (!StringUtil.IsEmptyOrNull(m_testFile)) {
				checkRequest(method);
			}
			else {
				// Locks the native connection, which pooled clients of the same host share, so the
				// settings and response of one request are not mixed with those of another.
				lock (m_clientlib) {
					//clear each time
					this.m_responsestring = null;

					m_cookies = new DefaultValueInfo();
					m_respHeaders = new DefaultValueInfo();
					m_clientlib.SetURL(queryURL);

					if (TextUtil.EqualsIgnoreCase(method, "post")) {
						// In querystring mode a POST becomes a GET with the parameters appended to
						// the URL; because method itself changes, the GET branch below, the log
						// lines and the send all treat it as a GET.
						if (!StringUtil.IsEmptyOrNull(m_reqmethod) && TextUtil.EqualsIgnoreCase(m_reqmethod, "querystring")) {
							method = "get";
							m_clientlib.SetURL(queryURL + "?" + getQueryString(m_reqParams));
						}
					}

					// Headers are joined as "Name: value" lines separated by CRLF, and the
					// trailing CRLF is cut off; an empty value is sent as two double quotes, e.g.
					// A=1 and B="" give "A: 1", CRLF, then B: followed by "".
					if (m_requestHeaders != null && m_requestHeaders.GetCount() > 0) {
						ResponseTextWriter headers = new ResponseTextWriter();
						KeyEnumerator headerNames = m_requestHeaders.Keys();
						while (headerNames.MoveNext()) {
							string name = (string)headerNames.GetCurrent();
							string value = (string)m_requestHeaders.Get(name);
							headers.Append(name);
							headers.Append(": ");
							if (StringUtil.IsEmptyOrNull(value)) {
								headers.Append("\"\"");
							}
							else {
								headers.Append(value);
							}
							headers.Append("\r\n");
						}
						m_clientlib.SetOtherHeaders(headers.ToString().Substring(0, headers.GetLength() - 2));
					}

					// The body defaults to m_reqText encoded with m_charset whenever no raw bytes
					// were set.
					byte[] urlbytes = this.m_bodybytes;
					if (urlbytes == null) {
						urlbytes = StringUtil.StringToBytes(m_reqText, this.m_charset);
					}

					if (TextUtil.EqualsIgnoreCase(method, "patch")) {
						m_clientlib.SetHTTPMethod("PATCH");
						m_clientlib.SetUploadData(urlbytes);
					}
					else if (TextUtil.EqualsIgnoreCase(method, "put")) {
						m_clientlib.SetHTTPMethod("PUT");
						m_clientlib.SetUploadData(urlbytes);
					}
					else if (TextUtil.EqualsIgnoreCase(method, "post")) {
						if (TextUtil.EqualsIgnoreCase(m_reqmethod, "querystring")) {
							m_clientlib.SetURL(queryURL + "?" + getQueryString(m_reqParams));
							m_clientlib.SetHTTPMethod("GET");
						}
						else if (TextUtil.EqualsIgnoreCase(m_reqmethod, "multipartformdata")) {
							// Multipart body: "--boundary", then for each parameter a CRLF, a
							// Content-Disposition line, a blank line, the url-encoded value, a
							// CRLF and "--boundary" again, and finally "--". With one parameter
							// a=1 this gives "--B", CRLF, the disposition line naming a, a blank
							// line, "1", CRLF and "--B--". Any body set earlier is discarded.
							if (StringUtil.IsEmptyOrNull(boundary)) {
								createBoundary();
							}
							m_clientlib.SetHTTPMethod("POST");
							m_clientlib.SetContentType("multipart/form-data; boundary=\"" + boundary + "\"");
							urlbytes = new byte[0];

							int length = boundaryBytes.Length;
							urlbytes = resizeBuffer(urlbytes, length);
							copyBytes(boundaryBytes, urlbytes, 0);
							if (m_reqParams != null && m_reqParams.GetCount() > 0) {
								byte[] formData = StringUtil.StringToBytes(getUploadTextFromByteArray(m_reqParams), this.m_charset);
								length = urlbytes.Length;
								urlbytes = resizeBuffer(urlbytes, urlbytes.Length + formData.Length);
								copyBytes(formData, urlbytes, length);
							}
							length = urlbytes.Length;
							urlbytes = resizeBuffer(urlbytes, length + 2);
							// The two bytes 45 are ASCII dashes, which turn the last boundary into
							// the closing delimiter.
							byte[] nulls = new byte[2];
							nulls[0] = (byte)45;
							nulls[1] = (byte)45;
							copyBytes(nulls, urlbytes, length);
							m_clientlib.SetUploadData(urlbytes);
						}
						else {
							// Default POST: the raw body when one exists, else the url-encoded
							// parameters. The content type is forced to form-urlencoded when none
							// is set or when the one left on the connection is a multipart type
							// carrying the prefix that createBoundary uses, as after a multipart
							// request on the same connection.
							m_clientlib.SetHTTPMethod("POST");
							//only uses url encoding
							if (urlbytes == null || urlbytes.Length == 0) {
								urlbytes = StringUtil.StringToBytes(getQueryString(m_reqParams), this.m_charset);
							}
							string contentType = m_clientlib.GetContentType();
							if (StringUtil.IsEmptyOrNull(contentType)
							|| contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService.")) {
								m_clientlib.SetContentType("application/x-www-form-urlencoded");
							}
							m_clientlib.SetUploadData(urlbytes);
						}
					}
					else if (TextUtil.EqualsIgnoreCase(method, "get")) {
						// GET still passes the body bytes, which are empty unless a body or
						// request text was set.
						m_clientlib.SetQueryParams(this.m_queryParams);
						m_clientlib.SetHTTPMethod("GET");
						m_clientlib.SetUploadData(urlbytes);
					}
					else if (TextUtil.EqualsIgnoreCase(method, "delete")) {
						m_clientlib.SetHTTPMethod("DELETE");
						m_clientlib.SetUploadData(urlbytes);
					}
					else if (TextUtil.EqualsIgnoreCase(method, "upload")) {
						// Upload uses the same multipart layout as the multipart POST, but adds
						// m_uploadData raw after the form parts and before the closing dashes.
						if (StringUtil.IsEmptyOrNull(boundary)) {
							createBoundary();
						}
						m_clientlib.SetHTTPMethod("POST");
						m_clientlib.SetContentType("multipart/form-data; boundary=\"" + boundary + "\"");
						byte[] uploadBytes = new byte[0];

						int length = boundaryBytes.Length;
						uploadBytes = resizeBuffer(uploadBytes, length);
						copyBytes(boundaryBytes, uploadBytes, 0);
						if (m_reqParams != null && m_reqParams.GetCount() > 0) {
							byte[] formData = StringUtil.StringToBytes(getUploadTextFromByteArray(m_reqParams), this.m_charset);
							length = uploadBytes.Length;
							uploadBytes = resizeBuffer(uploadBytes, uploadBytes.Length + formData.Length);
							copyBytes(formData, uploadBytes, length);
						}
						if (m_uploadData != null && m_uploadData.Length > 0) {
							length = uploadBytes.Length;
							uploadBytes = resizeBuffer(uploadBytes, uploadBytes.Length + m_uploadData.Length);
							copyBytes(m_uploadData, uploadBytes, length);
						}
						length = uploadBytes.Length;
						uploadBytes = resizeBuffer(uploadBytes, length + 2);
						byte[] nulls = new byte[2];
						nulls[0] = (byte)45;
						nulls[1] = (byte)45;
						copyBytes(nulls, uploadBytes, length);
						m_clientlib.SetUploadData(uploadBytes);
					}

					// The library's sent-byte counter is reset before each send, then the request
					// line is logged at level 2, with the connection id when one is configured.
					try {

						//set the properties
						m_clientlib.SetTotalSentBytes(0L);
						if (!StringUtil.IsEmptyOrNull(logfile)) {
							if (!StringUtil.IsEmptyOrNull(connectionid)) {
								LogManager.Get(logfile).Log(2, "[Connection {0}] [Request] {1} {2}", new string[] { connectionid, method.ToUpper(), m_clientlib.GetURL() });
							}
							else {
								LogManager.Get(logfile).Log(2, "[Request] {0} {1}", new string[] { method.ToUpper(), m_clientlib.GetURL() });
							}
						}

						//make the request
						if (TextUtil.EqualsIgnoreCase(method, "get")) {
							// Only get, head and put have their own library calls; every other
							// method, including the patch, delete, post and upload set up above,
							// is sent through Post after SetHTTPMethod chose the verb.
							m_clientlib.Get(m_clientlib.GetURL());
						}
						else if (TextUtil.EqualsIgnoreCase(method, "head")) {
							m_clientlib.Head(m_clientlib.GetURL());
						}
						else if (TextUtil.EqualsIgnoreCase(method, "put")) {
							m_clientlib.Put(m_clientlib.GetURL());
						}
						else {
							m_clientlib.Post(m_clientlib.GetURL());
						}

						this.m_respbytes = m_clientlib.GetResponseBody();
						// Response headers come from the raw header block: each line containing ":
						// " is split at its first occurrence and the name is lower-cased, e.g.
						// "Content-Type: text/xml" stores content-type = "text/xml". Set-Cookie
						// lines are skipped, because cookies arrive through OnCookieSet.
						string[] lines = StringUtil.Split(m_clientlib.GetResponseHeader(), "\r\n");
						for (int i = 0; i < lines.Length; i++) {
							string curLine = lines[i];
							if (curLine.IndexOf(": ") > -1) {
								string value = TextUtil.Substring(curLine, curLine.IndexOf(": ") + 2);
								curLine = TextUtil.Substring(curLine, 0, curLine.IndexOf(": "));
							
								if (!TextUtil.EqualsIgnoreCase(curLine, "Set-Cookie")) {
									m_respHeaders.Set(curLine.ToLower(), value);
								}
							}
						}

						// The body is decoded with the charset named in the response Content-Type;
						// when there is none, or decoding with it throws, the configured m_charset
						// (utf-8 by default) is used.
						string encoding = ParseCharset(this.GetContentType());
						if (!StringUtil.IsEmptyOrNull(encoding)) {
							try {
								this.m_responsestring = StringUtil.BytesToString(this.m_respbytes, encoding);
							}
							catch (Exception) {
								//Default to original method if Encoding.Name fails.
								this.m_responsestring = StringUtil.BytesToString(this.m_respbytes, m_charset);
							}
						}
						else {
							this.m_responsestring = StringUtil.BytesToString(this.m_respbytes, m_charset);
						}
					}
					catch (Exception e2) {
						// On a send failure the error body is still decoded and kept, then passed
						// with status "500" and the exception message to ErrorMessageBuilder,
						// whose result becomes the message of the thrown ConnectionException.
						this.m_responsestring = StringUtil.BytesToString(m_clientlib.GetResponseBody(), m_charset);
						string rest_processed_response = ErrorMessageBuilder.ProcessExceptionResponse(this.m_responsestring, "500", StringUtil.GetExceptionDisplayMessage(e2), this.m_errorMessageDataFormat, this.m_errorMessagePaths, this.m_errorCodePaths, this.m_errorRetryPaths, this.m_errorRetryValues, this.m_errorRetryMatchType);

						throw new ConnectionException(rest_processed_response);
					}
					finally {
						//Log
						if (!StringUtil.IsEmptyOrNull(logfile)) {
							// Runs after success and failure alike: it writes the status line and
							// byte count at level 2, then full request and response dumps at level
							// 3. Sent headers and the response body pass through OAuthKeyScrub,
							// the password through ReplaceChars, and bodies are left out when
							// verbosity is below 1 or a hide flag is set.
							if (!StringUtil.IsEmptyOrNull(connectionid)) {
								LogManager.Get(logfile).Log(2, "[Connection: {0}] [Response] {1}, {2} Bytes Transferred", new string[] { connectionid, m_clientlib.GetStatusLine(), m_clientlib.Config("BytesTransferred") });
							}
							else {
								LogManager.Get(logfile).Log(2, "[Response] {0}, {1} Bytes Transferred", new string[] { m_clientlib.GetStatusLine(), m_clientlib.Config("BytesTransferred") });
							}
							ResponseTextWriter logMe = new ResponseTextWriter();
							if (!StringUtil.IsEmptyOrNull(connectionid)) {
								logMe.Append("[Connection: ").Append(connectionid).Append("]\t");
							}
							logMe.Append("[Request]\r\n[HTTP Headers]\r\n");
							logMe.Append("HTTP Auth Scheme: ").Append(m_clientlib.GetHTTPAuthScheme());
							logMe.Append("\r\nUser: ").Append(m_clientlib.GetHTTPAuthUser());
							logMe.Append("\r\nPassword: ").Append(StringUtil.ReplaceChars(m_clientlib.GetHTTPAuthPassword(), ".", "*")).Append("\r\n");
							// Scheme code 4 is NTLM; with no user and password the log notes that
							// cached credentials were used, and a 401 status adds that none were
							// found.
							if (m_clientlib.GetHTTPAuthScheme() == 4 /*NTLM*/ && StringUtil.IsEmptyOrNull(m_clientlib.GetHTTPAuthUser()) && StringUtil.IsEmptyOrNull(m_clientlib.GetHTTPAuthPassword())) {
								logMe.Append("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
								if (m_statusCode == 401) {
									logMe.Append("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
								}
							}
							if (m_clientlib.GetHTTPAuthScheme() == 5 /*Kerberos*/) {
								logMe.Append("\r\nKerberos: ").Append(m_clientlib.Config("KerberosLog")).Append("\r\n");
							}
							logMe.Append(OAuthKeyScrub(m_clientlib.Config("SentHeaders")));
							if (verbosity >= 1) {
								urlbytes = m_clientlib.GetUploadData();
								if (urlbytes != null) {
									if (m_hideRequestFromLog) {
										logMe.Append("Request may contain sensitive data and has been redacted.");
									}
									else {
										logMe.Append(StringUtil.StringFromBytes(urlbytes));
									}
								}

							}
							logMe.Append("\r\n");
							LogManager.Get(logfile).Write(3, logMe.ToString());
							logMe.SetLength(0);
							if (!StringUtil.IsEmptyOrNull(connectionid)) {
								logMe.Append("[Connection: " + connectionid + "]\t");
							}
							logMe.Append("[Response]\r\n[HTTP Headers]\r\n").Append(m_clientlib.GetStatusLine()).Append("\r\n").Append(m_clientlib.GetResponseHeader());
							if (verbosity >= 1 && !m_hideResponseFromLog) {
								urlbytes = m_clientlib.GetResponseBody();
								if (urlbytes != null) {
									logMe.Append(OAuthKeyScrub(StringUtil.StringFromBytes(urlbytes)));
								}
							}
							LogManager.Get(logfile).Write(3, logMe.ToString());
						}

						// The test file is written inside the lock and after logging, from the
						// connection's final state, even when the send threw.
						if (!StringUtil.IsEmptyOrNull(m_generateTestFile)) {
							generateTestFile(m_clientlib, method);
						}
					}
				}
			}
		}

        /// <summary>
        /// Masks credentials before logging. The first pattern replaces the value of
        /// oauth_token="..." when a quote and then a comma or ampersand follow, so
        /// oauth_token="abc", becomes oauth_token="******",. The second replaces, on each line,
        /// everything after an Authorization: or Proxy-Authorization: header name, ignoring case.
        /// </summary>
        private string OAuthKeyScrub(string strToScrub)
        {
            string pattern = "(oauth_token=\")(.*?)(\"(,|&))";

            string replacement = "$1******$3";

            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            strToScrub = rgx.Replace(strToScrub, replacement);

            System.Text.RegularExpressions.Regex authRgx = new System.Text.RegularExpressions.Regex("^((?:Proxy-)?Authorization:[ \\t]*)[^\\r\\n]*", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);

            strToScrub = authRgx.Replace(strToScrub, "$1******");

            return strToScrub;
        }

		/// <summary>
		/// The tick count makes the boundary differ between clients created at different times; the
		/// bytes keep the leading "--" used in the body and are encoded with m_charset.
		/// </summary>
		private void createBoundary() {
			this.boundary = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
			this.boundaryBytes = StringUtil.StringToBytes("--" + this.boundary, this.m_charset);
		}

		/// <summary>
		/// Appends one recorded exchange to the test file: a header line of "Key=value" columns
		/// joined by " | ", then its data sections, each preceded by a blank line. The header that
		/// ended the NextData chain gets " | NextData=n" pointing at the new header, and the whole
		/// file is deleted and rewritten. An existing file with no line break at all is left
		/// untouched.
		/// </summary>
		private void generateTestFile(NativeConnection ctrl, String httpMethod) {
			string fileText = "";
			bool fileExists = new PathSeparator(m_generateTestFile).Exists();
			if (fileExists) {
				fileText = StringUtil.ReadFileText(m_generateTestFile);
			}
			string lineBreak = "\r\n";
			// Line breaks follow the existing file: CRLF if present, else LF; a new file uses
			// CRLF.
			if (fileText.IndexOf("\r\n") < 0) {
				if (fileText.IndexOf("\n") > -1) {
					lineBreak = "\n";
				}
				else if (fileExists) {
					return;
				}
			}

			int curLine = 1;
			int nextData = 1;
			string[] fileLines = new string[0];
			if (fileExists) {
				fileLines = StringUtil.Split(fileText, lineBreak);
			}
			ResponseTextWriter rows = new ResponseTextWriter();
			foreach (string line in fileLines) {
				if (curLine == nextData) {
					string[] cols = StringUtil.Split(line, "|");
					foreach (string col in cols) {
						if (col.ToLower().StartsWith("nextdata=")) {
							nextData = StringUtil.ToInt(TextUtil.Substring(col, 9));
						}
					}
				}
				if (curLine == nextData) {
					rows.Append(line).Append(" | NextData=").Append(fileLines.Length + 3).Append(lineBreak);
				}
				else {
					rows.Append(line).Append(lineBreak);
				}
				curLine++;
			}

			bool statusCode = false;
			bool responseHeaders = false;
			bool responseLines = false;
			bool requestLines = false;
			bool validateUrl = false;
			bool validateMethod = false;
			bool caseInsensitive = false;
			bool ignoreOrder = false;
			bool validateRequest = false;

			string[] testParams = new string[0];
			if (!StringUtil.IsEmptyOrNull(m_generateTestFileParams)) {
				testParams = StringUtil.Split(m_generateTestFileParams.ToLower(), ",");
			}
			// With no parameters, the request and response bodies are recorded; any unknown
			// parameter throws before the file is touched.
			if (testParams.Length == 0) {
				requestLines = true;
				responseLines = true;
			}
			foreach (string testParam in testParams) {
				if (testParam.Equals("statuscode")) {
					statusCode = true;
				}
				else if (testParam.Equals("responseheaders")) {
					responseHeaders = true;
				}
				else if (testParam.Equals("responselines")) {
					responseLines = true;
				}
				else if (testParam.Equals("requestlines")) {
					requestLines = true;
				}
				else if (testParam.Equals("validateurl")) {
					validateUrl = true;
				}
				else if (testParam.Equals("validatehttpmethod")) {
					validateMethod = true;
				}
				else if (testParam.Equals("ignoreorder")) {
					ignoreOrder = true;
				}
				else if (testParam.Equals("validaterequest")) {
					validateRequest = true;
				}
				else if (testParam.Equals("caseinsensitive")) {
					caseInsensitive = true;
				}
				else {
					throw new ConnectionException("Unknown GenerateHTTPTestFileParam: " + testParam);
				}
			}

			ResponseTextWriter header = new ResponseTextWriter();
			ResponseTextWriter data = new ResponseTextWriter();
			if (fileExists) {
				curLine += 2;
			}

			if (validateMethod) {
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				header.Append("ValidateHTTPMethod=").Append(httpMethod.ToUpper());
			}

			if (requestLines && StringUtil.FilterOptionalValue(GetPostText(), "").Trim().Length > 0 && !m_hideRequestFromLog) {
				curLine += 2;
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				int lineCount = StringUtil.Split(StringUtil.FilterOptionalValue(GetPostText(), ""), lineBreak).Length - 1;
				header.Append("RequestLines=").Append(curLine).Append(",").Append(curLine + lineCount);
				data.Append(lineBreak + lineBreak).Append(StringUtil.FilterOptionalValue(GetPostText(), ""));
				curLine += lineCount;
			}
			else if (requestLines) {
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				header.Append("RequestLines=-1,-1");
			}

			// The validation format is guessed from the first non-space character of the request
			// text: "<" gives XML, "{" gives JSON, anything else TEXT.
			if (validateRequest && !StringUtil.IsEmptyOrNull(GetPostText())) {
				string format = "TEXT";
				if (StringUtil.FilterOptionalValue(GetPostText(), "").Trim().StartsWith("<")) {
					format = "XML";
				}
				else if (StringUtil.FilterOptionalValue(GetPostText(), "").Trim().StartsWith("{")) {
					format = "JSON";
				}
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				header.Append("ValidateRequest=").Append(format);
			}

			if (statusCode) {
				// The second space-separated token of the status line is the code, e.g. "HTTP/1.1
				// 200 OK" gives 200; a line with fewer tokens records no status.
				string[] statusParts = StringUtil.SplitTokens(ctrl.GetStatusLine(), true, " ");
				if (statusParts.Length >= 2) {
					if (header.GetLength() > 0) {
						header.Append(" | ");
					}
					header.Append("StatusCode=").Append(statusParts[1]);
				}
			}

			if (responseHeaders && !m_hideResponseFromLog) {
				curLine += 2;
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				string headerText = ctrl.GetResponseHeader().Trim();
				int lineCount = StringUtil.Split(headerText, lineBreak).Length - 1;
				header.Append("ResponseHeaders=").Append(curLine).Append(",").Append(curLine + lineCount);
				data.Append(lineBreak + lineBreak).Append(headerText);
				curLine += lineCount;
			}

			if (responseLines && !m_hideResponseFromLog) {
				curLine += 2;
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				string bodyText = StringUtil.StringFromBytes(ctrl.GetResponseBody());
				int lineCount = StringUtil.Split(bodyText, lineBreak).Length - 1;
				header.Append("ResponseLines=").Append(curLine).Append(",").Append(curLine + lineCount);
				data.Append(lineBreak + lineBreak).Append(bodyText);
				curLine += lineCount;
			}

			if (ignoreOrder) {
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				header.Append("IgnoreOrder=True");
			}

			if (caseInsensitive) {
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				header.Append("CaseInsensitive=True");
			}

			if (validateUrl) {
				if (header.GetLength() > 0) {
					header.Append(" | ");
				}
				// A "|" in the URL is written as %7C so it cannot be taken for a column separator;
				// checkRequest turns it back.
				header.Append("ValidateURL=").Append(StringUtil.Replace(ctrl.GetURL(), "|", "%7C"));
			}

			// The two breaks end the last old line and add the blank lines counted in L+3.
			if (fileExists) {
				rows.Append(lineBreak + lineBreak);
			}
			rows.Append(header.ToString()).Append(data.ToString());
			// The old file is deleted, and the full text, old lines plus the new block, is written
			// again.
			StringUtil.DeleteFile(m_generateTestFile);
			StringUtil.WriteFile(rows.ToString(), m_generateTestFile);
		}

		/// <summary>
		/// Replays the next recorded exchange: it finds the header line by following the NextData
		/// chain, checks the URL, the method and the request body against it, then loads the
		/// recorded response headers and body as if they came from the server. Line ranges in the
		/// header are 1-based and inclusive.
		/// </summary>
		private void checkRequest(String httpMethod) {
			string logFile = StringUtil.ReadFileText(m_testFile);
			string lineBreak = "\r\n";
			if (logFile.IndexOf("\r\n") < 0) {
				if (logFile.IndexOf("\n") > -1) {
					lineBreak = "\n";
				}
				else {
					// A file without any line break gets an empty separator, which skips the
					// header scan below, so every range stays -1 and the replayed response is
					// empty.
					lineBreak = "";
				}
			}

			string format = "xml";

			int headerBegin = -1;
			int headerEnd = -1;
			int postBegin = -1;
			int postEnd = -1;
			int bodyBegin = -1;
			int bodyEnd = -1;
			string statusCode = "";
			string validateURL = "";
			string validateMethod = "";
			bool caseSensitive = true;
			bool ignoreOrder = false;

			string[] fileLines = StringUtil.Split(logFile, lineBreak);

			if (lineBreak.Length > 0) {
				int curLine = 0;
				int skipping = 0;
				int nextdata = -1;
				while (true) {
					if (curLine >= fileLines.Length) {
						throw new ConnectionException("The working line: " + curLine + " is greater than file lines.");
					}

					// Columns are split on "|" before %7C is decoded, so an escaped pipe in a
					// value stays inside its column.
					string[] tmp = StringUtil.Split(fileLines[curLine], "|");
					for (int curCol = 0; curCol < tmp.Length; curCol++) {
						tmp[curCol] = StringUtil.Replace(tmp[curCol], "%7C", "|");
					}

					for (int curCol = 0; curCol < tmp.Length; curCol++) {
						tmp[curCol] = tmp[curCol].Trim();

						// A range is only read when its value has a comma after the first
						// character, e.g. "RequestLines=3,4" gives 3 and 4, and "-1,-1" gives -1
						// and -1; other forms leave the range at -1.
						if (tmp[curCol].ToLower().StartsWith("requestlines=")) {
							tmp[curCol] = tmp[curCol].Substring(13);
							if (tmp[curCol].IndexOf(",") > 0 && tmp[curCol].IndexOf(",") < tmp[curCol].Length) {
								postBegin = StringUtil.ToInt(tmp[curCol].Substring(0, tmp[curCol].IndexOf(",")));
								postEnd = StringUtil.ToInt(tmp[curCol].Substring(tmp[curCol].IndexOf(",") + 1));
							}
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("responselines=")) {
							tmp[curCol] = tmp[curCol].Substring(14);
							if (tmp[curCol].IndexOf(",") > 0 && tmp[curCol].IndexOf(",") < tmp[curCol].Length) {
								bodyBegin = StringUtil.ToInt(tmp[curCol].Substring(0, tmp[curCol].IndexOf(",")));
								bodyEnd = StringUtil.ToInt(tmp[curCol].Substring(tmp[curCol].IndexOf(",") + 1));
							}
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("responseheaders=")) {
							tmp[curCol] = tmp[curCol].Substring(16);
							if (tmp[curCol].IndexOf(",") > 0 && tmp[curCol].IndexOf(",") < tmp[curCol].Length) {
								headerBegin = StringUtil.ToInt(tmp[curCol].Substring(0, tmp[curCol].IndexOf(",")));
								headerEnd = StringUtil.ToInt(tmp[curCol].Substring(tmp[curCol].IndexOf(",") + 1));
							}
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("validaterequest=")) {
							format = tmp[curCol].Substring(16);
							continue;
						}

						if (tmp[curCol].ToLower().Equals("caseinsensitive")) {
							caseSensitive = false;
							continue;
						}

						if (tmp[curCol].ToLower().Equals("ignoreorder")) {
							ignoreOrder = true;
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("nextdata=")) {
							nextdata = StringUtil.ToInt(tmp[curCol].Substring(9));
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("statuscode=")) {
							statusCode = tmp[curCol].Substring(11);
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("validateurl=")) {
							validateURL = tmp[curCol].Substring(12);
							continue;
						}

						if (tmp[curCol].ToLower().StartsWith("validatehttpmethod=")) {
							validateMethod = tmp[curCol].Substring(19);
							continue;
						}
					}
					if (nextdata == -1) {
						break;
					}

					if (skipping == generatedFileLineStamp) {
						generatedFileLineStamp++;
						break;
					}

					skipping++;
					curLine = nextdata - 1;
					nextdata = -1;
				}
				if (nextdata == -1) {
					ResetSequence();
				}
			}

			String requestbody = "";
			String responsebody = "";
			bool gotPostData = false;
			// The recorded URL must equal the configured query URL exactly, case included, while
			// the method comparison below ignores case.
			if (!StringUtil.IsEmptyOrNull(validateURL)) {
				if (!validateURL.Equals(this.queryURL)) {
					throw new ConnectionException("The submitted url does not match the expected url.\r\nSubmitted " + queryURL + ".\r\nExpected " + validateURL);
				}
			}
            if (!StringUtil.IsEmptyOrNull(validateMethod))
            {
                if (!TextUtil.EqualsIgnoreCase(validateMethod, httpMethod))
                {
                    throw new ConnectionException("The submitted method does not match the expected method. Submitted " + httpMethod + ". Expected " + validateMethod + ".");
                }
            }

			// A range is valid when its begin is at least 1 and its end is neither before its
			// begin nor past the last line of the file; otherwise the test itself is reported as
			// broken. Body lines are joined so that each ends in CRLF.
			if (postEnd > -1 || postBegin > -1) {
				gotPostData = true;
				if (postEnd > postBegin - 1 && postBegin - 1 > -1 && postEnd <= fileLines.Length) {
					for (int i = postBegin - 1; i < postEnd; i++) {
						requestbody += fileLines[i] + "\r\n";
					}
				}
				else {
					throw new ConnectionException("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
			}

			// Each recorded header line is split at ": "; the lower-cased name and the value go to
			// both this client's headers and the connection, so GetContentType and the library see
			// the replayed values.
			if (headerEnd > -1 || headerBegin > -1) {
				if (headerEnd > headerBegin - 1 && headerBegin - 1 > -1 && headerEnd <= fileLines.Length) {
					for (int i = headerBegin - 1; i < headerEnd; i++) {
						string headerLine = fileLines[i];
						try {
							string headerName = TextUtil.Substring(headerLine, 0, headerLine.IndexOf(": "));
							string headerValue = TextUtil.Substring(headerLine, headerLine.IndexOf(": ") + 2);
							m_respHeaders.Set(headerName.ToLower(), headerValue);
							m_clientlib.SetResponseHeader(headerName.ToLower(), headerValue);
						}
						catch (Exception) {
							throw new ConnectionException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
						}
					}
				}
				else {
					throw new ConnectionException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
			}

			if (bodyEnd > -1 || bodyBegin > -1) {
				if (bodyEnd > bodyBegin - 1 && bodyBegin - 1 > -1 && bodyEnd <= fileLines.Length) {
					for (int i = bodyBegin - 1; i < bodyEnd; i++) {
						responsebody += fileLines[i] + "\r\n";
					}
				}
				else {
					throw new ConnectionException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
			}

			// When the test recorded a request, the client must have request text; it is compared
			// as an XML or JSON tree, or as trimmed text, according to ValidateRequest, which
			// defaults to XML.
			if (gotPostData) {
				if (StringUtil.IsEmptyOrNull(m_reqText)) {
					throw new ConnectionException("Component failed to submit postdata when postdata was expected.");
				}

				if (format.ToLower().Equals("xml")) {
					XmlNode repNode = new XmlNode();
					XmlNode lineNode = new XmlNode();

					// Both documents are parsed without resolving XPath on load, and the
					// comparison starts from their root elements.
					repNode.SetConfig("ResolveXPathOnSet=false");
					lineNode.SetConfig("ResolveXPathOnSet=false");

					repNode.Set(m_reqText);
					lineNode.Set(requestbody);

					repNode.SetPos("/[1]");
					lineNode.SetPos("/[1]");

					validateNodes(repNode, lineNode, caseSensitive, ignoreOrder);
				}
				else if (format.ToLower().Equals("json")) {
					JsonNode repNode = new JsonNode();
					JsonNode lineNode = new JsonNode();

					repNode.Set(m_reqText);
					lineNode.Set(requestbody);

					repNode.SetPos("/");
					lineNode.SetPos("/");
					validateNodes(repNode, lineNode, caseSensitive, ignoreOrder);
				}
				else if (format.ToLower().Equals("text")) {
					if (!requestbody.Trim().Equals(m_reqText.Trim())) {
						throw new ConnectionException("The submitted request text does not match the expected request text.");
					}
				}
				else {
					throw new ConnectionException("Unable to validate a request of type " + format + ". Only XML, JSON, and TEXT are currently supported.");
				}
			}

			this.m_responsestring = responsebody;
			this.m_respbytes = StringUtil.GetBytes(responsebody);

			// The replayed body reaches the listener in chunks of at most 1024 bytes, e.g. 2500
			// bytes arrive as 1024, 1024 and 452.
			if (m_listener != null) {
				int curPos = 0;
				int curSect = 0;
				while (curSect < m_respbytes.Length) {
					curPos = curSect;
					curSect += ((curSect + 1024 < m_respbytes.Length) ? 1024 : (m_respbytes.Length - curSect));
					byte[] bufRead = new byte[curSect - curPos];
					for (int ptr = 0; ptr < bufRead.Length; ptr++) {
						bufRead[ptr] = m_respbytes[curPos + ptr];
					}
					((INativeEventListener)m_listener).OnDataChunk(1, (curSect - curPos), 10, bufRead);
				}
			}

			// A recorded status code that does not start with 2 throws, but only after the
			// response text has been stored and passed to the listener; e.g. StatusCode=404 ends
			// with "HTTP protocol error: 404".
			if (!StringUtil.IsEmptyOrNull(statusCode)) {
				if (!statusCode.StartsWith("2")) {
					throw new ConnectionException("HTTP protocol error: " + statusCode);
				}
			}
		}

		/// <summary>
		/// Validates two XML nodes for equivalency.
		/// If they are not equal, a ConnectionException is thrown.
		/// </summary>
		/// <param name="found">Found node to check for equivalency.</param>
		/// <param name="expected">Expected node and any and all children.</param>
		/// <param name="caseSensitive">Whether names and prefixes must match exactly.</param>
		/// <param name="ignoreOrder">Whether to perform the check ignoring the order in which siblings are found.</param>
		private void validateNodes(XmlNode found, XmlNode expected, bool caseSensitive, bool ignoreOrder) {
			// With caseSensitive the names must be equal as they stand; without it, they must be
			// equal after lower-casing. Prefixes and attributes follow the same rule.
			if (!((caseSensitive || expected.GetName().ToLower().Equals(found.GetName().ToLower())) && (!caseSensitive || expected.GetName().Equals(found.GetName())))) {
				throw new ConnectionException("Element names do not match. Expected " + expected.GetName() + " but found " + found.GetName());
			}

			if (!((caseSensitive || expected.GetPrefix().ToLower().Equals(found.GetPrefix().ToLower())) && (!caseSensitive || expected.GetPrefix().Equals(found.GetPrefix()))))
            {
				throw new ConnectionException("Prefixes do not match. For element " + expected.GetName() + " expected prefix " + expected.GetPrefix() + " but found " + found.GetPrefix());
			}

			if (expected.GetChildrenCount() != found.GetChildrenCount()) {
				throw new ConnectionException("Children count does not match for element " + expected.GetName() + ".");
			}

			if (expected.GetAttributeCount() != found.GetAttributeCount()) {
				throw new ConnectionException("Attribute count does not match for element " + expected.GetName() + ".");
			}

			for (int atrPos = 0; atrPos < expected.GetAttributeCount(); atrPos++) {
				if (!((!caseSensitive || expected.GetAttributeName(atrPos).Equals(found.GetAttributeName(atrPos))) && (caseSensitive || expected.GetAttributeName(atrPos).ToLower().Equals(found.GetAttributeName(atrPos).ToLower())))) {
					throw new ConnectionException("Attributes do not match for element " + expected.GetName() + ". Expected attribute named " + expected.GetAttributeName(atrPos) + " but instead found " + found.GetAttributeName(atrPos) + ".");
				}

				if (!((!caseSensitive || expected.GetAttributePrefix(atrPos).Equals(found.GetAttributePrefix(atrPos))) && (caseSensitive || expected.GetAttributePrefix(atrPos).ToLower().Equals(found.GetAttributePrefix(atrPos).ToLower())))) {
					throw new ConnectionException("Attribute prefixes do not match for element " + expected.GetName() + " attribute " + expected.GetAttributeName(atrPos) + ". Expected prefix " + expected.GetAttributePrefix(atrPos) + " but instead found " + found.GetAttributePrefix(atrPos) + ".");
				}

				if (!(expected.GetAttributeValue(atrPos).Equals(found.GetAttributeValue(atrPos)))) {
					throw new ConnectionException("Attribute values do not match for element " + expected.GetName() + " attribute " + expected.GetAttributeName(atrPos) + ". Expected value " + expected.GetAttributeValue(atrPos) + " but instead found " + found.GetAttributeValue(atrPos) + ".");
				}
			}

			// An expected value of "*" accepts any found value.
			if (!expected.GetValue().Equals("*") && !expected.GetValue().Equals(found.GetValue())) {
				throw new ConnectionException("Element values do not match. Expected element " + expected.GetName() + " to have value " + expected.GetValue() + ", but instead found " + found.GetValue() + ".");
			}

			// The nodes are cursors: each child is visited by moving both to the parent path plus
			// "/[n]" (1-based), comparing recursively, then moving both back, so the caller's
			// position is unchanged when this returns.
			for (int chiPos = 0; chiPos < expected.GetChildrenCount(); chiPos++) {
				string pathToChild = expected.GetPath();
				string foundPathToChild = found.GetPath();
				expected.SetPos(pathToChild + "/[" + (chiPos + 1) + "]");
				found.SetPos(foundPathToChild + "/[" + (chiPos + 1) + "]");

				// With ignoreOrder, when the child at the same position has a different name, the
				// found node's children are searched for the first one with the expected name; if
				// none matches, found stays on the parent and the recursive check then reports the
				// name mismatch.
				if (ignoreOrder && !NodeNameComparer.NamesEqual(found.GetName(), expected.GetName())) {
					found.SetPos(foundPathToChild);

					for (int schPos = 0; schPos < found.GetChildrenCount(); schPos++) {
						found.SetPos(foundPathToChild + "/[" + (schPos + 1) + "]");
						if (NodeNameComparer.NamesEqual(found.GetName(), expected.GetName())) {
							break;
						}
						else {
							found.SetPos(foundPathToChild);
						}
					}
				}

				validateNodes(found, expected, caseSensitive, ignoreOrder);


				expected.SetPos(pathToChild);
				found.SetPos(foundPathToChild);
			}
		}

		/// <summary>
		/// Same walk as the XML version, without prefixes or attributes and with no "*" wildcard,
		/// so values must be exactly equal.
		/// </summary>
		private void validateNodes(JsonNode found, JsonNode expected, bool caseSensitive, bool ignoreOrder) {
			if (!((caseSensitive || expected.GetName().ToLower().Equals(found.GetName().ToLower())) && (!caseSensitive || expected.GetName().Equals(found.GetName())))) {
				throw new ConnectionException("Element names do not match. Expected " + expected.GetName() + " but found " + found.GetName());
			}

			if (expected.GetChildrenCount() != found.GetChildrenCount()) {
				throw new ConnectionException("Children count does not match for element " + expected.GetName() + ".");
			}

			if (!expected.GetValue().Equals(found.GetValue())) {
				throw new ConnectionException("Element values do not match. Expected element " + expected.GetName() + " to have value " + expected.GetValue() + ", but instead found " + found.GetValue() + ".");
			}

			for (int chiPos = 0; chiPos < expected.GetChildrenCount(); chiPos++) {
				string pathToChild = expected.GetPath();
				string foundPathToChild = found.GetPath();
				expected.SetPos(pathToChild + "/[" + (chiPos + 1) + "]");
				found.SetPos(foundPathToChild + "/[" + (chiPos + 1) + "]");

				if (ignoreOrder && !NodeNameComparer.NamesEqual(found.GetName(), expected.GetName())) {
					found.SetPos(foundPathToChild);

					for (int schPos = 0; schPos < found.GetChildrenCount(); schPos++) {
						found.SetPos(foundPathToChild + "/[" + (schPos + 1) + "]");
						if (NodeNameComparer.NamesEqual(found.GetName(), expected.GetName())) {
							break;
						}
						else {
							found.SetPos(foundPathToChild);
						}
					}
				}

				validateNodes(found, expected, caseSensitive, ignoreOrder);

				expected.SetPos(pathToChild);
				found.SetPos(foundPathToChild);
			}
		}

        /// <summary>
        /// Builds the multipart parts that follow the opening boundary: for each parameter a CRLF,
        /// a Content-Disposition header naming it, a blank line, the url-encoded value, a CRLF and
        /// the boundary again, creating the boundary first if needed. The caller adds the opening
        /// boundary and the closing dashes.
        /// </summary>
        private string getUploadTextFromByteArray(DefaultValueInfo data)
        {
            ResponseTextWriter body = new ResponseTextWriter();
            KeyEnumerator keys = data.Keys();
            while (keys.MoveNext())
            {
                string key = (string)keys.GetCurrent();
                string curPart = "Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n";
                if (StringUtil.IsEmptyOrNull(boundary))
                {
                    createBoundary();
                }
                body.Append("\r\n");
                body.Append(curPart);
                body.Append(StringUtil.UrlEncode((string)data.Get(key)));
                body.Append("\r\n");
                body.Append(StringUtil.BytesToString(this.boundaryBytes, this.m_charset));
            }
            return body.ToString();
        }

        /// <summary>
        /// Removes the entry under the pool lock and closes its connection afterwards, outside the
        /// lock; a close failure is ignored, and a null key or a key not in the pool does nothing.
        /// </summary>
        private static void ReleaseSingleCachedResource(string connectionKey)
        {
            if (connectionKey != null && connCache.ContainsKey(connectionKey))
            {
                PoolEntry cachedConnection = null;

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(connCache, ref lockTaken);
                    cachedConnection = connCache.Get(connectionKey);
                    connCache.Remove(connectionKey);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(connCache);
                    }
                }

                if (cachedConnection != null && cachedConnection.Connection != null)
                {
                    try
                    {
                        cachedConnection.Connection.CloseConnection(false);
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Called when the connection resets: the pooled entry for this host is removed and closed,
        /// and this client stops touching it. A client that is not pooled has a null host, so only
        /// its fields are reset.
        /// </summary>
        private void clearSelf()
        {
            ReleaseSingleCachedResource(m_host);
            m_host = null;
            m_usesConnectionPooling = false;
            m_cachedConnection = null;
        }

		/// <summary>
		/// Joins the parameters as key=value pairs separated by "&amp;"; values are url-encoded,
		/// keys are not, and no parameters give "".
		/// </summary>
		private static string getQueryString(DefaultValueInfo parameters) {
			ResponseTextWriter query = new ResponseTextWriter();
			KeyEnumerator keys = parameters.Keys();
			while (keys.MoveNext()) {
				string key = (string)keys.GetCurrent();
				if (query.GetLength() > 0) {
					query.Append("&");
				}
				query.Append(key);
				query.Append("=");
				query.Append(StringUtil.UrlEncode((string)parameters.Get(key)));
			}
			return query.ToString();
		}

		/// <summary>
		/// Returns a new array of the given size holding the old bytes up to that size; growing
		/// pads with zeros, shrinking drops the tail.
		/// </summary>
		private static byte[] resizeBuffer(byte[] old, int size) {
			byte[] newbuf = new byte[size];
			int copySize = (size < old.Length) ? size : old.Length;

			for (int i = 0; i < copySize; i++) {
				newbuf[i] = old[i];
			}

			return newbuf;
		}

		private static void copyBytes(byte[] src, byte[] dest, int destPos) {
			//Just to be safe, check the destination array and adjust it so that we don't go off the end.
			int len = dest.Length - destPos;
			len = (len < src.Length ? len : src.Length);

			for (int i = 0; i < len; i++) {
				dest[destPos + i] = src[i];
			}
		}

		#endregion Private HTTP methods
		
		/// <summary>
		/// Verbosity 1 or lower gives library level 0, 2 gives 1, 3 gives 2, and anything higher
		/// gives 3.
		/// </summary>
		private static int MapHTTPLogLevel(int verbosity)
		{
			if (verbosity <= 1)
           {
               return 0;
           }
           else if (verbosity == 2)
           {
               return 1;
           }
           else if (verbosity == 3)
           {
               return 2;
           }
           else
           {
               return 3;
           }
		}

		/// <summary>
		/// Receives every connection event for its owner: each handler first passes the event to
		/// the outside listener, if any, then updates the owner's status, header, cookie or
		/// certificate fields. Every handler except OnReset and OnClosed also touches the pool
		/// entry, so a pooled connection with activity is not counted as idle.
		/// </summary>
		internal sealed class EventForwarder : INativeListener, INativeEventListener {
			private HttpRequestClient m_owner;

			public EventForwarder(HttpRequestClient owner) {
				this.m_owner = owner;
			}

			public void OnStatusReceived(int statusCode, string statusText) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnStatusReceived(statusCode, statusText);
				}
				m_owner.m_statusCode = statusCode;
				m_owner.m_statusText = statusText;
				TouchPoolEntry();
			}

			public void OnStatusLine(string text, int code, string description) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnStatusLine(text, code, description);
				}
				TouchPoolEntry();
			}

			/// <summary>
			/// A reset drops the owner's pooled connection instead of touching it.
			/// </summary>
			public void OnReset(int code, string description) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnReset(code, description);
				}
				m_owner.clearSelf();
			}

			public void OnProgress(int value) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnProgress(value);
				}
				TouchPoolEntry();
			}

			public void OnResponseStatus(int statusCode, string statusText) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnResponseStatus(statusCode, statusText);
				}
				// The status is only taken here when StringUtil.IsFlagSet returns false, whereas
				// OnStatusReceived and OnResponseLine set it unconditionally.
				if (!StringUtil.IsFlagSet()) {
					m_owner.m_statusCode = statusCode;
					m_owner.m_statusText = statusText;
				}
				TouchPoolEntry();
			}

			public void OnHeaderReceived(string name, string value) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnHeaderReceived(name, value);
				}
				TouchPoolEntry();
			}

			public void OnAuthChallenge(string text, bool[] handled) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnAuthChallenge(text, handled);
				}
				// While the connection is still open, the challenge is marked handled and the
				// headers and cookies gathered so far are cleared.
				if (m_owner.IsOpen()) {
					handled[0] = true;
					m_owner.m_respHeaders.Clear();
					m_owner.m_cookies.Clear();
				}
				TouchPoolEntry();
			}

			public void OnCookieSet(string name, string value, string expires, string domain, string path, bool secure) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnCookieSet(name, value, expires, domain, path, secure);
				}
				// Builds the cookie text from the value and its attributes, e.g. value "v", path
				// "/" and secure give "v; path=/; secure". A second cookie with the same name
				// turns the entry into a HeaderValueList holding both, and later ones are added to
				// that list.
				string cookie = value;
				if (!StringUtil.IsEmptyOrNull(expires)) {
					cookie = cookie + "; expires=" + expires;
				}
				if (!StringUtil.IsEmptyOrNull(domain)) {
					cookie = cookie + "; domain=" + domain;
				}
				if (!StringUtil.IsEmptyOrNull(path)) {
					cookie = cookie + "; path=" + path;
				}
				if (secure) {
					cookie += "; secure";
				}
				if (m_owner.m_cookies.ContainsKey(name)) {
					if (m_owner.m_cookies.Get(name) is HeaderValueList) {
						((HeaderValueList)m_owner.m_cookies.Get(name)).Add(cookie);
					}
					else {
						HeaderValueList values = new HeaderValueList();
						values.Add((string)m_owner.m_cookies.Get(name));
						values.Add(cookie);
						m_owner.m_cookies.Remove(name);
						m_owner.m_cookies.Set(name, values);
					}
				}
				else {
					m_owner.m_cookies.Set(name, cookie);
				}
				TouchPoolEntry();
			}

			public void OnResponseLine(string httpVersion, int statusCode, string statusText) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnResponseLine(httpVersion, statusCode, statusText);
				}
				m_owner.m_httpVersion = httpVersion;
				m_owner.m_statusCode = statusCode;
				m_owner.m_statusText = statusText;
				TouchPoolEntry();
			}

			public void OnBytesSent(int count) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnBytesSent(count);
				}
				TouchPoolEntry();
			}

			public void OnDataChunk(int direction, long length, int percent, byte[] data) {
				if (m_owner.m_listener != null) {
					((INativeEventListener)m_owner.m_listener).OnDataChunk(direction, length, percent, data);
				}
				TouchPoolEntry();
			}

			public void OnMessage(string message) {
				if (m_owner.m_listener != null) {
					m_owner.m_listener.OnMessage(message);
				}
				TouchPoolEntry();
			}

			public void OnResponseBody(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
				try {
					// The certificate decision comes from CertificateValidator, called with the
					// configured store and log file and starting from the library's own decision;
					// if validation throws, that decision stands. The listener then sees the
					// result and may change it, and the certificate details are kept on the owner.
					accept[0] = CertificateValidator.Validate(m_owner.m_sslcertstore, m_owner.logfile, certEncoded, accept[0]);
				}
				catch (Exception) {
				}
				if (m_owner.m_listener != null) {
					((INativeEventListener)m_owner.m_listener).OnResponseBody(certEncoded, certSubject, certIssuer, status, accept);
				}
				m_owner.m_serverCert = certEncoded;
				m_owner.m_serverCertIssuer = certIssuer;
				m_owner.m_serverCertSubject = certSubject;
				TouchPoolEntry();
			}

			private void TouchPoolEntry() {
				if (m_owner.m_cachedConnection != null) {
					m_owner.m_cachedConnection.Touch();
				}
			}

			public void OnClosed(int code, string description, string details) {
			}
		}

		/// <summary>
		/// Pairs a shared connection with the time of its last activity; the entry counts as
		/// expired once it has been idle for more than 20 minutes.
		/// </summary>
		internal sealed class PoolEntry {
			private DateTime m_lastActivity;
			public NativeConnection Connection;
			private long m_expiryMinutes = 20L;

			public PoolEntry(NativeConnection connection) {
				Connection = connection;
				Touch();
			}

			public bool IsExpired() {
				// E.g. an entry last touched 21 minutes ago gives 21 > 20, so it is expired; at
				// exactly 20 minutes it is not.
				TimeSpan idle = DateTime.Now - m_lastActivity;
				return idle.TotalMinutes > m_expiryMinutes;
			}

			public void Touch() {
				m_lastActivity = DateTime.Now;
			}
		}
	}
}
