/*
 * Holds one server connection. The constructor reads connection properties into fields. hv() opens
 * the channel with any SSH, firewall and SSL settings, runs the startup exchange, feeds the
 * parameters the server reports back through SetProperty, and sends session commands such as time
 * zone and search path. Queries take the shared channel with n() and give it back with V(); these
 * pair on a one-permit semaphore and a table of request ids used for cancellation. Type names are
 * cached in static tables shared by all instances under one lock, and some metadata lookups run on
 * a helper connection created on first use.
 */
using System;
using System.Text;
using System.Threading;

namespace pelnefen
{
	internal class QIy : Fs, QIc
	{
		/// <summary>
		/// Created once by OpenChannel and then reused. CloseChannel switches it off but keeps the
		/// object, so a later OpenChannel call returns early instead of building a new one.
		/// </summary>
		private QnA channel;

		/// <summary>
		/// Created by AttachHandler the first time a query acquires the channel, and dropped by
		/// DetachHandler when the channel closes. n() hands it to the acquiring query.
		/// </summary>
		private QmK messageHandler;

		private string connectionName;

		/// <summary>
		/// 0 for the main connection. Positive values (the dd* constants) are appended to the
		/// connection name, make InitializeSession skip session setup, and make OpenChannel skip
		/// passing this object to channel.RI.
		/// </summary>
		private int connectionIndex;

		private string user;

		private string database;

		private string serverVersion;

		private string serverTimeZone;

		private bool convertDateTimeToGmt;

		/// <summary>
		/// Leading number of server_version: "9.6" gives 9. It becomes 7 if that part fails to
		/// parse.
		/// </summary>
		private int majorVersion;

		/// <summary>
		/// The process id and secret key returned by the startup exchange. SendCancel sends them
		/// from a separate connection so the server can identify this session.
		/// </summary>
		private int backendProcessId;

		private int backendSecretKey;

		private string firewallType;

		private string firewallServer;

		private int firewallPort;

		private string firewallUser;

		private string firewallPassword;

		private int sslClientCertType;

		private string sslClientCert;

		private string sslClientCertPassword;

		private string sslClientCertSubject;

		private string sslServerCert;

		private bool useSsh;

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
		/// Filled from "schema" or "BrowsAbleSchemas", whichever first yields a non-empty list. It
		/// is sent as search_path, and while it is set Dh() returns null instead of ignoredSchemas.
		/// </summary>
		private string[] schemas;

		private Vn formatter;

		private Vn gmtFormatter;

		/// <summary>
		/// Set only while n() replays a transaction switch through Qsn.W. While it is set, n()
		/// returns the current handler at once and V() returns without releasing, so no call made
		/// during the switch waits for the single permit or gives it back.
		/// </summary>
		private bool switchingQuery;

		/// <summary>
		/// Both tables are shared by every instance and filled once by wT(true) under
		/// typeCacheLock. The first maps oid text to type name; the second maps type name to
		/// numeric oid and is read by wn().
		/// </summary>
		private static FFj<string, string> typeNamesByOid = null;

		private static FFj<string, int> typeOidsByName = null;

		private static object typeCacheLock = new object();

		/// <summary>
		/// The first two formats differ only in the second pattern (@ versus $ prefix). dcs also
		/// drops the quotes from the first pattern and sets the last flag.
		/// </summary>
		public static Ahj dcq = new Ahj("\"{0}\"", "@{0}", true, false, true, false, false);

		public static Ahj dcr = new Ahj("\"{0}\"", "${0}", true, false, true, false, false);

		public static Ahj dcs = new Ahj("{0}", "${0}", true, false, true, false, true);

		private VI environment;

		/// <summary>
		/// The single helper connection, made by GetAuxiliaryConnection and closed by Da(). The
		/// index passed by the first request is the one it keeps; later requests reuse it whatever
		/// index they pass.
		/// </summary>
		private QIy auxiliaryConnection;

		/// <summary>
		/// null after hv(), and "OK" once Q() closes the connection. Any other text is set by j()
		/// on a forced disconnect and makes XV() throw.
		/// </summary>
		private string closeStatus;

		private QhQ dialect;

		private bool preparedStatementsEnabled;

		private bool extendedFeatureEnabled;

		private bool nestedSchemasEnabled;

		/// <summary>
		/// The only names accepted in the "Visibility" property, filled by the static constructor.
		/// </summary>
		private static FFj<string, string> supportedPrivileges = new FFj<string, string>();

		private nT settings;

		private PZ properties;

		private string s3Bucket;

		private bool useS3Staging;

		/// <summary>
		/// Chunk size for hex-encoding streams in Y(object, Feh). bufferPool is built from it as
		/// 512, 4096 and 32768.
		/// </summary>
		private static int bufferSize = 512;

		private static readonly char[] HexDigits = new char[]
		{
			'0', '1', '2', '3', '4', '5', '6', '7',
			'8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
		};

		/// <summary>
		/// Connection index values. ddp, ddq, dds and ddt are passed when helper connections are
		/// created: for type lookup, cancel, key lookup and procedure columns.
		/// </summary>
		public static int ddo = 0;

		public static int ddp = 1;

		public static int ddq = 2;

		public static int ddr = 3;

		public static int dds = 4;

		public static int ddt = 5;

		public static int ddu = 6;

		private string clientEncoding = "UTF-8";

		private string password = "";

		private string timeZone = null;

		/// <summary>
		/// ApplyProperties rejects negative values and turns 0 into int.MaxValue.
		/// </summary>
		private int timeout = 10;

		private string server = "localhost";

		private int port = 5432;

		/// <summary>
		/// Stays 0 until server_version arrives. It then becomes 1, except for 8.0.x versions,
		/// which keep 0.
		/// </summary>
		private int compatibilityLevel = 0;

		private QIK transactionMode = QIK.Implicit;

		private bool autoCommit = true;

		private bool useSsl = Qxh.daq;

		/// <summary>
		/// One permit: n() takes it for a query and V() returns it. CancelRequest also uses this
		/// object as a monitor lock, which is separate from the permit.
		/// </summary>
		private Semaphore channelSemaphore = new Semaphore(1, 1);

		/// <summary>
		/// Maps request id to a cancelled flag. n() registers unseen ids of the active query as
		/// false. CancelRequest and MarkAllCancelled set flags to true, and the wait loop in n()
		/// throws when it finds true. V() removes the entry.
		/// </summary>
		private FFj<string, bool> cancelRequests = new FFj<string, bool>();

		private QhA activeQuery = null;

		private int verbosity = 0;

		private string logFile = null;

		/// <summary>
		/// True while a type query runs. During that time wJ() returns an empty string and Db()
		/// reports true, so no further type lookup starts from inside the type query.
		/// </summary>
		private bool loadingTypes = false;

		private string[] catalogNames = null;

		private Qxd credentials = null;

		private string[] privilegeRestrictions = null;

		private string[] ignoredSchemas = null;

		private bool fetchResultSetMetadata = !Qxh.daq;

		private bool ignoreTableNameReference = false;

		private bool bypassSessionInitialization = false;

		private bool readOnly = false;

		private bool stripOutNulls = false;

		private bool cancelPendingStatement = false;

		private string s3BucketFolder = "";

		private Qsr bufferPool = new Qsr(QIy.bufferSize, 8 * QIy.bufferSize, 64 * QIy.bufferSize);

		/// <summary>
		/// Each key and value is the same upper-case word. SetPrivilegeRestrictions rejects any
		/// name that is not among these five keys.
		/// </summary>
		static QIy()
		{
			QIy.supportedPrivileges.o("SELECT", "SELECT");
			QIy.supportedPrivileges.o("INSERT", "INSERT");
			QIy.supportedPrivileges.o("UPDATE", "UPDATE");
			QIy.supportedPrivileges.o("DELETE", "DELETE");
			QIy.supportedPrivileges.o("REFERENCES", "REFERENCES");
		}

		/// <summary>
		/// Logging is set up first because later steps, such as ValidateClientEncoding, write log
		/// lines. Formatters are built before ApplyProperties walks every property.
		/// </summary>
		public QIy(VI environment, PZ properties, int connectionIndex)
		{
			this.properties = properties;
			this.connectionIndex = connectionIndex;
			this.settings = ((cT)properties).yi();
			// A helper connection appends its index to the name: "main" with index 2 becomes
			// "main.2".
			this.connectionName = properties.Ow("_userconnection");
			if (this.connectionIndex > 0)
			{
				this.connectionName = string.Format("{0}.{1}", this.connectionName, connectionIndex);
			}
			this.InitializeLogging(properties);
			this.readOnly = QIy.Q(properties, "readonly");
			this.InitializeFormatters(properties);
			this.ApplyProperties(properties);
			this.ValidateClientEncoding();
			this.environment = environment;
			// A feature counts as enabled only when its QIV registry value equals QIV.ddv. The
			// extended feature is always off here.
			this.preparedStatementsEnabled = QIV.F.d(QIV.Vx.PreparedStatements) == QIV.ddv;
			this.extendedFeatureEnabled = false;
			this.nestedSchemasEnabled = QIV.F.d(QIV.Vx.NestedSchemas) == QIV.ddv;
		}

		/// <summary>
		/// gmtFormatter is copied from the base formatter after the base gets ef(false) and ej("").
		/// Both then receive the same convertdatetimetogmt flag through eR, and only the copy also
		/// gets ef from that flag.
		/// </summary>
		private void InitializeFormatters(PZ properties)
		{
			this.formatter = ((cT)properties).Oz().d();
			this.formatter.ef(false);
			this.formatter.ej("");
			this.gmtFormatter = this.formatter.d();
			this.gmtFormatter.ej("");
			bool convertToGmt = QIy.Q(properties, "convertdatetimetogmt");
			this.gmtFormatter.eR(convertToGmt);
			this.formatter.eR(convertToGmt);
			this.gmtFormatter.ef(convertToGmt);
		}

		/// <summary>
		/// Encoding.GetEncoding throws ArgumentException for an unknown name. That case is rethrown
		/// as an exception naming the encoding.
		/// </summary>
		private void ValidateClientEncoding()
		{
			try
			{
				Encoding.GetEncoding(this.clientEncoding);
				this.Y("Test client encoding ok: " + this.clientEncoding, 4);
			}
			catch (Exception ex)
			{
				if (ex is ArgumentException)
				{
					throw new Exception("Unsupported client encoding: " + this.clientEncoding);
				}
			}
		}

		/// <summary>
		/// The log file is kept only when verbosity is at least 1. With verbosity 0 or no file, J()
		/// is false at every level and Y() writes nothing.
		/// </summary>
		private void InitializeLogging(PZ properties)
		{
			this.verbosity = QIy.ParseInt(properties.Ow("verbosity"), 0);
			string file = properties.Ow("logfile");
			file = (string.IsNullOrEmpty(file) ? null : file);
			this.logFile = ((this.verbosity >= 1) ? file : null);
		}

		/// <summary>
		/// Credentials load first so that hs() and hi() can prefer them. Every property name is
		/// routed through SetProperty, and the timeout and S3 checks run only after all names are
		/// applied.
		/// </summary>
		private void ApplyProperties(PZ properties)
		{
			this.LoadCredentials();
			FrG<string> enumerator = properties.OR().V();
			try
			{
				while (enumerator.MoveNext())
				{
					string name = enumerator.Current;
					this.SetProperty(name, properties.Ow(name));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			if (this.timeout < 0)
			{
				throw new Exception("Timeout value should be zero or positive integer number");
			}
			if (this.timeout == 0)
			{
				this.timeout = int.MaxValue;
			}
			// If no S3 staging plug-in is registered, staging is quietly switched off and the
			// bucket and key checks are skipped.
			if (this.useS3Staging)
			{
				QIZ staging = (QIZ)QIV.F.d(QIV.Vx.S3Staging);
				if (staging == null)
				{
					this.useS3Staging = false;
					return;
				}
				if (hP.ul(this.s3Bucket))
				{
					throw new Exception("Unknown AWS S3 bucket name to use for bulk staging.");
				}
				if (hP.ul(properties.Ow("AWSAccessKey")))
				{
					throw new Exception("Unknown access key to connect to AWS S3.");
				}
				if (hP.ul(properties.Ow("AWSSecretKey")))
				{
					throw new Exception("Unknown secret key to connect to AWS S3.");
				}
			}
		}

		/// <summary>
		/// Returns defaultValue when hP.ul(value) holds or when int.Parse throws. For example, both
		/// "abc" and "99999999999" (overflow) give the default.
		/// </summary>
		private static int ParseInt(string value, int defaultValue)
		{
			int result;
			try
			{
				result = (hP.ul(value) ? defaultValue : int.Parse(value));
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Writes two upper-case hex digits per byte, high nibble first, for the first count bytes:
		/// 0xAF becomes "AF". A count of zero or less writes nothing, and count must not exceed
		/// bytes.Length.
		/// </summary>
		public static void m(Feh builder, byte[] bytes, int count)
		{
			int index = 0;
			while (index < count)
			{
				builder.fs(QIy.HexDigits[(bytes[index] & 240) >> 4]);
				builder.fs(QIy.HexDigits[(int)(bytes[index] & 15)]);
				index++;
			}
		}

		/// <summary>
		/// A dc exception from hP.iK gives false instead of propagating.
		/// </summary>
		public static bool Q(PZ properties, string name)
		{
			bool result;
			try
			{
				result = hP.iK(properties.Ow(name), false);
			}
			catch (dc)
			{
				result = false;
			}
			return result;
		}

		public static bool S(object value)
		{
			return value is string || value is char || value is dK || value is Guid || value is byte;
		}

		/// <summary>
		/// The order matters. The channel must be open before the startup exchange. The startup
		/// parameters, such as server_version and servertimezone, pass through SetProperty before
		/// InitializeSession uses them, and the backend ids are stored before any cancel could need
		/// them.
		/// </summary>
		private void Connect()
		{
			this.OpenChannel();
			QsA startup = new QsA(this, this.useSsl);
			Qsn.W(startup);
			FrG<string[]> parameters = startup.S().V();
			try
			{
				while (parameters.MoveNext())
				{
					string[] parameter = parameters.Current;
					this.SetProperty(parameter[0], parameter[1]);
				}
			}
			finally
			{
				if (parameters != null)
				{
					((IDisposable)parameters).Dispose();
				}
			}
			this.backendProcessId = startup.u();
			this.backendSecretKey = startup.T();
			this.InitializeSession();
			this.LogConnection();
		}

		public string hf()
		{
			return this.connectionName;
		}

		/// <summary>
		/// Only the active query can be cancelled. A separate connection with index ddq sends the
		/// cancel carrying this session's process id and key, so this connection's busy channel is
		/// not used.
		/// </summary>
		public void r(QhA query)
		{
			if (query == this.activeQuery)
			{
				new QIy(this.environment, this.properties, QIy.ddq).SendCancel(this.backendProcessId, this.backendSecretKey, this.useSsl);
			}
		}

		/// <summary>
		/// Only named statements are closed; an unnamed statement sends nothing.
		/// </summary>
		public void G(string statementName, QIW statement)
		{
			if (!hP.ul(statementName))
			{
				this.d(statementName, statement);
			}
		}

		/// <summary>
		/// Opens this helper's own channel, sends one cancel message, and closes the channel
		/// without the graceful terminate message.
		/// </summary>
		private void SendCancel(int processId, int secretKey, bool ssl)
		{
			this.OpenChannel();
			Qsn.o(2, this, "Request to cancel query.");
			QsQ cancelRequest = new QsQ(this, processId, secretKey, ssl);
			Qsn.W(cancelRequest);
			this.CloseChannel(false);
		}

		internal void d(string statementName, QIW statement)
		{
			Qsn.o(2, this, "Request to close query statement.");
			Qsm closeRequest = new Qsm(statementName, this, statement);
			Qsn.W(closeRequest);
		}

		private string Concat(string first, string second)
		{
			string result = string.Format("{0}{1}", first, second);
			return result;
		}

		/// <summary>
		/// Doubles single quotes: O'Brien becomes O''Brien. Every value placed inside '...' in the
		/// SQL built here goes through it; null stays null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// The main connection loads the type cache first, and that already runs a query on the
		/// channel. Helper connections, and connections with BypassSessionInitialization, stop
		/// there without sending any SET commands.
		/// </summary>
		private void InitializeSession()
		{
			if (this.connectionIndex == 0)
			{
				this.wT(true);
			}
			if (this.connectionIndex > 0 || this.Dj())
			{
				this.Y("Session customization bypassed", 2);
			}
			else
			{
				// The offset is built from the local UTC offset with the sign reversed. For
				// example, UTC+05:30 gives hours 5 and minutes 30 with sign "-", which yields
				// "-05:30", while UTC-03:00 gives "+03:00".
				if (Qxh.dar && hP.ul(this.timeZone))
				{
					TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
					TimeSpan utcOffset = currentTimeZone.GetUtcOffset(DateTime.Now);
					string sign = "-";
					int minutes = utcOffset.Minutes;
					int hours = utcOffset.Hours;
					if (minutes < 0)
					{
						minutes = -minutes;
					}
					if (hours < 0)
					{
						hours = -hours;
						sign = "+";
					}
					string offset = string.Format("{0}{1}:{2}", sign, hours.ToString("D2"), minutes.ToString("D2"));
					this.timeZone = offset;
				}
				bool sendTimeZone = !hP.ul(this.timeZone);
				if (this.J(1))
				{
					if (sendTimeZone)
					{
						this.Y(this.Concat("Client time zone (including DST): ", this.timeZone), 1);
					}
					else
					{
						this.Y("Sending client time zone suppressed", 1);
					}
				}
				// All commands are joined into one string and sent with a single wr() call. For
				// example, schemas {a, b} add "SET search_path TO 'a','b';".
				Feh commands = new Feh();
				if (sendTimeZone)
				{
					commands.fs("SET TIME ZONE '" + QIy.EscapeLiteral(this.timeZone) + "';");
				}
				commands.fs("SET extra_float_digits=2;");
				if (this.schemas != null)
				{
					commands.fs("SET search_path TO ");
					bool separate = false;
					string[] array = this.schemas;
					for (int i = 0; i < array.Length; i++)
					{
						string schema = array[i];
						if (separate)
						{
							commands.fs(",");
						}
						commands.fs("'").fs(QIy.EscapeLiteral(schema)).fs("'");
						separate = true;
					}
					commands.fs(";");
				}
				this.wr(commands.ToString());
			}
		}

		/// <summary>
		/// The message is built only when level 1 logging is active.
		/// </summary>
		private void LogConnection()
		{
			if (!this.J(1))
			{
				return;
			}
			string version = this.Concat("server version '", this.serverVersion + "'");
			string zone = this.Concat("; server timezone '", this.serverTimeZone + "'");
			string message = this.Concat("Successfully connected to server [", version + zone + "]");
			this.Y(message, 1);
		}

		/// <summary>
		/// null, PFXFILE and any unmatched name all map to 2. SSHPUBLIC_KEY_FILE maps to 13 and
		/// SSHPUBLIC_KEY_BLOB to 10, so the codes do not follow the order of the checks.
		/// </summary>
		private static int ParseCertificateStoreType(string value)
		{
			if (value == null)
			{
				return 2;
			}
			if (fpp202c.FeQ.Q(value, "USER"))
			{
				return 0;
			}
			if (fpp202c.FeQ.Q(value, "MACHINE"))
			{
				return 1;
			}
			if (fpp202c.FeQ.Q(value, "PFXFILE"))
			{
				return 2;
			}
			if (fpp202c.FeQ.Q(value, "PFXBLOB"))
			{
				return 3;
			}
			if (fpp202c.FeQ.Q(value, "JKSFILE"))
			{
				return 4;
			}
			if (fpp202c.FeQ.Q(value, "JKSBLOB"))
			{
				return 5;
			}
			if (fpp202c.FeQ.Q(value, "PEMKEY_FILE"))
			{
				return 6;
			}
			if (fpp202c.FeQ.Q(value, "PEMKEY_BLOB"))
			{
				return 7;
			}
			if (fpp202c.FeQ.Q(value, "PUBLIC_KEY_FILE"))
			{
				return 8;
			}
			if (fpp202c.FeQ.Q(value, "PUBLIC_KEY_BLOB"))
			{
				return 9;
			}
			if (fpp202c.FeQ.Q(value, "SSHPUBLIC_KEY_FILE"))
			{
				return 13;
			}
			if (fpp202c.FeQ.Q(value, "SSHPUBLIC_KEY_BLOB"))
			{
				return 10;
			}
			if (fpp202c.FeQ.Q(value, "P7BFILE"))
			{
				return 11;
			}
			return 2;
		}

		/// <summary>
		/// If hP.Ey returns null, the previous restrictions stay in place. Each item is upper-cased
		/// and checked against supportedPrivileges, and an unknown name throws. A name repeated in
		/// another case is stored once, keeping the spelling seen first.
		/// </summary>
		private void SetPrivilegeRestrictions(string value)
		{
			string[] items = hP.Ey(value, ",");
			if (items == null)
			{
				return;
			}
			FFj<string, string> restrictions = new FFj<string, string>();
			foreach (string item in items)
			{
				if (hP.ul(item))
				{
					continue;
				}
				string key = item.ToUpper();
				if (!QIy.supportedPrivileges.ContainsKey(key))
				{
					throw new Exception("Not supported privilege restriction: " + key);
				}
				if (!restrictions.ContainsKey(key))
				{
					restrictions.o(key, item);
				}
			}
			this.privilegeRestrictions = new string[restrictions.I()];
			int index = 0;
			foreach (string restriction in restrictions.x())
			{
				this.privilegeRestrictions[index++] = restriction;
			}
		}

		/// <summary>
		/// Returns null rather than an empty array, so callers treat "no list" and "empty list" the
		/// same way.
		/// </summary>
		private string[] SplitList(string value)
		{
			string[] result;
			if (!hP.ul(value))
			{
				string[] items = hP.EA(value, true, ",");
				result = ((items == null || items.Length == 0) ? null : items);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Handles both user properties and the parameters the server reports at startup, so
		/// server_version and servertimezone normally arrive here from Connect(). "user" always
		/// overwrites, while "username" fills user only if it is still unset.
		/// </summary>
		private void SetProperty(string name, string value)
		{
			if (fpp202c.FeQ.Q(name, "user"))
			{
				this.user = value;
			}
			else if (fpp202c.FeQ.Q(name, "username"))
			{
				if (hP.ul(this.user))
				{
					this.user = value;
				}
			}
			else if (fpp202c.FeQ.Q(name, "password"))
			{
				this.password = value;
			}
			else if (fpp202c.FeQ.Q(name, "database"))
			{
				this.database = value;
			}
			else if (fpp202c.FeQ.Q(name, "server") || fpp202c.FeQ.Q(name, "host"))
			{
				this.server = ((value == null || value.Length == 0) ? "localhost" : value);
			}
			else if (fpp202c.FeQ.Q(name, "port"))
			{
				this.port = QIy.ParseInt(value, 5432);
			}
			else if (fpp202c.FeQ.Q(name, "UseSSL"))
			{
				this.useSsl = hP.iK(value, false);
			}
			else if (fpp202c.FeQ.Q(name, "SSLClientCertType"))
			{
				this.sslClientCertType = QIy.ParseCertificateStoreType(value);
			}
			else if (fpp202c.FeQ.Q(name, "SSLClientCert"))
			{
				this.sslClientCert = value;
			}
			else if (fpp202c.FeQ.Q(name, "SSLClientCertPassword"))
			{
				this.sslClientCertPassword = value;
			}
			else if (fpp202c.FeQ.Q(name, "SSLClientCertSubject"))
			{
				this.sslClientCertSubject = value;
			}
			else if (fpp202c.FeQ.Q(name, "SSLServerCert"))
			{
				this.sslServerCert = value;
			}
			else if (fpp202c.FeQ.Q(name, "FirewallServer"))
			{
				this.firewallServer = value;
			}
			else if (fpp202c.FeQ.Q(name, "FirewallUser"))
			{
				this.firewallUser = value;
			}
			else if (fpp202c.FeQ.Q(name, "FirewallPassword"))
			{
				this.firewallPassword = value;
			}
			else if (fpp202c.FeQ.Q(name, "FirewallPort"))
			{
				this.firewallPort = QIy.ParseInt(value, 0);
			}
			else if (fpp202c.FeQ.Q(name, "FirewallType"))
			{
				this.firewallType = value;
			}
			else if (fpp202c.FeQ.Q(name, "Timeout"))
			{
				this.timeout = QIy.ParseInt(value, 10);
			}
			else if (fpp202c.FeQ.Q(name, "UseSSH"))
			{
				this.useSsh = hP.iK(value, false);
			}
			else if (fpp202c.FeQ.Q(name, "SSHClientCertType"))
			{
				this.sshClientCertType = QIy.ParseCertificateStoreType(value);
			}
			else if (fpp202c.FeQ.Q(name, "SSHClientCert"))
			{
				this.sshClientCert = value;
			}
			else if (fpp202c.FeQ.Q(name, "SSHClientCertPassword"))
			{
				this.sshClientCertPassword = value;
			}
			else if (fpp202c.FeQ.Q(name, "SSHClientCertSubject"))
			{
				this.sshClientCertSubject = value;
			}
			else if (fpp202c.FeQ.Q(name, "SSHServer"))
			{
				this.sshServer = value;
			}
			if (fpp202c.FeQ.Q(name, "SSHPort"))
			{
				this.sshPort = QIy.ParseInt(value, 0);
			}
			if (fpp202c.FeQ.Q(name, "SSHUser"))
			{
				this.sshUser = value;
			}
			if (fpp202c.FeQ.Q(name, "SSHPassword"))
			{
				this.sshPassword = value;
			}
			if (fpp202c.FeQ.Q(name, "SSHServerFingerPrint"))
			{
				this.sshServerFingerprint = value;
			}
			else if (fpp202c.FeQ.Q(name, "server_version"))
			{
				// Worked examples: "8.0.3" gives major 8 and minor "0", so level 0. "8.4" gives
				// level 1, and "12.3" gives major 12 and level 1. "10beta" fails to parse, so
				// major becomes 7.
				this.serverVersion = value;
				string[] parts = hP.Ey(value, ".");
				if (parts != null)
				{
					if (parts.Length > 0)
					{
						this.majorVersion = QIy.ParseInt(parts[0], 7);
					}
					this.compatibilityLevel = 1;
					if (this.majorVersion == 8 && parts.Length > 1)
					{
						string minor = parts[1];
						if (!hP.ul(minor) && minor.StartsWith("0"))
						{
							this.compatibilityLevel = 0;
						}
					}
				}
			}
			// The first non-empty list wins; a later "schema" or "BrowsAbleSchemas" is ignored.
			if (fpp202c.FeQ.Q(name, "schema"))
			{
				if (this.schemas == null || this.schemas.Length == 0)
				{
					this.schemas = this.SplitList(value);
				}
			}
			else if (fpp202c.FeQ.Q(name, "BrowsAbleSchemas"))
			{
				if (this.schemas == null || this.schemas.Length == 0)
				{
					this.schemas = this.SplitList(value);
				}
			}
			else if (fpp202c.FeQ.Q(name, "TimeZone"))
			{
				this.timeZone = value;
			}
			else if (fpp202c.FeQ.Q(name, "servertimezone"))
			{
				this.serverTimeZone = value;
			}
			else if (fpp202c.FeQ.Q(name, "convertdatetimetogmt"))
			{
				this.convertDateTimeToGmt = hP.iK(value, false);
			}
			else if (fpp202c.FeQ.Q(name, "Visibility"))
			{
				this.SetPrivilegeRestrictions(value);
			}
			else if (fpp202c.FeQ.Q(name, "IgnoredSchemas"))
			{
				this.ignoredSchemas = this.SplitList(value);
			}
			else if (fpp202c.FeQ.Q(name, "IgnoreResultSetTableNameReference"))
			{
				// Acts only when Qxh.daq holds. Once it is set, a later FetchResultSetMetadata is
				// ignored, and an earlier one is overridden, so metadata fetching ends up off
				// whichever of the two comes first.
				if (Qxh.daq)
				{
					if (hP.iK(value, false))
					{
						this.fetchResultSetMetadata = false;
						this.ignoreTableNameReference = true;
					}
				}
			}
			else if (fpp202c.FeQ.Q(name, "FetchResultSetMetadata"))
			{
				if (!this.ignoreTableNameReference)
				{
					this.fetchResultSetMetadata = hP.iK(value, Qxh.daq);
				}
			}
			else if (fpp202c.FeQ.Q(name, "BypassSessionInitialization"))
			{
				this.bypassSessionInitialization = hP.iK(value, false);
			}
			else if (fpp202c.FeQ.Q(name, "StripOutNulls"))
			{
				this.stripOutNulls = hP.iK(value, false);
			}
			else if (fpp202c.FeQ.Q(name, "CancelPendingStatement"))
			{
				this.cancelPendingStatement = hP.iK(value, false);
			}
			else if (fpp202c.FeQ.Q(name, "S3Bucket"))
			{
				this.s3Bucket = value;
			}
			else if (fpp202c.FeQ.Q(name, "S3BucketFolder"))
			{
				this.s3BucketFolder = value;
			}
			else if (fpp202c.FeQ.Q(name, "InsertMode"))
			{
				this.useS3Staging = hP.@is(value, "S3Staging");
			}
			else if (fpp202c.FeQ.Q(name, "SupportNativeDataType"))
			{
				// The flag reaches the provider only when the properties object is an sA and its
				// GP provider is a QmF; otherwise it is dropped.
				bool supportNative = hP.iK(value, false);
				if (this.properties is sA)
				{
					GP provider = (GP)((sA)this.properties).Of(typeof(GP));
					if (provider is QmF)
					{
						((QmF)provider).F(supportNative);
					}
				}
			}
		}

		/// <summary>
		/// Byte arrays and FsV streams become hex literals: {0x01, 0xFF} gives '\x01FF'::bytea. If
		/// the caller supplies a builder, output is appended to it and null is returned; otherwise
		/// a new builder is used and its text returned. Any other value goes through the formatter,
		/// and a null literal becomes the text null.
		/// </summary>
		public string Y(object value, Feh builder)
		{
			bool ownsBuilder = builder == null;
			string result;
			if (value is byte[])
			{
				builder = (ownsBuilder ? new Feh() : builder);
				builder.fs('\'').fs("\\x");
				byte[] bytes = (byte[])value;
				QIy.m(builder, bytes, bytes.Length);
				builder.fs('\'').fs("::bytea");
				result = (ownsBuilder ? builder.ToString() : null);
			}
			else if (value is FsV)
			{
				FsV stream = (FsV)value;
				builder = (ownsBuilder ? new Feh() : builder);
				builder.fs('\'').fs("\\x");
				// The stream is copied in pooled chunks of at most 512 bytes. The loop ends when
				// RU() reaches 0 or a read returns a negative count, and the buffer goes back to
				// the pool in finally.
				QsB buffer = this.XS(QIy.bufferSize);
				try
				{
					byte[] bytes = buffer.C();
					int read = 0;
					while (stream.RU() > 0 && read >= 0)
					{
						read = stream.Oa(bytes, 0, Math.Min(stream.RU(), QIy.bufferSize));
						QIy.m(builder, bytes, read);
					}
				}
				finally
				{
					buffer.o();
				}
				builder.fs('\'').fs("::bytea");
				result = (ownsBuilder ? builder.ToString() : null);
			}
			else
			{
				string literal = this.hh().wO(value);
				result = ((literal == null) ? "null" : literal);
			}
			return result;
		}

		/// <summary>
		/// A level is logged only when a log file is set and the level is at most verbosity. With
		/// verbosity 2, levels 1 and 2 are written but level 4 is not.
		/// </summary>
		public bool J(int level)
		{
			return this.logFile != null && level <= this.verbosity;
		}

		/// <summary>
		/// message always passes through string.Format, even with no args, so literal braces in it
		/// must be doubled.
		/// </summary>
		public void Y(string message, int level, params object[] args)
		{
			if (!this.J(level))
			{
				return;
			}
			message = string.Format(message, args);
			string line = string.Format("[Connection: {0}] {1}", this.connectionName, message);
			dh.x(this.logFile).l(level, line);
		}

		public Vn hh()
		{
			return this.formatter;
		}

		public Vn hD()
		{
			return this.gmtFormatter;
		}

		/// <summary>
		/// A query whose hi() is true skips the semaphore and just becomes active. Otherwise each
		/// failed Qsn.x attempt checks the active query's request id. An id flagged true is removed
		/// and Qsc(false) is thrown, and an unseen id is registered as false. An active query that
		/// reports hi() is told tg(true) on every pass, and each pass sleeps 10 ms, or 210 ms when
		/// nothing is active.
		/// </summary>
		public QmK n(QhA query)
		{
			if (this.switchingQuery)
			{
				return this.messageHandler;
			}
			if (!query.hi())
			{
				int waitCount = 0;
				int busyCount = 0;
				int idleCount = 0;
				while (!Qsn.x(this.channelSemaphore))
				{
					QhA current = this.activeQuery;
					string requestId = current.hs().Dk();
					if (!hP.ul(requestId))
					{
						lock (this.cancelRequests)
						{
							if (this.cancelRequests.ContainsKey(requestId))
							{
								if (this.cancelRequests.K(requestId))
								{
									this.cancelRequests.B(requestId);
									throw new Qsc(false);
								}
							}
							else
							{
								this.cancelRequests.o(requestId.ToLower(), false);
							}
						}
					}
					if (current != null)
					{
						idleCount = 0;
						if (current.hi())
						{
							waitCount = 0;
							if (++busyCount % 1 == 0)
							{
								if (Qsn.q)
								{
									Console.Out.WriteLine("Forced caching for the query: " + ((Qsd)current.hs()).B());
								}
								current.tg(true);
							}
						}
						else
						{
							busyCount = 0;
							if (Qsn.q && ++waitCount % 20 == 0)
							{
								string message = (query.hs() is Qsd) ? ("Query: " + ((Qsd)query.hs()).B()) : "";
								message = message + "\n .. is waiting for the busy query: " + ((Qsd)current.hs()).B();
								Console.Out.WriteLine(message);
							}
						}
					}
					else
					{
						waitCount = 0;
						busyCount = 0;
						if (++idleCount % 20 == 20)
						{
							Qsn.o(6, this, "Communication channel acquired forcibly");
							if (Qsn.q)
							{
								Console.Out.WriteLine("Communication channel acquired forcibly");
							}
							break;
						}
						Thread.Sleep(200);
					}
					Thread.Sleep(10);
				}
				// The permit alone is not enough: if the channel no longer reports n(), Qsc(true)
				// is thrown.
				if (!this.channel.n())
				{
					throw new Qsc(true);
				}
				this.AttachHandler();
				// The transaction is replayed when it differs from the previous active query's
				// transaction, or from that query's own statement when it has none. For example,
				// two queries in the same transaction in a row send nothing extra.
				QhF transaction = query.hs().DO();
				if (transaction != null)
				{
					QhF previous = null;
					if (this.activeQuery != null)
					{
						previous = ((this.activeQuery.hs().DO() != null) ? this.activeQuery.hs().DO() : this.activeQuery.hs());
					}
					if (previous != transaction)
					{
						this.switchingQuery = true;
						try
						{
							transaction.Dy();
							Qsn.W(transaction);
						}
						finally
						{
							this.switchingQuery = false;
						}
					}
				}
			}
			this.activeQuery = query;
			return this.messageHandler;
		}

		/// <summary>
		/// The permit is released only for queries that took it in n(), meaning those whose hi() is
		/// false, unless force is passed. The query's request id is removed first so no stale flag
		/// remains.
		/// </summary>
		public void V(QhA query, bool force)
		{
			if (this.switchingQuery)
			{
				return;
			}
			if (force || !query.hi())
			{
				string requestId = query.hs().Dk();
				if (!hP.ul(requestId))
				{
					lock (this.cancelRequests)
					{
						this.cancelRequests.B(requestId);
					}
				}
				Qsn.P(this.channelSemaphore);
			}
		}

		/// <summary>
		/// Sets every registered id to true, so each query waiting in n() on one of those ids
		/// throws on its next pass.
		/// </summary>
		private void MarkAllCancelled()
		{
			lock (this.cancelRequests)
			{
				foreach (string requestId in this.cancelRequests.H())
				{
					this.cancelRequests.o(requestId, true);
				}
			}
		}

		/// <summary>
		/// Does nothing unless the channel reports n(). A null id flags everything and calls hb()
		/// on the active query. An id matching the active query calls hb() on it; otherwise the
		/// lower-cased id is flagged only if it is already registered.
		/// </summary>
		private void CancelRequest(string requestId)
		{
			lock (this.channelSemaphore)
			{
				if (!this.Dk().n())
				{
					return;
				}
				QhA current = this.activeQuery;
				if (requestId == null)
				{
					this.MarkAllCancelled();
					if (current != null)
					{
						current.hb();
					}
				}
				else
				{
					bool isActive = false;
					if (current != null)
					{
						string activeId = current.hs().Dk();
						isActive = hP.@is(requestId, activeId);
					}
					if (isActive)
					{
						current.hb();
					}
					else
					{
						lock (this.cancelRequests)
						{
							if (this.cancelRequests.ContainsKey(requestId.ToLower()))
							{
								this.cancelRequests.o(requestId.ToLower(), true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Connect() must succeed before the registrations. Clearing closeStatus afterwards lets
		/// XV() pass again after an earlier close.
		/// </summary>
		public void hv()
		{
			this.Connect();
			AcF.K(new QIr());
			AcF.K(new QIe());
			AcF.K(new QIT());
			this.closeStatus = null;
		}

		/// <summary>
		/// Setting "OK" before closing keeps a later j() callback from replacing it. A graceful
		/// close cancels the active query and sends the terminate message. A forced close only
		/// flags the waiting ids.
		/// </summary>
		public void Q(bool graceful)
		{
			if (this.closeStatus == null)
			{
				this.closeStatus = "OK";
			}
			if (graceful)
			{
				this.wV(null);
			}
			else
			{
				this.MarkAllCancelled();
			}
			this.CloseChannel(graceful);
		}

		public void wV(string requestId)
		{
			this.CancelRequest(requestId);
		}

		/// <summary>
		/// A Qxh.dap table, when present, replaces the cache entirely. Otherwise the cache is
		/// filled once under the shared lock. With load false, the call returns whatever is cached,
		/// possibly null. The IN list holds 'void', 'record' and the first element of each Qhe.L
		/// entry.
		/// </summary>
		public FFj<string, string> wT(bool load)
		{
			if (Qxh.dap != null)
			{
				return Qxh.dap;
			}
			lock (QIy.typeCacheLock)
			{
				if (QIy.typeNamesByOid != null || !load)
				{
					return QIy.typeNamesByOid;
				}
				QIy.typeNamesByOid = new FFj<string, string>();
				QIy.typeOidsByName = new FFj<string, int>();
				this.loadingTypes = true;
				try
				{
					Feh query = new Feh("SELECT oid, typname from pg_type WHERE typname IN ('void','record'");
					foreach (object entry in Qhe.L)
					{
						query.fs(",'").fs(((object[])entry)[0]).fs("'");
					}
					query.fs(")");
					sh reader = this.wr(query.ToString());
					while (reader.yU())
					{
						object oid = ((QIW)reader).S(0);
						object typeName = ((QIW)reader).S(1);
						int oidValue = (int)reader.pe(0, 11);
						QIy.typeNamesByOid.o(oid.ToString(), typeName.ToString());
						QIy.typeOidsByName.o(typeName.ToString(), oidValue);
					}
					reader.ya();
				}
				finally
				{
					this.loadingTypes = false;
				}
				return QIy.typeNamesByOid;
			}
		}

		/// <summary>
		/// Returns the name of the type that this oid's typbasetype points to, or an empty string
		/// when there is no row or Qxh.dap is present.
		/// </summary>
		private string LookupBaseTypeName(string oid)
		{
			if (Qxh.dap != null)
			{
				return "";
			}
			string typeName = "";
			lock (QIy.typeCacheLock)
			{
				this.loadingTypes = true;
				try
				{
					Feh query = new Feh("SELECT tt.typname from pg_type t ");
					query.fs("join pg_type tt ON t.typbasetype = tt.oid WHERE t.oid=");
					query.fs("'").fs(QIy.EscapeLiteral(oid)).fs("'");
					sh reader = this.wr(query.ToString());
					if (reader.yU())
					{
						object value = ((QIW)reader).S(0);
						typeName = value.ToString();
					}
					reader.ya();
				}
				finally
				{
					this.loadingTypes = false;
				}
			}
			return typeName;
		}

		/// <summary>
		/// Tries the cache first. With load set, it falls back to the base type lookup and stores a
		/// non-empty result under the same oid, so the next call hits the cache.
		/// </summary>
		private string ResolveTypeName(string oid, bool load)
		{
			FFj<string, string> typeNames = this.wT(load);
			if (typeNames != null && typeNames.ContainsKey(oid))
			{
				return typeNames.K(oid);
			}
			if (load)
			{
				string baseType = this.LookupBaseTypeName(oid);
				if (!hP.ul(baseType))
				{
					typeNames.o(oid, baseType);
					return baseType;
				}
			}
			return "";
		}

		/// <summary>
		/// Always returns the constant 16000000.
		/// </summary>
		protected internal int hb()
		{
			int result = 16000000;
			return result;
		}

		private void LoadCredentials()
		{
			if (this.credentials == null)
			{
				this.credentials = Qxh.d(this.properties);
			}
		}

		/// <summary>
		/// Credentials from Qxh.d take priority over the user and password properties. hi() follows
		/// the same rule for the password.
		/// </summary>
		public string hs()
		{
			string result;
			if (this.credentials == null)
			{
				result = this.user;
			}
			else
			{
				result = this.credentials.A();
			}
			return result;
		}

		public string hi()
		{
			string result;
			if (this.credentials == null)
			{
				result = this.password;
			}
			else
			{
				result = this.credentials.F();
			}
			return result;
		}

		public string hz()
		{
			return this.database;
		}

		public string DL()
		{
			return this.clientEncoding;
		}

		public QnA Dk()
		{
			return this.channel;
		}

		public int Dp()
		{
			return this.timeout;
		}

		/// <summary>
		/// The SSH settings are applied before the connection attempt, and B() runs only after it.
		/// Firewall type names map none to 0, tunnel to 1, socks4 to 2 and socks5 to 3; any other
		/// name leaves Rm unset. With SSL, the client certificate is passed only when one is given,
		/// while the server certificate is always passed.
		/// </summary>
		private void OpenChannel()
		{
			if (this.channel != null)
			{
				return;
			}
			this.channel = new QnA(this.server, this.port);
			this.channel.E("ReduceMemoryAllocation=true");
			if (this.useSsh)
			{
				this.channel.o(true);
				this.channel.F(this.sshServer);
				this.channel.K(this.sshPort);
				this.channel.G(this.sshUser);
				this.channel.J(this.sshPassword);
				this.channel.m(this.sshServerFingerprint);
				if (this.verbosity >= 5)
				{
					this.channel.E("LogSSHPackets=true");
				}
			}
			if (this.connectionIndex == 0)
			{
				this.channel.RI(this);
			}
			if (!hP.ul(this.firewallServer))
			{
				this.channel.RF(this.firewallServer);
				this.channel.RK(this.firewallPort);
				if (!hP.ul(this.firewallUser))
				{
					this.channel.RG(this.firewallUser);
					this.channel.RJ(this.firewallPassword);
				}
				string type = this.firewallType;
				if (fpp202c.FeQ.Q(type, "none"))
				{
					this.channel.Rm(0);
				}
				else if (fpp202c.FeQ.Q(type, "tunnel"))
				{
					this.channel.Rm(1);
				}
				else if (fpp202c.FeQ.Q(type, "socks4"))
				{
					this.channel.Rm(2);
				}
				else if (fpp202c.FeQ.Q(type, "socks5"))
				{
					this.channel.Rm(3);
				}
			}
			if (this.useSsl)
			{
				if (!hP.ul(this.sslClientCert))
				{
					this.channel.Q(this.sslClientCertType, this.sslClientCert, this.sslClientCertPassword, this.sslClientCertSubject);
				}
				this.channel.W(this.sslServerCert);
				this.channel.Ro("EXPLICIT");
			}
			else
			{
				this.channel.Ro("NONE");
			}
			if (this.useSsh && !hP.ul(this.sshClientCert))
			{
				this.channel.F(this.sshClientCertType, this.sshClientCert, this.sshClientCertPassword, this.sshClientCertSubject);
			}
			this.channel.V(this.connectionName);
			this.channel.T(this.environment);
			this.channel.I(this.timeout);
			this.channel.RE(true);
			// A channel that fails to report n() after RE(true) ends construction of the
			// connection with IT.
			if (!this.channel.n())
			{
				throw new IT("The connection fails.");
			}
			if (this.useSsh)
			{
				this.channel.B();
			}
		}

		/// <summary>
		/// Requires OpenChannel to have run, since channel is used without a null check. Errors
		/// while sending the terminate message are swallowed so the handler is still detached and
		/// the channel still switched off.
		/// </summary>
		private void CloseChannel(bool graceful)
		{
			if (graceful && this.channel.n())
			{
				try
				{
					QsF terminate = new QsF(this);
					Qsn.W(terminate);
				}
				catch (Exception)
				{
				}
			}
			this.DetachHandler();
			if (this.useSsh)
			{
				this.channel.E();
			}
			this.channel.RE(false);
		}

		/// <summary>
		/// Builds a command through this object's i() with no parameters, fetch size 0, not
		/// prepared and not cacheable. Callers then read rows with yU() and finish with ya().
		/// </summary>
		public sh wr(string sql)
		{
			sh result = this.v(this, sql, null, 0, false, false);
			return result;
		}

		public sh v(QIc owner, string sql, string statementName, AeW parameters, int fetchSize, bool prepare, bool cacheable)
		{
			QIu command = owner.i(statementName, this, parameters, fetchSize, cacheable);
			command.K(sql);
			command.F(prepare);
			return command;
		}

		/// <summary>
		/// Here the SQL text is passed in the statement-name position of i(), and no K() call sets
		/// the SQL separately.
		/// </summary>
		public sh v(QIc owner, string sql, AeW parameters, int fetchSize, bool prepare, bool cacheable)
		{
			QIu command = owner.i(sql, this, parameters, fetchSize, cacheable);
			command.F(prepare);
			return command;
		}

		/// <summary>
		/// A null sql always sends BEGIN. Otherwise BEGIN is sent only when autoCommit is off, the
		/// mode is Implicit, and the text does not already start with BEGIN in any case. For
		/// example, "begin work" gets no extra BEGIN.
		/// </summary>
		public void wI(string sql)
		{
			if (sql == null)
			{
				this.wr("BEGIN");
			}
			else if (!this.autoCommit && this.DM() == QIK.Implicit)
			{
				if (!sql.ToUpper().StartsWith("BEGIN"))
				{
					this.wr("BEGIN");
				}
			}
		}

		public void Dy()
		{
			this.wr("COMMIT");
		}

		/// <summary>
		/// Sends ROLLBACK when autoCommit is off, or when it is on but the transaction mode is not
		/// Implicit.
		/// </summary>
		public void De()
		{
			if (!this.autoCommit)
			{
				this.wr("ROLLBACK");
			}
			else if (this.DM() != QIK.Implicit)
			{
				this.wr("ROLLBACK");
			}
		}

		public void wC(bool value)
		{
			this.autoCommit = value;
		}

		public bool Dw()
		{
			return this.autoCommit;
		}

		internal void wo(QIK mode)
		{
			this.transactionMode = mode;
		}

		internal QIK DM()
		{
			return this.transactionMode;
		}

		/// <summary>
		/// The names are computed once and cached. Catalogs with the same name collapse into one
		/// entry because they are used as keys.
		/// </summary>
		public ArG[] Dg()
		{
			if (this.catalogNames != null)
			{
				return ArG.I(this.catalogNames);
			}
			Aeu[] catalogs = this.DN();
			FFj<string, string> names = new FFj<string, string>();
			foreach (Aeu catalog in catalogs)
			{
				string catalogName = catalog.l();
				names.o(catalogName, catalogName);
			}
			string[] result = new string[names.I()];
			int index = 0;
			foreach (string name in names.Values)
			{
				result[index++] = name;
			}
			this.catalogNames = result;
			return ArG.I(result);
		}

		public Aeu[] DN()
		{
			QhV catalogQuery = new QhV(this);
			Aeu[] result = catalogQuery.G();
			return result;
		}

		public ATA[] m(string catalog, string schema, bool includeViews, bool includeSystem)
		{
			QhW tableQuery = new QhW(catalog, schema, this, includeViews, includeSystem);
			ATA[] result = tableQuery.o();
			return result;
		}

		/// <summary>
		/// The type cache must be filled before column metadata is read.
		/// </summary>
		public ArO[] F(string schema, string table)
		{
			this.wT(true);
			Qhe columnQuery = new Qhe(schema, table, null, this);
			ArO[] result = columnQuery.Q();
			return result;
		}

		public bool o(string schema, string table, FFj<string, Aey> keys)
		{
			bool result = new QhT(schema, this.GetAuxiliaryConnection(QIy.dds)).I(table, keys);
			return result;
		}

		/// <summary>
		/// Returns an empty string while types are loading or when hP.ul holds for the oid. A cache
		/// miss is resolved with load set on the helper connection, so the lookup query never runs
		/// on this connection's channel.
		/// </summary>
		public string wJ(string typeOid)
		{
			if (this.loadingTypes)
			{
				return "";
			}
			if (hP.ul(typeOid))
			{
				return "";
			}
			string typeName = this.ResolveTypeName(typeOid, false);
			if (!hP.ul(typeName))
			{
				return typeName;
			}
			QIy auxiliary = this.GetAuxiliaryConnection(QIy.ddp);
			return auxiliary.ResolveTypeName(typeOid, true);
		}

		/// <summary>
		/// Maps a data type code to a type name, then to its cached oid. Unlisted codes fall back
		/// to "text", and 0 is returned when the name is absent. For example, code 11 gives "int4"
		/// and then int4's oid.
		/// </summary>
		public int wn(int dataType)
		{
			string key = "text";
			switch (dataType)
			{
			case 1:
				key = "bytea";
				break;
			case 2:
				key = "byte";
				break;
			case 5:
				key = "date";
				break;
			case 6:
				key = "timestamp";
				break;
			case 7:
			case 21:
				key = "numeric";
				break;
			case 8:
				key = "float8";
				break;
			case 10:
				key = "int2";
				break;
			case 11:
				key = "int4";
				break;
			case 12:
				key = "int8";
				break;
			case 15:
				key = "float4";
				break;
			case 17:
				key = "time";
				break;
			}
			int result = 0;
			if (QIy.typeOidsByName.ContainsKey(key))
			{
				result = QIy.typeOidsByName.K(key);
			}
			return result;
		}

		public Aed[] n(string schema, string procedure, bool includeParameters)
		{
			Qhu procedureQuery = new Qhu(schema, procedure, includeParameters, this);
			Aed[] result = procedureQuery.C();
			return result;
		}

		public ArO[] m(string schema, string procedure)
		{
			Qhe columnQuery = new Qhe(schema, null, procedure, this.GetAuxiliaryConnection(QIy.ddt));
			ArO[] result = columnQuery.Q();
			return result;
		}

		public AeO[] G(string schema, string table, FFj<AeO, AeB[]> columnsByKey)
		{
			this.wT(true);
			Qhj keyQuery = new Qhj(schema, table, this);
			AeO[] result = keyQuery.tq(columnsByKey);
			return result;
		}

		/// <summary>
		/// Runs the key query and returns the columns of every key group as one flat array.
		/// </summary>
		public AeB[] A(string schema, string table)
		{
			FFj<AeO, AeB[]> columnsByKey = new FFj<AeO, AeB[]>();
			this.G(schema, table, columnsByKey);
			Ady<AeB> columns = new Ady<AeB>();
			foreach (AeB[] group in columnsByKey.F())
			{
				foreach (AeB column in group)
				{
					columns.Add(column);
				}
			}
			AeB[] result = columns.J();
			return result;
		}

		public static bool wK(string schema)
		{
			return !hP.ul(schema) && (fpp202c.FeQ.Q(schema, "information_schema") || fpp202c.FeQ.Q(schema, "pg_catalog"));
		}

		private void AttachHandler()
		{
			if (this.messageHandler == null)
			{
				this.messageHandler = new QmK(this);
				this.channel.Z(this.messageHandler);
			}
		}

		private void DetachHandler()
		{
			this.channel.Z(null);
			if (this.messageHandler != null)
			{
				this.messageHandler.K();
			}
			this.messageHandler = null;
		}

		/// <summary>
		/// The helper is connected immediately through hv() and kept until Da() closes it.
		/// </summary>
		private QIy GetAuxiliaryConnection(int index)
		{
			if (this.auxiliaryConnection != null)
			{
				return this.auxiliaryConnection;
			}
			QIy connection = new QIy(this.environment, this.properties, index);
			connection.hv();
			this.auxiliaryConnection = connection;
			return this.auxiliaryConnection;
		}

		public void Da()
		{
			if (this.auxiliaryConnection != null)
			{
				this.auxiliaryConnection.Q(true);
				this.auxiliaryConnection = null;
			}
		}

		/// <summary>
		/// Passes value through unchanged while the connection is not marked as forcibly closed;
		/// otherwise it throws with the status text.
		/// </summary>
		public bool XV(bool value)
		{
			if (this.closeStatus == null || hP.@is(this.closeStatus, "OK"))
			{
				return value;
			}
			throw new Exception(this.closeStatus);
		}

		public void v(int code, string message)
		{
		}

		public void D(string name, int code, string message)
		{
		}

		public void b(byte[] data, bool last)
		{
		}

		/// <summary>
		/// An existing status, such as the "OK" set by Q(), is kept. The log line is written only
		/// if notifying the properties object throws.
		/// </summary>
		public void j(int code, string message)
		{
			try
			{
				if (this.closeStatus == null)
				{
					this.closeStatus = "Connection was forcibly closed";
				}
				if (this.properties is cj)
				{
					((cj)this.properties).yz();
				}
			}
			catch (Exception)
			{
				this.Y("Connection Disconnected : " + this.closeStatus, 2);
			}
		}

		public void s(int code, string message)
		{
		}

		public void a()
		{
		}

		public void O(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
		}

		public void D(string message)
		{
		}

		public int Dq()
		{
			return this.majorVersion;
		}

		public int Df()
		{
			return this.compatibilityLevel;
		}

		/// <summary>
		/// Looked up once from the registry, with QhK as the fallback, then cached.
		/// </summary>
		public QhQ DR()
		{
			if (this.dialect != null)
			{
				return this.dialect;
			}
			this.dialect = (QhQ)QIV.F.d(QIV.Vx.Dialect);
			if (this.dialect == null)
			{
				this.dialect = new QhK();
			}
			return this.dialect;
		}

		public string[] Dt()
		{
			return this.privilegeRestrictions;
		}

		public string[] Dh()
		{
			string[] result = (this.schemas == null) ? this.ignoredSchemas : null;
			return result;
		}

		public string[] DD()
		{
			return this.schemas;
		}

		public bool Dc()
		{
			return this.extendedFeatureEnabled;
		}

		public bool Dv()
		{
			return true;
		}

		/// <summary>
		/// Checks apply only in read-only mode. A batch is checked through its direct children; a
		/// child that is itself a batch is skipped rather than entered.
		/// </summary>
		public void XT(Asy statement)
		{
			if (!this.readOnly)
			{
				return;
			}
			Anr type = statement.E();
			if (type == Anr.Batch)
			{
				Asy[] children = Asy.A(statement.l());
				foreach (Asy child in children)
				{
					if (child.E() != Anr.Batch)
					{
						this.XT(child);
					}
				}
			}
			else if (type == Anr.Insert || type == Anr.Update || type == Anr.Delete || type == Anr.Call || type == Anr.Execute)
			{
				throw new Exception("INSERT, UPDATE, DELETE, and stored procedure queries not allowed in Readonly mode.");
			}
		}

		/// <summary>
		/// A command is cacheable only when the caller asks for it and prepared statements are
		/// enabled.
		/// </summary>
		private QIu CreateCommand(string statementName, string sql, QIy connection, AeW parameters, int fetchSize, bool cacheable)
		{
			QIu result = new QIu(statementName, sql, this, parameters, fetchSize, cacheable && this.preparedStatementsEnabled);
			return result;
		}

		public QIu i(string statementName, QIy connection, AeW parameters, int fetchSize, bool cacheable)
		{
			QIu result = this.CreateCommand(statementName, null, connection, parameters, fetchSize, cacheable);
			return result;
		}

		public bool Db()
		{
			return this.loadingTypes || !this.fetchResultSetMetadata;
		}

		public bool Dj()
		{
			return this.bypassSessionInitialization;
		}

		/// <summary>
		/// The recursive query walks nspparent links up from the given namespace. Ordering by level
		/// descending puts the outermost namespace first, so a child under root gives {root,
		/// child}. Returns null when the feature is off, hP.ul holds for the oid, or no rows come
		/// back.
		/// </summary>
		public string[] XG(string namespaceOid)
		{
			if (!this.nestedSchemasEnabled)
			{
				return null;
			}
			if (hP.ul(namespaceOid))
			{
				return null;
			}
			string sql = string.Format("WITH RECURSIVE parent AS ( SELECT oid, nspparent, nspname, 1 AS level from pg_catalog.pg_namespace WHERE oid='{0}' UNION ALL  SELECT t.oid, t.nspparent, t.nspname, level+1 FROM parent INNER JOIN pg_catalog.pg_namespace t ON t.oid=parent.nspparent) SELECT nspname FROM parent ORDER BY level DESC", QIy.EscapeLiteral(namespaceOid));
			Ady<string> names = new Ady<string>();
			sh reader = this.wr(sql);
			while (reader.yU())
			{
				names.Add((string)reader.pe(0, 16));
			}
			if (names.Ni() == 0)
			{
				return null;
			}
			return names.J();
		}

		public bool Ds()
		{
			return this.stripOutNulls;
		}

		public bool Di()
		{
			return this.cancelPendingStatement;
		}

		public QsB XS(int size)
		{
			return this.bufferPool.H(size);
		}

		/// <summary>
		/// A KDC value in "host:port" form, such as "kdc1:750", is split; int.Parse throws on a bad
		/// port there. Without a colon, the port comes from KerberosKDCPort, defaulting to 88. The
		/// user and password fields are passed directly, not hs() or hi().
		/// </summary>
		public Qrx Dz()
		{
			string kdc = this.properties.Ow("KerberosKDC");
			string kdcHost = "";
			int kdcPort = 88;
			if (!hP.ul(kdc))
			{
				string[] parts = fpp202c.FeQ.Y(kdc, ":");
				if (parts.Length == 2)
				{
					kdcHost = parts[0].Trim();
					kdcPort = int.Parse(parts[1].Trim());
				}
				else
				{
					kdcHost = kdc;
					kdcPort = hP.iD(this.properties.Ow("KerberosKDCPort"), 88);
				}
			}
			string realm = this.properties.Ow("KerberosRealm");
			string spn = this.properties.Ow("kerberosspn");
			string keytabFile = this.properties.Ow("kerberoskeytabfile");
			bool useTcp = hP.iK(this.properties.Ow("KerberosUseTCP"), true);
			string ticketCache = this.properties.Ow("KerberosTicketCache");
			string serviceKdc = this.properties.Ow("KerberosServiceKDC");
			string serviceKdcHost = "";
			int serviceKdcPort = 88;
			if (!hP.ul(serviceKdc))
			{
				string[] parts = fpp202c.FeQ.Y(serviceKdc, ":");
				if (parts.Length == 2)
				{
					serviceKdcHost = parts[0].Trim();
					serviceKdcPort = int.Parse(parts[1].Trim());
				}
				else
				{
					serviceKdcHost = serviceKdc;
					serviceKdcPort = hP.iD(this.properties.Ow("KerberosServiceKDCPort"), 88);
				}
			}
			string serviceRealm = this.properties.Ow("KerberosServiceRealm");
			QKO config = new QKO(kdcPort, kdcHost, realm, this.user, spn, this.password, keytabFile, useTcp, this.server);
			if (!hP.ul(ticketCache))
			{
				config.G(ticketCache);
			}
			if (!hP.ul(serviceKdcHost))
			{
				config.l(serviceKdcHost);
			}
			if (!hP.ul(serviceRealm))
			{
				config.J(serviceRealm);
			}
			string intermediateRealms = this.properties.Ow("IntermediateRealms");
			string intermediateHosts = this.properties.Ow("IntermediateKDCHosts");
			string intermediatePorts = this.properties.Ow("IntermediateKDCPorts");
			if (!hP.ul(intermediateRealms))
			{
				string[] realms = hP.EA(intermediateRealms, true, ",");
				string[] hosts = hP.EA(intermediateHosts, true, ",");
				string[] ports = null;
				if (!hP.ul(intermediatePorts))
				{
					ports = hP.EA(intermediatePorts, true, ",");
				}
				// Intermediate realms and hosts are paired by position, and the loop stops at the
				// shorter list. Missing ports default to 88: realms "A,B", hosts "h1,h2" and ports
				// "99" give (A, h1, 99) and (B, h2, 88).
				for (int i = 0; i < hosts.Length; i++)
				{
					if (i >= realms.Length)
					{
						break;
					}
					string intermediateRealm = realms[i];
					string host = hosts[i];
					string hostPort = (ports == null || i >= ports.Length) ? "88" : ports[i];
					config.l(intermediateRealm, host, hP.iD(hostPort, 88));
				}
			}
			config.r(serviceKdcPort);
			Qrx authenticator = new Qrx(config);
			authenticator.G(this.properties);
			return authenticator;
		}

		public PZ cL()
		{
			return this.properties;
		}

		public bool ck()
		{
			return this.useS3Staging;
		}

		public string cp()
		{
			return this.s3Bucket;
		}

		public string cO()
		{
			return this.s3BucketFolder;
		}
	}
}
