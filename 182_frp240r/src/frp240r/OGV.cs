/*
 * Manages one server connection. The constructor turns the source's properties into fields, and
 * the same `Tw` switch later takes the parameters the server returns at startup. `AC` opens the
 * channel (optionally through SSH, a firewall proxy and SSL) and runs the startup exchange; `E`
 * ends the connection. Statements share one wire: `B` acquires it through a one-permit semaphore
 * and makes the statement current, and `s` releases it. `pendingCancellations` carries cancel
 * requests to statements still waiting for the wire. Cancel requests, type lookups and some
 * metadata readers run on separate connections that the factory builds for a given kind number.
 * The type-name cache is static and shared by every instance.
 */
namespace frp240r
{
	using System;
	using System.Text;

	/*
	*  Data source provider specific connection
	*/
	internal class OGV : TG, OGu
	{

		/// <summary>
		/// Reads a property as a boolean through `cJ.DN`, defaulting to false. An `HE` thrown while
		/// reading or parsing also gives false, so a bad value turns an option off instead of
		/// failing.
		/// </summary>
		public static bool j(qO properties, string name)
		{
			try
			{
				return cJ.DN(properties.Fy(name), false);
			}
			catch (HE)
			{
				return false;
			}
		}
		/// <summary>
		/// True for a string, char, `HX`, Guid or single boxed byte; any other value, `byte[]`
		/// included, gives false.
		/// </summary>
		public static bool k(object value)
		{
			bool result = value is string || value is char || value is HX || value is System.Guid || value is byte;
			return result;
		}

		/// <summary>
		/// Created on the first `OpenChannel` call and then kept, because `OpenChannel` returns at
		/// once while this field is set.
		/// </summary>
		private YTq channel;
		/// <summary>
		/// Attached to the channel by `AttachBuffers` the first time `B` passes the lock.
		/// `ReleaseBuffers` detaches and clears it when the channel closes.
		/// </summary>
		private Ydr sessionBuffers;
		/// <summary>
		/// Starts as the "_userconnection" property. Non-primary kinds get ".kind" appended, so
		/// "conn" with kind 2 becomes "conn.2". It tags log categories in `x` and is passed to the
		/// channel.
		/// </summary>
		private string userConnection;
		private string clientEncoding = "UTF-8";
		private string password = "";
		private string timeZone = null;
		/// <summary>
		/// In seconds. `ApplyProperties` rejects negative values and turns 0 into `int.MaxValue`,
		/// so after construction this is always positive.
		/// </summary>
		private int timeout = 10;

		/*
		*  Connection parameters
		*/
		private int connectionKind;
		private string user;
		private string database;
		private string cluster;
		private string host = "localhost";
		/// <summary>
		/// Default port; `Tw` also falls back to it when the "port" value is blank or not a number.
		/// </summary>
		private int port = 5439;
		private string serverVersion;
		private string serverTimeZone;
		/// <summary>
		/// Used by `B` as a count of about ten wait ticks per second. Each tick sleeps at least 100
		/// ms, so the default 5 forces draining after about 5 s without progress and gives up after
		/// about 7 s.
		/// </summary>
		private int concurrentQueryTimeout = 5;  // seconds
		/// <summary>
		/// Set only when "server_version" is parsed. It is 1 unless the major version is 8 and the
		/// minor part starts with "0": "8.0.2" gives 0, while "8.1" and "9.0" give 1.
		/// </summary>
		private int minorVersionFlag = 0;
		/// <summary>
		/// `PP` sends an automatic BEGIN only in mode `OSu.rZ`. `pG` and `eA` test for `OSu.rm`
		/// instead.
		/// </summary>
		private OSu transactionMode = OSu.rZ;
		private bool autoBegin = true;
		private bool convertDateTimeToGmt;
		/// <summary>
		/// First dotted part of "server_version". It falls back to 7 when that part is not a
		/// number.
		/// </summary>
		private int majorVersion;
		/// <summary>
		/// Taken from the startup reply in `AG`. `Y` passes it with the key below to a separate
		/// connection, which sends the cancel request for this backend.
		/// </summary>
		private int backendProcessId;
		private int backendSecretKey;

		/*
		*  Firewall
		*/
		private string firewallType;
		private string firewallServer;
		private int firewallPort;
		private string firewallUser;
		private string firewallPassword;

		/*
		*  SSL
		*/
		private bool useSsl = Olc.K;
		private int sslClientCertType;
		private string sslClientCert;
		private string sslClientCertPassword;
		private string sslClientCertSubject;
		private string sslServerCert;

		/*
		*  SSH
		*/
		private bool useSsh;
		private string sshAuthMode;
		private int sshClientCertType;
		private string sshClientCert;
		private string sshClientCertPassword;
		private string sshClientCertSubject;
		private string sshServer;
		private int sshPort;
		private string sshUser;
		private string sshPassword;
		private string sshServerFingerprint;

		/// <summary>
		/// When set, `BuildSessionParameters` sends these as the search path and `eo` returns null,
		/// so a browsable list hides `ignoredSchemas`.
		/// </summary>
		private string[] browsableSchemas;
		private string[] ignoredSchemas = null;
		/// <summary>
		/// Distinct privilege names kept by `ParseVisibility`; it stays null when "Visibility" is
		/// never given.
		/// </summary>
		private string[] visibility = null;
		/// <summary>
		/// Filled by the first `eJ` call; no method here resets it, so later calls reuse that first
		/// list.
		/// </summary>
		private string[] catalogNames = null;
		/// <summary>
		/// `stringFormatter` is copied from this one part way through `InitFormatters`. Settings
		/// made before the copy are shared, and later ones apply to one formatter only.
		/// </summary>
		private Sc valueFormatter;
		private Sc stringFormatter;
		private bool fetchResultSetMetadata = false;
		private bool bypassSessionInitialization = false;
		private bool readOnly = false;
		private bool stripOutNulls = false;
		private bool cancelPendingStatement = false;
		private bool flushSessionBuffersPool = false;
		/// <summary>
		/// Negative values are clamped to 0 when the property is applied.
		/// </summary>
		private int maxConnectionBuffers;
		private bool browsePartitions = false;
		private string crdbVersion = null;
		private bool includeTableTypes = false;
		private bool supportUnboundedColumns = true;
		private int fetchSize;
		/// <summary>
		/// Set only when "InsertMode" matches one of the registered mode names and a handler
		/// factory exists. `TN` prefers it over `ObF` for non-simple commands.
		/// </summary>
		private OGO insertHandler;
		private bool blockParallelStageUpload;
		private bool ignoreUuidType = false;
		private bool ignoreTimeType = false;

		/*
		*  Concurrent access to the wire
		*/
		private System.Threading.Semaphore wireLock = new System.Threading.Semaphore(1, 1);
		/// <summary>
		/// Maps statement ids to a cancel flag. `B` adds a waiting statement's id with false, and
		/// `RequestCancel` sets it to true. `B` throws when it finds true, and `s` removes the
		/// entry when the wire is released.
		/// </summary>
		private TNV<string, bool> pendingCancellations = new TNV<string, bool>();
		/// <summary>
		/// Statement that last passed `B`. `Y` sends a server-side cancel only for this statement,
		/// and `RequestCancel` calls `Ab` on it directly.
		/// </summary>
		private OSX currentStatement = null;
		/// <summary>
		/// True while `B` runs a chained setup request. During that time `B` and `s` return at
		/// once, so the setup's own acquire and release do not wait on the permit this statement
		/// already holds.
		/// </summary>
		private bool initializingSession;

		/*
		*  Tracing
		*/
		private int verbosity = 0;
		private HM logger;

		/*
		*  Instance communication
		*/
		private int requestCounter = 0;

		/*
		*  Schema types
		*/
		private static TNV<string, string> typeNamesByOid;
		/// <summary>
		/// Filled alongside the map above; `PH` reads it to turn a type name into its numeric id.
		/// </summary>
		private static TNV<string, int> typeOidsByName;
		private static object typeCacheLock;
		private static TNV<string, string> supportedVisibility;
		/// <summary>
		/// Set to 512 by the static constructor. It sizes the instance chunk pool and each read in
		/// `M`'s stream branch.
		/// </summary>
		private static int chunkSize;
		private static readonly char[] hexDigits;
		/// <summary>
		/// True while this instance runs a type-catalog query. `P` then returns "" and `eH` returns
		/// true, so type resolution is not started again in the middle of the type query.
		/// </summary>
		private bool queryingTypes = false;

		/// <summary>
		/// Kind numbers set to 0 through 6 in the static constructor. `dsj` (1) is used for type
		/// lookups, `dsk` (2) for cancel requests, `dsm` (4) for the `OzK` reader and `dsn` (5) for
		/// procedure columns.
		/// </summary>
		public static int dsi;
		public static int dsj;
		public static int dsk;
		public static int dsl;
		public static int dsm;
		public static int dsn;
		public static int dso;

		private Wr runtimeContext;
		private qY connection;
		private OGN factory;
		/// <summary>
		/// One helper per instance, created by `GetHelperConnection`. The first requested kind
		/// decides how it is built, and later requests for any kind get the same instance until
		/// `ey` closes it.
		/// </summary>
		private OGV helperConnection;
		/// <summary>
		/// Null while the connection is normal. `E` sets "OK" when it is unset and `ry` sets a
		/// failure text; `PR` throws unless the value is null or "OK".
		/// </summary>
		private string connectionStatus;
		/// <summary>
		/// Loaded once by `LoadCredentials`. When present, `AS` and `Aw` take the user name and
		/// password from it instead of the properties.
		/// </summary>
		private OlK credentials = null;
		private OSP queryExtension;
		private OSq sessionExtension;
		private bool extensionEnabled;
		private bool extendedMetadata;
		private bool nestedSchemas;
		/// <summary>
		/// Instance initializers run after the static constructor, so `chunkSize` is already 512
		/// here, giving pool sizes 512, 4096 and 32768.
		/// </summary>
		private OPT chunkPool = new OPT(chunkSize, 8 * chunkSize, 64 * chunkSize);

		// Static initialization
		static OGV()
		{
			typeNamesByOid = null;

			typeOidsByName = null;

			typeCacheLock = new object();

			supportedVisibility = new TNV<string, string>();
			chunkSize = 512;
			hexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
			dsi = 0;
			dsj = 1;
			dsk = 2;
			dsl = 3;
			dsm = 4;
			dsn = 5;
			dso = 6;
			// The keys are the only privilege names `ParseVisibility` accepts; any other name
			// makes it throw.
			supportedVisibility.u("SELECT", "SELECT");
			supportedVisibility.u("INSERT", "INSERT");
			supportedVisibility.u("UPDATE", "UPDATE");
			supportedVisibility.u("DELETE", "DELETE");
			supportedVisibility.u("REFERENCES", "REFERENCES");
			supportedVisibility.u("TRIGGER", "TRIGGER");
			supportedVisibility.u("TRUNCATE", "TRUNCATE");
		}

		/// <summary>
		/// Parses an integer and falls back on blank text or any parse failure, overflow included.
		/// For example, `d("30", 10)` gives 30, while `d("abc", 10)` and `d("", 10)` give 10.
		/// </summary>
		protected internal static int d(string text, int defaultValue)
		{
			try
			{
				return cJ.vm(text) ? defaultValue : int.Parse(text);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}


		/*
		* Constructs a connection using the parameters to the data source.
		*/
		public OGV(qY source, int kind, OGN connectionFactory)
		{
			factory = connectionFactory;
			connection = source;
			connectionKind = kind;
			// For a `bl` source the context is taken from the object returned by `ii()`; any other
			// source must itself cast to `lc`.
			runtimeContext = (object)source is bl ? ((lc)(object)((bl)(object)source).ii()).Qw() : ((lc)(object)source).Qw();
			userConnection = source.Fy("_userconnection");
			// Kind 0 or below is the primary connection, which keeps the user connection name
			// unchanged and is the only kind that gets session parameters.
			bool primary = connectionKind <= 0;
			if (!primary)
			{
				userConnection = string.Format("{0}.{1}", userConnection, kind);
			}
			// Read straight from the source before `ApplyProperties`; `Tw` has no "readonly"
			// branch.
			readOnly = j(source, "readonly");
			InitFormatters(source);
			this.ApplyProperties(source);
			this.CheckClientEncoding();
			logger = connection.FJ();
			this.verbosity = d(source.Fy("verbosity"), 0);
			// Feature flags come from lookups in the `OSH.r` registry and are fixed for the life
			// of this instance.
			extensionEnabled = OSH.r.f((OSH.ui)1) == OSH.Q;
			extendedMetadata = false;
			nestedSchemas = OSH.r.f((OSH.ui)4) == OSH.Q;
			// Runs last so that `DD` receives an instance whose settings, formatters and logger
			// are already in place.
			this.InitSessionExtension();
		}
		/// <summary>
		/// Uses the registered session extension, or `Ozu` when none is registered, and binds it to
		/// this connection with `DD`.
		/// </summary>
		private void InitSessionExtension()
		{
			sessionExtension = (OSq)OSH.r.f((OSH.ui)8);
			if (sessionExtension == null)
			{
				sessionExtension = new Ozu();
			}
			sessionExtension.DD(this);
		}
		/// <summary>
		/// `valueFormatter` is configured first and copied into `stringFormatter`. Both get the
		/// convertdatetimetogmt flag through `B`, but only `stringFormatter` gets it through `j`,
		/// while `valueFormatter` keeps `j(false)`. Custom date, time and date-time formats go only
		/// to `stringFormatter`, and only when they are not blank.
		/// </summary>
		private void InitFormatters(qY source)
		{
			valueFormatter = source.FC().d();
			valueFormatter.j(false);
			valueFormatter.lP("");
			valueFormatter.E(true);
			stringFormatter = valueFormatter.d();
			stringFormatter.lP("");
			bool toGmt = j(source, "convertdatetimetogmt");
			stringFormatter.B(toGmt);
			valueFormatter.B(toGmt);
			stringFormatter.j(toGmt);
			valueFormatter.lB("");
			string format = source.Fy("DateTimeStringFormat");
			bool empty = cJ.vm(format);
			if (!empty)
			{
				stringFormatter.lB(format);
			}
			format = source.Fy("DateStringFormat");
			empty = cJ.vm(format);
			if (!empty)
			{
				stringFormatter.lE(format);
			}
			format = source.Fy("TimeStringFormat");
			empty = cJ.vm(format);
			if (!empty)
			{
				stringFormatter.lP(format);
			}
		}
		/// <summary>
		/// `Encoding.GetEncoding` throws `ArgumentException` for a name it does not know, and that
		/// case is rethrown with the name. Any other exception is ignored, so the connection goes
		/// on using the name.
		/// </summary>
		private void CheckClientEncoding()
		{
			try
			{
				System.Text.Encoding.GetEncoding(this.clientEncoding);
				x(4, KE.P, "Test client encoding ok: {0}", this.clientEncoding);
			}
			catch (System.Exception ex)
			{
				bool other = !(ex is System.ArgumentException);
				if (!other)
				{
					throw new System.Exception("Unsupported client encoding: " + this.clientEncoding);
				}
			}
		}
		/// <summary>
		/// Credentials are loaded first, so `AS` and `Aw` can use them. Two defaults are written
		/// back into the source when blank, so later readers of the source see them. Every source
		/// property then goes through `Tw`, and the timeout is checked last: "0" becomes
		/// `int.MaxValue`, "-1" throws and "abc" leaves the default 10.
		/// </summary>
		private void ApplyProperties(qY source)
		{
			LoadCredentials();
			bool flag = !cJ.vm(source.Fy("IntConfigMaxLineLength"));
			if (!flag)
			{
				source.lr("IntConfigMaxLineLength", "65536");
			}
			flag = !cJ.vm(source.Fy("IntConfigInBufferSize"));
			if (!flag)
			{
				source.lr("IntConfigInBufferSize", "0x400000");
			}
			// The enumerator is disposed in `finally`, so it is released even when `Tw` throws
			// part way through the list.
			OHz<string> names = source.FG().B();
			try
			{
				while (names.MoveNext())
				{
					string name = names.get_Current();
					ApplyProperty(name, source.Fy(name));
				}
			}
			finally
			{
				flag = names == null;
				if (!flag)
				{
					((System.IDisposable)names).Dispose();
				}
			}
			flag = timeout >= 0;
			if (!flag)
			{
				throw new System.Exception("Timeout value should be zero or positive integer number");
			}
			flag = !(timeout == 0);
			if (!flag)
			{
				timeout = int.MaxValue;
			}
		}

		/*
		* Encodes bytes as hexadecimal text
		*/
		public static void q(OKc buffer, byte[] data, int length)
		{
			int index = 0;
			while (index < length)
			{
				buffer.NH(hexDigits[(data[index] & 240) >> 4]);
				buffer.NH(hexDigits[data[index] & 15]);
				index++;
			}
		}

		/// <summary>
		/// Opens the channel and runs the startup exchange. The server's reported parameters go
		/// through the same `Tw` as the properties, so "server_version" fills the version fields
		/// here. The backend id and key are kept for later cancels. Connections of kind 0 or 3 then
		/// preload the shared type cache with `Am`.
		/// </summary>
		protected internal virtual void AG()
		{
			OpenChannel();
			var startup = new YJz(this, useSsl);
			YTc.n(startup).Ay();
			OHz<string[]> parameters = startup.M().B();
			bool flag;
			try
			{
				while (parameters.MoveNext())
				{
					string[] parameter = parameters.get_Current();
					ApplyProperty(parameter[0], parameter[1]);
				}
			}
			finally
			{
				flag = parameters == null;
				if (!flag)
				{
					((System.IDisposable)parameters).Dispose();
				}
			}
			backendProcessId = startup.V();
			backendSecretKey = startup.x();
			this.LogConnected();
			// False, so the type cache is loaded, only when the kind is 0 or 3.
			flag = connectionKind != 0 && !(connectionKind == 3);
			if (!flag)
			{
				Am();
			}
		}
		private void Open()
		{
			this.AG();
		}
		public string AJ()
		{
			string result = userConnection;
			return result;
		}
		/// <summary>
		/// Increments before returning, so the first call gives 1.
		/// </summary>
		public int AF()
		{
			int result = requestCounter = requestCounter + 1;
			return result;
		}
		/// <summary>
		/// Acts only when the statement is the current one; otherwise nothing is sent. The cancel
		/// travels over a new connection of kind `dsk`, because this connection's wire is busy with
		/// the statement.
		/// </summary>
		public void Y(OSX statement)
		{
			if ((object)statement == (object)currentStatement)
			{
				OGV canceller = factory.TD(connection, dsk);
				canceller.SendCancelRequest(backendProcessId, backendSecretKey, useSsl);
			}
		}
		/// <summary>
		/// Blank statement names are ignored, so nothing is sent for unnamed statements.
		/// </summary>
		public void t(string statementName, OlF result)
		{
			if (!cJ.vm(statementName))
			{
				this.f(statementName, result);
			}
		}
		/// <summary>
		/// Runs on the helper instance built in `Y`: it opens its own channel, sends the backend id
		/// and key, then closes without the graceful terminate message.
		/// </summary>
		private void SendCancelRequest(int processId, int secretKey, bool secure)
		{
			OpenChannel();
			YTc.n(2, this, "Request to cancel query.");
			YTJ request = new YTJ(this, processId, secretKey, secure);
			YTc.n(request).Ay();
			this.CloseChannel(false);
		}
		internal void f(string statementName, OlF result)
		{
			YTc.n(2, this, "Request to close query statement.");
			YTV request = new YTV(statementName, this, result);
			YTc.n(request).Ay();
		}
		/// <summary>
		/// Returns null, so no parameters are sent, for non-primary kinds or when session
		/// initialization is bypassed. When `Olc.N` is set and no "TimeZone" is given, the local
		/// UTC offset is formatted: an offset of -5:30 gives hours -5 and minutes -30, which become
		/// "-05:30". The extra_float_digits and datestyle values are always added.
		/// </summary>
		private JMJ<string[]> BuildSessionParameters()
		{
			bool customize = connectionKind <= 0 && !eD();
			if (!customize)
			{
				x(2, KE.P, "Session customization bypassed", new object[0]);
				return null;
			}
			JMJ<string[]> parameters = new JMJ<string[]>();
			if (Olc.N && cJ.vm(timeZone))
			{
				System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
				System.TimeSpan offset = localZone.GetUtcOffset(System.DateTime.Now);
				string sign = "+";
				int minutes = offset.Minutes;
				int hours = offset.Hours;
				if (minutes < 0)
				{
					minutes = -minutes;
				}
				if (hours < 0)
				{
					hours = -hours;
					sign = "-";
				}
				timeZone = string.Format("{0}{1}:{2}", sign, hours.ToString("D2"), minutes.ToString("D2"));
			}
			if (!cJ.vm(timeZone))
			{
				parameters.Add(new string[] { "timezone", timeZone });
				x(1, KE.P, "Client time zone (including DST): {0}.", timeZone);
			}
			else
			{
				x(1, KE.P, "Sending client time zone suppressed.", new object[0]);
			}
			parameters.Add(new string[] { "extra_float_digits", "2" });
			parameters.Add(new string[] { "datestyle", "iso, mdy" });
			// Each schema is put in double quotes, with embedded quotes doubled, and the names are
			// joined by commas: `a` and `my"s` become `"a","my""s"`.
			if (browsableSchemas != null)
			{
				OKc searchPath = new OKc();
				bool separate = false;
				foreach (string schema in browsableSchemas)
				{
					if (separate)
					{
						searchPath.NH(",");
					}
					searchPath.NH("\"").NH(schema.Replace("\"", "\"\"")).NH("\"");
					separate = true;
				}
				parameters.Add(new string[] { "search_path", searchPath.ToString() });
			}
			return parameters;
		}

		/// <summary>
		/// Sets the field that matches the name; names that match no branch are ignored. "user"
		/// always overwrites, while "username" fills the user only while it is still blank, so the
		/// two interact depending on which comes first.
		/// </summary>
		protected internal virtual void Tw(string name, string value)
		{
			if (OKV.B(name, "user"))
			{
				user = value;
			}
			else if (OKV.B(name, "username"))
			{
				if (cJ.vm(user))
				{
					user = value;
				}
			}
			else if (OKV.B(name, "password"))
			{
				password = value;
			}
			else if (OKV.B(name, "database"))
			{
				database = value;
			}
			else if (OKV.B(name, "cluster"))
			{
				cluster = value;
			}
			else if (OKV.B(name, "server") || OKV.B(name, "host"))
			{
				// Null or empty values fall back to "localhost", so the host is never blank.
				host = value == null || value.Length == 0 ? "localhost" : value;
			}
			else if (OKV.B(name, "port"))
			{
				this.port = d(value, 5439);
			}
			else if (OKV.B(name, "UseSSL"))
			{
				useSsl = cJ.DN(value, false);
			}
			else if (OKV.B(name, "SSLClientCertType"))
			{
				sslClientCertType = cJ.Xu(value);
			}
			else if (OKV.B(name, "SSLClientCert"))
			{
				sslClientCert = value;
			}
			else if (OKV.B(name, "SSLClientCertPassword"))
			{
				sslClientCertPassword = value;
			}
			else if (OKV.B(name, "SSLClientCertSubject"))
			{
				sslClientCertSubject = value;
			}
			else if (OKV.B(name, "SSLServerCert"))
			{
				sslServerCert = value;
			}
			else if (OKV.B(name, "FirewallServer"))
			{
				firewallServer = value;
			}
			else if (OKV.B(name, "FirewallUser"))
			{
				firewallUser = value;
			}
			else if (OKV.B(name, "FirewallPassword"))
			{
				firewallPassword = value;
			}
			else if (OKV.B(name, "FirewallPort"))
			{
				firewallPort = d(value, 0);
			}
			else if (OKV.B(name, "FirewallType"))
			{
				firewallType = value;
			}
			else if (OKV.B(name, "Timeout"))
			{
				timeout = d(value, 10);
			}
			else if (OKV.B(name, "ConcurrentQueryTimeout"))
			{
				concurrentQueryTimeout = d(value, 5);
			}
			else if (OKV.B(name, "UseSSH"))
			{
				useSsh = cJ.DN(value, false);
			}
			else if (OKV.B(name, "SSHAuthMode"))
			{
				sshAuthMode = value;
			}
			else if (OKV.B(name, "SSHClientCertType"))
			{
				sshClientCertType = cJ.Xu(value);
			}
			else if (OKV.B(name, "SSHClientCert"))
			{
				sshClientCert = value;
			}
			else if (OKV.B(name, "SSHClientCertPassword"))
			{
				sshClientCertPassword = value;
			}
			else if (OKV.B(name, "SSHClientCertSubject"))
			{
				sshClientCertSubject = value;
			}
			else if (OKV.B(name, "SSHServer"))
			{
				sshServer = value;
			}
			else if (OKV.B(name, "SSHPort"))
			{
				sshPort = d(value, 0);
			}
			else if (OKV.B(name, "SSHUser"))
			{
				sshUser = value;
			}
			else if (OKV.B(name, "SSHPassword"))
			{
				sshPassword = value;
			}
			else if (OKV.B(name, "SSHServerFingerPrint"))
			{
				sshServerFingerprint = value;
			}
			else if (OKV.B(name, "server_version"))
			{
				// For example, "8.0.2" gives major 8 and flag 0, "10.4" gives major 10 and flag 1,
				// and "x" gives major 7 and flag 1. When the split returns null, only the raw
				// version string is stored.
				serverVersion = value;
				string[] parts = cJ.vN(value, ".");
				if (parts != null)
				{
					if (parts.Length > 0)
					{
						majorVersion = d(parts[0], 7);
					}
					minorVersionFlag = 1;
					if (majorVersion == 8 && parts.Length > 1)
					{
						string minor = parts[1];
						if (!cJ.vm(minor) && minor.StartsWith("0"))
						{
							minorVersionFlag = 0;
						}
					}
				}
			}
			else if (OKV.B(name, "BrowsAbleSchemas"))
			{
				browsableSchemas = this.SplitList(value);
			}
			else if (OKV.B(name, "TimeZone"))
			{
				timeZone = value;
			}
			else if (OKV.B(name, "servertimezone"))
			{
				serverTimeZone = value;
			}
			else if (OKV.B(name, "convertdatetimetogmt"))
			{
				convertDateTimeToGmt = cJ.DN(value, false);
			}
			else if (OKV.B(name, "Visibility"))
			{
				ParseVisibility(value);
			}
			else if (OKV.B(name, "IgnoredSchemas"))
			{
				ignoredSchemas = this.SplitList(value);
			}
			else if (OKV.B(name, "FetchResultSetMetadata"))
			{
				this.fetchResultSetMetadata = cJ.DN(value, false);
			}
			else if (OKV.B(name, "StripOutNulls"))
			{
				stripOutNulls = cJ.DN(value, false);
			}
			else if (OKV.B(name, "BypassSessionInitialization"))
			{
				bypassSessionInitialization = cJ.DN(value, false);
			}
			else if (OKV.B(name, "CancelPendingStatement"))
			{
				cancelPendingStatement = cJ.DN(value, false);
			}
			else if (OKV.B(name, "FlushSessionBuffersPool"))
			{
				flushSessionBuffersPool = cJ.DN(value, false);
			}
			else if (OKV.B(name, "MaxConnectionBuffers"))
			{
				maxConnectionBuffers = cJ.DB(value);
				if (maxConnectionBuffers < 0)
				{
					maxConnectionBuffers = 0;
				}
			}
			else if (OKV.B(name, "BrowsePartitions"))
			{
				// Unlike most flags here, an unreadable value counts as true.
				browsePartitions = cJ.DN(value, true);
			}
			else if (OKV.B(name, "crdb_version"))
			{
				this.crdbVersion = value;
			}
			else if (OKV.B(name, "IncludeTableTypes"))
			{
				this.includeTableTypes = cJ.DN(value, true);
			}
			else if (OKV.B(name, "SupportUnboundedColumns"))
			{
				supportUnboundedColumns = cJ.DN(value, true);
			}
			else if (OKV.B(name, "SupportNativeDataType"))
			{
				// The value is passed on only when the connection supplies a `JJW` handler that is
				// an `OzF`; otherwise it has no effect.
				bool enabled = cJ.DN(value, false);
				if (connection != null)
				{
					JJW handler = (JJW)connection.FS(typeof(JJW));
					if (handler is OzF)
					{
						((OzF)handler).B(enabled);
					}
				}
			}
			else if (OKV.B(name, "FetchSize"))
			{
				fetchSize = cJ.Dm(value, 0);
				if (fetchSize < 0)
				{
					fetchSize = 0;
				}
			}
			else if (OKV.B(name, "IgnoreTypes"))
			{
				// Each comma-separated entry is compared with `cJ.DE`. "UUID,time" sets both
				// flags, and unknown entries are skipped.
				string[] types = cJ.vR(value, ',');
				for (int index = 0; index < types.Length; index++)
				{
					if (cJ.DE(types[index], "UUID") || cJ.DE(types[index], "uniqueidentifier"))
					{
						ignoreUuidType = true;
					}
					if (cJ.DE(types[index], "time") || cJ.DE(types[index], "timetz") || cJ.DE(types[index], "time with time zone") || cJ.DE(types[index], "time without time zone"))
					{
						this.ignoreTimeType = true;
					}
				}
			}
			else if (OKV.B(name, "InsertMode"))
			{
				// The registered modes list is scanned, and the first mode equal to the value
				// builds the handler from this connection's source. No match, or no registered
				// list, leaves `insertHandler` unchanged.
				string[] modes = (string[])OSH.r.f((OSH.ui)6);
				if (modes != null)
				{
					foreach (string mode in modes)
					{
						if (cJ.DE(value, mode))
						{
							OGO handlerFactory = (OGO)OSH.r.f((OSH.ui)5);
							if (handlerFactory != null)
							{
								insertHandler = handlerFactory.DG(ep());
							}
							break;
						}
					}
				}
			}
			else if (OKV.B(name, "BlockParallelStageUpload"))
			{
				blockParallelStageUpload = cJ.DN(value, false);
			}
		}
		private void ApplyProperty(string name, string value)
		{
			Tw(name, value);
		}
		private void LogConnected()
		{
			bool enabled = !(logger == null);
			if (enabled)
			{
				x(1, KE.P, "Successfully connected to server [server version '{0}', server timezone'{1}']", new object[] { serverVersion, serverTimeZone });
			}
		}
		/// <summary>
		/// A null split leaves `visibility` unchanged. Blank entries are skipped, and each entry is
		/// uppercased before it is checked against `supportedVisibility`. An unknown name throws.
		/// Repeats are kept once, so "select,Insert,SELECT" gives two entries.
		/// </summary>
		private void ParseVisibility(string value)
		{
			string[] entries = cJ.vN(value, ",");
			if (entries == null)
			{
				return;
			}
			TNV<string, string> selected = new TNV<string, string>();
			for (int index = 0; index < entries.Length; index++)
			{
				if (cJ.vm(entries[index]))
				{
					continue;
				}
				string privilege = entries[index].ToUpper();
				if (!supportedVisibility.ContainsKey(privilege))
				{
					throw new System.Exception("Unsupported ‘Visibility’ restriction: " + privilege);
				}
				if (!selected.ContainsKey(privilege))
				{
					selected.u(privilege, entries[index]);
				}
			}
			this.visibility = new string[selected.f()];
			int position = 0;
			foreach (string item in selected.u())
			{
				this.visibility[position++] = item;
			}
		}
		/// <summary>
		/// Returns null for blank input or when the split yields no items, so callers only need a
		/// null check.
		/// </summary>
		private string[] SplitList(string value)
		{
			if (cJ.vm(value))
			{
				return null;
			}
			string[] items = cJ.f(value, true, ",", false);
			string[] result = items == null || items.Length == 0 ? null : items;
			return result;
		}

		public string R(object value, OKc buffer)
		{
			string result = this.M(value, buffer, null);
			return result;
		}
		/// <summary>
		/// Byte arrays and `OTV` streams become hex literals. With a caller's buffer the literal is
		/// appended and null is returned; with no buffer a new one is made and its text is
		/// returned. Other values go through `valueFormatter`: `iF` is used when there is no format
		/// or the value is an `HX` whose `bP()` is 2, and `Jr` otherwise. A null result becomes the
		/// text "null".
		/// </summary>
		public string M(object value, OKc buffer, string format)
		{
			bool ownBuffer = buffer == null;
			string result;
			if (value is byte[])
			{
				buffer = ownBuffer ? new OKc() : buffer;
				buffer = OpenHexLiteral(buffer);
				byte[] data = (byte[])value;
				q(buffer, data, data.Length);
				buffer = CloseHexLiteral(buffer);
				result = ownBuffer ? buffer.ToString() : null;
				return result;
			}
			if (value is OTV)
			{
				OTV stream = (OTV)value;
				buffer = ownBuffer ? new OKc() : buffer;
				buffer = OpenHexLiteral(buffer);

				OPu chunk = this.PG(chunkSize);
				try
				{
					byte[] data = chunk.x();
					int read = 0;
					// Reads `chunkSize` bytes at a time until `JA` returns a negative count. The
					// pooled chunk goes back to the pool in `finally` even when a read fails.
					while ((read = stream.JA(data, 0, chunkSize)) >= 0)
					{
						q(buffer, data, read);
					}
				}
				finally
				{
					chunk.Y();
				}
				buffer = CloseHexLiteral(buffer);
				result = ownBuffer ? buffer.ToString() : null;
				return result;
			}
			var text = format == null || value is HX && ((HX)value).bP() == 2 ? Ay().iF(value) : Ay().Jr(value, format);
			result = text == null ? "null" : text;
			return result;
		}
		/// <summary>
		/// `Olc.K` chooses the syntax. Bytes {0x01, 0xAB} become `from_hex('01AB')` when it is set,
		/// or `'\x01AB'::bytea` otherwise; the closing half is written by `CloseHexLiteral`.
		/// </summary>
		private static OKc OpenHexLiteral(OKc buffer)
		{
			if (Olc.K)
			{
				buffer.NH("from_hex(").NH('\'');
			}
			else
			{
				buffer.NH('\'').NH("\\x");
			}
			return buffer;
		}
		private static OKc CloseHexLiteral(OKc buffer)
		{
			if (Olc.K)
			{
				buffer.NH('\'').NH(')');
			}
			else
			{
				buffer.NH('\'').NH("::bytea");
			}
			return buffer;
		}
		/// <summary>
		/// Writes a log entry only when a logger exists and accepts the level and category. A
		/// non-null category is tagged with the user connection name first. Exceptions are ignored,
		/// so logging cannot break the caller.
		/// </summary>
		public void x(int level, Kr category, string message, params object[] args)
		{
			try
			{
				bool skip = logger == null || !logger.rZ(level, category);
				if (!skip)
				{
					skip = category == null;
					if (!skip)
					{
						category = category.Gv(userConnection);
					}
					logger.T(level, category, message, args);
				}
			}
			catch (System.Exception)
			{
			}
		}

		public Sc Ay()
		{
			Sc result = valueFormatter;
			return result;
		}

		public Sc AX()
		{
			Sc result = stringFormatter;
			return result;
		}

		public Wr AT()
		{
			Wr result = runtimeContext;
			return result;
		}
		/// <summary>
		/// Gives the statement the wire and returns the session buffers. While a setup request
		/// runs, or when `statement.Ao()` is already true, the wait is skipped and the statement
		/// just becomes current. Otherwise the loop retries the semaphore, sleeping at least 100 ms
		/// per pass. It throws when the waiting request reports `Ae()`, or when the busy
		/// statement's id has been flagged for cancel.
		/// </summary>
		public Ydr B(OSX statement)
		{
			if (initializingSession)
			{
				return sessionBuffers;
			}
			if (!statement.Ao())
			{
				int waitTicks = 0;
				int acquireTicks = 0;
				int lastState = 0;
				int stallTicks = 0;
				while (!YTc.B(wireLock))
				{
					OSi request = statement.AU();
					if (request.Ae() && request is YTO)
					{
						throw new ChannelBusyException(((YTO)request).k());
					}
					OSX active = currentStatement;
					string activeId = active.AU().AN();
					if (!cJ.vm(activeId))
					{
						lock (pendingCancellations)
						{
							if (pendingCancellations.ContainsKey(activeId))
							{
								if (pendingCancellations.t(activeId))
								{
									pendingCancellations.q(activeId);
									throw new ChannelAccessException(false);
								}
							}
							else
							{
								pendingCancellations.u(activeId.ToLower(), false);
							}
						}
					}
					if (active != null)
					{
						acquireTicks = 0;
						if (active.Ao())
						{
							waitTicks = 0;
							if (active.AS() == lastState)
							{
								// nothing changed
								if (stallTicks++ == concurrentQueryTimeout * 10)
								{
									// after a while force draining of the pending flow
									OSi pending = active.AU();
									string message = pending is YTO ? "Forced draining for pending concurrent query: " + ((YTO)pending).k() : "Forced draining.";
									if (YTc.G)
									{
										System.Console.Out.WriteLine(message);
									}
									YTc.n(5, this, message);
									active.AC();
								}
								else if (stallTicks == (concurrentQueryTimeout + 2) * 10)
								{
									OSi waiting = statement.AU();
									string message = waiting is YTO ? "Concurrent queries timeout expired. Forced query interruption: " + ((YTO)waiting).k() : "Concurrent queries timeout expired. Forced interruption.";
									throw new ChannelAccessException(false, message);
								}
							}
							else
							{
								// reset counter; the progress was detected
								stallTicks = 0;
								if (YTc.G)
								{
									OSi pending = active.AU();
									string suffix = pending is YTO ? ": " + ((YTO)pending).k() : "";
									System.Console.Out.WriteLine("Another active client already acquired access to wire" + suffix);
								}
							}
							lastState = active.AS();
						}
						else
						{
							if (YTc.G && (waitTicks = waitTicks + 1) % 20 == 0)
							{
								string message = statement.AU() is YTO ? "Query: " + ((YTO)statement.AU()).k() : "";
								message = message + "\n .. is waiting for the busy query: " + ((YTO)active.AU()).k();
								System.Console.Out.WriteLine(message);
							}
						}
					}
					else
					{
						waitTicks = 0;
						if ((acquireTicks = acquireTicks + 1) % 20 == 20)
						{
							YTc.n(5, this, "Communication channel acquired forcibly");
							if (YTc.G)
							{
								System.Console.Out.WriteLine("Communication channel acquired forcibly");
							}
							break;
						}
						System.Threading.Thread.Sleep(100);
					}
					System.Threading.Thread.Sleep(100);
				}
				// After the permit is taken the channel must still be connected; otherwise the
				// caller gets `ChannelAccessException(true)`.
				if (!channel.x())
				{
					throw new ChannelAccessException(true);
				}
				AttachBuffers();
				// A chained request is sent before the statement only when it differs from the
				// previous statement's chained request (or, when that has none, its own request).
				// Consecutive statements that share a setup therefore send it once.
				OSi chained = statement.AU().Av();
				if (chained != null)
				{
					OSi previous = null;
					if (currentStatement != null)
					{
						previous = currentStatement.AU().Av() != null ? currentStatement.AU().Av() : currentStatement.AU();
					}
					if ((object)previous != (object)chained)
					{
						initializingSession = true;
						try
						{
							chained.AA();
							YTc.n(chained).Ay();
						}
						finally
						{
							initializingSession = false;
						}
					}
				}
			}
			currentStatement = statement;
			return sessionBuffers;
		}
		/// <summary>
		/// Releases the wire. Nothing happens during setup, or when `statement.Ao()` is true and
		/// the release is not forced. The statement's cancel entry is removed before the permit is
		/// returned.
		/// </summary>
		public void s(OSX statement, bool force)
		{
			if (initializingSession)
			{
				return;
			}
			if (!force && statement.Ao())
			{
				return;
			}
			string id = statement.AU().AN();
			if (!cJ.vm(id))
			{
				lock (pendingCancellations)
				{
					pendingCancellations.q(id);
				}
			}

			YTc.s(wireLock);
		}
		/// <summary>
		/// Keys are copied to an array first, so the map is not changed while it is being
		/// enumerated.
		/// </summary>
		private void MarkAllPendingCancelled()
		{
			lock (pendingCancellations)
			{
				string[] keys = new string[pendingCancellations.f()];
				int index = 0;
				foreach (string key in pendingCancellations.t())
				{
					keys[index++] = key;
				}
				for (index = 0; index < keys.Length; index++)
				{
					pendingCancellations.u(keys[index], true);
				}
			}
		}
		/// <summary>
		/// Does nothing when the channel is not connected. A null id marks every waiting statement
		/// and stops the active one with `Ab`. A specific id stops the active statement when it
		/// matches, and otherwise flags the waiting entry, but only when that id is already
		/// registered.
		/// </summary>
		private void RequestCancel(string id)
		{
			lock (wireLock)
			{
				if (!this.AA().x())
				{
					return;
				}
				OSX active = currentStatement;
				if (id == null)
				{
					this.MarkAllPendingCancelled();
					if (active != null)
					{
						active.Ab();
					}
					return;
				}
				bool isActive = false;
				if (active != null)
				{
					string activeId = active.AU().AN();
					isActive = cJ.DE(id, activeId);
				}
				if (isActive)
				{
					active.Ab();
				}
				else
				{
					lock (pendingCancellations)
					{
						if (pendingCancellations.ContainsKey(id.ToLower()))
						{
							pendingCancellations.u(id.ToLower(), true);
						}
					}
				}
			}
		}
		/// <summary>
		/// Opens the connection and clears any earlier failure status.
		/// </summary>
		public void AC()
		{
			this.Open();
			connectionStatus = null;
		}
		/// <summary>
		/// A graceful close cancels everything and sends a terminate message. A forced close only
		/// flags the waiting statements and leaves the active one alone.
		/// </summary>
		public void E(bool graceful)
		{
			bool known = !(connectionStatus == null);
			if (!known)
			{
				connectionStatus = "OK";
			}
			if (graceful)
			{
				a(null);
			}
			else
			{
				this.MarkAllPendingCancelled();
			}
			this.CloseChannel(graceful);
		}
		public void a(string id)
		{
			RequestCancel(id);
		}
		/// <summary>
		/// An override in `Olc.d` wins. Otherwise the shared maps are checked again under the lock,
		/// so only the first caller queries the server. The query asks for 'void', 'record' and the
		/// first element of each `OzH.dtu` entry, and each row fills both maps.
		/// </summary>
		public TNV<string, string> Am()
		{
			if (Olc.d != null)
			{
				return Olc.d;
			}
			lock (typeCacheLock)
			{
				if (typeNamesByOid != null)
				{
					return typeNamesByOid;
				}
				typeNamesByOid = new TNV<string, string>();
				typeOidsByName = new TNV<string, int>();
				queryingTypes = true;
				try
				{
					OKc query = new OKc("SELECT oid, typname from pg_type WHERE typname IN ('void','record'");
					foreach (object entry in OzH.dtu)
					{
						query.NH(",'").NH(((object[])entry)[0]).NH("'");
					}
					query.NH(")");
					El rows = z(query.ToString());
					while (rows.Jv())
					{
						object oid = ((OlF)rows).d(0);
						object typeName = ((OlF)rows).d(1);
						int oidValue = (int)rows.Ge(0, 11);
						typeNamesByOid.u(oid.ToString(), typeName.ToString());
						typeOidsByName.u(typeName.ToString(), oidValue);
					}
					rows.JA();
				}
				finally
				{
					queryingTypes = false;
				}
			}
			return typeNamesByOid;
		}
		/*
		*  Name of the base type of a domain type
		*/
		private string LookupBaseTypeName(string typeOid)
		{
			if (Olc.d != null)
			{
				return "";
			}
			uint oidValue;
			if (!uint.TryParse(typeOid, out oidValue))
			{
				return "";
			}
			string baseName = "";
			lock (typeCacheLock)
			{
				queryingTypes = true;
				try
				{
					OKc query = new OKc("SELECT tt.typname from pg_type t ");
					query.NH("join pg_type tt ON t.typbasetype = tt.oid WHERE t.oid=");
					query.NH(oidValue.ToString());
					El rows = z(query.ToString());
					if (rows.Jv())
					{
						object value = ((OlF)rows).d(0);
						baseName = value.ToString();
					}
					rows.JA();
				}
				finally
				{
					queryingTypes = false;
				}
			}
			return baseName;
		}
		/// <summary>
		/// Checks the shared cache first. With `lookup` set, a found base name is cached and
		/// returned; a miss is cached as "", so later calls return "" without querying.
		/// </summary>
		private string ResolveTypeName(string typeOid, bool lookup)
		{
			TNV<string, string> cache = Am();
			if (cache != null && cache.ContainsKey(typeOid))
			{
				return cache.t(typeOid);
			}
			if (lookup)
			{
				string baseName = LookupBaseTypeName(typeOid);
				if (!cJ.vm(baseName))
				{
					cache.u(typeOid, baseName);
					return baseName;
				}
				cache.u(typeOid, "");
			}
			return "";
		}
		/// <summary>
		/// Fixed value, the same for every instance.
		/// </summary>
		protected internal int AU()
		{
			int result = 16000000;
			return result;
		}
		private void LoadCredentials()
		{
			bool loaded = credentials != null;
			if (loaded)
			{
				return;
			}
			credentials = Olc.HD(connection);
		}
		/*
		*  Account name used to authenticate connection requests
		*/
		public string AS()
		{
			string result = credentials == null ? user : credentials.n();
			return result;
		}
		/*
		*  The password related to the Account Name used to authenticate connection requests
		*/
		public string Aw()
		{
			string result = credentials == null ? password : credentials.W();
			return result;
		}
		/*
		*  Current database name
		*/
		public string AN()
		{
			string result = database;
			return result;
		}
		public string AH()
		{
			string result = cluster;
			return result;
		}
		/*
		*  Encoding name that the client uses to communicate with the server
		*/
		public string AD()
		{
			string result = this.clientEncoding;
			return result;
		}
		/*
		*  Session parameters sent after the connection is established
		*/
		public JMJ<string[]> Av()
		{
			JMJ<string[]> result = BuildSessionParameters();
			return result;
		}
		public YTq AA()
		{
			YTq result = channel;
			return result;
		}
		/*
		*  A value indicating the length of time to wait for a connection to the server before  terminating the attempt and generating an error, measured in seconds.
		*/
		public int Ae()
		{
			int result = timeout;
			return result;
		}
		/// <summary>
		/// Does nothing when a channel already exists. Otherwise it configures SSH (password when
		/// the auth mode is blank or "Password", client certificate for "PUBLIC_KEY"), the firewall
		/// and SSL before connecting. Firewall types "none", "tunnel", "socks4" and "socks5" map to
		/// 0 through 3, and any other type leaves the proxy kind unset. A failed connect throws
		/// `Mu`.
		/// </summary>
		private void OpenChannel()
		{
			if (channel != null)
			{
				return;
			}
			channel = new YTq(host, this.port);
			if (connection != null)
			{
				channel.k(connection);
			}
			if (useSsh)
			{
				channel.W(true);
				channel.V(sshServer);
				channel.h(sshPort);
				channel.P(sshUser);
				if (cJ.vm(sshAuthMode) || cJ.DE("Password", sshAuthMode))
				{
					channel.n(sshPassword);
				}
				channel.s(sshServerFingerprint);
				if (verbosity >= 5)
				{
					channel.a();
				}
				if (!cJ.vm(sshClientCert) && cJ.DE("PUBLIC_KEY", sshAuthMode))
				{
					channel.R(sshClientCertType, sshClientCert, sshClientCertPassword, sshClientCertSubject);
				}
				if (!cJ.vm(sshAuthMode))
				{
					channel.j(sshAuthMode);
				}
			}
			else
			{
				channel.d("ReduceMemoryAllocation=true");
			}
			// Only the kind-0 connection registers itself with `Al`.
			if (connectionKind == 0)
			{
				channel.Al(this);
			}
			if (!cJ.vm(firewallServer))
			{
				channel.AA(firewallServer);
				channel.Ay(firewallPort);
				if (!cJ.vm(firewallUser))
				{
					channel.Ak(firewallUser);
					channel.Ao(firewallPassword);
				}
				string type = firewallType;
				if (OKV.B(type, "none"))
				{
					channel.AQ(0);
				}
				else if (OKV.B(type, "tunnel"))
				{
					channel.AQ(1);
				}
				else if (OKV.B(type, "socks4"))
				{
					channel.AQ(2);
				}
				else if (OKV.B(type, "socks5"))
				{
					channel.AQ(3);
				}
			}
			if (useSsl)
			{
				if (!cJ.vm(sslClientCert))
				{
					channel.f(sslClientCertType, sslClientCert, this.sslClientCertPassword, this.sslClientCertSubject);
				}
				channel.c(sslServerCert);
				channel.AF("EXPLICIT");
			}
			else
			{
				channel.AF("NONE");
			}
			if (useSsh && !cJ.vm(sshClientCert))
			{
				channel.R(sshClientCertType, sshClientCert, sshClientCertPassword, sshClientCertSubject);
			}
			channel.B(userConnection);
			channel.x(logger);
			channel.u(timeout);
			channel.AW(true);
			if (!channel.x())
			{
				throw new Mu("The connection fails.");
			}
			if (useSsh)
			{
				channel.B();
			}
		}
		/// <summary>
		/// The terminate message is sent only on a graceful close of a connected channel, and its
		/// errors are ignored. Buffers are always released and the channel disconnected, but the
		/// channel object is kept.
		/// </summary>
		private void CloseChannel(bool graceful)
		{
			bool skip = !graceful || !channel.x();
			if (!skip)
			{
				try
				{
					YTd terminate = new YTd(this);
					YTc.n(terminate).Ay();
				}
				catch (System.Exception)
				{
				}
			}
			ReleaseBuffers();
			skip = !useSsh;
			if (!skip)
			{
				channel.h();
			}
			channel.AW(false);
		}
		/// <summary>
		/// Runs a statement of kind `OSl.rs` with no parameters or flags and without preparing.
		/// </summary>
		public El z(string query)
		{
			El result = this.k(query, OSl.rs);
			return result;
		}
		internal El k(string query, OSl kind)
		{
			El result = x(this, YdH.duy.Dv(kind), query, null, 0, false);
			return result;
		}

		/// <summary>
		/// The statement is built by `provider.rK`, so a different provider can supply its own
		/// statement type. `P(prepare)` runs it, and the statement itself is returned as the
		/// result.
		/// </summary>
		public El x(OGu provider, OSW command, string query, TOV parameters, int flags, bool prepare)
		{
			OSK statement = provider.rK(query, parameters, flags, this, command);
			statement.P(prepare);
			El result = statement;
			return result;
		}
		/// <summary>
		/// Fails early when the path does not exist or `mt()` is false. The file stream is closed
		/// in `finally` after the statement has run.
		/// </summary>
		public El Px(OSW command)
		{
			JzM query = command.AZ();
			JFl file = (JFl)query.W();
			OHA path = new OHA(file.V());
			bool found = path.u() && path.mt();
			if (!found)
			{
				throw new System.Exception("File not found, path: " + file.V());
			}
			OTV stream = new OKA(path);
			YdJ statement = new YdJ(file.ToString(), stream, this, command);
			try
			{
				statement.P(false);
			}
			finally
			{
				if (stream != null)
				{
					stream.Hy();
				}
			}
			El result = statement;
			return result;
		}
		/// <summary>
		/// When auto-begin is on and the mode is `OSu.rZ`, sends BEGIN before a statement.
		/// Statements starting with ROLLBACK, BEGIN or COMMIT, in any case, are skipped: "commit;"
		/// sends nothing, while "select 1" and a null statement both send BEGIN first.
		/// </summary>
		public void PP(string statement)
		{
			if (!autoBegin)
			{
				return;
			}
			if (statement != null)
			{
				string upper = statement.ToUpper();
				if (upper.StartsWith("ROLLBACK") || upper.StartsWith("BEGIN") || upper.StartsWith("COMMIT"))
				{
					return;
				}
			}
			if (el() == OSu.rZ)
			{
				z("BEGIN");
			}
		}
		public void AZ()
		{
			z("BEGIN");
		}
		public void eK()
		{
			z("COMMIT");
		}
		public void er()
		{
			z("ROLLBACK");
		}
		public void Pk(bool enabled)
		{
			autoBegin = enabled;
		}
		public bool eG()
		{
			bool result = autoBegin;
			return result;
		}

		internal void Pl(OSu mode)
		{
			transactionMode = mode;
		}
		protected internal OSu el()
		{
			OSu result = transactionMode;
			return result;
		}
		/// <summary>
		/// Collects distinct names through a map keyed by the name, caches them, and returns the
		/// cached list on later calls.
		/// </summary>
		public TJS[] eJ()
		{
			if (catalogNames != null)
			{
				return TJS.n(catalogNames);
			}
			TOK[] catalogs = eF();
			TNV<string, string> unique = new TNV<string, string>();
			for (int index = 0; index < catalogs.Length; index++)
			{
				TOK catalog = catalogs[index];
				string catalogName = catalog.x();
				unique.u(catalogName, catalogName);
			}
			string[] names = new string[unique.f()];
			int position = 0;
			foreach (string catalogName in unique.Values)
			{
				names[position++] = catalogName;
			}
			catalogNames = names;
			TJS[] result = TJS.n(names);
			return result;
		}
		public TOK[] eF()
		{
			OzM reader = new OzM(this);
			TOK[] result = reader.f();
			return result;
		}
		public TOX[] B(string catalog, string schema, JMJ<string> tableTypes)
		{
			Ozc reader = new Ozc(catalog, schema, this, tableTypes);
			TOX[] result = reader.I(this.includeTableTypes);
			return result;
		}

		public TJz[] a(string catalog, string table)
		{
			OzH reader = new OzH(catalog, table, null, this);
			TJz[] result = reader.d();
			return result;
		}
		/// <summary>
		/// Runs on a helper connection, so this connection's wire stays free.
		/// </summary>
		public void E(string catalog, string table, TNV<string, TTz> columns)
		{
			OzK reader = new OzK(catalog, GetHelperConnection(dsm));
			reader.E(table, columns);
		}
		/// <summary>
		/// Returns "" during type queries and for a blank or "0" id. Otherwise it tries the cache
		/// without querying. With `lookup` set, the base-type query runs on the helper connection
		/// of kind `dsj`, not on this one.
		/// </summary>
		public string P(string typeOid, bool lookup)
		{
			if (queryingTypes)
			{
				return "";
			}
			if (cJ.vm(typeOid) || cJ.DE(typeOid, "0"))
			{
				return "";
			}
			string typeName = ResolveTypeName(typeOid, false);
			if (!cJ.vm(typeName))
			{
				return typeName;
			}
			if (!lookup)
			{
				return "";
			}
			OGV helper = GetHelperConnection(dsj);
			string result = helper.ResolveTypeName(typeOid, true);
			return result;
		}
		/// <summary>
		/// Turns a code into a type name, with "text" for codes not listed, and then reads its id
		/// from the cache `Am` loads. A name missing from the cache gives 0; for example, 11 gives
		/// the id stored for "int4".
		/// </summary>
		public int PH(int dataType)
		{
			string typeName = "text";
			switch (dataType)
			{
				case 12:
					typeName = "int8";
					break;
				case 11:
					typeName = "int4";
					break;
				case 10:
					typeName = "int2";
					break;
				case 14:
					typeName = "byte";
					break;
				case 7:
				case 21:
					typeName = "numeric";
					break;
				case 15:
					typeName = "float4";
					break;
				case 8:
					typeName = "float8";
					break;
				case 6:
					typeName = "timestamp";
					break;
				case 17:
					typeName = "time";
					break;
				case 5:
					typeName = "date";
					break;
				case 1:
					typeName = "bytea";
					break;
			}
			int result;
			if (typeOidsByName.ContainsKey(typeName))
			{
				result = typeOidsByName.t(typeName);
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public TOY[] z(string catalog, string schema)
		{
			OzA reader = new OzA(catalog, schema, this);
			TOY[] result = reader.eX();
			return result;
		}
		public TTq[] g(string catalog, string schema, bool flag)
		{
			OzE reader = new OzE(catalog, schema, flag, this);
			TTq[] result = reader.eX();
			return result;
		}

		public TJz[] dG(string catalog, string procedure)
		{
			OzH reader = new OzH(catalog, null, procedure, GetHelperConnection(dsn));
			TJz[] result = reader.d();
			return result;
		}
		public TOc[] rr(string catalog, string table, TNV<TOc, TOr[]> details, bool first, bool second)
		{
			Ozr reader = new Ozr(catalog, table, this, first, second);
			TOc[] result = reader.vG(details);
			return result;
		}
		/// <summary>
		/// Flattens the detail groups that `rr` fills into one array.
		/// </summary>
		public TOr[] P(string catalog, string table, bool first, bool second)
		{
			TNV<TOc, TOr[]> details = new TNV<TOc, TOr[]>();
			this.rr(catalog, table, details, first, second);
			JMJ<TOr> items = new JMJ<TOr>();
			foreach (TOr[] group in details.Y())
			{
				for (int index = 0; index < group.Length; index++)
				{
					items.Add(group[index]);
				}
			}
			TOr[] result = items.W();
			return result;
		}
		public TTl[] dd(string catalog, string table)
		{
			OzX reader = new OzX(catalog, table, this);
			TTl[] result = reader.j();
			return result;
		}

		public static bool PY(string schema)
		{
			bool result = !cJ.vm(schema) && (OKV.B(schema, "information_schema") || OKV.B(schema, "pg_catalog"));
			return result;
		}
		/// <summary>
		/// Attaches at most one buffer set per open channel.
		/// </summary>
		private void AttachBuffers()
		{
			if (sessionBuffers != null)
			{
				return;
			}
			sessionBuffers = new Ydr(this);
			channel.z(sessionBuffers);
		}
		private void ReleaseBuffers()
		{
			channel.z(null);
			if (sessionBuffers != null)
			{
				sessionBuffers.n();
			}
			sessionBuffers = null;
		}
		/// <summary>
		/// Builds and opens the helper on first use and keeps it until `ey` closes it.
		/// </summary>
		private OGV GetHelperConnection(int kind)
		{
			if (helperConnection == null)
			{
				OGV created = factory.TD(connection, kind);
				created.AC();
				helperConnection = created;
			}
			return helperConnection;
		}
		public void ey()
		{
			if (helperConnection != null)
			{
				helperConnection.E(true);
				helperConnection = null;
			}
		}
		/// <summary>
		/// Returns the argument unchanged, but throws the stored status text when a failure has
		/// been recorded.
		/// </summary>
		public bool PR(bool value)
		{
			bool healthy = connectionStatus == null || cJ.DE(connectionStatus, "OK");
			if (!healthy)
			{
				throw new System.Exception(connectionStatus);
			}
			return value;
		}
		public void eX()
		{
			bool skip = !flushSessionBuffersPool || sessionBuffers == null;
			if (!skip)
			{
				sessionBuffers.E();
			}
		}
		public void rQ(int code, string message)
		{
		}
		public void e(string name, int code, string message)
		{
		}
		public void ri(byte[] data, bool flag)
		{
		}
		/// <summary>
		/// Records a failure only when no status is set yet, so an earlier "OK" from `E` is kept.
		/// An exception while notifying the `lN` connection is only logged.
		/// </summary>
		public void ry(int code, string message)
		{
			try
			{
				if (connectionStatus == null)
				{
					connectionStatus = "Connection was forcibly closed";
				}
				if (connection is lN)
				{
					((lN)connection).Qv();
				}
			}
			catch (System.Exception)
			{
				x(2, KE.P, "Connection deactivated : {0}", new object[] { connectionStatus });
			}
		}
		public void rX(int code, string message)
		{
		}
		public void H()
		{
		}
		public void F(byte[] data, string first, string second, string third, bool[] flags)
		{
		}
		public void rG(string message)
		{
		}
		public int eT()
		{
			int result = majorVersion;
			return result;
		}
		public int eb()
		{
			int result = minorVersionFlag;
			return result;
		}
		/// <summary>
		/// Built on first use from the registry, or as `OzY` when none is registered.
		/// </summary>
		public OSP eC()
		{
			if (queryExtension == null)
			{
				queryExtension = (OSP)OSH.r.f((OSH.ui)0);
				if (queryExtension == null)
				{
					queryExtension = new OzY();
				}
			}
			OSP result = queryExtension;
			return result;
		}
		public OSq em()
		{
			OSq result = sessionExtension;
			return result;
		}
		public string[] eU()
		{
			string[] result = visibility;
			return result;
		}
		public string[] eo()
		{
			string[] result = browsableSchemas == null ? ignoredSchemas : null;
			return result;
		}
		public string[] eS()
		{
			string[] result = browsableSchemas;
			return result;
		}
		public bool ew()
		{
			bool result = extendedMetadata;
			return result;
		}
		public bool eN()
		{
			bool result = true;
			return result;
		}
		/// <summary>
		/// Does nothing unless the connection is read-only. A composite query is split, and each
		/// part that is not itself composite is checked in turn; the listed modifying kinds throw.
		/// </summary>
		public void PW(JzM query)
		{
			if (!readOnly)
			{
				return;
			}
			TdX kind = query.R();
			if (kind == TdX._other_query)
			{
				JzM[] parts = JzM.O(query.Y());
				for (int index = 0; index < parts.Length; index++)
				{
					JzM part = parts[index];
					if (part.R() != TdX._other_query)
					{
						PW(part);
					}
				}
			}
			else
			{
				bool allowed = !kind.Equals(TdX._insert) && !kind.Equals(TdX._update) && !kind.Equals(TdX._delete) && !kind.Equals(TdX._drop) && !kind.Equals(TdX._stored_procedure_call);
				if (!allowed)
				{
					throw new System.Exception("INSERT, UPDATE, DELETE, and stored procedure queries not allowed in Readonly mode.");
				}
			}
		}

		public OSK rK(string query, TOV parameters, int flags, OGV owner, OSW command)
		{
			OSK result = new OSK(query, parameters, flags, this, command);
			return result;
		}
		/// <summary>
		/// True while a type query runs, or when result-set metadata fetching is off.
		/// </summary>
		public bool eH()
		{
			bool result = queryingTypes || !fetchResultSetMetadata;
			return result;
		}
		public bool eD()
		{
			bool result = bypassSessionInitialization;
			return result;
		}
		/// <summary>
		/// Returns the schema path from the outermost ancestor down to the given namespace. For
		/// example, the id of `b` in the chain root→a→b gives ["root", "a", "b"], because the
		/// starting row has level 1 and is sorted last. Null is returned when nested schemas are
		/// off, the id is not an unsigned integer, or no rows come back.
		/// </summary>
		public string[] PD(string namespaceOid)
		{
			if (!nestedSchemas)
			{
				return null;
			}
			if (cJ.vm(namespaceOid))
			{
				return null;
			}
			uint oidValue;
			if (!uint.TryParse(namespaceOid, out oidValue))
			{
				return null;
			}
			string query = string.Format("WITH RECURSIVE parent AS ( SELECT oid, nspparent, nspname, 1 AS level from pg_catalog.pg_namespace WHERE oid={0} UNION ALL  SELECT t.oid, t.nspparent, t.nspname, level+1 FROM parent INNER JOIN pg_catalog.pg_namespace t ON t.oid=parent.nspparent) SELECT nspname FROM parent ORDER BY level DESC", oidValue);
			JMJ<string> names = new JMJ<string>();
			El rows = z(query);
			while (rows.Jv())
			{
				string schemaName = (string)rows.Ge(0, 16);
				names.Add(schemaName);
			}
			if (names.Ty() == 0)
			{
				return null;
			}
			else
			{
				string[] result = names.W();
				return result;
			}
		}
		public bool ev()
		{
			bool result = stripOutNulls;
			return result;
		}
		/// <summary>
		/// Pending statements are cancelled either when configured or whenever the mode is
		/// `OSu.rm`.
		/// </summary>
		public bool eA()
		{
			bool result = cancelPendingStatement || el() == OSu.rm;
			return result;
		}

		public OPu PG(int size)
		{
			OPu result = chunkPool.Ho(size);
			return result;
		}
		public YOP ee()
		{
			YOP result = new YOP(connection);
			return result;
		}
		public qY ep()
		{
			qY result = connection;
			return result;
		}
		public bool eZ()
		{
			bool result = browsePartitions || crdbVersion != null;
			return result;
		}
		public bool pK()
		{
			bool result = includeTableTypes;
			return result;
		}
		public bool pr()
		{
			bool result = supportUnboundedColumns;
			return result;
		}
		/// <summary>
		/// Fetching in blocks needs both a positive fetch size and mode `OSu.rm`.
		/// </summary>
		public bool pG()
		{
			bool result = fetchSize > 0 && el() == OSu.rm;
			return result;
		}
		public int pl()
		{
			int result = fetchSize > 0 ? fetchSize : 0;
			return result;
		}
		/// <summary>
		/// Simple commands always use `ObS`; others use the insert handler when "InsertMode" set
		/// one, and `ObF` otherwise.
		/// </summary>
		public virtual OlN TN(OSW command, bool simple)
		{
			OlN result;
			if (simple)
			{
				result = new ObS(command);
			}
			else
			{
				if (insertHandler != null)
				{
					result = insertHandler.Dl(command);
				}
				else
				{
					result = new ObF(command);
				}
			}
			return result;
		}

		public OGO pJ()
		{
			OGO result = insertHandler;
			return result;
		}

		public bool pF()
		{
			bool result = !blockParallelStageUpload;
			return result;
		}
		public bool pQ()
		{
			bool result = j(connection, "QueryPassthrough");
			return result;
		}
		public int pi()
		{
			int result = maxConnectionBuffers;
			return result;
		}
		/// <summary>
		/// A null catalog or the current database name is accepted. When the database name is
		/// unknown, the server is asked: if it names the requested catalog, that name is stored and
		/// accepted. Otherwise it throws; a failed query is logged, and the message then lacks the
		/// extra sentence.
		/// </summary>
		public void PU(string catalog)
		{
			if (catalog == null)
			{
				return;
			}
			if (catalog.Equals(database))
			{
				return;
			}
			string message = "Catalog cannot be changed.";
			if (cJ.vm(database))
			{
				El rows = z("select current_database()");
				try
				{
					if (rows.Jv())
					{
						string current = (string)rows.Ge(0, 16);
						if (catalog.Equals(current))
						{
							database = current;
							return;
						}
					}
					message += " New connection required to connect to a different database.";
				}
				catch (System.Exception)
				{
					x(2, KE.P, "Cannot access current database.", new object[0]);
				}
				finally
				{
					rows.JA();
				}
			}
			throw new System.Exception(message);
		}
		/// <summary>
		/// A registered statement, when present, replaces the default version query.
		/// </summary>
		public string py()
		{
			string custom = (string)OSH.r.f((OSH.ui)7);
			string result = custom == null ? "SELECT * FROM VERSION()" : custom;
			return result;
		}

		public bool pX()
		{
			bool result = ignoreUuidType;
			return result;
		}
		public bool pT()
		{
			bool result = ignoreTimeType;
			return result;
		}
		/// <summary>
		/// Base behaviour returns no value or false; subclasses can override these virtual members.
		/// </summary>
		public virtual OGr DQ(byte code)
		{
			OGr result = null;
			return result;
		}
		public virtual bool Di(OGr value)
		{
			bool result = false;
			return result;
		}
		public virtual OGX vZ()
		{
			OGX result = null;
			return result;
		}
		public string Pn(string name)
		{
			string result = name;
			return result;
		}
		public OSN pb()
		{
			OSN result = null;
			return result;
		}
	}
}
