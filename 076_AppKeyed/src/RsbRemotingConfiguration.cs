/*
 * Runs a remoting daemon around an IRemoteServerHost that a protocol factory builds for the
 * TYPE_MYSQL or TYPE_TDS protocol. The expected order is SetServiceName and SetProtocolType, then
 * Connect to create the host, then the option setters, OpenLog and Start. Each setter that talks
 * to the host does nothing until Connect has succeeded. A timer thread and TouchCacheEntry share a
 * table of last-use times, and the timer disables host connections left idle longer than the cache
 * expiry. SqlDialect supplies static keyword, operator and connection-property metadata.
 */
using EvdeFen.ODBC.Remoting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;

namespace App.Keyed {
	/// <summary>
	/// Returns the service name as it stands at the time of the call, which follows
	/// RemotingConfig.PROTOCOL_TYPE.
	/// </summary>
	class RemotingServiceInfo {
		static public String GetServiceName() {
			return RemotingConfig.REMOTING_SERVICE_NAME;
		}
	}

	/// <summary>
	/// Subclasses choose the factory, the remoting name and the start-up step. The base class keeps
	/// the host, the logging settings and the idle-connection expiry.
	/// </summary>
	abstract class RemotingDaemonBase {

		/// <summary>
		/// Both start empty. An empty ProtocolType matches neither protocol, so Connect throws
		/// unless SetProtocolType runs first.
		/// </summary>
		protected String ServiceName = "";
		protected String ProtocolType = "";
		protected Boolean IsStarted = false;
		private IRemoteServerHost server = null;
		private ServerEventForwarder eventForwarder;

        /// <summary>
        /// Expiry in minutes, compared with each entry's age in ExpireEntries; it only has an
        /// effect once SetCacheExpiry has started the timer.
        /// </summary>
        private int cacheExpiry = -1;

        private int verbosity = 1;
		private String logFile = null;
		private int maxLogFileSize = 0;
		private Log logger = null;
		private System.Threading.Timer timer;
		/// <summary>
		/// Maps a connection id to the time it was last touched. TouchCacheEntry writes it and the
		/// timer thread reads it, and both lock on this object.
		/// </summary>
		private KeyedStore<string, DateTime> cacheEntries = new KeyedStore<string, DateTime>();

		/// <summary>
		/// Setting names that SetSetting keeps in this object instead of sending them to the host.
		/// </summary>
		public static String VerbosityKey = "Verbosity";
		public static String LogFileKey = "LogFile";
		public static String LogFormatKey = "LogFormat";
		private static String LOGFILE2 = "{0}_{1}_{2}_{3}{4}";
		private static String LOGFILE3 = "{0}_Week_{1}{2}";
		private static String LOGFILE4 = "{0}_{1}{2}";

		public abstract String GetDisplayName();
		protected abstract ProtocolFactory CreateProtocolFactory();
		protected abstract void OnStart();
		protected abstract String GetRemotingName();



		protected RemotingDaemonBase() {
			// A single forwarder lives as long as this object and is handed to every host that
			// Connect creates.
			eventForwarder = new ServerEventForwarder(this);
		}

		public void SetServiceName(String prefix) {
			ServiceName = prefix;
		}
		public void SetProtocolType(String protocolType) {
			ProtocolType = protocolType;

		}

		/// <summary>
		/// OnStart runs first; then the logger from OpenLog, which may be null, is passed to the
		/// host. For that reason OpenLog and Connect must both have run before Start.
		/// </summary>
		public void Start() {
			OnStart();
			server.SetLogger(logger);
			if (server != null)
				server.StartServer();
		}

		public void Stop() {
			try {
				if (server != null)
					server.Shutdown(true);
			}
			finally {
				// Cleared even if Shutdown throws, so the object never keeps a host that failed to
				// shut down.
				server = null;
			}
			try {
				if (timer != null)
					timer.Dispose();
			}
			finally {
				timer = null;
			}
		}

		/// <summary>
		/// Runs one client session that is separate from the host. Each token of the connection
		/// string becomes a client property, and then the client opens and executes.
		/// </summary>
		public void RunCommands(String connectionString) {
			ConnectionStringReader task = new ConnectionStringReader(connectionString);
			ConnectionInfo odbcClient = new RemotingClient(GetRemotingName());
			// ReadNext returning null ends the token list.
			while (true) {
				ConnectionStringToken cache = task.ReadNext();
				if (cache != null)
					odbcClient.SetProperty(cache.Name, cache.Value);
				else
					break;
			}

			try {
				odbcClient.Open();
				odbcClient.Execute();
			}
			catch (ConnectorException dbe) {
				// An exception whose code StringSplitter.Matches pairs with "600" is swallowed;
				// any other connector error is rethrown.
				if (!StringSplitter.Matches("600", dbe.GetCode()))
					throw dbe;
			}

			finally {
				// Close is always attempted and its errors are ignored, so they never replace an
				// exception from Open or Execute.
				try {
					odbcClient.Close();
				}
				catch (Exception e) {
				}
			}
		}

		/// <summary>
		/// Like the setters below, this forwards to the host only after Connect. Before that, the
		/// value is dropped, not stored.
		/// </summary>
		public void SetConnectionOption(String depVar, String value) {
			if (server != null)
				server.AddAccount(depVar, value);
		}

		public void ApplyProperty(String prefix, String key) {
			if (server != null)
				server.CreateDatabase(prefix, key, ServiceName);
		}

		public void SendCommand(String prefix, String key) {
			if (server != null)
				server.GrantPrivilege(prefix, key, -1);
		}

		public void SendEvent(int dbc,
				String skey,
				String hstmt,
				String hdbc) {
			if (server != null)
				server.SetSslCertificate(new CertificateItem(dbc, skey, hstmt, hdbc));
			
		}

		public void SetLevel(int dbc) {
			if (server != null)
				server.SetPort(dbc);
		}

		public void SetTimeoutSeconds(int st) {
			// Seconds become milliseconds, so 30 gives a keep-alive time of 30000 ms with a fixed
			// 1000 ms interval. Inputs above 2147483 overflow the int product.
			int ms = st * 1000;
			int rsbTimeGap = 1000;
			if (server != null) {
				server.SetKeepAliveTime(ms);
				server.SetKeepAliveInterval(rsbTimeGap);
				server.SetKeepAlive(true);
			}
		}

		public void SetRetryCount(int count) {
			if (server != null)
				server.SetMaxConnections(count);
		}

		/// <summary>
		/// Verbosity, LogFile and LogFormat, matched by TextComparer.AreEqual, are kept here and
		/// used by the next OpenLog. The casts throw if val is not the int or string each one
		/// expects.
		/// </summary>
		public void SetSetting(String propName, Object val) {
			if (TextComparer.AreEqual(propName, VerbosityKey)) {
				verbosity = (int) val;
				return;
			}

			if (TextComparer.AreEqual(propName, LogFileKey)) {
				logFile = (String) val;
				return;
			}

			if (TextComparer.AreEqual(propName, LogFormatKey)) {
				// The LogFormat value is stored as the maximum log file size.
				maxLogFileSize = (int) val;
				return;
			}

			// Any other name goes to the host as text, so val must be non-null. The setting is
			// dropped when no host exists.
			if (server != null)
				server.SetOption(propName, val.ToString());
		}

		/// <summary>
		/// An existing timer is disposed and the tracked entries are cleared before any new timer
		/// is made. A timeout of zero or less leaves expiry off.
		/// </summary>
		public void SetCacheExpiry(int timeout) {
			cacheExpiry = timeout;
			if (timer != null) {
				timer.Dispose();
				timer = null;
				cacheEntries.Clear();
			}
			if (timeout > 0) {
				// The first tick is immediate, then one every 5000 ms. Ticks run on a thread-pool
				// thread, which is why the table is locked.
				timer = new System.Threading.Timer(ExpireEntries, null, 0, 5000);
			}
		}

		/// <summary>
		/// Builds the logger from the verbosity, file and size held at this moment, so later
		/// SetSetting calls need another OpenLog. A null or empty file turns logging off.
		/// </summary>
		public void OpenLog() {
			if (!StringSplitter.IsNullOrEmpty(logFile)) {
				logger = new FileLogger(logFile, verbosity, maxLogFileSize);
			}
			else
				logger = null;
		}


		/// <summary>
		/// Each report goes to the logger when one exists, and always to the console and the event
		/// log.
		/// </summary>
		public void ReportError(String message) {
			if (logger != null) {
				logger.WriteEntry(2, "", message);
			}
			System.Console.Out.WriteLine(message);
			EventLogWriter.WriteError(message);
		}
		/// <summary>
		/// The template is formatted only when attributes are given. Entries are written at logger
		/// level 2 whatever level is passed.
		/// </summary>
		public void ReportError(String prefix, int level, String template, String[] attributes) {
			String message = template;
			if (attributes != null && attributes.Length > 0)
				message = StringSplitter.Format(template, attributes);

			if (logger != null)
				logger.WriteEntry(2, prefix, message);
			System.Console.Out.WriteLine(message);
			EventLogWriter.WriteError(message);
		}
		public void ReportInfo(String message) {
			if (logger != null) {
				logger.WriteEntry(0, "", message);
			}
			System.Console.Out.WriteLine(message);
			EventLogWriter.WriteInfo(message);
		}
		/// <summary>
		/// Works like the error overload, but writes at logger level 0 and sends the message to the
		/// event log as information.
		/// </summary>
		public void ReportInfo(String prefix, int level, String template, String[] attributes) {
			String message = template;
			if (attributes != null && attributes.Length > 0)
				message = StringSplitter.Format(template, attributes);

			if (logger != null)
				logger.WriteEntry(0, prefix, message);
			System.Console.Out.WriteLine(message);
			EventLogWriter.WriteInfo(message);
		}

		/// <summary>
		/// Null gives an empty string. Otherwise the result is a leading space and then
		/// comma-separated hex bytes: {10, 255} gives " 0x0A, 0xFF", and an empty array gives a
		/// single space.
		/// </summary>
		public static String ToHexString(byte[] buf) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (buf == null)
				sb.Append("");
			else {
				StringBuilder scb = new StringBuilder();
				for (int i = 0; i < buf.Length; i++) {
					byte one = buf[i];
					if (i > 0)
						scb.Append(", ");
					scb.Append(string.Format("0x{0:X2}", one));
				}
				sb.Append(" ").Append(scb.ToString());
			}
			return sb.ToString();
		}



		private void ExpireEntries(Object state) {
			String[] hKeys = null;
			// The keys are copied under the lock so the loop below need not hold it while calling
			// the host.
			lock (cacheEntries) {
				hKeys = new string[cacheEntries.GetCount()];
				KeyCursor en = cacheEntries.GetKeys();
				int dmi = 0;
				while (en.MoveNext())
					hKeys[dmi++] = (String)en.GetCurrent();
			}
			for (int index = 0; index < hKeys.Length; index++) {
				// Errors are swallowed for each key, so one failure neither stops the rest nor
				// escapes the timer callback.
				try {
					String hstmt = hKeys[index];
					bool doit = false;
					lock (cacheEntries) {
						// Checked again because TouchCacheEntry may have removed or reset the
						// entry since the snapshot was taken.
						if (cacheEntries.ContainsKey(hstmt)) {
							DateTime elapsed = cacheEntries.Get(hstmt);
							TimeSpan enone = DateTime.Now - elapsed;
							// The test is strictly greater. With cacheExpiry 10, an entry touched
							// 12 minutes ago expires, but one touched exactly 10 minutes ago does
							// not.
							if (enone.TotalMinutes > cacheExpiry)
								doit = true;
						}
					}
					if (doit) {
						try {
							// Called outside the lock so a slow host call does not block
							// TouchCacheEntry.
							ExpireEntry(hstmt);
						}
						finally {
							try {
								lock (cacheEntries) {
									// The entry is removed even when disabling failed, so it is
									// not tried again on the next tick.
									if (cacheEntries.ContainsKey(hstmt))
										cacheEntries.Remove(hstmt);
								}
							}
							catch (Exception e) {
							}
						}
					}
				}
				catch (Exception e) {
				}
			}
		}
		/// <summary>
		/// When action is true, the id stops being tracked. When it is false, the current time is
		/// recorded if the host reports the id active; otherwise the id is dropped, which always
		/// happens when no host exists.
		/// </summary>
		public void TouchCacheEntry(String hstmt, bool action) {
			lock (cacheEntries) {
				if (action) {
					if (cacheEntries.ContainsKey(hstmt))
						cacheEntries.Remove(hstmt);
				}
				else {
					if (!IsActive(hstmt)) {
						if (cacheEntries.ContainsKey(hstmt))
							cacheEntries.Remove(hstmt);
					}
					else
						cacheEntries.Add(hstmt, DateTime.Now);

				}
			}
		}

		/// <summary>
		/// Replaces any existing host, ignoring errors from shutting the old one down, then builds
		/// a new one for the current service name and protocol.
		/// </summary>
		public void Connect() {
			if (server != null) {
				try {
					server.Shutdown(true);
				}
				catch (Exception e) {
				}
			}
			server = CreateProtocolFactory().CreateConnection(ServiceName, ProtocolType, eventForwarder);
			// A factory that returns null instead of throwing leads to the same
			// unsupported-protocol error here.
			if (server == null) {
				throw RemotingMessages.CreateException("", RemotingMessages.FormatMessage("The {0} protocol is not supported in this version of {1}.", new object[] { ProtocolType, ServiceName }), new object[0]);
			}

			// The same forwarder goes both to the factory and to Attach.
			server.Attach(eventForwarder);

		}

		private bool IsActive(String hstmt) {
			if (server != null)
				return server.IsConnectionActive(hstmt);
			return false;
		}

		private void ExpireEntry(String hstmt) {
			if (server != null)
				server.DisableConnectionById(hstmt);
		}
	}

	sealed class RemotingDaemon : RemotingDaemonBase {
		protected override void OnStart() {
			// Runs before the host is started in Start.
			LicenseGuard.CheckLicense();
			IsStarted = true;
		}

		protected override string GetRemotingName() {
			// For example, protocol TDS gives "TDS Remoting ODBC".
			return ProtocolType + " Remoting ODBC";
		}

		public override String GetDisplayName() {
			return "EvdeFen ODBC remoting daemon";
		}

		protected override ProtocolFactory CreateProtocolFactory() {
			return new DefaultProtocolFactory();
		}
	}

	/// <summary>
	/// Turns a service name and protocol into a host wired to the given handler.
	/// </summary>
	abstract class ProtocolFactory {
		public abstract IRemoteServerHost CreateConnection(String name, String proto, IRemoteHandler handler);
	}


	sealed class DefaultProtocolFactory : ProtocolFactory {

		public override IRemoteServerHost CreateConnection(String name, String protocol, IRemoteHandler handler) {
			IRemoteServerHost service = null;
			// Protocol names are compared case-insensitively, so "tds" is accepted. A null
			// protocol throws on the Equals call.
			if (protocol.Equals(RemotingConfig.TYPE_MYSQL, StringComparison.InvariantCultureIgnoreCase)) {
				service = new DaemonServer(handler);
				// Only the TYPE_MYSQL host gets a connection factory registered under the service
				// name.
				service.RegisterHandler(name, new RemotingConnectionFactory());
			}
			else if (protocol.Equals(RemotingConfig.TYPE_TDS, StringComparison.InvariantCultureIgnoreCase)) {
				service = new TdsServerInstance(handler);
			}
			else {
				// An unknown protocol throws here, and the message names the driver rather than
				// the service.
				throw RemotingMessages.CreateException("",
						RemotingMessages.FormatMessage("The {0} protocol is not supported in this version of {1}.", new object[] { protocol,
								RemotingConfig.SQL_DRIVER_NAME }), new object[0]);
			}

			return service;
		}
	}

	sealed class SqlDialect {
		private static String[] operators;
		private static volatile Dictionary<string, bool> keywords;
		/// <summary>
		/// Builds the table once, on first use. The key is lowercased, so "OrderBy" matches
		/// "orderby", and a null key throws.
		/// </summary>
		public static bool IsSupportedKeyword(String key) {
			if (keywords == null) {
				Dictionary<string, bool> set = new Dictionary<string, bool>();
				set.Add("transactions", true);
				set.Add("orderby", true);
				set.Add("limit", true);
				set.Add("offset", true);
				set.Add("select", true);
				set.Add("insert", true);
				set.Add("update", true);
				set.Add("delete", true);
				keywords = set;
			}
			bool ret = keywords.ContainsKey(key.ToLower());
			return ret;
		}

		/// <summary>
		/// Built once and cached. Each call returns the same array object, so a caller that changes
		/// an element changes it for later calls too.
		/// </summary>
		public static String[] GetOperators() {
			if (operators == null) {
				List<String> li = new List<string>();
				li.Add("=");
				li.Add(">");
				li.Add("<");
				li.Add(">=");
				li.Add("<=");
                li.Add("<>");
                li.Add("!=");
                li.Add("LIKE");
				li.Add("AND");

				operators = li.ToArray();
			}
			return (string[])operators;
		}
		/// <summary>
		/// Each property is written as seven strings in this order: display name, description,
		/// type, comma-separated allowed values, default, category and a true/false flag. The flag
		/// is true only for Host URL, Password and Username. Most defaults match those in
		/// RemotingConfig.GetConnectionString, so a changed default usually belongs in both places.
		/// </summary>
		public static PropertyMetadata GetConnectionPropertyMetadata() {
			List<String> li = new List<String>();

			li.Add("Auto Cache");
			li.Add("The AutoCache property controls the automatic caching of data.");
			li.Add("bool");
			li.Add("");
			li.Add("false");
			li.Add("Caching");
			li.Add("false");

			li.Add("Cache Connection");
			li.Add("The connection string for the cache database.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Caching");
			li.Add("false");

			li.Add("Cache Location");
			li.Add("Specifies the path to the cache when caching to a file.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Caching");
			li.Add("false");

			li.Add("Cache Metadata");
			li.Add("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.");
			li.Add("bool");
			li.Add("");
			li.Add("false");
			li.Add("Caching");
			li.Add("false");

			li.Add("Cache Provider");
			li.Add("The name of the provider to be used to cache data.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Caching");
			li.Add("false");


			li.Add("Firewall Password");
			li.Add("A password, if authentication is required to connect through a firewall.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Firewall");
			li.Add("false");

			li.Add("Firewall Port");
			li.Add("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Firewall");
			li.Add("false");


			li.Add("Firewall Server");
			li.Add("Specify a firewall name or IP address to authenticate requested connections, if necessary.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Firewall");
			li.Add("false");


			li.Add("Firewall Type");
			li.Add("The type of firewall to connect through.");
			li.Add("string");
			// Written in the same comma-separated form that DelimitedValuesConverter splits into
			// choices.
			li.Add("NONE,TUNNEL,SOCKS4,SOCKS5");
			li.Add("NONE");
			li.Add("Firewall");
			li.Add("false");


			li.Add("Firewall User");
			li.Add("The user name to authenticate with the firewall.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Firewall");
			li.Add("false");


			li.Add("Host URL");
			li.Add("The URL to the Oracle Sales Cloud server used for logging in.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Authentication");
			li.Add("true");

			li.Add("Location");
			li.Add("A path to the directory that contains the schema files defining tables, views, and stored procedures.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Schema");
			li.Add("false");

			li.Add("Logfile");
			li.Add("A path to the log file.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Logging");
			li.Add("false");


			li.Add("Max Log File Size");
			li.Add("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Logging");
			li.Add("false");


			li.Add("Offline");
			li.Add("Use offline mode to get the data from the cache instead of the live source.");
			li.Add("bool");
			li.Add("");
			li.Add("false");
			li.Add("Caching");
			li.Add("false");


			li.Add("Other");
			li.Add("The other parameters necessary to connect to a data source, such as username and password, when applicable.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("");
			li.Add("false");


			li.Add("Password");
			li.Add("The password of the Oracle Sales Cloud account used to authenticate to the Oracle Sales Cloud server.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Authentication");
			li.Add("true");


			li.Add("Proxy Auth Scheme");
			li.Add("The proxy server authorization scheme (default: BASIC).");
			li.Add("string");
			li.Add("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
			li.Add("BASIC");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Proxy Auto Detect");
			li.Add("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.");
			li.Add("bool");
			li.Add("");
			li.Add("True");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Proxy Password");
			li.Add("A password, if authenticating with a proxy server.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Proxy Port");
			li.Add("The TCP port for the proxy ProxyServer (default: 80).");
			li.Add("string");
			li.Add("");
			li.Add("80");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Proxy Server");
			li.Add("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Proxy SSL Type");
			li.Add("The SSL type to use when connecting to the proxy server (default: AUTO).");
			li.Add("string");
			li.Add("AUTO,ALWAYS,NEVER,TUNNEL");
			li.Add("AUTO");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Proxy User");
			li.Add("A user name, if authentication is to be used for the proxy.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Proxy");
			li.Add("false");


			li.Add("Pseudo Columns");
			li.Add("Indicates whether or not to include pseudo columns as columns to the table.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("");
			li.Add("false");


			li.Add("Query Cache");
			li.Add("The time duration, in seconds, for which the in-memory cached data is reused.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Caching");
			li.Add("false");



			li.Add("Readonly");
			li.Add("You can use this property to enforce read-only access to Oracle Sales Cloud from the provider.");
			li.Add("bool");
			li.Add("");
			li.Add("false");
			li.Add("");
			li.Add("false");


			li.Add("RTK");
			li.Add("The runtime key used for licensing.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("");
			li.Add("false");


			li.Add("SSL Server Cert");
			li.Add("The certificate to be accepted from the server when connecting using TLS/SSL.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("");
			li.Add("false");


			li.Add("Support Enhanced SQL");
			li.Add("If set to true, the provider will cache the entire table in memory and issue the current query against the memory cache. Allows queries with aggregate functions that are otherwise unsupported. The entire memory cache is discarded after the query is executed, unlike QueryCache.");
			li.Add("bool");
			li.Add("");
			li.Add("true");
			li.Add("");
			li.Add("false");


			li.Add("Tables");
			li.Add("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Schema");
			li.Add("false");

			li.Add("Timeout");
			li.Add("The value in seconds until the timeout error is thrown, canceling the operation.");
			li.Add("string");
			li.Add("");
			li.Add("60");
			li.Add("");
			li.Add("false");


			li.Add("Username");
			li.Add("The username of the Oracle Sales Cloud account used to authenticate to the server.");
			li.Add("string");
			li.Add("");
			li.Add("");
			li.Add("Authentication");
			li.Add("true");


			li.Add("Verbosity");
			li.Add("The verbosity level that determines the amount of detail included in the log file.");
			li.Add("string");
			li.Add("");
			li.Add("1");
			li.Add("Logging");
			li.Add("false");

			PropertyMetadata info = new PropertyMetadata(li.ToArray());
			return info;

		}
        public static bool IsEnabled = true;
    }
}
