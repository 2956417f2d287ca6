/*
 * Sends HTTP requests through a shared Hn instance and captures the response text, headers,
 * cookies, status and server certificate for the caller. Constructors read an Lda settings object
 * and apply defaults, authentication, proxy, firewall and other options to Hn. When a user and key
 * are given, the Hn instance is reused through a static pool keyed by "user:key", and only the
 * URL, headers and options are reapplied. Send builds the request body per method and can instead
 * answer from a scripted test file that also checks the submitted request. The nested oF receives
 * Hn events, forwards them to an optional listener and records state; op timestamps pooled entries
 * so idle ones can be evicted.
 */
using System;

namespace bs160q {
	internal class Lti {
		/// <summary>
		/// Target URL; set by ReadUrl from settings and by the request methods and g that take a
		/// URL. Send and the test-file checks read it.
		/// </summary>
		private string url;

		/// <summary>
		/// Chains down to the three-argument constructor with no settings and no user or key, so
		/// the instance is never pooled and Configure is skipped.
		/// </summary>
		public Lti() : this((Lda)null) {
		}

		public Lti(Lda settings) : this(settings, (string)null, (string)null) {
		}

		/// <summary>
		/// Hn instance that performs the requests; it may be shared with other Lti instances
		/// through connectionPool when pooled.
		/// </summary>
		private Hn http = null;

		/// <summary>
		/// Event sink handed to Hn; it copies status, headers and cookies into this instance and
		/// refreshes the pool entry's last-used time.
		/// </summary>
		private Lti.oF events = null;

		private Hd listener = null;

		private string poolKey = null;

		/// <summary>
		/// Pool entry whose timestamp oF.Touch refreshes on each event; null for unpooled clients
		/// and after ReleaseConnection.
		/// </summary>
		private Lti.op pooledConnection = null;

		/// <summary>
		/// Used to encode postData, form fields and the multipart boundary, and as the fallback
		/// decoder when the response names no usable charset.
		/// </summary>
		private string charset = "utf-8";

		private string postData = null;

		/// <summary>
		/// Raw body bytes; when non-null, Send uses them instead of encoding postData.
		/// </summary>
		private byte[] postDataBytes = null;

		/// <summary>
		/// Selects the POST body layout in Send: "querystring" sends fields as a GET query,
		/// "multipartformdata" builds a multipart body, and any other value, including this
		/// default, sends an encoded body or form fields.
		/// </summary>
		private string postEncoding = "URL";

		private string responseText = null;

		private byte[] responseBytes = null;

		/// <summary>
		/// Appended after the form fields in the "upload" branch of Send, between the fields and
		/// the closing "--".
		/// </summary>
		private byte[] uploadData = new byte[0];

		private byte[] extraData = new byte[0];

		/// <summary>
		/// Multipart boundary created on first need by CreateBoundary and then reused;
		/// boundaryBytes holds "--" plus it in charset.
		/// </summary>
		private string boundary = null;

		private byte[] boundaryBytes = null;

		private LjO requestHeaders = new LjO();

		/// <summary>
		/// Form fields used by BuildQueryString and BuildMultipartFields; insertion order sets the
		/// order in the body.
		/// </summary>
		private LjO formFields = new LjO();

		/// <summary>
		/// Passed to Hn in the GET branch of Send before the request is sent.
		/// </summary>
		private string getValue = "";

		private string logFile = null;

		private int verbosity = 1;

		private bool hideRequest = false;

		private string connectionId = null;

		/// <summary>
		/// When set (from "__httptestfile"), Send reads the response from this file instead of the
		/// network.
		/// </summary>
		private string testFile = null;

		private string sslCert = null;

		/// <summary>
		/// True only while this instance holds a pool entry under poolKey.
		/// </summary>
		private bool pooled = false;

		private string statusDescription = "";

		private string httpVersion = "1.1";

		private int statusCode = 0;

		/// <summary>
		/// Response cookies by name; a value is a string or, after the same name is seen again, an
		/// LSw list. Send replaces it with a new map before each request.
		/// </summary>
		private LjO cookies = new LjO();

		/// <summary>
		/// Response headers with lower-cased names, so B() can look up "content-type"; Set-Cookie
		/// lines are excluded.
		/// </summary>
		private LjO responseHeaders = new LjO();

		private byte[] serverCertEncoded = null;

		private string serverCertIssuer = "";

		private string serverCertSubject = "";

		/// <summary>
		/// Builds connectionKey as "user:key" (e.g. "u1" and "k1" give "u1:k1") when the user
		/// passes the LBL.BH test and key is non-null. Without a key a fresh Hn is made and fully
		/// configured. With a key, the pool is searched under its lock: a hit reuses the pooled Hn,
		/// swaps in this instance's event sink and refreshes the timestamp, then Reconfigure
		/// reapplies only URL, headers and options, so authentication, proxy and firewall from the
		/// first creator stay. A miss creates a keep-alive Hn, configures it and stores it.
		/// </summary>
		public Lti(Lda settings, string user, string key) {
			events = new Lti.oF(this);
			string connectionKey = null;
			if (!LBL.BH(user) && key != null) {
				string[] parts = new string[2];
				parts[0] = user;
				parts[1] = key;
				connectionKey = LBL.xo("{0}:{1}", parts);
			}
			if (LBL.BH(connectionKey)) {
				pooled = false;
				this.poolKey = null;
				http = new Hn(events);
				if (settings != null) {
					Configure(settings);
				}
			} else {
				pooled = true;
				this.poolKey = connectionKey;
				lock (connectionPool) {
					if (connectionPool.ContainsKey(connectionKey)) {
						pooledConnection = connectionPool.O(connectionKey);
						pooledConnection.p();
						http = pooledConnection.chf;
						// Events from the shared Hn now reach this instance's oF, not the previous
						// owner's.
						http.O(events);
						if (settings != null) {
							Reconfigure(settings);
						}
					} else {
						http = new Hn(events);
						http.dN("KeepAlive=True");
						pooledConnection = new Lti.op(http);
						if (settings != null) {
							Configure(settings);
						}
						connectionPool.S(connectionKey, pooledConnection);
					}
				}
			}
		}

		/// <summary>
		/// GET to requestUrl; returns the decoded response text, or the test-file response when a
		/// test file is set.
		/// </summary>
		public string t(string requestUrl) {
			url = requestUrl;
			this.Send("get");
			return K();
		}

		/// <summary>
		/// POST to requestUrl; the body layout follows postEncoding, as traced in Send.
		/// </summary>
		public string D(string requestUrl) {
			url = requestUrl;
			this.Send("post");
			return K();
		}

		/// <summary>
		/// PUT sends body bytes (postDataBytes, or postData encoded in charset) to the URL already
		/// stored in url.
		/// </summary>
		public string N() {
			this.Send("put");
			return K();
		}

		public string Y(string requestUrl) {
			url = requestUrl;
			this.Send("delete");
			return K();
		}

		/// <summary>
		/// Removes this instance's entry from the pool and closes its Hn through ReleasePooled; the
		/// Hn field itself stays set.
		/// </summary>
		public void S() {
			ReleaseConnection();
		}

		/// <summary>
		/// Errors from the pool release are swallowed, logged at level 2 when a log file is
		/// configured, so the Hn is still disposed and cleared. Calls after this that use http will
		/// fail on the null reference.
		/// </summary>
		public void m() {
			try {
				S();
			} catch (Exception error) {
				if (!LBL.BH(this.logFile)) {
					string[] args = new string[1];
					args[0] = LBL.gM(error);
					Lpd.e(this.logFile).q(2, "Dispose Error: {0}", args);
				}
			}
			http.Dispose();
			http = null;
		}

		public string K() {
			return responseText;
		}

		/// <summary>
		/// Returns null when the header is missing or stored as a non-string.
		/// </summary>
		public string B() {
			object contentType = responseHeaders.l("content-type");
			if (contentType is string) {
				return (string)contentType;
			}
			return null;
		}

		/// <summary>
		/// True when Hn's N() returns 1; oF.Lv relies on this to accept redirects.
		/// </summary>
		public bool u() {
			return http.N() == 1;
		}

		public void g(string requestUrl) {
			url = requestUrl;
			http.dv(requestUrl);
		}

		public void A(string data) {
			postData = data;
			if (!LBL.BH(data) && data.StartsWith("file://")) {
				postData = LBL.u(Lja.O(data, "file://".Length));
			}
		}

		/// <summary>
		/// Passes 1 or 0 to Hn's w; ApplyDefaults passes 1.
		/// </summary>
		public void J(bool enabled) {
			if (enabled) {
				http.w(1);
			} else {
				http.w(0);
			}
		}

		public void e(Hd eventListener) {
			listener = eventListener;
		}

		/// <summary>
		/// A non-empty value is sent quoted as "Authorization=\"...\"", while an empty one sends
		/// "Authorization=" with nothing after it.
		/// </summary>
		public void l(string authorization) {
			if (!LBL.BH(authorization)) {
				http.dN("Authorization=\"" + authorization + "\"");
			} else {
				http.dN("Authorization=");
			}
		}

		public void S(string headers) {
			http.Y(headers);
		}

		public void u(string contentType) {
			http.S(contentType);
		}

		/// <summary>
		/// Returns the text after "=" in the first ";"-separated part starting with "charset" in
		/// any case; e.g. "text/html; charset=UTF-8" gives "UTF-8". A part like "charset" without
		/// "=" or with two "=" is skipped; null, empty or no match returns "".
		/// </summary>
		public static string w(string contentType) {
			string result = "";
			if (contentType != null && contentType != "") {
				string[] parts = Lja.V(contentType, ";");
				for (int i = 0; i < parts.Length; i++) {
					string part = parts[i].Trim();
					if (part.ToLower().StartsWith("charset")) {
						string[] pair = Lja.V(part, "=");
						if (pair.Length == 2) {
							result = pair[1].Trim();
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Collects keys that start with "user:" or whose entry is idle per op.A (over 20 minutes)
		/// while holding the pool lock, then releases them after the lock is dropped. This means
		/// one call also evicts stale entries of other users; e.g. tn("u1") removes "u1:k1" and any
		/// idle "u2:k2".
		/// </summary>
		public static void tn(string user) {
			LSa<string> toRelease = new LSa<string>();
			lock (connectionPool) {
				Lje keys = connectionPool.D();
				string prefix = user + ":";
				while (keys.Uo()) {
					string key = (string)keys.Ux();
					Lti.op entry = connectionPool.O(key);
					if (key.StartsWith(prefix) || entry.A()) {
						toRelease.Add(key);
					}
				}
			}
			foreach (string key in toRelease) {
				ReleasePooled(key);
			}
		}

		/// <summary>
		/// Resets the shared test-file block cursor so the next test-file request starts at the
		/// first data block again.
		/// </summary>
		public static void F() {
			testDataIndex = 0;
		}

		private void ReadUrl(Lda settings) {
			url = settings.GetAttr("url");
			if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://")) {
				throw Ltk.g("HttpException", "The url must begin with http:// or https://", new object[0]);
			}
		}

		/// <summary>
		/// Maps authscheme names case-insensitively to codes: basic 0, digest 1, none 3, ntlm 4,
		/// negotiate 5. An unknown name leaves the Hn value unchanged. Kerberos SPN and token are
		/// passed quoted; realm and KDC are read but not applied here.
		/// </summary>
		private void ApplyAuthentication(Lda settings) {
			string user = settings.GetAttr("user");
			string password = settings.GetAttr("password");
			string scheme = settings.GetAttr("authscheme");
			string kerberosSpn = settings.GetAttr("kerberosspn");
			string kerberosRealm = settings.GetAttr("kerberosrealm");
			string kerberosKdc = settings.GetAttr("kerberoskdc");
			string kerberosToken = settings.GetAttr("kerberostoken");
			if (!LBL.BH(scheme)) {
				if (Lja.w(scheme, "basic")) {
					http.R(0);
				} else if (Lja.w(scheme, "digest")) {
					http.R(1);
				} else if (Lja.w(scheme, "none")) {
					http.R(3);
				} else if (Lja.w(scheme, "ntlm")) {
					http.R(4);
				} else if (Lja.w(scheme, "negotiate")) {
					http.R(5);
				}
			}
			if (!LBL.BH(kerberosSpn)) {
				http.dN("KerberosSPN=\"" + kerberosSpn + "\"");
			}
			if (!LBL.BH(kerberosToken)) {
				http.dN("KerberosToken=\"" + kerberosToken + "\"");
			}
			if (!LBL.BH(user)) {
				http.dl(user);
			}
			if (!LBL.BH(password)) {
				http.dC(password);
			}
		}

		/// <summary>
		/// Each "internalconfig" value is passed to Hn verbatim, in index order, before the named
		/// flags below, so those flags are applied after them.
		/// </summary>
		private void ApplyInternalConfig(Lda settings) {
			if (settings.GetAttrCount("internalconfig") > 0) {
				int count = settings.GetAttrCount("internalconfig");
				for (int i = 0; i < count; i++) {
					http.dN(settings.GetAttr("internalconfig", i));
				}
			}
			string recordFile = settings.GetAttr("recordtofile");
			if (!LBL.BH(recordFile)) {
				http.dN("RecordToFile=\"" + recordFile + "\"");
			}
			// LBL.z with a false default decides whether these flags are applied.
			if (LBL.z(settings.GetAttr("UseManagedSecurityAPI"), false)) {
				http.dN("UseManagedSecurityAPI=true");
			}
			if (LBL.z(settings.GetAttr("UsePlatformHTTP"), false)) {
				http.dN("UsePlatformHTTPClient=true");
				http.dN("KeepAlive=True");
			}
			if (!LBL.BH(settings.GetAttr("SSLEnabledProtocols"))) {
				http.dN("SSLEnabledProtocols=" + settings.GetAttr("SSLEnabledProtocols"));
			}
		}

		/// <summary>
		/// Header names and values are paired by index, so their counts must be equal or Lpa is
		/// thrown. A later duplicate name goes through requestHeaders.Y like any other.
		/// </summary>
		private void ReadHeaders(Lda settings) {
			if (settings.GetAttrCount("header:name") > 0) {
				int nameCount = settings.GetAttrCount("header:name");
				int valueCount = settings.GetAttrCount("header:value");
				if (nameCount != valueCount) {
					throw new Lpa("Mismatch between header:name and header:value parameters");
				}
				for (int i = 0; i < nameCount; i++) {
					string name = settings.GetAttr("header:name", i);
					string value = settings.GetAttr("header:value", i);
					requestHeaders.Y(name, value);
				}
			}
		}

		/// <summary>
		/// Explicit proxy settings apply only when proxy_server is given and proxy_auto is not
		/// "true", compared case-insensitively. Auto mode instead passes
		/// "RaiseProxyReadErrors=false" and di(true), and ignores server, port and credentials.
		/// </summary>
		private void ApplyProxy(Lda settings) {
			string server = null;
			string auto = "false";
			int port = -1;
			string user = null;
			string password = null;
			string scheme = null;
			string authToken = null;
			string sslType = "auto";
			server = settings.GetAttr("proxy_server");
			auto = settings.GetAttr("proxy_auto");
			if (LBL.BH(auto)) {
				auto = "false";
			} else {
				auto = auto.ToLower();
			}
			if (!LBL.BH(server) && !auto.Equals("true")) {
				port = LBL.w(settings.GetAttr("proxy_port"), 0);
				user = settings.GetAttr("proxy_user");
				password = settings.GetAttr("proxy_password");
				authToken = settings.GetAttr("proxy_authtoken");
				scheme = settings.GetAttr("proxy_authscheme");
				string configuredSslType = settings.GetAttr("proxy_ssltype");
				if (configuredSslType != null) {
					sslType = configuredSslType;
				}
			}
			// Proxy auth codes follow the authscheme mapping with "proprietary" added as 2. The
			// SSL type maps auto 0, always 1, never 2, tunnel 3; the default is "auto" when
			// proxy_ssltype is absent.
			if (!LBL.BH(server) && !auto.Equals("true")) {
				http.N(server, port);
				if (!LBL.BH(scheme)) {
					if (Lja.w(scheme, "basic")) {
						http.dP(0);
					} else if (Lja.w(scheme, "digest")) {
						http.dP(1);
					} else if (Lja.w(scheme, "proprietary")) {
						http.dP(2);
					} else if (Lja.w(scheme, "none")) {
						http.dP(3);
					} else if (Lja.w(scheme, "ntlm")) {
						http.dP(4);
					} else if (Lja.w(scheme, "negotiate")) {
						http.dP(5);
					}
				}
				if (!LBL.BH(user)) {
					http.dR(user);
				}
				if (!LBL.BH(password)) {
					http.dT(password);
				}
				if (!LBL.BH(authToken)) {
					http.dN("ProxyAuthorization=" + authToken);
				}
				if (Lja.w(sslType, "auto")) {
					http.dk(0);
				} else if (Lja.w(sslType, "always")) {
					http.dk(1);
				} else if (Lja.w(sslType, "never")) {
					http.dk(2);
				} else if (Lja.w(sslType, "tunnel")) {
					http.dk(3);
				}
			}
			if (auto.Equals("true")) {
				http.dN("RaiseProxyReadErrors=false");
				http.di(true);
			}
		}

		/// <summary>
		/// Applies only when firewall_server is given. The password is passed only together with a
		/// user. The type maps none 0, tunnel 1, socks4 2, socks5 3, and an unrecognised or empty
		/// type passes nothing to l().
		/// </summary>
		private void ApplyFirewall(Lda settings) {
			string server = settings.GetAttr("firewall_server");
			if (!LBL.BH(server)) {
				int port = LBL.w(settings.GetAttr("firewall_port"), 0);
				string user = settings.GetAttr("firewall_user");
				string password = settings.GetAttr("firewall_password");
				string type = LBL.xx(settings.GetAttr("firewall_type"), "");
				http.p();
				http.N(server);
				http.B(port);
				if (!LBL.BH(user)) {
					http.m(user);
					http.J(password);
				}
				if (Lja.w(type, "none")) {
					http.l(0);
				} else if (Lja.w(type, "tunnel")) {
					http.l(1);
				} else if (Lja.w(type, "socks4")) {
					http.l(2);
				} else if (Lja.w(type, "socks5")) {
					http.l(3);
				}
			}
		}

		private void ApplyOptions(Lda settings) {
			string configuredCharset = settings.GetAttr("charset");
			if (!LBL.BH(configuredCharset)) {
				charset = configuredCharset;
			}
			// Log file, verbosity, request hiding and connection id are read only when a verbosity
			// value is given; otherwise logging stays off because logFile stays null.
			if (!LBL.BH(settings.GetAttr("verbosity"))) {
				this.logFile = settings.GetAttr("logfile");
				verbosity = LBL.w(settings.GetAttr("verbosity"), 1);
				hideRequest = LBL.z(settings.GetAttr("hiderequestfromlogfile"), false);
				this.connectionId = settings.GetAttr("connectionid");
			}
			// Read on every configure and reconfigure, so a pooled reuse can switch test-file mode
			// on or off.
			testFile = settings.GetAttr("__httptestfile");
			this.sslCert = settings.GetAttr("sslcert");
			if (!LBL.BH(settings.GetAttr("localhost"))) {
				http.dd(settings.GetAttr("localhost"));
			}
			// The client certificate is applied only when SSLClientCert is given. The password
			// defaults to "" and the subject to "*". A type that LBL.gQ maps to -1 throws Lpa
			// before Hn is called.
			if (!LBL.BH(settings.GetAttr("SSLClientCert"))) {
				int certType = LBL.gQ(settings.GetAttr("SSLClientCertType"));
				string cert = settings.GetAttr("SSLClientCert");
				string certPassword = LBL.BH(settings.GetAttr("SSLClientCertPassword")) ? "" : settings.GetAttr("SSLClientCertPassword");
				string certSubject = LBL.BH(settings.GetAttr("SSLClientCertSubject")) ? "*" : settings.GetAttr("SSLClientCertSubject");
				if (certType == -1) {
					throw new Lpa("The SSLClientCertType value '" + settings.GetAttr("SSLClientCertType") + "' is invalid.");
				}
				http.p(certType, cert, certPassword, certSubject);
			}
		}

		/// <summary>
		/// Runs first in Configure so later settings can override these values; the timeout of 60
		/// here is replaced by the "timeout" attribute, which itself defaults to 60.
		/// </summary>
		private void ApplyDefaults() {
			http.dN("SynchronizeEvents=false");
			http.dN("OutBufferSize=0x10100");
			http.dN("InBufferSize=0x10100");
			http.dN("SSLIncludeCertChain=True");
			http.dN("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
			http.dN("HTTPVersion=1.1");
			http.C(true);
			http.w(1);
			http.dQ(60);
		}

		/// <summary>
		/// Order matters: defaults first, then URL (which can throw), authentication, cookies,
		/// headers, timeout, proxy, firewall, internal config and options. A later step can
		/// override what an earlier one passed to Hn.
		/// </summary>
		private void Configure(Lda settings) {
			ApplyDefaults();
			this.ReadUrl(settings);
			ApplyAuthentication(settings);
			// Attribute names matching "cookie:*" give cookie names after their first seven
			// characters, which is the length of "cookie:", so "cookie:sid" sends cookie "sid".
			string[] cookieAttrs = settings.ListAttrs("cookie:*");
			if (cookieAttrs != null) {
				for (int i = 0; i < cookieAttrs.Length; i++) {
					string attr = cookieAttrs[i];
					http.u(Lja.O(attr, 7), settings.GetAttr(attr));
				}
			}
			this.ReadHeaders(settings);
			http.dQ(LBL.w(settings.GetAttr("timeout"), 60));
			this.ApplyProxy(settings);
			ApplyFirewall(settings);
			this.ApplyInternalConfig(settings);
			this.ApplyOptions(settings);
		}

		/// <summary>
		/// Used for pooled reuse: only URL, headers and options are reapplied, so the shared Hn
		/// keeps the earlier authentication, proxy, firewall and cookies.
		/// </summary>
		private void Reconfigure(Lda settings) {
			this.ReadUrl(settings);
			this.ReadHeaders(settings);
			this.ApplyOptions(settings);
		}

		/// <summary>
		/// Clears the previous response state, builds headers and body for the method, sends
		/// through Hn, then fills responseBytes, responseHeaders and responseText. Failures are
		/// wrapped in Lpa after responseText is still filled, and logging in the finally block runs
		/// on success and failure. Test-file mode bypasses all of this.
		/// </summary>
		private void Send(string method) {
			if (!LBL.BH(testFile)) {
				SendFromTestFile(method);
				return;
			}
			responseText = null;
			cookies = new LjO();
			responseHeaders = new LjO();
			http.dv(url);
			if (Lja.w(method, "post")) {
				string mode = postEncoding;
				// For querystring POSTs the method becomes "get" here, so the GET branch and the
				// GET dispatch run later with the fields in the URL, e.g. url + "?a=1&b=2".
				if (!LBL.BH(mode) && Lja.w(mode, "querystring")) {
					method = "get";
					http.dv(url + "?" + BuildQueryString(formFields));
				}
			}
			// Headers are joined as "Name: value\r\n" with an empty value sent as two quote marks;
			// e.g. "A: 1\r\nB: 2\r\n" is cut by its final two characters to drop the trailing
			// CRLF.
			if (requestHeaders != null && requestHeaders.w() > 0) {
				Lme headers = new Lme();
				Lje names = requestHeaders.q();
				while (names.Uo()) {
					string name = (string)names.Ux();
					string value = (string)requestHeaders.l(name);
					headers.GW(name);
					headers.GW(": ");
					if (LBL.BH(value)) {
						headers.GW("\"\"");
					} else {
						headers.GW(value);
					}
					headers.GW("\r\n");
				}
				http.dY(headers.ToString().Substring(0, headers.X() - 2));
			}
			// postDataBytes takes precedence; only when it is null is postData encoded with the
			// configured charset.
			byte[] body = postDataBytes;
			if (body == null) {
				body = LBL.xt(postData, charset);
			}
			if (Lja.w(method, "patch")) {
				http.e("PATCH");
				http.da(body);
			} else if (Lja.w(method, "put")) {
				http.e("PUT");
				http.da(body);
			} else if (Lja.w(method, "post")) {
				string mode = postEncoding;
				if (Lja.w(mode, "querystring")) {
					http.dv(url + "?" + BuildQueryString(formFields));
					http.e("GET");
				} else if (Lja.w(mode, "multipartformdata")) {
					if (LBL.BH(boundary)) {
						CreateBoundary();
					}
					http.e("POST");
					http.S("multipart/form-data; boundary=\"" + boundary + "\"");
					body = new byte[0];
					// The multipart body is "--boundary", then each field block from
					// BuildMultipartFields, then "--" (two ASCII 45 bytes), which together end
					// with "--boundary--". The buffer is resized before each copy, because
					// CopyInto only writes bytes that fit.
					int offset = boundaryBytes.Length;
					body = ResizeArray(body, offset);
					CopyInto(boundaryBytes, body, 0);
					if (formFields != null && formFields.w() > 0) {
						byte[] fields = LBL.xt(BuildMultipartFields(formFields), charset);
						offset = body.Length;
						body = ResizeArray(body, body.Length + fields.Length);
						CopyInto(fields, body, offset);
					}
					offset = body.Length;
					body = ResizeArray(body, offset + 2);
					byte[] closing = new byte[2];
					closing[0] = 45;
					closing[1] = 45;
					CopyInto(closing, body, offset);
					http.da(body);
				} else {
					http.e("POST");
					// With no explicit body, the form fields become an "a=1&b=2" body in charset.
					if (body == null || body.Length == 0) {
						body = LBL.xt(BuildQueryString(formFields), charset);
					}
					string contentType = http.q();
					// A content type set earlier is kept; form encoding is used when none is set, or
					// over the multipart type left by an earlier upload or multipart post.
					if (LBL.BH(contentType)
						|| contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService.")) {
						http.S("application/x-www-form-urlencoded");
					}
					http.da(body);
				}
			} else if (Lja.w(method, "get")) {
				http.dO(getValue);
				http.e("GET");
				http.da(body);
			} else if (Lja.w(method, "delete")) {
				http.e("DELETE");
			} else if (Lja.w(method, "upload")) {
				if (LBL.BH(boundary)) {
					CreateBoundary();
				}
				http.e("POST");
				http.S("multipart/form-data; boundary=\"" + boundary + "\"");
				byte[] payload = new byte[0];
				int offset = boundaryBytes.Length;
				payload = ResizeArray(payload, offset);
				CopyInto(boundaryBytes, payload, 0);
				if (formFields != null && formFields.w() > 0) {
					byte[] fields = LBL.xt(BuildMultipartFields(formFields), charset);
					offset = payload.Length;
					payload = ResizeArray(payload, payload.Length + fields.Length);
					CopyInto(fields, payload, offset);
				}
				if (uploadData != null && uploadData.Length > 0) {
					offset = payload.Length;
					payload = ResizeArray(payload, payload.Length + uploadData.Length);
					CopyInto(uploadData, payload, offset);
				}
				offset = payload.Length;
				payload = ResizeArray(payload, offset + 2);
				byte[] closing = new byte[2];
				closing[0] = 45;
				closing[1] = 45;
				CopyInto(closing, payload, offset);
				http.da(payload);
			}
			try {
				try {
					http.dS(0L);
					if (!LBL.BH(this.logFile)) {
						string[] args = new string[2];
						args[0] = method.ToUpper();
						args[1] = http.R();
						Lpd.e(this.logFile).q(2, "[Request] {0} {1}", args);
					}
					// Only get, head and put have their own Hn calls; post, patch, delete and
					// upload all go through dJ, with the verb already set by e() above.
					if (Lja.w(method, "get")) {
						http.dG(http.R());
					} else if (Lja.w(method, "head")) {
						http.dx(http.R());
					} else if (Lja.w(method, "put")) {
						http.dB(http.R());
					} else {
						http.dJ(http.R());
					}
					responseBytes = http.O();
					// Each "Name: value" line is split at the first ": " and stored under the
					// lower-cased name, e.g. "Content-Type: text/xml" becomes "content-type".
					// Lines without ": " and Set-Cookie lines are skipped; cookies arrive through
					// oF.f instead.
					string[] headerLines = LBL.xJ(http.F(), "\r\n");
					for (int i = 0; i < headerLines.Length; i++) {
						string line = headerLines[i];
						if (line.IndexOf(": ") > -1) {
							string value = Lja.O(line, line.IndexOf(": ") + 2);
							string name = Lja.O(line, 0, line.IndexOf(": "));
							if (!Lja.w(name, "Set-Cookie")) {
								responseHeaders.Y(name.ToLower(), value);
							}
						}
					}
					// A charset from the response Content-Type is tried first; if decoding with it
					// throws, or none is given, the configured charset is used.
					string responseCharset = w(B());
					if (!LBL.BH(responseCharset)) {
						try {
							responseText = LBL.xA(responseBytes, responseCharset);
						} catch (Exception) {
							responseText = LBL.xA(responseBytes, charset);
						}
					} else {
						responseText = LBL.xA(responseBytes, charset);
					}
				} catch (Exception error) {
					// The error response body is kept in responseText so callers can read it after
					// catching the Lpa.
					responseText = LBL.xA(http.O(), charset);
					throw new Lpa(error);
				}
			} finally {
				// Logs the request and response as two level-3 entries: auth scheme, user,
				// password passed through LBL.V, sent headers with credentials redacted, and, at
				// verbosity 1 or higher, the raw bytes unless hideRequest is set. The log builder
				// is cleared with R(0) between the two entries.
				if (!LBL.BH(this.logFile)) {
					string[] args = new string[1];
					args[0] = http.e();
					Lpd.e(this.logFile).q(2, "[Response] {0}", args);
					Lme log = new Lme();
					if (!LBL.BH(this.connectionId)) {
						log.GW("[Connection: ").GW(this.connectionId).GW("]\t");
					}
					log.GW("[Request]\r\n[HTTP Headers]\r\n");
					log.GW("HTTP Auth Scheme: ").GW((object)http.t());
					log.GW("\r\nUser: ").GW(http.K());
					log.GW("\r\nPassword: ").GW(LBL.V(http.w(), ".", "*")).GW("\r\n");
					// 4 is the code ApplyAuthentication uses for "ntlm"; with no user or password
					// the log notes the cached-credential case, and a 401 status adds a further
					// note.
					if (http.t() == 4 && LBL.BH(http.K()) && LBL.BH(http.w())) {
						log.GW("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
						if (statusCode == 401) {
							log.GW("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
						}
					}
					log.GW(RedactSentHeaders(http.dN("SentHeaders")));
					if (verbosity >= 1) {
						byte[] sent = http.u();
						if (sent != null) {
							if (hideRequest) {
								log.GW("Request may contain sensitive data and has been redacted.");
							} else {
								log.GW(LBL.gH(sent));
							}
						}
					}
					log.GW("\r\n");
					Lpd.e(this.logFile).A(3, log.ToString());
					log.R(0);
					if (!LBL.BH(this.connectionId)) {
						log.GW("[Connection: " + this.connectionId + "]\t");
					}
					log.GW("[Response]\r\n[HTTP Headers]\r\n").GW(http.e()).GW("\r\n").GW(http.F());
					if (verbosity >= 1) {
						byte[] received = http.O();
						if (received != null) {
							log.GW(LBL.gH(received));
						}
					}
					Lpd.e(this.logFile).A(3, log.ToString());
				}
			}
		}

		/// <summary>
		/// Replaces the value of every Authorization or Proxy-Authorization line, matched
		/// case-insensitively, keeping the name and colon; e.g. "Authorization: Basic abc" becomes
		/// "Authorization: [redacted]". Other lines and the CRLF layout are kept.
		/// </summary>
		private static string RedactSentHeaders(string headers) {
			if (string.IsNullOrEmpty(headers)) {
				return headers;
			}
			string[] lines = headers.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			for (int i = 0; i < lines.Length; i++) {
				string lower = lines[i].ToLower();
				if (lower.StartsWith("authorization:") || lower.StartsWith("proxy-authorization:")) {
					lines[i] = lines[i].Substring(0, lines[i].IndexOf(':') + 1) + " [redacted]";
				}
			}
			return string.Join("\r\n", lines);
		}

		/// <summary>
		/// The boundary embeds DateTime.Now.Ticks between fixed markers, so boundaries made at
		/// different times differ. Send's form-encoded branch recognises the fixed prefix and
		/// replaces a leftover multipart content type.
		/// </summary>
		private void CreateBoundary() {
			boundary = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
			boundaryBytes = LBL.xt("--" + boundary, charset);
		}

		/// <summary>
		/// Scans "|"-separated options on a line: RequestLines, ResponseLines and ResponseHeaders
		/// take 1-based inclusive "start,end" ranges; ValidateRequest picks xml, json or text;
		/// CaseInsensitive and IgnoreOrder tune the tree comparison; ValidateUrl and
		/// ValidateHttpMethod add checks. NextData=n chains to another option line at 1-based line
		/// n. The static testDataIndex picks which block in the chain answers this call, so
		/// repeated calls walk the blocks in turn.
		/// </summary>
		private void SendFromTestFile(string method) {
			string content = LBL.u(testFile);
			string newline = "\r\n";
			// CRLF is preferred, then LF; a file with neither gives an empty separator, and the
			// option scan below is skipped.
			if (content.IndexOf("\r\n") <= -1) {
				if (content.IndexOf("\n") > -1) {
					newline = "\n";
				} else {
					newline = "";
				}
			}
			string requestType = "xml";
			int headersStart = -1;
			int headersEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;
			bool caseSensitive = true;
			bool ignoreOrder = false;
			string expectedUrl = null;
			string expectedMethod = null;
			string[] lines = LBL.xJ(content, newline);
			if (newline.Length > 0) {
				int lineIndex = 0;
				int dataIndex = 0;
				int nextData = -1;
				while (true) {
					if (lineIndex >= lines.Length) {
						throw new Lpa("The working line: " + lineIndex + " is greater than file lines.");
					}
					string[] options = LBL.xJ(lines[lineIndex], "|");
					for (int i = 0; i < options.Length; i++) {
						string option = options[i].Trim();
						string lower = option.ToLower();
						if (lower.StartsWith("requestlines=")) {
							option = option.Substring(13);
							if (option.IndexOf(",") > 0) {
								requestStart = LBL.BI(option.Substring(0, option.IndexOf(",")));
								requestEnd = LBL.BI(option.Substring(option.IndexOf(",") + 1));
							}
						} else if (lower.StartsWith("responselines=")) {
							option = option.Substring(14);
							if (option.IndexOf(",") > 0) {
								responseStart = LBL.BI(option.Substring(0, option.IndexOf(",")));
								responseEnd = LBL.BI(option.Substring(option.IndexOf(",") + 1));
							}
						} else if (lower.StartsWith("responseheaders=")) {
							option = option.Substring(16);
							if (option.IndexOf(",") > 0) {
								headersStart = LBL.BI(option.Substring(0, option.IndexOf(",")));
								headersEnd = LBL.BI(option.Substring(option.IndexOf(",") + 1));
							}
						} else if (lower.StartsWith("validaterequest=")) {
							requestType = option.Substring(16);
						} else if (lower.Equals("caseinsensitive")) {
							caseSensitive = false;
						} else if (lower.Equals("ignoreorder")) {
							ignoreOrder = true;
						} else if (lower.StartsWith("nextdata=")) {
							nextData = LBL.BI(option.Substring(9));
						} else if (lower.StartsWith("validateurl=")) {
							expectedUrl = option.Substring(12);
						} else if (lower.StartsWith("validatehttpmethod=")) {
							expectedMethod = option.Substring(19);
						}
					}
					// A line without NextData ends the chain and is always used. With NextData,
					// the block is used only if its position equals testDataIndex; e.g. with two
					// chained blocks the first call uses block 0 and sets the index to 1, and the
					// second call jumps to block 1.
					if (nextData == -1) {
						break;
					}
					if (dataIndex == testDataIndex) {
						testDataIndex++;
						break;
					}
					dataIndex++;
					// NextData is 1-based, so line n is index n-1; the URL and method checks are
					// cleared because each block sets its own.
					lineIndex = nextData - 1;
					nextData = -1;
					expectedUrl = null;
					expectedMethod = null;
				}
				// Reaching the end of a chain, which is any block without NextData, resets the
				// cursor so the next call starts at block 0.
				if (nextData == -1) {
					F();
				}
			}
			if (expectedUrl != null && !expectedUrl.Equals(url)) {
				throw new Lpa("The submitted url does not match the expected url.\r\nSubmitted " + url +
					".\r\nExpected " + expectedUrl);
			}
			if (expectedMethod != null && !Lja.w(expectedMethod, method)) {
				throw new Lpa("The submitted method does not match the expected method. Submitted " + method +
					". Expected " + expectedMethod + ".");
			}
			string expectedRequest = "";
			string response = "";
			bool validateRequest = false;
			if (requestEnd > -1 || requestStart > -1) {
				validateRequest = true;
				// A range is valid only when start is at least 1, end is at least start, and end
				// is no greater than the line count; e.g. RequestLines=3,5 on a 10-line file uses
				// indexes 2 to 4.
				if (requestEnd <= requestStart - 1 || requestStart - 1 <= -1 || requestEnd > lines.Length) {
					throw new Lpa("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
				for (int i = requestStart - 1; i < requestEnd; i++) {
					expectedRequest = expectedRequest + lines[i] + "\r\n";
				}
			}
			if (headersEnd > -1 || headersStart > -1) {
				if (headersEnd <= headersStart - 1 || headersStart - 1 <= -1 || headersEnd > lines.Length) {
					throw new Lpa("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
				// Each header line must be "Name: value". A line without ": " makes the substring
				// call throw, which is reported as a malformed ResponseHeaders error.
				for (int i = headersStart - 1; i < headersEnd; i++) {
					string line = lines[i];
					try {
						string name = Lja.O(line, 0, line.IndexOf(": "));
						string value = Lja.O(line, line.IndexOf(": ") + 2);
						responseHeaders.Y(name.ToLower(), value);
					} catch (Exception) {
						throw new Lpa("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
					}
				}
			}
			if (responseEnd > -1 || responseStart > -1) {
				if (responseEnd <= responseStart - 1 || responseStart - 1 <= -1 || responseEnd > lines.Length) {
					throw new Lpa("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
				for (int i = responseStart - 1; i < responseEnd; i++) {
					response = response + lines[i] + "\r\n";
				}
			}
			// Any request range requires postData to pass LBL.BH's check, whatever the method; the
			// comparison then uses postData as text, not postDataBytes.
			if (validateRequest) {
				if (LBL.BH(postData)) {
					throw new Lpa("Component failed to submit postdata when postdata was expected.");
				}
				if (requestType.ToLower().Equals("xml")) {
					HF actual = new HF();
					HF expected = new HF();
					actual.e("ResolveXPathOnSet=false");
					expected.e("ResolveXPathOnSet=false");
					actual.u(postData);
					expected.u(expectedRequest);
					actual.w("/[1]");
					expected.w("/[1]");
					CompareXml(actual, expected, caseSensitive, ignoreOrder);
				} else if (requestType.ToLower().Equals("json")) {
					HB actual = new HB();
					HB expected = new HB();
					actual.O(postData);
					expected.O(expectedRequest);
					actual.e("/");
					expected.e("/");
					CompareJson(actual, expected, caseSensitive, ignoreOrder);
				} else if (requestType.ToLower().Equals("text")) {
					if (!expectedRequest.Trim().Equals(postData.Trim())) {
						throw new Lpa("The submitted request text does not match the expected request text.");
					}
				} else {
					throw new Lpa("Unable to validate a request of type " + requestType + ". Only XML, JSON, and TEXT are currently supported.");
				}
			}
			// Response lines are joined with CRLF, each line followed by one, whatever separator
			// the file used.
			responseText = response;
			responseBytes = LBL.gC(response);
			// Replays the response to the listener in chunks of at most 1024 bytes, with direction
			// 1 and a fixed 10 as the percent; e.g. 2500 bytes arrive as 1024, 1024 and 452.
			if (listener != null) {
				int start = 0;
				int end = 0;
				while (end < responseBytes.Length) {
					start = end;
					end += end + 1024 < responseBytes.Length ? 1024 : responseBytes.Length - end;
					byte[] chunk = new byte[end - start];
					for (int k = 0; k < chunk.Length; k++) {
						chunk[k] = responseBytes[start + k];
					}
					listener.b(1, end - start, 10, chunk);
				}
			}
		}

		/// <summary>
		/// Compares the current node of each HF cursor: name and prefix (case-insensitive when
		/// caseSensitive is false), child and attribute counts, and attributes by index. Attribute
		/// values and the element value are always compared case-sensitively, and an expected value
		/// of "*" matches any value. Children are visited by 1-based "/[i]" paths and the cursors
		/// are restored to the parent after each recursion, so the caller's position is unchanged.
		/// </summary>
		private void CompareXml(HF actual, HF expected, bool caseSensitive, bool ignoreOrder) {
			if ((!caseSensitive && !expected.Y().ToLower().Equals(actual.Y().ToLower())) || (caseSensitive && !expected.Y().Equals(actual.Y()))) {
				throw new Lpa("Element names do not match. Expected " + expected.Y() + " but found " + actual.Y());
			}
			if ((!caseSensitive && !expected.S().ToLower().Equals(actual.S().ToLower())) || (caseSensitive && !expected.S().Equals(actual.S()))) {
				throw new Lpa("Prefixes do not match. For element " + expected.Y() + " expected prefix " + expected.S() + " but found " + actual.S());
			}
			if (expected.D() != actual.D()) {
				throw new Lpa("Children count does not match for element " + expected.Y() + ".");
			}
			if (expected.q() != actual.q()) {
				throw new Lpa("Attribute count does not match for element " + expected.Y() + ".");
			}
			for (int i = 0; i < expected.q(); i++) {
				if ((caseSensitive && !expected.R(i).Equals(actual.R(i))) || (!caseSensitive && !expected.R(i).ToLower().Equals(actual.R(i).ToLower()))) {
					throw new Lpa("Attributes do not match for element " + expected.Y() + ". Expected attribute named " + expected.R(i) + " but instead found " + actual.R(i) + ".");
				}
				if ((caseSensitive && !expected.S(i).Equals(actual.S(i))) || (!caseSensitive && !expected.S(i).ToLower().Equals(actual.S(i).ToLower()))) {
					throw new Lpa("Attribute prefixes do not match for element " + expected.Y() + " attribute " + expected.R(i) + ". Expected prefix " + expected.S(i) + " but instead found " + actual.S(i) + ".");
				}
				if (!expected.l(i).Equals(actual.l(i))) {
					throw new Lpa("Attribute values do not match for element " + expected.Y() + " attribute " + expected.R(i) + ". Expected value " + expected.l(i) + " but instead found " + actual.l(i) + ".");
				}
			}
			if (expected.F() != "*" && !expected.F().Equals(actual.F())) {
				throw new Lpa("Element values do not match. Expected element " + expected.Y() + " to have value " + expected.F() + ", but instead found " + actual.F() + ".");
			}
			for (int i = 0; i < expected.D(); i++) {
				string parent = expected.l();
				string actualParent = actual.l();
				expected.w(parent + "/[" + (i + 1) + "]");
				actual.w(actualParent + "/[" + (i + 1) + "]");
				// With ignoreOrder, when LrY.A rejects the pair at the same index, the actual
				// children are scanned from the first and the cursor stops on the first one LrY.A
				// accepts. If none is accepted, the cursor is left on the parent for the recursive
				// compare.
				if (ignoreOrder && !LrY.A(actual.Y(), expected.Y())) {
					actual.w(actualParent);
					for (int k = 0; k < actual.D(); k++) {
						actual.w(actualParent + "/[" + (k + 1) + "]");
						if (LrY.A(actual.Y(), expected.Y())) {
							break;
						}
						actual.w(actualParent);
					}
				}
				CompareXml(actual, expected, caseSensitive, ignoreOrder);
				expected.w(parent);
				actual.w(actualParent);
			}
		}

		/// <summary>
		/// Same walk as CompareXml over HB cursors without prefixes or attributes. Element values
		/// must match exactly, with no "*" wildcard, and case folding applies to names only.
		/// </summary>
		private void CompareJson(HB actual, HB expected, bool caseSensitive, bool ignoreOrder) {
			if ((!caseSensitive && !expected.X().ToLower().Equals(actual.X().ToLower())) || (caseSensitive && !expected.X().Equals(actual.X()))) {
				throw new Lpa("Element names do not match. Expected " + expected.X() + " but found " + actual.X());
			}
			if (expected.A() != actual.A()) {
				throw new Lpa("Children count does not match for element " + expected.X() + ".");
			}
			if (!expected.Y().Equals(actual.Y())) {
				throw new Lpa("Element values do not match. Expected element " + expected.X() + " to have value " + expected.Y() + ", but instead found " + actual.Y() + ".");
			}
			for (int i = 0; i < expected.A(); i++) {
				string parent = expected.O();
				string actualParent = actual.O();
				expected.e(parent + "/[" + (i + 1) + "]");
				actual.e(actualParent + "/[" + (i + 1) + "]");
				if (ignoreOrder && !LrY.A(actual.X(), expected.X())) {
					actual.e(actualParent);
					for (int k = 0; k < actual.A(); k++) {
						actual.e(actualParent + "/[" + (k + 1) + "]");
						if (LrY.A(actual.X(), expected.X())) {
							break;
						}
						actual.e(actualParent);
					}
				}
				CompareJson(actual, expected, caseSensitive, ignoreOrder);
				expected.e(parent);
				actual.e(actualParent);
			}
		}

		/// <summary>
		/// For each field this appends "\r\n", the Content-Disposition line with two CRLFs, the
		/// value passed through LBL.BO, "\r\n", then "--boundary". The caller supplies the opening
		/// boundary and closing "--".
		/// </summary>
		private string BuildMultipartFields(LjO fields) {
			Lme result = new Lme();
			Lje names = fields.q();
			while (names.Uo()) {
				string name = (string)names.Ux();
				string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n";
				if (LBL.BH(boundary)) {
					CreateBoundary();
				}
				result.GW("\r\n");
				result.GW(disposition);
				result.GW(LBL.BO((string)fields.l(name)));
				result.GW("\r\n");
				result.GW(LBL.xA(boundaryBytes, charset));
			}
			return result.ToString();
		}

		/// <summary>
		/// Removes the entry under the pool lock, then calls H(false) on its Hn outside the lock,
		/// swallowing any exception so release still completes. A null or absent key does nothing.
		/// </summary>
		private static void ReleasePooled(string key) {
			if (key != null && connectionPool.ContainsKey(key)) {
				Lti.op entry = null;
				lock (connectionPool) {
					entry = connectionPool.O(key);
					connectionPool.S(key);
				}
				if (entry != null && entry.chf != null) {
					try {
						entry.chf.H(false);
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Drops this instance's link to the pool; a later request still uses the same Hn, but no
		/// entry tracks it.
		/// </summary>
		private void ReleaseConnection() {
			ReleasePooled(this.poolKey);
			this.poolKey = null;
			pooled = false;
			pooledConnection = null;
		}

		/// <summary>
		/// Joins fields as "name=value" with "&amp;" between them, values passed through LBL.BO and
		/// names unchanged; e.g. a=1, b=2 gives "a=1&amp;b=2", and no fields give "".
		/// </summary>
		private static string BuildQueryString(LjO fields) {
			Lme result = new Lme();
			Lje names = fields.q();
			while (names.Uo()) {
				string name = (string)names.Ux();
				if (result.X() > 0) {
					result.GW("&");
				}
				result.GW(name);
				result.GW("=");
				result.GW(LBL.BO((string)fields.l(name)));
			}
			return result.ToString();
		}

		/// <summary>
		/// Returns a new array of the given length holding the first min(length, source.Length)
		/// bytes; any extra room is zero-filled.
		/// </summary>
		private static byte[] ResizeArray(byte[] source, int length) {
			byte[] result = new byte[length];
			int count = length < source.Length ? length : source.Length;
			for (int i = 0; i < count; i++) {
				result[i] = source[i];
			}
			return result;
		}

		/// <summary>
		/// Copies as much of source as fits from offset to the end of target, so callers resize
		/// target first to avoid losing bytes.
		/// </summary>
		private static void CopyInto(byte[] source, byte[] target, int offset) {
			int count = target.Length - offset;
			count = count < source.Length ? count : source.Length;
			for (int i = 0; i < count; i++) {
				target[offset + i] = source[i];
			}
		}

		/// <summary>
		/// Shared by all instances and threads without locking; it selects the NextData block in
		/// test-file mode.
		/// </summary>
		private static int testDataIndex = 0;

		/// <summary>
		/// All access in tn and the constructor is under lock(connectionPool); ReleasePooled checks
		/// the key before taking the lock.
		/// </summary>
		private static Ljv<string, Lti.op> connectionPool = new Ljv<string, Lti.op>();

		/// <summary>
		/// Each handler forwards the event to the owner's listener first, then records state on the
		/// owner and refreshes the pool timestamp. The listener therefore sees values before the
		/// owner's fields change and can change the accept flags before the owner acts on them.
		/// </summary>
		internal sealed class oF : Hd {
			private Lti owner;

			public oF(Lti client) {
				owner = client;
			}

			public void Lk(int code, string description) {
				if (owner.listener != null) {
					owner.listener.Lk(code, description);
				}
				owner.statusCode = code;
				owner.statusDescription = description;
				Touch();
			}

			public void h(string name, int code, string description) {
				if (owner.listener != null) {
					owner.listener.h(name, code, description);
				}
				Touch();
			}

			public void LQ(int code, string description) {
				if (owner.listener != null) {
					owner.listener.LQ(code, description);
				}
				// This event releases the owner's pool entry instead of touching it, so a closed
				// connection is not handed to later clients with the same key.
				owner.ReleaseConnection();
			}

			public void io(int direction) {
				if (owner.listener != null) {
					owner.listener.io(direction);
				}
				Touch();
			}

			public void Lb(int code, string description) {
				if (owner.listener != null) {
					owner.listener.Lb(code, description);
				}
				// The status from this event is stored only when LBL.m() returns false.
				if (!LBL.m()) {
					owner.statusCode = code;
					owner.statusDescription = description;
				}
				Touch();
			}

			public void Ld(string field, string value) {
				if (owner.listener != null) {
					owner.listener.Ld(field, value);
				}
				Touch();
			}

			public void Lv(string location, bool[] accept) {
				if (owner.listener != null) {
					owner.listener.Lv(location, accept);
				}
				// When redirects are enabled, the redirect is accepted and the headers and cookies
				// gathered so far are cleared, so only the final response's values remain.
				if (owner.u()) {
					accept[0] = true;
					owner.responseHeaders.Clear();
					owner.cookies.Clear();
				}
				Touch();
			}

			public void f(string name, string value, string expires, string domain, string path, bool secure) {
				if (owner.listener != null) {
					owner.listener.f(name, value, expires, domain, path, secure);
				}
				// Builds the cookie as value plus any expires, domain and path parts and ";
				// secure"; e.g. "abc; path=/; secure". A second cookie of the same name turns the
				// entry into an LSw list holding both strings.
				string cookie = value;
				if (!LBL.BH(expires)) {
					cookie = cookie + "; expires=" + expires;
				}
				if (!LBL.BH(domain)) {
					cookie = cookie + "; domain=" + domain;
				}
				if (!LBL.BH(path)) {
					cookie = cookie + "; path=" + path;
				}
				if (secure) {
					cookie += "; secure";
				}
				if (owner.cookies.ContainsKey(name)) {
					if (owner.cookies.l(name) is LSw) {
						((LSw)owner.cookies.l(name)).Add(cookie);
					} else {
						LSw values = new LSw();
						values.Add((string)owner.cookies.l(name));
						values.Add(cookie);
						owner.cookies.q(name);
						owner.cookies.Y(name, values);
					}
				} else {
					owner.cookies.Y(name, cookie);
				}
				Touch();
			}

			public void E(string version, int code, string description) {
				if (owner.listener != null) {
					owner.listener.E(version, code, description);
				}
				owner.httpVersion = version;
				owner.statusCode = code;
				owner.statusDescription = description;
				Touch();
			}

			public void ic(int direction) {
				if (owner.listener != null) {
					owner.listener.ic(direction);
				}
				Touch();
			}

			public void b(int direction, long length, int percent, byte[] data) {
				if (owner.listener != null) {
					owner.listener.b(direction, length, percent, data);
				}
				Touch();
			}

			public void ir(string message) {
				if (owner.listener != null) {
					owner.listener.ir(message);
				}
				Touch();
			}

			/// <summary>
			/// Ltg.Y decides acceptance from the configured sslcert and the incoming flag; if it
			/// throws, the flag is left as it was. The listener is called afterwards and can still
			/// override the decision.
			/// </summary>
			public void k(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
				try {
					accept[0] = Ltg.Y(owner.sslCert, owner.logFile, certEncoded, accept[0]);
				} catch (Exception) {
				}
				if (owner.listener != null) {
					owner.listener.k(certEncoded, certSubject, certIssuer, status, accept);
				}
				owner.serverCertEncoded = certEncoded;
				owner.serverCertIssuer = certIssuer;
				owner.serverCertSubject = certSubject;
				Touch();
			}

			private void Touch() {
				if (owner.pooledConnection != null) {
					owner.pooledConnection.p();
				}
			}
		}

		/// <summary>
		/// Pool entry pairing a shared Hn with its last-used time; A() reports idle for more than
		/// 20 minutes, and p() resets the clock, called on creation, reuse and every event.
		/// </summary>
		internal sealed class op {
			private DateTime lastUsed;

			public Hn chf;

			private long maxIdleMinutes = 20L;

			public op(Hn connection) {
				chf = connection;
				p();
			}

			public bool A() {
				TimeSpan idle = DateTime.Now - lastUsed;
				return idle.TotalMinutes > maxIdleMinutes;
			}

			public void p() {
				lastUsed = DateTime.Now;
			}
		}
	}
}
