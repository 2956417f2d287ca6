/*
 * Manages one session with a PostgreSQL-style server: connection settings, opening and closing the
 * link, and the shared channel that queries take turns on. The constructor feeds every property
 * through ApplyProperty, and z later opens the session. OpenSession passes the parameters the
 * server reports back through ApplyProperty too, so server_version and similar values land in the
 * same fields. Q and H let one query at a time use the channel, with a one-slot semaphore and the
 * pendingCancellations map. Cancels and metadata lookups run on extra Bdn instances of other
 * kinds, and a static type-name cache is shared by all instances under typeCacheLock.
 */
using System;
using System.Globalization;
using System.Threading;
using Microsoft.VisualBasic.CompilerServices;

namespace fpp220m
{
	/// <summary>
	/// Bda's h is the factory that M calls through its source argument, so this class is also its
	/// own query source.
	/// </summary>
	internal class Bdn : Xd, Bda
	{
		/// <summary>
		/// No ApplyProperty branch changes this value; VerifyClientEncoding checks it at
		/// construction and EI hands it out.
		/// </summary>
		private string clientEncoding = "UTF-8";

		/// <summary>
		/// Only read by EJ, and only when no credential provider was created.
		/// </summary>
		private string password = "";

		private string connectionName;

		/// <summary>
		/// 0 is the primary connection. Any kind above 0 gets ".kind" added to its name and skips
		/// session customization. Only kind 0 loads the type cache in OpenSession and is registered
		/// with transport.Fv. dkb, dkc, dke and dkf are the kinds passed for the auxiliary and
		/// cancel connections.
		/// </summary>
		private int connectionKind = 0;

		private string user;

		private string database;

		private string cluster;

		private string serverVersion;

		/// <summary>
		/// If left empty, BuildSessionParameters may fill this with the local UTC offset, and the
		/// value then persists for later sessions.
		/// </summary>
		private string timeZone = null;

		private Bih transport = null;

		private TormeNex channel = null;

		private string serverTimeZone;

		/// <summary>
		/// Seconds as given by the "Timeout" property. ApplyProperties rejects a negative value and
		/// turns 0 into int.MaxValue.
		/// </summary>
		private int timeout = 10;

		private string server = "localhost";

		private int port = 5432;

		private bool convertDateTimeToGmt = false;

		/// <summary>
		/// Both this and protocolLevel are derived from the server_version parameter in
		/// ApplyProperty.
		/// </summary>
		private int majorVersion;

		private int backendProcessId = 0;

		private int protocolLevel = 0;

		/// <summary>
		/// ly issues an implicit BEGIN only in NoneAutocommit mode. qD and ys test for Autocommit.
		/// </summary>
		private Bdr transactionMode = Bdr.NoneAutocommit;

		private int backendSecretKey = 0;

		private string firewallType;

		private string firewallServer;

		private int firewallPort = 0;

		private string firewallUser;

		private string firewallPassword;

		private int sslClientCertType = 0;

		private string sslClientCert;

		private string sslClientCertPassword;

		private string sslClientCertSubject;

		private string sslServerCert;

		private bool autoCommit = true;

		private int statementCounter = 0;

		/// <summary>
		/// The default comes from BhC.A, and the UseSSL property can override it.
		/// </summary>
		private bool useSsl = BhC.A;

		/// <summary>
		/// One slot, so one query holds the channel at a time. RequestCancel also uses this object
		/// as a lock monitor, which is separate from the semaphore count.
		/// </summary>
		private System.Threading.Semaphore channelSemaphore = new Semaphore(1, 1);

		/// <summary>
		/// Maps query ids to a "cancel requested" flag. Every access locks the map itself, because
		/// Q, H and RequestCancel can run on different threads.
		/// </summary>
		private XKu<string, bool> pendingCancellations = new XKu<string, bool>();

		private bool useSsh = false;

		private string sshAuthMode;

		private int sshClientCertType = 0;

		private string sshClientCert;

		private string sshClientCertPassword;

		private string sshClientCertSubject;

		private string sshServer;

		private int sshPort = 0;

		private string sshUser;

		private string sshPassword;

		private string sshServerFingerprint;

		/// <summary>
		/// The query that Q last granted the channel. W compares against it by reference, and H
		/// does not clear it.
		/// </summary>
		private Bog activeQuery = null;

		/// <summary>
		/// L writes only when logFile is set and the message level is at most this value.
		/// </summary>
		private int verbosity = 0;

		private string[] browsableSchemas = null;

		private aX valueFormatter;

		private aX stringFormatter;

		private string logFile = null;

		/// <summary>
		/// True while Q runs a parent statement's work. Nested Q and H calls for that work then
		/// return at once instead of waiting on the semaphore this call already holds.
		/// </summary>
		private bool inNestedAcquire = false;

		/// <summary>
		/// Both static maps are filled once by Et and shared by every instance: oid text to type
		/// name, and type name to oid. ResolveTypeName adds later entries to typeNamesByOid.
		/// </summary>
		private static XKu<string, string> typeNamesByOid = null;

		private static XKu<string, int> typeOidsByName = null;

		private static object typeCacheLock = new object();

		/// <summary>
		/// Three static Joq settings that differ in the parameter template ("@{0}" or "${0}"), in
		/// whether the identifier is quoted, and in the last flag.
		/// </summary>
		public static Joq f = new Joq("\"{0}\"", "@{0}", true, false, true, false, false);

		public static Joq diy = new Joq("\"{0}\"", "${0}", true, false, true, false, false);

		public static Joq a = new Joq("{0}", "${0}", true, false, true, false, true);

		/// <summary>
		/// The static constructor fills this map; ParseVisibility rejects any privilege not in it.
		/// </summary>
		private static XKu<string, string> supportedPrivileges = new XKu<string, string>();

		/// <summary>
		/// True while Et or LookupBaseTypeName run their catalog queries. During that time z
		/// returns "" and qH reports true, so lookups made by those queries do not re-enter the
		/// cache.
		/// </summary>
		private bool loadingTypeCache = false;
		/// <summary>
		/// Filled by the first EU call and reused by every later call.
		/// </summary>
		private string[] catalogNames = null;
		private yn connectionOwner = null;

		private bool extendedFeatureEnabled = false;

		private bool alternateModeEnabled = false;

		private bool nestedNamespacesEnabled = false;

		private BhT credentialProvider = null;

		/// <summary>
		/// Created on demand by GetAuxiliaryConnection and closed by Eb. There is only one per
		/// instance, whatever kind was requested.
		/// </summary>
		private Bdn auxiliaryConnection = null;

		private string[] privilegeRestrictions = null;

		private string[] ignoredSchemas = null;

		/// <summary>
		/// Starts as the negation of BhC.A. FetchResultSetMetadata overrides it, with BhC.A as the
		/// default for the parsed value.
		/// </summary>
		private bool fetchResultSetMetadata = (!BhC.A ? true : false);

		private bool bypassSessionInitialization = false;

		/// <summary>
		/// Null while open. R sets "OK", and o sets a forced-close message. lN throws any value
		/// other than "OK", and R keeps an earlier forced message.
		/// </summary>
		private string closeStatus = null;

		private Boh sqlDialect = null;

		private bool readOnly = false;

		private bool stripOutNulls = false;

		private bool cancelPendingStatement = false;

		private CF providerContext = null;

		private dg connectionProperties = null;

		/// <summary>
		/// Negative values from the property are clamped to 0.
		/// </summary>
		private int maxConnectionBuffers = 0;

		private bool flushSessionBuffersPool = false;

		private string s3BucketFolder = "";

		private string s3Bucket = "";

		private bool browsePartitions = false;

		private int fetchSize = 0;

		/// <summary>
		/// Set only when InsertMode is S3Staging. ApplyProperties then requires a bucket, an access
		/// key and a secret key.
		/// </summary>
		private BoF bulkStager;

		private string crdbVersion = null;

		private bool includeTableTypes = false;

		private bool supportUnboundedColumns = false;

		private static int bufferBlockSize = 512;

		/// <summary>
		/// Pool tiers of 512, 4096 and 32768 bytes (1, 8 and 64 blocks). B takes 512-byte buffers
		/// from it when streaming binary values.
		/// </summary>
		private Bgv bufferPool = new Bgv(bufferBlockSize, 8 * bufferBlockSize, 64 * bufferBlockSize);

		/// <summary>
		/// Uppercase digits used by v to write each byte as two hex characters.
		/// </summary>
		private static char[] hexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

		/// <summary>
		/// Kind codes 0 to 6. dkb, dkc, dke and dkf are passed as connectionKind for the auxiliary
		/// and cancel connections.
		/// </summary>
		public static int dka = 0;

		public static int dkb = 1;

		public static int dkc = 2;

		public static int dkd = 3;

		public static int dke = 4;

		public static int dkf = 5;

		public static int dkg = 6;

		/// <summary>
		/// Registers the five privileges ParseVisibility accepts, each mapped to its own name.
		/// </summary>
		static Bdn()
		{
			supportedPrivileges.qS("SELECT", "SELECT");
			supportedPrivileges.qS("INSERT", "INSERT");
			supportedPrivileges.qS("UPDATE", "UPDATE");
			supportedPrivileges.qS("DELETE", "DELETE");
			supportedPrivileges.qS("REFERENCES", "REFERENCES");
		}

		/// <summary>
		/// The order matters. Logging comes first so that L works inside VerifyClientEncoding, and
		/// ApplyProperties needs connectionProperties already assigned for its credential and S3
		/// checks. Example: a base name "db" with kind 2 becomes "db.2", while kind 0 or any
		/// negative kind keeps "db".
		/// </summary>
		public Bdn(yn owner, dg properties, int kind)
		{
			connectionProperties = properties;
			connectionKind = kind;
			providerContext = ((uF)properties).qN();
			connectionName = properties.xN("_userconnection");
			bool isPrimary = connectionKind <= 0;
			if (!isPrimary)
			{
				connectionName = string.Format("{0}.{1}", connectionName, kind);
			}
			ConfigureLogging(properties);
			readOnly = T(properties, "readonly");
			ConfigureFormatters(properties);
			ApplyProperties(properties);
			VerifyClientEncoding();
			connectionOwner = owner;
			// Both feature flags are on only when the Bdz lookup returns exactly Bdz.dkj.
			extendedFeatureEnabled = (Bdz.dki.M(Bdz.OB.ExtendedFeature) == Bdz.dkj ? true : false);
			alternateModeEnabled = false;
			nestedNamespacesEnabled = (Bdz.dki.M(Bdz.OB.NestedNamespaces) == Bdz.dkj ? true : false);
		}

		/// <summary>
		/// stringFormatter comes from valueFormatter.H() after the first three settings and is then
		/// tuned on its own. Only stringFormatter gets R(toGmt) and the custom date, time and
		/// date-time formats; valueFormatter keeps R(false).
		/// </summary>
		private void ConfigureFormatters(dg properties)
		{
			valueFormatter = ((uF)properties).Fw().H();
			valueFormatter.R(false);
			valueFormatter.us("");
			valueFormatter.X(true);
			stringFormatter = valueFormatter.H();
			stringFormatter.us("");
			bool toGmt = T(properties, "convertdatetimetogmt");
			stringFormatter.f(toGmt);
			valueFormatter.f(toGmt);
			stringFormatter.R(toGmt);
			string text = properties.xN("DateTimeStringFormat");
			// A custom format is applied only when the property is non-empty by ve.gF. Otherwise
			// the formatter keeps the values set above, such as the "" time format.
			if (!ve.gF(text))
			{
				stringFormatter.uq(text);
			}
			text = properties.xN("DateStringFormat");
			if (!ve.gF(text))
			{
				stringFormatter.uu(text);
			}
			text = properties.xN("TimeStringFormat");
			if (!ve.gF(text))
			{
				stringFormatter.us(text);
			}
		}

		/// <summary>
		/// Encoding.GetEncoding throws ArgumentException for an unknown name, and only that case is
		/// rethrown with the encoding name. Any other exception is swallowed, so construction
		/// continues.
		/// </summary>
		private void VerifyClientEncoding()
		{
			try
			{
				System.Text.Encoding.GetEncoding(this.clientEncoding);
				this.L("Test client encoding ok: " + this.clientEncoding, 4);
			}
			catch (System.Exception ex)
			{
				if (ex is System.ArgumentException)
				{
					throw new System.Exception("Unsupported client encoding: " + this.clientEncoding);
				}
			}
		}

		/// <summary>
		/// An empty logfile becomes null, and any logfile is dropped when verbosity is below 1.
		/// Without a file, O returns false at every level and L writes nothing.
		/// </summary>
		private void ConfigureLogging(dg properties)
		{
			verbosity = ParseInt(properties.xN("verbosity"), 0);
			string text = properties.xN("logfile");
			text = (Operators.CompareString(text, "", TextCompare: false) == 0) ? null : text;
			logFile = ((verbosity >= 1) ? text : null);
		}

		/// <summary>
		/// The two defaults are written back into the property bag before the enumeration, so later
		/// readers of the bag see them; ApplyProperty itself has no branch for them. Each property
		/// is applied in enumeration order.
		/// </summary>
		private void ApplyProperties(dg properties)
		{
			EnsureCredentialProvider();
			if (Operators.CompareString(properties.xN("IntConfigMaxLineLength"), "", TextCompare: false) == 0)
			{
				properties.iu("IntConfigMaxLineLength", "65536");
			}
			if (Operators.CompareString(properties.xN("IntConfigInBufferSize"), "", TextCompare: false) == 0)
			{
				properties.iu("IntConfigInBufferSize", "0x400000");
			}
			XrJ<string> enumerator = properties.Fx().G();
			try
			{
				while (enumerator.MoveNext())
				{
					string name = enumerator.Current;
					ApplyProperty(name, properties.xN(name));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			// Validation runs after every property is applied, so the final Timeout value decides.
			// For example, "0" means no limit (int.MaxValue) and "-1" throws.
			if (timeout < 0)
			{
				throw new System.Exception("Timeout value should be zero or positive integer number");
			}
			if (timeout == 0)
			{
				timeout = int.MaxValue;
			}
			if (bulkStager != null)
			{
				if (Operators.CompareString(s3Bucket, "", TextCompare: false) == 0)
				{
					throw new System.Exception("Unknown AWS S3 bucket name to use for bulk staging.");
				}
				if (Operators.CompareString(connectionProperties.xN("AWSAccessKey"), "", TextCompare: false) == 0)
				{
					throw new System.Exception("Unknown access key to connect to AWS S3.");
				}
				if (Operators.CompareString(connectionProperties.xN("AWSSecretKey"), "", TextCompare: false) == 0)
				{
					throw new System.Exception("Unknown secret key to connect to AWS S3.");
				}
			}
		}

		/// <summary>
		/// Falls back to the default both for empty text and for anything int.Parse rejects. For
		/// example, "5433" gives 5433, while "abc" or "99999999999" (overflow) gives the default.
		/// </summary>
		private static int ParseInt(string text, int defaultValue)
		{
			try
			{
				return (!ve.gF(text)) ? int.Parse(text) : defaultValue;
			}
			catch (System.Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Writes the first length bytes of data as uppercase hex with no separators. For example,
		/// bytes 0x2F and 0xA0 append "2FA0". length must not exceed data.Length.
		/// </summary>
		public static void v(Xrd builder, byte[] data, int length)
		{
			for (int index = 0; index < length; index++)
			{
				builder.Nx(hexDigits[(data[index] & 0xF0) >> 4]);
				builder.Nx(hexDigits[data[index] & 0xF]);
			}
		}

		/// <summary>
		/// Reads a boolean property with false as the default, and also returns false when the
		/// lookup throws lm.
		/// </summary>
		public static bool T(dg properties, string name)
		{
			try
			{
				return ve.kd(properties.xN(name), false);
			}
			catch (lm)
			{
				return false;
			}
		}

		/// <summary>
		/// True for string, char, ly, Guid and byte values; every other type, null included, gives
		/// false.
		/// </summary>
		public static bool T(object value)
		{
			bool isText = value is string || value is char || value is ly || value is System.Guid || value is byte;
			bool result = isText;
			return result;
		}

		/// <summary>
		/// Builds the transport, runs the startup exchange, and then applies each returned
		/// name/value pair as a property. This is how server_version, servertimezone and similar
		/// values reach ApplyProperty.
		/// </summary>
		private void OpenSession()
		{
			EnsureTransport();
			Bue startup = new Bue(this, useSsl);
			Bil.p(startup).hc();
			XrJ<string[]> enumerator = startup.C().G();
			try
			{
				while (enumerator.MoveNext())
				{
					string[] parameter = enumerator.Current;
					ApplyProperty(parameter[0], parameter[1]);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			// The backend process id and secret key are kept for W, which sends them on a separate
			// cancel connection.
			backendProcessId = startup.R();
			backendSecretKey = startup.f();
			LogConnected();
			// Only the primary connection loads the shared type cache; auxiliary and cancel
			// connections skip it.
			if (connectionKind == 0)
			{
				Et();
			}
		}

		public string I()
		{
			string name = connectionName;
			return name;
		}

		/// <summary>
		/// Pre-increments, so the first call returns 1.
		/// </summary>
		public int C()
		{
			int count = statementCounter = statementCounter + 1;
			return count;
		}

		/// <summary>
		/// Acts only when the given query is the one holding the channel. A new kind-dkc instance
		/// with the same properties sends the cancel on its own transport, because this
		/// connection's channel is busy with that query. The new instance is not kept.
		/// </summary>
		public void W(Bog query)
		{
			if (object.ReferenceEquals(query, activeQuery))
			{
				Bdn canceller = new Bdn(connectionOwner, connectionProperties, dkc);
				canceller.SendCancelRequest(backendProcessId, backendSecretKey, useSsl);
			}
		}

		/// <summary>
		/// Empty statement names are ignored; any other name goes to v.
		/// </summary>
		public void W(string statementName, Boq statement)
		{
			if (ve.gF(statementName))
			{
				return;
			}
			Bdn target = this;
			target.v(statementName, statement);
		}

		/// <summary>
		/// Runs on the kind-dkc instance made by W. It opens a transport, sends the cancel with the
		/// target's process id and key, and closes with graceful false, so no terminate message is
		/// sent.
		/// </summary>
		private void SendCancelRequest(int processId, int secretKey, bool ssl)
		{
			EnsureTransport();
			Bil.U(2, this, "Request to cancel query.");
			Bua cancelRequest = new Bua(this, processId, secretKey, ssl);
			Bil.p(cancelRequest).hc();
			CloseTransport(false);
		}

		internal void v(string statementName, Boq statement)
		{
			Bil.U(2, this, "Request to close query statement.");
			BiJ closeRequest = new BiJ(statementName, this, statement);
			Bil.p(closeRequest).hc();
		}

		private string Join(string first, string second)
		{
			string joined = first + second;
			string result = joined;
			return result;
		}

		/// <summary>
		/// Returns null for non-primary kinds or when BypassSessionInitialization is set. In that
		/// case no timezone, float digits, datestyle or search_path is sent.
		/// </summary>
		private JhP<string[]> BuildSessionParameters()
		{
			if (connectionKind > 0 || qU())
			{
				L("Session customization bypassed", 2);
				return null;
			}
			JhP<string[]> parameters = new JhP<string[]>();
			// Works on the absolute hours and minutes, and the sign comes from the hours. Example:
			// an offset of -3:30 has Hours -3 and Minutes -30, which gives "-03:30"; +5:45 gives
			// "+05:45".
			if (BhC.n && ve.gF(timeZone))
			{
				System.TimeZone currentTimeZone = System.TimeZone.CurrentTimeZone;
				System.TimeSpan utcOffset = currentTimeZone.GetUtcOffset(System.DateTime.Now);
				string sign = "+";
				int minutes = utcOffset.Minutes;
				int hours = utcOffset.Hours;
				if (minutes < 0)
				{
					minutes = -minutes;
				}
				if (hours < 0)
				{
					hours = -hours;
					sign = "-";
				}
				string offset = string.Format("{0}{1}:{2}", sign, hours.ToString("D2"), minutes.ToString("D2"));
				timeZone = offset;
			}
			bool sendTimeZone = !ve.gF(timeZone);
			if (O(1))
			{
				if (sendTimeZone)
				{
					L(Join("Client time zone (including DST): ", timeZone), 1);
				}
				else
				{
					L("Sending client time zone suppressed", 1);
				}
			}
			if (sendTimeZone)
			{
				string[] timeZoneParameter = new string[2] { "timezone", timeZone };
				parameters.Add(timeZoneParameter);
			}
			// extra_float_digits 2 and datestyle "iso, mdy" are always sent when customization is
			// not bypassed.
			string[] floatDigitsParameter = new string[2] { "extra_float_digits", "2" };
			parameters.Add(floatDigitsParameter);
			string[] dateStyleParameter = new string[2] { "datestyle", "iso, mdy" };
			parameters.Add(dateStyleParameter);
			// Each schema is wrapped in double quotes and joined with commas. For example, schemas
			// a and b give "a","b" as the search_path value.
			if (browsableSchemas != null)
			{
				Xrd searchPath = new Xrd();
				bool hasPrevious = false;
				string[] schemas = browsableSchemas;
				foreach (string schema in schemas)
				{
					if (hasPrevious)
					{
						searchPath.Nx(",");
					}
					searchPath.Nx("\"").Nx(schema).Nx("\"");
					hasPrevious = true;
				}
				string[] searchPathParameter = new string[2] { "search_path", searchPath.ToString() };
				parameters.Add(searchPathParameter);
			}
			return parameters;
		}

		/// <summary>
		/// Example message: Successfully connected to server [server version '12.4'; server
		/// timezone 'UTC'].
		/// </summary>
		private void LogConnected()
		{
			if (O(1))
			{
				string versionText = Join("server version '", serverVersion + "'");
				string timeZoneText = Join("; server timezone '", serverTimeZone + "'");
				string message = Join("Successfully connected to server [", versionText + timeZoneText + "]");
				L(message, 1);
			}
		}

		/// <summary>
		/// Splits on commas, skips empty parts and upper-cases each part for the check, so any
		/// unsupported word throws. Duplicates keep their first spelling. For example,
		/// "select,Insert,SELECT" keeps "select" and "Insert". If the split returns null,
		/// privilegeRestrictions is left as it was.
		/// </summary>
		private void ParseVisibility(string value)
		{
			string[] parts = ve.XJ(value, ",");
			if (parts == null)
			{
				return;
			}
			XKu<string, string> restrictions = new XKu<string, string>();
			foreach (string part in parts)
			{
				if (ve.gF(part))
				{
					continue;
				}
				string privilege = part.ToUpper();
				if (!supportedPrivileges.ContainsKey(privilege))
				{
					throw new System.Exception("Not supported privilege restriction: " + privilege);
				}
				if (!restrictions.ContainsKey(privilege))
				{
					restrictions.qS(privilege, part);
				}
			}
			privilegeRestrictions = new string[restrictions.X()];
			int index = 0;
			foreach (string restriction in restrictions.E())
			{
				privilegeRestrictions[index++] = restriction;
			}
		}

		/// <summary>
		/// Returns null instead of an empty array for empty input or an empty split, so callers can
		/// treat null as "no list".
		/// </summary>
		private string[] SplitList(string value)
		{
			if (ve.gF(value))
			{
				return null;
			}
			string[] items = ve.f(value, true, ",", false);
			if (items == null || items.Length == 0)
			{
				return null;
			}
			return items;
		}

		/// <summary>
		/// Compares the name against each known key in turn; the first match sets one field and
		/// returns, and unknown names are ignored. The same method handles both user properties and
		/// server startup parameters. A non-empty "user" always wins over "username", whatever
		/// order they arrive in.
		/// </summary>
		private void ApplyProperty(string name, string value)
		{
			if (Xrg.v(name, "user"))
			{
				user = value;
				return;
			}
			if (Xrg.v(name, "username"))
			{
				bool noUser = ve.gF(user);
				if (noUser)
				{
					user = value;
				}
				return;
			}
			if (Xrg.v(name, "password"))
			{
				password = value;
				return;
			}
			if (Xrg.v(name, "database"))
			{
				database = value;
				return;
			}
			if (Xrg.v(name, "cluster"))
			{
				cluster = value;
				return;
			}
			if (Xrg.v(name, "server") || Xrg.v(name, "host"))
			{
				// An empty or null host falls back to localhost.
				this.server = ((value == null || value.Length == 0) ? "localhost" : value);
				return;
			}
			if (Xrg.v(name, "port"))
			{
				// A non-numeric port falls back to 5432.
				this.port = ParseInt(value, 5432);
				return;
			}
			if (Xrg.v(name, "UseSSL"))
			{
				useSsl = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "SSLClientCertType"))
			{
				sslClientCertType = ve.RF(value);
				return;
			}
			if (Xrg.v(name, "SSLClientCert"))
			{
				sslClientCert = value;
				return;
			}
			if (Xrg.v(name, "SSLClientCertPassword"))
			{
				sslClientCertPassword = value;
				return;
			}
			if (Xrg.v(name, "SSLClientCertSubject"))
			{
				sslClientCertSubject = value;
				return;
			}
			if (Xrg.v(name, "SSLServerCert"))
			{
				sslServerCert = value;
				return;
			}
			if (Xrg.v(name, "FirewallServer"))
			{
				this.firewallServer = value;
				return;
			}
			if (Xrg.v(name, "FirewallUser"))
			{
				firewallUser = value;
				return;
			}
			if (Xrg.v(name, "FirewallPassword"))
			{
				firewallPassword = value;
				return;
			}
			if (Xrg.v(name, "FirewallPort"))
			{
				firewallPort = ParseInt(value, 0);
				return;
			}
			if (Xrg.v(name, "FirewallType"))
			{
				this.firewallType = value;
				return;
			}
			if (Xrg.v(name, "Timeout"))
			{
				timeout = ParseInt(value, 10);
				return;
			}
			if (Xrg.v(name, "UseSSH"))
			{
				useSsh = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "SSHAuthMode"))
			{
				sshAuthMode = value;
				return;
			}
			if (Xrg.v(name, "SSHClientCertType"))
			{
				sshClientCertType = ve.RF(value);
				return;
			}
			if (Xrg.v(name, "SSHClientCert"))
			{
				sshClientCert = value;
				return;
			}
			if (Xrg.v(name, "SSHClientCertPassword"))
			{
				sshClientCertPassword = value;
				return;
			}
			if (Xrg.v(name, "SSHClientCertSubject"))
			{
				sshClientCertSubject = value;
				return;
			}
			if (Xrg.v(name, "SSHServer"))
			{
				sshServer = value;
				return;
			}
			if (Xrg.v(name, "SSHPort"))
			{
				this.sshPort = ParseInt(value, 0);
				return;
			}
			if (Xrg.v(name, "SSHUser"))
			{
				sshUser = value;
				return;
			}
			if (Xrg.v(name, "SSHPassword"))
			{
				sshPassword = value;
				return;
			}
			if (Xrg.v(name, "SSHServerFingerPrint"))
			{
				sshServerFingerprint = value;
				return;
			}
			// Example: "8.0.3" gives majorVersion 8 and protocolLevel 0, because the minor part
			// starts with "0". "8.4" and "12.4" give protocolLevel 1. A non-numeric first part
			// gives majorVersion 7. If XJ returns null, only serverVersion changes.
			if (Xrg.v(name, "server_version"))
			{
				serverVersion = value;
				string[] versionParts = ve.XJ(value, ".");
				if (versionParts != null)
				{
					if (versionParts.Length > 0)
					{
						majorVersion = ParseInt(versionParts[0], 7);
					}
					protocolLevel = 1;
					if (majorVersion == 8 && versionParts.Length > 1)
					{
						string minor = versionParts[1];
						if (!ve.gF(minor) && minor.StartsWith("0"))
						{
							protocolLevel = 0;
						}
					}
				}
				return;
			}
			if (Xrg.v(name, "BrowsAbleSchemas"))
			{
				browsableSchemas = SplitList(value);
				return;
			}
			if (Xrg.v(name, "TimeZone"))
			{
				timeZone = value;
				return;
			}
			if (Xrg.v(name, "servertimezone"))
			{
				serverTimeZone = value;
				return;
			}
			if (Xrg.v(name, "convertdatetimetogmt"))
			{
				convertDateTimeToGmt = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "Visibility"))
			{
				ParseVisibility(value);
				return;
			}
			if (Xrg.v(name, "IgnoredSchemas"))
			{
				ignoredSchemas = SplitList(value);
				return;
			}
			if (Xrg.v(name, "FetchResultSetMetadata"))
			{
				fetchResultSetMetadata = ve.kd(value, BhC.A);
				return;
			}
			if (Xrg.v(name, "StripOutNulls"))
			{
				stripOutNulls = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "BypassSessionInitialization"))
			{
				bypassSessionInitialization = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "CancelPendingStatement"))
			{
				cancelPendingStatement = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "FlushSessionBuffersPool"))
			{
				flushSessionBuffersPool = ve.kd(value, false);
				return;
			}
			if (Xrg.v(name, "MaxConnectionBuffers"))
			{
				maxConnectionBuffers = ve.gD(value);
				if (maxConnectionBuffers < 0)
				{
					maxConnectionBuffers = 0;
				}
				return;
			}
			if (Xrg.v(name, "S3Bucket"))
			{
				s3Bucket = StripS3Prefix(value);
				if (!ve.kR(s3Bucket, value))
				{
					connectionProperties.iu("S3Bucket", s3Bucket);
				}
				return;
			}
			if (Xrg.v(name, "S3BucketFolder"))
			{
				s3BucketFolder = value;
				return;
			}
			if (Xrg.v(name, "InsertMode"))
			{
				// Only the value S3Staging installs a stager; any other value leaves bulkStager as
				// it was.
				if (ve.kR(value, "S3Staging"))
				{
					bulkStager = (BoF)Bdz.dki.M(Bdz.OB.BulkStager);
				}
				return;
			}
			if (Xrg.v(name, "BrowsePartitions"))
			{
				browsePartitions = ve.kd(value, true);
				return;
			}
			if (Xrg.v(name, "crdb_version"))
			{
				crdbVersion = value;
				return;
			}
			if (Xrg.v(name, "IncludeTableTypes"))
			{
				includeTableTypes = ve.kd(value, true);
				return;
			}
			if (Xrg.v(name, "SupportUnboundedColumns"))
			{
				supportUnboundedColumns = ve.kd(value, false);
				return;
			}
			// SupportNativeDataType only reaches a Bwu type handler found through dh. The else
			// branch handles FetchSize, and any other name returns there. A negative fetch size is
			// clamped to 0.
			if (Xrg.v(name, "SupportNativeDataType"))
			{
				bool supportNative = ve.kd(value, false);
				if (connectionProperties is dh)
				{
					Jqy typeHandler = (Jqy)((dh)connectionProperties).xu(typeof(Jqy));
					if (typeHandler is Bwu)
					{
						((Bwu)typeHandler).L(supportNative);
					}
				}
			}
			else
			{
				if (!Xrg.v(name, "FetchSize"))
				{
					return;
				}
				fetchSize = ve.kU(value, 0);
				if (fetchSize < 0)
				{
					fetchSize = 0;
				}
			}
		}

		private string StripS3Prefix(string bucket)
		{
			string result = (ve.gF(bucket) || bucket.Length <= "s3://".Length || !ve.kR(Xrg.j(bucket, 0, "s3://".Length), "s3://")) ? bucket : Xrg.Q(bucket, "s3://".Length);
			return result;
		}

		/// <summary>
		/// Same as B with no format.
		/// </summary>
		public string k(object value, Xrd builder)
		{
			string literal = B(value, builder, null);
			return literal;
		}

		/// <summary>
		/// Renders a value as SQL literal text. When a builder is given, the text is appended to it
		/// and null is returned; when builder is null, a new one is made and its text returned.
		/// Example: bytes {0x01, 0xFF} give '\x01FF'::bytea.
		/// </summary>
		public string B(object value, Xrd builder, string format)
		{
			bool ownBuilder = builder == null;
			if (value is byte[])
			{
				builder = ((!ownBuilder) ? builder : new Xrd());
				builder.Nx('\'').Nx("\\x");
				byte[] bytes = (byte[])value;
				v(builder, bytes, bytes.Length);
				builder.Nx('\'').Nx("::bytea");
				return (!ownBuilder) ? null : builder.ToString();
			}
			if (value is XPg)
			{
				XPg stream = (XPg)value;
				builder = ((!ownBuilder) ? builder : new Xrd());
				builder.Nx('\'').Nx("\\x");
				// Streams are copied in chunks of at most 512 bytes through a pooled buffer. The
				// finally block returns the buffer with A() even if reading throws.
				Bgh buffer = lj(bufferBlockSize);
				try
				{
					byte[] bytes = buffer.D();
					int read = 0;
					while (stream.G() > 0 && read >= 0)
					{
						read = stream.k(bytes, 0, System.Math.Min(stream.G(), bufferBlockSize));
						v(builder, bytes, read);
					}
				}
				finally
				{
					buffer.A();
				}
				builder.Nx('\'').Nx("::bytea");
				return (!ownBuilder) ? null : builder.ToString();
			}
			// Uses uk when there is no format, or when the value is an ly whose ES() is 2.
			// Otherwise it uses M with the format. A null result is written as the word null.
			string formatted = (format == null || (value is ly && ((ly)value).ES() == 2)) ? U().uk(value) : U().M(value, format);
			string text = formatted;
			return (text == null) ? "null" : text;
		}

		public bool O(int level)
		{
			bool enabled = logFile != null && level <= verbosity;
			return enabled;
		}

		/// <summary>
		/// string.Format always runs on message, even with no args, so any literal brace in a
		/// message must be doubled.
		/// </summary>
		public void L(string message, int level, params object[] args)
		{
			if (!O(level))
			{
				return;
			}
			message = string.Format(message, args);
			string text = string.Format("[Connection: {0}] {1}", connectionName, message);
			lo.s(logFile).Q(level, text);
		}

		public aX U()
		{
			aX formatter = valueFormatter;
			return formatter;
		}

		public aX R()
		{
			aX formatter = stringFormatter;
			return formatter;
		}

		/// <summary>
		/// Gives the channel to query. Queries whose ha() is true skip the wait entirely and just
		/// become activeQuery. Others loop on Bil.G until the semaphore is theirs, with a 10 ms
		/// sleep per round and 200 ms more when no query is active.
		/// </summary>
		public TormeNex Q(Bog query)
		{
			if (inNestedAcquire)
			{
				return channel;
			}
			if (!query.ha())
			{
				int waitLogCounter = 0;
				int cachingCounter = 0;
				int idleCounter = 0;
				while (!Bil.G(channelSemaphore))
				{
					Bog current = activeQuery;
					string queryId = (current == null) ? null : current.hV().hy();
					// The active query's id is registered as uncancelled. If it is already present
					// and flagged true, the flag is removed and BiF(false) is thrown, which ends
					// this wait.
					if (!ve.gF(queryId))
					{
						lock (pendingCancellations)
						{
							if (pendingCancellations.ContainsKey(queryId))
							{
								if (pendingCancellations.G(queryId))
								{
									pendingCancellations.W(queryId);
									throw new BiF(false);
								}
							}
							else
							{
								pendingCancellations.qS(queryId.ToLower(), false);
							}
						}
					}
					if (current != null)
					{
						idleCounter = 0;
						// While the busy query has ha() true, lr(true) is called on it.
						if (current.ha())
						{
							waitLogCounter = 0;
							if (++cachingCounter % 1 == 0)
							{
								if (Bil.Q)
								{
									System.Console.Out.WriteLine("Forced caching for the query: " + ((Bur)current.hV()).Q());
								}
								current.lr(true);
							}
						}
						else
						{
							cachingCounter = 0;
							if (Bil.Q && ++waitLogCounter % 20 == 0)
							{
								string text = (!(query.hV() is Bur)) ? "" : ("Query: " + ((Bur)query.hV()).Q());
								text = text + "\n .. is waiting for the busy query: " + ((Bur)current.hV()).Q();
								System.Console.Out.WriteLine(text);
							}
						}
					}
					else
					{
						waitLogCounter = 0;
						cachingCounter = 0;
						if (++idleCounter % 20 == 20)
						{
							Bil.U(6, this, "Communication channel acquired forcibly");
							if (Bil.Q)
							{
								System.Console.Out.WriteLine("Communication channel acquired forcibly");
							}
							break;
						}
						System.Threading.Thread.Sleep(200);
					}
					System.Threading.Thread.Sleep(10);
				}
				// BiF(true) is thrown if transport.G() is false once the wait ends.
				if (!transport.G())
				{
					throw new BiF(true);
				}
				EnsureChannel();
				// If this query's parent is not the active query's top statement (its parent, or
				// the query itself), the parent is run first. inNestedAcquire is set meanwhile so
				// the parent's own Q and H calls skip the semaphore.
				BoK parent = query.hV().hl();
				if (parent != null)
				{
					BoK currentParent = null;
					if (activeQuery != null)
					{
						currentParent = ((activeQuery.hV().hl() == null) ? activeQuery.hV() : activeQuery.hV().hl());
					}
					if (!object.ReferenceEquals(currentParent, parent))
					{
						inNestedAcquire = true;
						try
						{
							parent.hS();
							Bil.p(parent).hc();
						}
						finally
						{
							inNestedAcquire = false;
						}
					}
				}
			}
			activeQuery = query;
			return channel;
		}

		/// <summary>
		/// The counterpart of Q: it does nothing inside a nested acquire, or for ha() queries
		/// unless force is set, since Q did not wait for those. It drops the query's cancellation
		/// entry before handing the semaphore to Bil.L.
		/// </summary>
		public void H(Bog query, bool force)
		{
			if (inNestedAcquire)
			{
				return;
			}
			if (!force && query.ha())
			{
				return;
			}
			string queryId = query.hV().hy();
			if (!ve.gF(queryId))
			{
				lock (pendingCancellations)
				{
					pendingCancellations.W(queryId);
				}
			}
			Bil.L(channelSemaphore);
		}

		/// <summary>
		/// Keys are copied to an array before every flag is set to true, so the map is not
		/// rewritten while its key sequence is being enumerated.
		/// </summary>
		private void MarkAllCancelled()
		{
			lock (pendingCancellations)
			{
				string[] keys = new string[pendingCancellations.X()];
				int index = 0;
				foreach (string key in pendingCancellations.Y())
				{
					keys[index++] = key;
				}
				for (index = 0; index < keys.Length; index++)
				{
					pendingCancellations.qS(keys[index], true);
				}
			}
		}

		/// <summary>
		/// Does nothing when EC().G() is false. A null id cancels everything: all flags are marked
		/// and hK is called on the active query. An id matching the active query calls hK on it.
		/// Any other id is flagged only if Q registered it (lower-cased).
		/// </summary>
		private void RequestCancel(string queryId)
		{
			lock (channelSemaphore)
			{
				if (!EC().G())
				{
					return;
				}
				Bog current = activeQuery;
				if (queryId == null)
				{
					MarkAllCancelled();
					if (current != null)
					{
						current.hK();
					}
					return;
				}
				bool isActive = false;
				if (current != null)
				{
					string activeId = current.hV().hy();
					isActive = ve.kR(queryId, activeId);
				}
				if (isActive)
				{
					current.hK();
					return;
				}
				lock (pendingCancellations)
				{
					if (pendingCancellations.ContainsKey(queryId.ToLower()))
					{
						pendingCancellations.qS(queryId.ToLower(), true);
					}
				}
			}
		}

		/// <summary>
		/// The session must be opened here before any query. The close status is reset so that lN
		/// passes again.
		/// </summary>
		public void z()
		{
			OpenSession();
			closeStatus = null;
		}

		/// <summary>
		/// A forced-close message already in closeStatus is kept. A graceful close cancels all
		/// queries, including the active one; a non-graceful close only flags them. Either way the
		/// transport is then closed.
		/// </summary>
		public void R(bool graceful)
		{
			if (closeStatus == null)
			{
				closeStatus = "OK";
			}
			if (graceful)
			{
				s(null);
			}
			else
			{
				MarkAllCancelled();
			}
			CloseTransport(graceful);
		}

		public void s(string queryId)
		{
			RequestCancel(queryId);
		}

		/// <summary>
		/// BhC.dgx, when set, replaces the cache entirely. Otherwise the first caller builds both
		/// static maps under the lock, and later callers return them. The query asks pg_type for
		/// 'void', 'record' and each first element of Bor.K; for example, an entry int4 appends
		/// ,'int4'.
		/// </summary>
		public XKu<string, string> Et()
		{
			if (BhC.dgx != null)
			{
				return BhC.dgx;
			}
			lock (typeCacheLock)
			{
				if (typeNamesByOid != null)
				{
					return typeNamesByOid;
				}
				typeNamesByOid = new XKu<string, string>();
				typeOidsByName = new XKu<string, int>();
				loadingTypeCache = true;
				try
				{
					Xrd query = new Xrd("SELECT oid, typname from pg_type WHERE typname IN ('void','record'");
					object[] typeEntries = Bor.K;
					foreach (object typeEntry in typeEntries)
					{
						object[] entry = (object[])typeEntry;
						query.Nx(",'").Nx(entry[0]).Nx("'");
					}
					query.Nx(")");
					Ke reader = ll(query.ToString());
					while (reader.xh())
					{
						object oidValue = ((Boq)reader).I(0);
						object typeName = ((Boq)reader).I(1);
						// The oid is read a second time as type code 11, so the reverse map used
						// by lm stores an int.
						int oid = (int)reader.im(0, 11);
						typeNamesByOid.qS(oidValue.ToString(), typeName.ToString());
						typeOidsByName.qS(typeName.ToString(), oid);
					}
					reader.xd();
				}
				finally
				{
					loadingTypeCache = false;
				}
				return typeNamesByOid;
			}
		}

		/// <summary>
		/// NumberStyles.None accepts only digits, so text such as "-1" or " 12" returns "" before
		/// any SQL is built. The query joins pg_type on typbasetype to get a domain's base type
		/// name, and returns "" when no row matches.
		/// </summary>
		private string LookupBaseTypeName(string typeOid)
		{
			if (BhC.dgx != null)
			{
				return "";
			}
			uint oid;
			if (!uint.TryParse(typeOid, NumberStyles.None, CultureInfo.InvariantCulture, out oid))
			{
				return "";
			}
			string baseTypeName = "";
			lock (typeCacheLock)
			{
				loadingTypeCache = true;
				try
				{
					Xrd query = new Xrd("SELECT tt.typname from pg_type t ");
					query.Nx("join pg_type tt ON t.typbasetype = tt.oid WHERE t.oid=");
					query.Nx(oid.ToString(CultureInfo.InvariantCulture));
					Ke reader = ll(query.ToString());
					if (reader.xh())
					{
						object value = ((Boq)reader).I(0);
						baseTypeName = value.ToString();
					}
					reader.xd();
				}
				finally
				{
					loadingTypeCache = false;
				}
			}
			return baseTypeName;
		}

		/// <summary>
		/// A miss with lookupBaseType caches either the base name or "". Because ContainsKey then
		/// matches, an unresolved oid is never queried again and keeps returning "". Without
		/// lookupBaseType, nothing is cached.
		/// </summary>
		private string ResolveTypeName(string typeOid, bool lookupBaseType)
		{
			XKu<string, string> typeNames = Et();
			if (typeNames != null && typeNames.ContainsKey(typeOid))
			{
				return typeNames.G(typeOid);
			}
			if (lookupBaseType)
			{
				string baseTypeName = LookupBaseTypeName(typeOid);
				if (!ve.gF(baseTypeName))
				{
					typeNames.qS(typeOid, baseTypeName);
					return baseTypeName;
				}
				typeNames.qS(typeOid, "");
			}
			return "";
		}

		protected internal int EE()
		{
			return 16000000;
		}

		/// <summary>
		/// Ey and EJ prefer the provider's user and password over the plain properties once it
		/// exists.
		/// </summary>
		private void EnsureCredentialProvider()
		{
			if (credentialProvider == null)
			{
				credentialProvider = BhC.U(connectionProperties);
			}
		}

		public string Ey()
		{
			string userName = (credentialProvider != null) ? credentialProvider.C() : user;
			return userName;
		}

		public string EJ()
		{
			string secret = (credentialProvider != null) ? credentialProvider.T() : password;
			return secret;
		}

		public string Ev()
		{
			string name = database;
			return name;
		}

		public string EF()
		{
			string name = cluster;
			return name;
		}

		public string EI()
		{
			string encoding = clientEncoding;
			return encoding;
		}

		public JhP<string[]> EN()
		{
			JhP<string[]> parameters = BuildSessionParameters();
			return parameters;
		}

		public Bih EC()
		{
			Bih current = transport;
			return current;
		}

		public int El()
		{
			int value = timeout;
			return value;
		}

		/// <summary>
		/// Builds the transport once and reuses it while the field is set. Firewall types none,
		/// tunnel, socks4 and socks5 map to 0–3; any other text leaves FA unset. SSL selects
		/// "EXPLICIT", otherwise "NONE". After FI(true), vX is thrown when transport.G() is false.
		/// </summary>
		private void EnsureTransport()
		{
			if (transport != null)
			{
				return;
			}
			transport = new Bih(server, port);
			if (connectionProperties != null)
			{
				transport.j(connectionProperties);
			}
			transport.j(yE());
			if (useSsh)
			{
				transport.E(true);
				transport.D(sshServer);
				transport.L(sshPort);
				transport.Q(sshUser);
				// The SSH password is passed on only when the auth mode is empty or "Password".
				if (ve.gF(sshAuthMode) || ve.kR("Password", sshAuthMode))
				{
					transport.n(sshPassword);
				}
				transport.A(sshServerFingerprint);
				if (verbosity >= 5)
				{
					transport.f();
				}
				if (!ve.gF(sshClientCert) && ve.kR("PUBLIC_KEY", sshAuthMode))
				{
					transport.W(sshClientCertType, sshClientCert, sshClientCertPassword, sshClientCertSubject);
				}
				if (!ve.gF(sshAuthMode))
				{
					transport.s(sshAuthMode);
				}
			}
			else
			{
				transport.I("ReduceMemoryAllocation=true");
			}
			if (connectionKind == 0)
			{
				transport.Fv(this);
			}
			if (!ve.gF(firewallServer))
			{
				transport.FD(firewallServer);
				transport.FL(firewallPort);
				if (!ve.gF(firewallUser))
				{
					transport.FQ(firewallUser);
					transport.Fn(firewallPassword);
				}
				string type = this.firewallType;
				if (Xrg.v(type, "none"))
				{
					transport.FA(0);
				}
				else if (Xrg.v(type, "tunnel"))
				{
					transport.FA(1);
				}
				else if (Xrg.v(type, "socks4"))
				{
					transport.FA(2);
				}
				else if (Xrg.v(type, "socks5"))
				{
					transport.FA(3);
				}
			}
			if (useSsl)
			{
				if (!ve.gF(sslClientCert))
				{
					transport.A(sslClientCertType, sslClientCert, sslClientCertPassword, sslClientCertSubject);
				}
				transport.O(sslServerCert);
				transport.FE("EXPLICIT");
			}
			else
			{
				transport.FE("NONE");
			}
			if (useSsh && !ve.gF(sshClientCert))
			{
				transport.W(sshClientCertType, sshClientCert, sshClientCertPassword, sshClientCertSubject);
			}
			transport.X(connectionName);
			transport.B(connectionOwner);
			transport.v(timeout);
			transport.FI(true);
			if (!transport.G())
			{
				throw new vX("The connection fails.");
			}
			if (useSsh)
			{
				transport.Y();
			}
		}

		/// <summary>
		/// Needs a transport already made by EnsureTransport. The terminate message is sent only on
		/// a graceful close while G() is true, and any failure sending it is ignored so that the
		/// channel release and FI(false) still run.
		/// </summary>
		private void CloseTransport(bool graceful)
		{
			if (graceful && transport.G())
			{
				try
				{
					Buy terminate = new Buy(this);
					Bil.p(terminate).hc();
				}
				catch (System.Exception)
				{
				}
			}
			ReleaseChannel();
			if (useSsh)
			{
				transport.O();
			}
			transport.FI(false);
		}

		/// <summary>
		/// Runs SQL directly on this connection with no parameters, not prepared, using the
		/// statement from BCX.Y.ho().
		/// </summary>
		public Ke ll(string sql)
		{
			Ke result = M(this, BCX.Y.ho(), sql, null, 0, false);
			return result;
		}

		/// <summary>
		/// The source builds the query object; through this class's h, it is always bound to this
		/// connection. s(prepared) then runs it.
		/// </summary>
		public Ke M(Bda source, BoT statement, string sql, Jau parameters, int options, bool prepared)
		{
			BoX query = source.h(sql, parameters, options, this, statement);
			query.s(prepared);
			Ke result = query;
			return result;
		}

		/// <summary>
		/// The statement must name an existing file (file.G() and file.lX()), or an exception is
		/// thrown. The reader is closed with Nm() after s(false), even if that throws.
		/// </summary>
		public Ke lp(BoT statement)
		{
			JCe parsed = statement.hh();
			Jwv source = (Jwv)parsed.n();
			XnC file = new XnC(source.I());
			if (!file.G() || !file.lX())
			{
				throw new System.Exception("File not found, path: " + source.I());
			}
			XrC reader = new XrC(file);
			BoJ query = new Bwn(source.ToString(), reader, this, statement);
			try
			{
				query.s(false);
			}
			finally
			{
				if (reader != null)
				{
					reader.Nm();
				}
			}
			Ke result = query;
			return result;
		}

		/// <summary>
		/// Opens an implicit transaction before a statement only when autocommit is off and the
		/// mode is NoneAutocommit. Statements starting with ROLLBACK, BEGIN or COMMIT (any case,
		/// without leading spaces) are skipped.
		/// </summary>
		public void ly(string sql)
		{
			if (autoCommit)
			{
				return;
			}
			if (sql != null && (sql.ToUpper().StartsWith("ROLLBACK") || sql.ToUpper().StartsWith("BEGIN") || sql.ToUpper().StartsWith("COMMIT")))
			{
				return;
			}
			if (Eo() == Bdr.NoneAutocommit)
			{
				ll("BEGIN");
			}
		}

		public void Es()
		{
			ll("BEGIN");
		}

		public void Ea()
		{
			ll("COMMIT");
		}

		public void EH()
		{
			ll("ROLLBACK");
		}

		public void la(bool enabled)
		{
			autoCommit = enabled;
		}

		public bool Em()
		{
			bool enabled = autoCommit;
			return enabled;
		}

		internal void lk(Bdr mode)
		{
			transactionMode = mode;
		}

		internal Bdr Eo()
		{
			Bdr mode = transactionMode;
			return mode;
		}

		/// <summary>
		/// Catalog names are the distinct T() values of all schemas, collected once and cached in
		/// catalogNames.
		/// </summary>
		public Jyi[] EU()
		{
			if (catalogNames != null)
			{
				return Jyi.M(catalogNames);
			}
			JaP[] schemas = ER();
			XKu<string, string> nameMap = new XKu<string, string>();
			foreach (JaP schema in schemas)
			{
				string catalog = schema.T();
				nameMap.qS(catalog, catalog);
			}
			string[] names = new string[nameMap.X()];
			int index = 0;
			foreach (string name in nameMap.Values)
			{
				names[index++] = name;
			}
			catalogNames = names;
			return Jyi.M(names);
		}

		public JaP[] ER()
		{
			Bwq reader = new Bwq(this);
			JaP[] schemas = reader.v();
			JaP[] result = schemas;
			return result;
		}

		public Jar[] A(string catalog, string schema, JhP<string> tableTypes)
		{
			BwJ reader = new BwJ(catalog, schema, this, tableTypes);
			Jar[] tables = reader.A(includeTableTypes);
			Jar[] result = tables;
			return result;
		}

		public JyP[] X(string schema, string procedure)
		{
			Bor reader = new Bor(schema, procedure, null, this);
			JyP[] procedures = reader.k();
			JyP[] result = procedures;
			return result;
		}

		public bool s(string schema, string table, XKu<string, JaK> columns)
		{
			// Runs on the auxiliary connection. If one already exists it is reused, whatever kind
			// it was made with.
			bool found = new Boz(schema, GetAuxiliaryConnection(dke)).H(table, columns);
			return found;
		}

		/// <summary>
		/// Returns "" while the type cache is loading or for an empty oid. It first checks the
		/// cache without a base-type query; only with lookupBaseType does it ask the auxiliary
		/// connection, which runs the domain query and caches the result.
		/// </summary>
		public string z(string typeOid, bool lookupBaseType)
		{
			string result;
			if (loadingTypeCache)
			{
				result = "";
			}
			else if (ve.gF(typeOid))
			{
				result = "";
			}
			else
			{
				string text = ResolveTypeName(typeOid, false);
				if (!ve.gF(text))
				{
					result = text;
				}
				else
				{
					if (!lookupBaseType)
					{
						result = "";
					}
					else
					{
						Bdn auxiliary = GetAuxiliaryConnection(dkb);
						result = auxiliary.ResolveTypeName(typeOid, true);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Maps internal type codes to pg_type names, with "text" as the default, and then looks up
		/// the oid. For example, 11 becomes "int4" and then its cached oid. Names missing from the
		/// cache give 0. typeOidsByName must already be filled by Et.
		/// </summary>
		public int lm(int dataType)
		{
			string typeName = "text";
			int oid;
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
				case 2:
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
			if (typeOidsByName.ContainsKey(typeName))
			{
				oid = typeOidsByName.G(typeName);
			}
			else
			{
				oid = 0;
			}
			return oid;
		}

		public Jaw[] LS(string schema, string table)
		{
			BwS reader = new BwS(schema, table, this);
			Jaw[] columns = reader.I();
			Jaw[] result = columns;
			return result;
		}

		public Jaq[] U(string schema, string table, bool unique)
		{
			BwB reader = new BwB(schema, table, unique, this);
			Jaq[] indexes = reader.C();
			Jaq[] result = indexes;
			return result;
		}

		public JyP[] LL(string schema, string procedure)
		{
			Bor reader = new Bor(schema, null, procedure, GetAuxiliaryConnection(dkf));
			JyP[] parameters = reader.k();
			JyP[] result = parameters;
			return result;
		}

		public Jae[] n(string schema, string table, XKu<Jae, Jay[]> keyColumns)
		{
			BwX reader = new BwX(schema, table, this);
			Jae[] keys = reader.G(keyColumns);
			Jae[] result = keys;
			return result;
		}

		/// <summary>
		/// Flattens every key's column array from n into one array.
		/// </summary>
		public Jay[] LT(string schema, string table)
		{
			XKu<Jae, Jay[]> keyColumns = new XKu<Jae, Jay[]>();
			n(schema, table, keyColumns);
			JhP<Jay> columns = new JhP<Jay>();
			foreach (Jay[] group in keyColumns.T())
			{
				foreach (Jay item in group)
				{
					columns.Add(item);
				}
			}
			Jay[] result = columns.v();
			return result;
		}

		public JaS[] LW(string schema, string table)
		{
			Bwl reader = new Bwl(schema, table, this);
			JaS[] keys = reader.G();
			JaS[] result = keys;
			return result;
		}

		/// <summary>
		/// True only for information_schema and pg_catalog; null or empty gives false.
		/// </summary>
		public static bool lT(string schema)
		{
			bool isSystem = !ve.gF(schema) && (Xrg.v(schema, "information_schema") || Xrg.v(schema, "pg_catalog"));
			return isSystem;
		}

		/// <summary>
		/// Made once per session and registered with the transport. ReleaseChannel removes the
		/// registration first and then calls s() on the channel.
		/// </summary>
		private void EnsureChannel()
		{
			if (channel == null)
			{
				channel = new TormeNex(this);
				transport.Fj(channel);
			}
		}

		private void ReleaseChannel()
		{
			transport.Fj(null);
			if (channel != null)
			{
				channel.s();
			}
			channel = null;
		}

		/// <summary>
		/// The kind argument matters only on the first call. The new connection is opened right
		/// away and then kept for every later call until Eb closes it gracefully.
		/// </summary>
		private Bdn GetAuxiliaryConnection(int kind)
		{
			if (auxiliaryConnection != null)
			{
				return auxiliaryConnection;
			}
			Bdn connection = new Bdn(connectionOwner, connectionProperties, kind);
			connection.z();
			auxiliaryConnection = connection;
			return auxiliaryConnection;
		}

		public void Eb()
		{
			if (auxiliaryConnection == null)
			{
				return;
			}
			auxiliaryConnection.R(true);
			auxiliaryConnection = null;
		}

		/// <summary>
		/// Passes value through unchanged unless closeStatus holds a message other than "OK", which
		/// is thrown instead.
		/// </summary>
		public bool lN(bool value)
		{
			if (closeStatus != null && !ve.kR(closeStatus, "OK"))
			{
				throw new System.Exception(closeStatus);
			}
			bool result = value;
			return result;
		}

		public void EP()
		{
			if (flushSessionBuffersPool && channel != null)
			{
				channel.Q();
			}
		}

		public void h(int code, string message)
		{
		}

		public void l(string message, int code, string detail)
		{
		}

		public void d(byte[] data, bool last)
		{
		}

		/// <summary>
		/// Records a forced close unless a status is already set, then calls qS on a uh property
		/// bag. It logs only if one of these steps throws.
		/// </summary>
		public void o(int code, string message)
		{
			try
			{
				if (closeStatus == null)
				{
					closeStatus = "Connection was forcibly closed";
				}
				if (connectionProperties is uh)
				{
					((uh)connectionProperties).qS();
				}
			}
			catch (System.Exception)
			{
				L("Connection Disconnected : " + closeStatus, 2);
			}
		}

		public void t(int code, string message)
		{
		}

		public void w()
		{
		}

		public void b(byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public void N(string message)
		{
		}

		public int ED()
		{
			int version = majorVersion;
			return version;
		}

		public int Ew()
		{
			int level = protocolLevel;
			return level;
		}

		/// <summary>
		/// The dialect comes from Bdz, with Boa as the fallback, and is cached after the first
		/// call.
		/// </summary>
		public Boh Ez()
		{
			if (sqlDialect == null)
			{
				sqlDialect = (Boh)Bdz.dki.M(Bdz.OB.Dialect);
				if (sqlDialect == null)
				{
					sqlDialect = new Boa();
				}
			}
			Boh dialect = sqlDialect;
			return dialect;
		}

		public string[] qE()
		{
			string[] restrictions = privilegeRestrictions;
			return restrictions;
		}

		/// <summary>
		/// Ignored schemas apply only when no browsable-schema list was configured.
		/// </summary>
		public string[] qv()
		{
			string[] result;
			if (browsableSchemas == null)
			{
				result = ignoredSchemas;
				return result;
			}
			result = null;
			return result;
		}

		public string[] qI()
		{
			string[] schemas = browsableSchemas;
			return schemas;
		}

		public bool qC()
		{
			bool enabled = alternateModeEnabled;
			return enabled;
		}

		public bool qs()
		{
			bool supported = true;
			return supported;
		}

		/// <summary>
		/// Only acts in read-only mode. Batches are checked part by part, with nested batch parts
		/// skipped. Insert, Update, Delete, Execute and Call each throw.
		/// </summary>
		public void lW(JCe statement)
		{
			if (!readOnly)
			{
				return;
			}
			Juz statementType = statement.U();
			if (statementType == Juz.Batch)
			{
				JCe[] parts = JCe.H(statement.L());
				foreach (JCe part in parts)
				{
					if (part.U() != Juz.Batch)
					{
						lW(part);
					}
				}
			}
			else if (statementType.Equals(Juz.Insert) || statementType.Equals(Juz.Update) || statementType.Equals(Juz.Delete) || statementType.Equals(Juz.Execute) || statementType.Equals(Juz.Call))
			{
				throw new System.Exception("INSERT, UPDATE, DELETE, and stored procedure queries not allowed in Readonly mode.");
			}
		}

		/// <summary>
		/// The connection argument is not used; the query is always bound to this instance.
		/// </summary>
		public BoX h(string sql, Jau parameters, int options, Bdn connection, BoT statement)
		{
			BoX query = new BoX(sql, parameters, options, this, statement);
			return query;
		}

		public bool qH()
		{
			bool skip = loadingTypeCache || !fetchResultSetMetadata;
			return skip;
		}

		public bool qU()
		{
			bool bypass = bypassSessionInitialization;
			return bypass;
		}

		/// <summary>
		/// Walks nspparent links upward with a recursive query, ordered by level descending so the
		/// outermost namespace comes first. For example, c inside b inside a gives [a, b, c].
		/// Returns null when the feature is off, the oid is empty or non-numeric, or nothing
		/// matches.
		/// </summary>
		public string[] lH(string namespaceOid)
		{
			if (!nestedNamespacesEnabled)
			{
				return null;
			}
			if (ve.gF(namespaceOid))
			{
				return null;
			}
			uint oid;
			if (!uint.TryParse(namespaceOid, NumberStyles.None, CultureInfo.InvariantCulture, out oid))
			{
				return null;
			}
			string sql = string.Format("WITH RECURSIVE parent AS ( SELECT oid, nspparent, nspname, 1 AS level from pg_catalog.pg_namespace WHERE oid={0} UNION ALL  SELECT t.oid, t.nspparent, t.nspname, level+1 FROM parent INNER JOIN pg_catalog.pg_namespace t ON t.oid=parent.nspparent) SELECT nspname FROM parent ORDER BY level DESC", new object[1] { oid.ToString(CultureInfo.InvariantCulture) });
			JhP<string> names = new JhP<string>();
			Ke reader = ll(sql);
			while (reader.xh())
			{
				names.Add((string)reader.im(0, 16));
			}
			if (names.Jd() == 0)
			{
				return null;
			}
			return names.v();
		}

		public bool qR()
		{
			bool strip = stripOutNulls;
			return strip;
		}

		public bool qD()
		{
			// Cancelling pending statements is on when configured, or always in Autocommit mode.
			bool cancel = cancelPendingStatement || Eo() == Bdr.Autocommit;
			return cancel;
		}

		public Bgh lj(int size)
		{
			Bgh buffer = bufferPool.B(size);
			return buffer;
		}

		public ByS qz()
		{
			ByS settings = new ByS(connectionProperties);
			ByS result = settings;
			return result;
		}

		public dg yE()
		{
			dg properties = connectionProperties;
			return properties;
		}

		public bool yv()
		{
			// Also true whenever the server reported crdb_version, even if BrowsePartitions is
			// false.
			bool enabled = browsePartitions || crdbVersion != null;
			return enabled;
		}

		public bool yI()
		{
			bool enabled = includeTableTypes;
			return enabled;
		}

		public bool yC()
		{
			bool enabled = supportUnboundedColumns;
			return enabled;
		}

		public bool ys()
		{
			// A fetch size applies only when positive and the transaction mode is Autocommit.
			bool enabled = fetchSize > 0 && Eo() == Bdr.Autocommit;
			return enabled;
		}

		public int yH()
		{
			int size = (fetchSize > 0) ? fetchSize : 0;
			return size;
		}

		/// <summary>
		/// Returns the S3 stager's loader when InsertMode was S3Staging, otherwise a plain BTi.
		/// </summary>
		public BTo lE(BoT statement)
		{
			BTo result;
			if (bulkStager != null)
			{
				result = bulkStager.n(statement);
				return result;
			}
			result = new BTi(statement);
			return result;
		}

		public bool yU()
		{
			bool passthrough = T(connectionProperties, "QueryPassthrough");
			return passthrough;
		}

		public int yR()
		{
			int buffers = maxConnectionBuffers;
			return buffers;
		}

		/// <summary>
		/// A null catalog, or one equal to database, is a no-op. If database is unknown,
		/// current_database() is queried and adopted when it matches; otherwise the "new
		/// connection" text is added. If the query throws, it is logged and the shorter message is
		/// thrown. A known, different database throws at once.
		/// </summary>
		public void lO(string catalog)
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
			if (ve.gF(database))
			{
				Ke reader = ll("select current_database()");
				try
				{
					if (reader.xh())
					{
						string current = (string)reader.im(0, 16);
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
					L("Cannot get current database.", 2);
				}
				finally
				{
					reader.xd();
				}
			}
			throw new System.Exception(message);
		}

		/// <summary>
		/// A query text configured through Bdz takes precedence over the default VERSION() query.
		/// </summary>
		public string yD()
		{
			string configured = (string)Bdz.dki.M(Bdz.OB.VersionQuery);
			string query = (configured != null) ? configured : "SELECT * FROM VERSION()";
			return query;
		}
	}
}
