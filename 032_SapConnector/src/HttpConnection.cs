/*
 * Configures a YG client from a ColumnInfo2 settings object and records what the client reports
 * back. ConnectionEvents receives each callback and forwards it to an optional listener. It then
 * stores status, cookies or the server certificate on the owning connection and refreshes that
 * connection's pool entry. Connections given a pool name and instance id share a client through a
 * static pool keyed "poolName:instanceId", whose entries expire after 20 idle minutes. The
 * constructor either reuses such a client and reapplies part of the settings, or builds and fully
 * configures a new one; entries leave through ProcessOrdered, CloseConnections or RemoveFromPool.
 */
using System;

namespace SapConnector {
internal class HttpConnection {
	/// <summary>
	/// Callbacks follow one pattern: the listener, if set, sees the event, then the owner's state
	/// is updated, then the pool entry's idle time restarts. ProcessBytes runs the certificate
	/// check before the listener. ProcessOrdered releases the pool entry instead of touching it.
	/// </summary>
	internal sealed class ConnectionEvents : IFieldProcessor {
		private HttpConnection owner;
		public ConnectionEvents(HttpConnection connection) {
			owner = connection;
		}

		public void ProcessIndexed(int responseCode, string mimeHeader) {
			if (owner.listener != null) {
				owner.listener.ProcessIndexed(responseCode, mimeHeader);
			}
			owner.statusCode = responseCode;
			owner.statusText = mimeHeader;
			this.TouchPoolEntry();
		}

		public void ProcessPair(string protocol, int responseCode, string responseString) {
			if (owner.listener != null) {
				owner.listener.ProcessPair(protocol, responseCode, responseString);
			}
			this.TouchPoolEntry();
		}

		public void ProcessOrdered(int responseCode, string responseString) {
			if (owner.listener != null) {
				owner.listener.ProcessOrdered(responseCode, responseString);
			}
			// Removes the shared pool entry, so a later connection with the same key gets a new
			// client.
			owner.ReleasePooledConnection();
		}

		public void ProcessCode(int numBytes) {
			if (owner.listener != null) {
				owner.listener.ProcessCode(numBytes);
			}
			this.TouchPoolEntry();
		}

		public void ProcessLabeled(int responseCode, string responseText) {
			if (owner.listener != null) {
				owner.listener.ProcessLabeled(responseCode, responseText);
			}
			// Status is copied only while IsDisabledByDefault returns false; ProcessIndexed and
			// ProcessRange overwrite it unconditionally.
			if (!CommonHelpers.IsDisabledByDefault()) {
				owner.statusCode = responseCode;
				owner.statusText = responseText;
			}
			this.TouchPoolEntry();
		}

		public void ProcessNamed(string headerName, string headerValue) {
			if (owner.listener != null) {
				owner.listener.ProcessNamed(headerName, headerValue);
			}
			this.TouchPoolEntry();
		}

		public void ProcessFlags(string transferStatus, bool[] errorsSet) {
			if (owner.listener != null) {
				owner.listener.ProcessFlags(transferStatus, errorsSet);
			}
			// errorsSet needs at least one element; while the client reports connected, the first
			// flag is set and both cookie tables are cleared.
			if (owner.IsConnected()) {
				errorsSet[0] = true;
				owner.cookieHeaders.Clear();
				owner.cookies.Clear();
			}
			this.TouchPoolEntry();
		}

		public void ProcessFull(string name, string value, string expires, string domain, string path, bool isSecure) {
			if (owner.listener != null) {
				owner.listener.ProcessFull(name, value, expires, domain, path, isSecure);
			}
			// Builds a Set-Cookie style string, leaving out empty parts: value "a1", expires "X",
			// path "/" and isSecure give "a1; expires=X; path=/; secure".
			string theCookie = value;
			if (!CommonHelpers.IsNullOrEmpty(expires)) {
				theCookie = theCookie + "; expires=" + expires;
			}
			if (!CommonHelpers.IsNullOrEmpty(domain)) {
				theCookie = theCookie + "; domain=" + domain;
			}
			if (!CommonHelpers.IsNullOrEmpty(path)) {
				theCookie = theCookie + "; path=" + path;
			}
			if (isSecure) {
				theCookie += "; secure";
			}
			// The first cookie of a name is kept as a plain string. A second one gathers the
			// earlier string and the new cookie into a ColumnIndex, and any further cookies are
			// appended to that list.
			if (owner.cookies.ContainsKey(name)) {
				if (owner.cookies.H(name) is ColumnIndex) {
					((ColumnIndex)owner.cookies.H(name)).Add(theCookie);
				} else {
					ColumnIndex alCookies = new ColumnIndex();
					alCookies.Add((string)owner.cookies.H(name));
					alCookies.Add(theCookie);
					owner.cookies.w(name);
					owner.cookies.u(name, alCookies);
				}
			} else {
				owner.cookies.u(name, theCookie);
			}
			this.TouchPoolEntry();
		}

		public void ProcessRange(string status, int responseCode, string statusText) {
			if (owner.listener != null) {
				owner.listener.ProcessRange(status, responseCode, statusText);
			}
			owner.httpVersion = status;
			owner.statusCode = responseCode;
			owner.statusText = statusText;
			this.TouchPoolEntry();
		}

		public void ProcessCount(int method) {
			if (owner.listener != null) {
				owner.listener.ProcessCount(method);
			}
			this.TouchPoolEntry();
		}

		public void ProcessBlock(int totalBytesRead, long expectedContentLength, int dataBlockLength, byte[] dataBlockData) {
			if (owner.listener != null) {
				owner.listener.ProcessBlock(totalBytesRead, expectedContentLength, dataBlockLength, dataBlockData);
			}
			this.TouchPoolEntry();
		}

		public void ProcessText(string cookieData) {
			if (owner.listener != null) {
				owner.listener.ProcessText(cookieData);
			}
			this.TouchPoolEntry();
		}

		public void ProcessBytes(byte[] certChain, string certIssuer, string certSubject, string certFingerprint, bool[] accepted) {
			try {
				// accepted[0] carries the client's verdict in and the check's verdict out. If
				// anything throws, the client's verdict stays, and the listener then receives the
				// array as the check left it.
				accepted[0] = CertificateValidator.CheckCertificate(owner.sslCert, owner.logFile, certChain, accepted[0]);
			} catch (Exception)
			{
			}
			if (owner.listener != null) {
				owner.listener.ProcessBytes(certChain, certIssuer, certSubject, certFingerprint, accepted);
			}
			owner.serverCertificate = certChain;
			owner.serverCertSubject = certSubject;
			owner.serverCertIssuer = certIssuer;
			this.TouchPoolEntry();
		}

		/// <summary>
		/// Each event counts as use of a pooled client and restarts its idle time; an unpooled
		/// connection has no entry, so nothing happens.
		/// </summary>
		private void TouchPoolEntry() {
			if (owner.poolEntry != null) {
				owner.poolEntry.Touch();
			}
		}
	}
	/// <summary>
	/// Pairs a pooled client with the time it was last used; creation counts as a use.
	/// </summary>
	internal sealed class CacheEntry {
		private long timeoutMinutes = 20L;
		private System.DateTime lastUsed;
		public YG NativeConnection;
		public CacheEntry(YG connection) {
			NativeConnection = connection;
			Touch();
		}
		/// <summary>
		/// Expired only after more than 20 minutes since the last Touch, by local clock time;
		/// exactly 20 minutes is still valid.
		/// </summary>
		public bool IsExpired() {
			TimeSpan elapsed = System.DateTime.Now - lastUsed;
			if (elapsed.TotalMinutes > timeoutMinutes) {
				return true;
			}
			// still valid
			return false;
		}
		public void Touch() {
			lastUsed = System.DateTime.Now;
		}
	}
	private string url;
	public HttpConnection() : this(null){
	}
	public HttpConnection(ColumnInfo2 settings) : this(settings, null, null) {
	}

	private YG client = null;
	private HttpConnection.ConnectionEvents events = null;
	private IFieldProcessor listener = null;
	private string poolKey = null;
	/// <summary>
	/// Null for unpooled connections and after ReleasePooledConnection.
	/// </summary>
	private HttpConnection.CacheEntry poolEntry = null;
	private string charset = "utf-8";

	private string contentType = null;

	private byte[] postBytes = null;

	private string requestSource = "URL";

	private string otherHeaders = null;

	private byte[] requestBody = null;

	private byte[] responseBody = new byte[0];

	private byte[] responseBuffer = new byte[0];

	private string method = null;

	private byte[] rawRequest = null;

	private NameIndex requestHeaders = new NameIndex();

	private NameIndex responseHeaders = new NameIndex();

	private string statusLine = "";

	private string logFile = null;

	private int verbosity = 1;

	private bool hideRequestInLog = false;

	private string connectionId = null;

	private string otherSetting = null;

	/// <summary>
	/// Passed with logFile to CertificateValidator.CheckCertificate for each server certificate;
	/// both are set in ApplyLogging.
	/// </summary>
	private string sslCert = null;

	private bool keepAlive = false;

	private string statusText = "";

	private string httpVersion = "1.1";

	private int statusCode = 0;

	private NameIndex cookies = new NameIndex();

	private NameIndex cookieHeaders = new NameIndex();

	private byte[] serverCertificate = null;

	private string serverCertSubject = "";

	private string serverCertIssuer = "";
	//constructors

	public HttpConnection(ColumnInfo2 settings, string poolName, string instanceId) {
		events = new HttpConnection.ConnectionEvents(this);
		string key = null;
		// A pool key exists only when poolName is non-empty and instanceId is non-null. Pool "sap"
		// with id "7" gives "sap:7", while an empty pool name gives a private, unpooled client.
		bool check = CommonHelpers.IsNullOrEmpty(poolName) || instanceId == null;
		if (!check) {
			string format = "{0}:{1}";
			string[] parts = new string[]{ poolName, instanceId };
			key = CommonHelpers.FormatWithArgs(format, parts);
		}
		check = !CommonHelpers.IsNullOrEmpty(key);
		if (!check) {
			// Unpooled: a fresh client, fully configured and never shared.
			keepAlive = false;
			poolKey = null;
			client = new YG(events);
			check = settings != null;
			if (check) {
				Configure(settings);
			}
		} else {
			keepAlive = true;
			poolKey = key;
			// Lookup, creation and insertion happen under one lock on the pool, so two
			// constructors with the same key cannot both create a client.
			lock (connectionPool) {
				check = !connectionPool.ContainsKey(key);
				if (!check) {
					// Reuse: the existing client is passed this instance's events through d, and
					// only URL, headers and logging settings are reapplied. Authentication, proxy,
					// firewall and other options from the first configuration stay in effect.
					this.poolEntry = connectionPool.a(key);
					this.poolEntry.Touch();
					client = this.poolEntry.NativeConnection;
					client.d(events);
					check = settings != null;
					if (check) {
						this.Reconfigure(settings);
					}
				} else {
					// New pooled client: KeepAlive=True is sent before configuration. The entry is
					// added only after Configure returns, so a settings error such as a bad URL
					// leaves nothing in the pool.
					client = new YG(events);
					client.kQ("KeepAlive=True");
					this.poolEntry = new CacheEntry(client);
					check = settings != null;
					if (check) {
						Configure(settings);
					}
					connectionPool.w(key, this.poolEntry);
				}
			}
		}
	}

	//methods
	public bool IsConnected() {
		bool connected = client.j() == 1;
		return connected;
	}
	/// <summary>
	/// Removes every entry of the named pool and also every expired entry of any pool. The prefix
	/// includes the colon, so "sap" matches "sap:1" but not "sapx:1". Keys are collected under the
	/// lock and removed afterwards, so the map is not changed while it is enumerated.
	/// </summary>
	public static void CloseConnections(string poolName) {
		ItemList<string> staleKeys = new ItemList<string>();
		KeyEnumerator keys;
		string prefix, key;
		CacheEntry entry;
		bool keep;
		lock (connectionPool) {
			keys = connectionPool.H();
			prefix = poolName + ":";
			while (keys.Cr()) {
				key = (string)keys.CS();
				entry = connectionPool.a(key);
				keep = !key.StartsWith(prefix) && !entry.IsExpired();
				if (!keep) {
					staleKeys.Add(key);
				}
			}
		}
		foreach (string staleKey in staleKeys) {
			RemoveFromPool(staleKey);
		}
	}
	//internal methods
	private void ApplyUrl(ColumnInfo2 settings) {
		url = settings.Vi("url");
		bool valid = url == null || url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://");
		if (!valid) {
			throw ExceptionMessages.CreateException("HttpException", "The url must begin with http:// or https://", new object[0]);
		}
	}
	private void ApplyAuthentication(ColumnInfo2 settings) {
		string user = settings.Vi("user");
		string password = settings.Vi("password");
		string authScheme = settings.Vi("");
		string kerberosSpn = settings.Vi("kerberosspn");
		string kerberosRealm = settings.Vi("kerberosrealm");
		string kerberosKdc = settings.Vi("kerberoskdc");
		string kerberosToken = settings.Vi("kerberostoken");
		// Scheme names map to codes basic 0, digest 1, none 3, ntlm 4 and negotiate 5; an unknown
		// name makes no R call.
		bool skip = CommonHelpers.IsNullOrEmpty(authScheme);
		if (!skip) {
			skip = !StringSlicer.j(authScheme, "basic");
			if (!skip) {
				client.R(0);
			} else {
				skip = !StringSlicer.j(authScheme, "digest");
				if (!skip) {
					client.R(1);
				} else {
					skip = !StringSlicer.j(authScheme, "none");
					if (!skip) {
						client.R(3);
					} else {
						skip = !StringSlicer.j(authScheme, "ntlm");
						if (!skip) {
							client.R(4);
						} else {
							skip = !StringSlicer.j(authScheme, "negotiate");
							if (!skip) {
								client.R(5);
							}
						}
					}
				}
			}
		}
		skip = CommonHelpers.IsNullOrEmpty(kerberosSpn);
		if (!skip) {
			// Kerberos values are wrapped in double quotes inside the option string. Each option,
			// like user and password, is applied only when non-empty.
			client.kQ("KerberosSPN=\"" + kerberosSpn + "\"");
		}
		skip = CommonHelpers.IsNullOrEmpty(kerberosToken);
		if (!skip) {
			client.kQ("KerberosToken=\"" + kerberosToken + "\"");
		}
		skip = CommonHelpers.IsNullOrEmpty(user);
		if (!skip) {
			client.kB(user);
		}
		skip = CommonHelpers.IsNullOrEmpty(password);
		if (!skip) {
			client.kd(password);
		}
	}
	private void ApplyInternalConfig(ColumnInfo2 settings) {
		// Each "internalconfig" value goes to kQ in index order, before the specific options
		// below, so those are sent after them.
		bool skip = settings.Vb("internalconfig") <= 0;
		if (!skip) {
			int count = settings.Vb("internalconfig");
			for (int index = 0; index < count; index++) {
				client.kQ(settings.mL("internalconfig", index));
			}
		}
		string recordToFile = settings.Vi("recordtofile");
		skip = CommonHelpers.IsNullOrEmpty(recordToFile);
		if (!skip) {
			client.kQ("RecordToFile=\"" + recordToFile + "\"");
		}
		skip = !CommonHelpers.ParseBoolOrDefault(settings.Vi("UseManagedSecurityAPI"), false);
		if (!skip) {
			client.kQ("UseManagedSecurityAPI=true");
		}
		// Turning on UsePlatformHTTP also sends KeepAlive=True, even for an unpooled connection.
		skip = !CommonHelpers.ParseBoolOrDefault(settings.Vi("UsePlatformHTTP"), false);
		if (!skip) {
			client.kQ("UsePlatformHTTPClient=true");
			client.kQ("KeepAlive=True");
		}
		skip = CommonHelpers.IsNullOrEmpty(settings.Vi("SSLEnabledProtocols"));
		if (!skip) {
			client.kQ("SSLEnabledProtocols=" + settings.Vi("SSLEnabledProtocols"));
		}
	}
	private void ApplyHeaders(ColumnInfo2 settings) {
		// Names and values pair by index and their counts must match, or ConnectorException is
		// thrown; with no names, any values are ignored.
		bool skip = settings.Vb("header:name") <= 0;
		if (!skip) {
			int nameCount = settings.Vb("header:name");
			int valueCount = settings.Vb("header:value");
			skip = nameCount == valueCount;
			if (!skip) {
				throw new ConnectorException("Mismatch between header:name and header:value parameters");
			}
			string name, value;
			for (int index = 0; index < nameCount; index++) {
				name = settings.mL("header:name", index);
				value = settings.mL("header:value", index);
				requestHeaders.u(name, value);
			}
		}
	}
	private void ApplyProxy(ColumnInfo2 settings) {
		string proxyServer = null;
		string proxyAuto = "false";
		int proxyPort = -1;
		string proxyUser = null;
		string proxyPassword = null;
		string authScheme = null;
		string authToken = null;
		string sslType = "auto";
		proxyServer = settings.Vi("proxy_server");
		proxyAuto = settings.Vi("proxy_auto");
		// A missing proxy_auto counts as "false"; other values are lowercased, so "TRUE" also
		// selects the proxy_auto branch.
		bool skip = !CommonHelpers.IsNullOrEmpty(proxyAuto);
		if (!skip) {
			proxyAuto = "false";
		} else {
			proxyAuto = proxyAuto.ToLower();
		}
		// An explicit proxy server is read only when it is set and proxy_auto is not "true". An
		// unparsable proxy_port becomes 0, and a present proxy_ssltype replaces the "auto"
		// default.
		skip = CommonHelpers.IsNullOrEmpty(proxyServer) || proxyAuto.Equals("true");
		if (!skip) {
			proxyPort = CommonHelpers.ParseIntOrDefault(settings.Vi("proxy_port"), 0);
			proxyUser = settings.Vi("proxy_user");
			proxyPassword = settings.Vi("proxy_password");
			authToken = settings.Vi("proxy_authtoken");
			authScheme = settings.Vi("");
			string sslTypeSetting = settings.Vi("proxy_ssltype");
			skip = sslTypeSetting != null;
			if (skip) {
				sslType = sslTypeSetting;
			}
		}
		skip = CommonHelpers.IsNullOrEmpty(proxyServer) || proxyAuto.Equals("true");
		if (!skip) {
			client.q(proxyServer, proxyPort);
			// Proxy scheme codes are basic 0, digest 1, proprietary 2, none 3, ntlm 4 and
			// negotiate 5; unknown names make no kA call.
			skip = CommonHelpers.IsNullOrEmpty(authScheme);
			if (!skip) {
				skip = !StringSlicer.j(authScheme, "basic");
				if (!skip) {
					client.kA(0);
				} else {
					skip = !StringSlicer.j(authScheme, "digest");
					if (!skip) {
						client.kA(1);
					} else {
						skip = !StringSlicer.j(authScheme, "proprietary");
						if (!skip) {
							client.kA(2);
						} else {
							skip = !StringSlicer.j(authScheme, "none");
							if (!skip) {
								client.kA(3);
							} else {
								skip = !StringSlicer.j(authScheme, "ntlm");
								if (!skip) {
									client.kA(4);
								} else {
									skip = !StringSlicer.j(authScheme, "negotiate");
									if (!skip) {
										client.kA(5);
									}
								}
							}
						}
					}
				}
			}
			skip = CommonHelpers.IsNullOrEmpty(proxyUser);
			if (!skip) {
				client.kO(proxyUser);
			}
			skip = CommonHelpers.IsNullOrEmpty(proxyPassword);
			if (!skip) {
				client.kv(proxyPassword);
			}
			skip = CommonHelpers.IsNullOrEmpty(authToken);
			if (!skip) {
				client.kQ("ProxyAuthorization=" + authToken);
			}
			// SSL type codes are auto 0, always 1, never 2 and tunnel 3.
			skip = !StringSlicer.j(sslType, "auto");
			if (!skip) {
				client.kw(0);
			} else {
				skip = !StringSlicer.j(sslType, "always");
				if (!skip) {
					client.kw(1);
				} else {
					skip = !StringSlicer.j(sslType, "never");
					if (!skip) {
						client.kw(2);
					} else {
						skip = !StringSlicer.j(sslType, "tunnel");
						if (!skip) {
							client.kw(3);
						}
					}
				}
			}
		}
		// With proxy_auto "true" no server is set; RaiseProxyReadErrors=false is sent and kR is
		// called with true.
		skip = !proxyAuto.Equals("true");
		if (!skip) {
			client.kQ("RaiseProxyReadErrors=false");
			client.kR(true);
		}
	}
	private void ApplyFirewall(ColumnInfo2 settings) {
		string firewallServer = settings.Vi("firewall_server");
		// Nothing is applied without firewall_server. The password goes only with a non-empty
		// user, an unparsable port becomes 0, and the types map to none 0, tunnel 1, socks4 2 and
		// socks5 3.
		bool skip = CommonHelpers.IsNullOrEmpty(firewallServer);
		if (!skip) {
			int firewallPort = CommonHelpers.ParseIntOrDefault(settings.Vi("firewall_port"), 0);
			string firewallUser = settings.Vi("firewall_user");
			string firewallPassword = settings.Vi("firewall_password");
			string firewallType = CommonHelpers.GetStringOrDefault(settings.Vi("firewall_type"), "");
			client.o();
			client.Y(firewallServer);
			client.H(firewallPort);
			skip = CommonHelpers.IsNullOrEmpty(firewallUser);
			if (!skip) {
				client.f(firewallUser);
				client.B(firewallPassword);
			}
			skip = !StringSlicer.j(firewallType, "none");
			if (!skip) {
				client.t(0);
			} else {
				skip = !StringSlicer.j(firewallType, "tunnel");
				if (!skip) {
					client.t(1);
				} else {
					skip = !StringSlicer.j(firewallType, "socks4");
					if (!skip) {
						client.t(2);
					} else {
						skip = !StringSlicer.j(firewallType, "socks5");
						if (!skip) {
							client.t(3);
						}
					}
				}
			}
		}
	}
	private void ApplyLogging(ColumnInfo2 settings) {
		string charsetSetting = settings.Vi("charset");
		bool skip = CommonHelpers.IsNullOrEmpty(charsetSetting);
		if (!skip) {
			charset = charsetSetting;
		}
		// logfile, hiderequestfromlogfile and connectionid are read only when verbosity is set. On
		// a new connection, a log file without verbosity stays unused, including for certificate
		// decision logging; an unparsable verbosity becomes 1.
		skip = CommonHelpers.IsNullOrEmpty(settings.Vi("verbosity"));
		if (!skip) {
			logFile = settings.Vi("logfile");
			verbosity = CommonHelpers.ParseIntOrDefault(settings.Vi("verbosity"), 1);
			hideRequestInLog = CommonHelpers.ParseBoolOrDefault(settings.Vi("hiderequestfromlogfile"), false);
			connectionId = settings.Vi("connectionid");
		}
		this.otherSetting = settings.Vi("");
		// sslcert is read on every call, including reuse of a pooled client, so each instance
		// checks server certificates against its own settings.
		sslCert = settings.Vi("sslcert");
		skip = CommonHelpers.IsNullOrEmpty(settings.Vi("localhost"));
		if (!skip) {
			client.l(settings.Vi("localhost"));
		}
	}
	private void ApplyDefaults() {
		// Defaults go first so later steps can override them; the 60 given to kC here is replaced
		// in Configure by the timeout setting, which also defaults to 60.
		client.kQ("SynchronizeEvents=false");
		client.kQ("OutBufferSize=0x10100");
		client.kQ("InBufferSize=0x10100");
		client.kQ("SSLIncludeCertChain=True");
		client.kQ("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
		client.kQ("HTTPVersion=" + "1.1");
		client.k(true);
		client.M(1);
		client.kC(60);
	}
	private void Configure(ColumnInfo2 settings) {
		this.ApplyDefaults();
		ApplyUrl(settings);
		this.ApplyAuthentication(settings);
		// Each "cookie:NAME" setting is passed with its value; 7 is the length of "cookie:".
		string[] cookieNames = settings.VX("cookie:*");
		bool skip = cookieNames == null;
		if (!skip) {
			for (int index = 0; index < cookieNames.Length; index++) {
				string name = cookieNames[index];
				client.Y(StringSlicer.x(name, 7), settings.Vi(name));
			}
		}
		ApplyHeaders(settings);
		client.kC(CommonHelpers.ParseIntOrDefault(settings.Vi("timeout"), 60));
		ApplyProxy(settings);
		ApplyFirewall(settings);
		ApplyInternalConfig(settings);
		this.ApplyLogging(settings);
	}
	/// <summary>
	/// Used only when a pooled client is reused. It skips defaults, authentication, cookies,
	/// timeout, proxy, firewall and internal options.
	/// </summary>
	private void Reconfigure(ColumnInfo2 settings) {
		ApplyUrl(settings);
		ApplyHeaders(settings);
		this.ApplyLogging(settings);
	}

	private static int connectionCount = 0;

	private static TableMap<string, CacheEntry> connectionPool = new TableMap<string, CacheEntry>();
	private static void RemoveFromPool(string key) {
		// A null or unknown key does nothing. The entry is taken out under the lock, then v(false)
		// is called on its client outside the lock with errors ignored, so a failing client cannot
		// stop the removal.
		if (key != null && connectionPool.ContainsKey(key)) {
			CacheEntry entry = null;
			lock (connectionPool) {
				entry = connectionPool.a(key);
				connectionPool.H(key);
			}
			if (entry != null && entry.NativeConnection != null) {
				try {
					entry.NativeConnection.v(false);
				} catch (Exception) {
				}
			}
		}
	}
	private void ReleasePooledConnection() {
		// Afterwards this instance never touches or removes a pool entry again, since poolKey and
		// poolEntry are null.
		RemoveFromPool(poolKey);
		poolKey = null;
		keepAlive = false;
		this.poolEntry = null;
	}
}
}
