/*
 * Gathers connection settings from ce into one object. u reads each named property and wraps most
 * NJ calls in try blocks whose empty catch keeps the field's initializer. Some settings depend on
 * ones read earlier, so the order of reads matters. u also writes the timeout into uhr.U.
 */
namespace dgp200P
{
	internal sealed class uNQ
	{
		public string server;

		public string user;

		public string password;

		/// <summary>
		/// port, timeout, pagesize, verbosity and rowScanDepth start with the same values u passes
		/// as the second argument to NJ.wV.
		/// </summary>
		public int port = 27017;
        public bool useSSL = false;
		internal int sslClientCertType;

		internal string sslClientCert;
		internal string sslClientCertPassword;

		internal string sslClientCertSubject;

		public string sslClientKDC;
		public string sslClientRealm;
		public string sslClientSPN;

		internal string sslServerCert = null;

		public int timeout = 30;

		public string firewallServer = null;
		public int firewallPort;
		public string firewallUser;
		public string firewallPassword;
		public string firewallType = null;

		public int pagesize = 4096;

		public string logfile;
		public int verbosity = 0;
		public string maxlogfilesize;

		public bool slaveok = false;
		public bool noCursorTimeout = false;

        public string authdatabase;
        public string authmechanism;
		
		public string database;

		public string readpreference;
		
		public bool strictmode = true;
		public bool generateid = false;

		public bool flattenobjects = false;
		public string flattenarrays = "-1";

		public string periodsseparator = ".";
		public bool continueonerror = true;
		public bool singleremove = false;
		public bool multiupdate = false;
		public bool upsert = false;
		public bool columnSizeDetect = false;
		public int rowScanDepth = 100;

		public uIQ typeDetectionScheme;

		public bool useCount = true;
		public bool useFindAPI = false;

		public uNW oidFormat = uNW.C;

		public uNX serverVersion = uNX.Version3;
		public uNa legacyGuidRepresentation = uNa.U;

		public bool serializeDatetimeAsUnixTS = false;
		
		public string attrNameDelimiter = "_";

		public bool AllowDiskUse = false;

        public string DataModel = "Document";
		public string GenerateSchemaFiles = "Never";

		public bool convertdatetimetogmt = false;
		public bool enabled = true;
		public bool UseSSH = false;
		public string SSHAuthMode;
		public string SSHUser;
		public string SSHPassword;
		public string SSHServer;
		public int SSHPort;
		public string SSHServerFingerPrint;
		public string SSHClientCert;
		public int SSHClientCertType;
		public string SSHClientCertSubject;
		public string SSHClientCertPassword;

		/// <summary>
		/// Private, so instances come only from u.
		/// </summary>
		private uNQ()
		{
		}

		/// <summary>
		/// A new object is built on each call; the only assignment outside it is uhr.U.
		/// </summary>
		internal static uNQ u(IE ce)
		{
			uNQ settings;


			settings = new uNQ();

			settings.server = ce.hI("server");

			// Each try with an empty catch keeps the field's initializer when the call throws; a
			// port read that throws leaves 27017.
			try
			{
				settings.port = NJ.wV(ce.hI("port"), 27017);
			}
			catch
			{
			}

			try
			{
				settings.timeout = NJ.wV(ce.hI("Timeout"), 30);
			}
			catch
			{
			}
            try
            {
                settings.useSSL = NJ.wF(ce.hI("UseSSL"), uYJ.L.v(laP.UseSSL));
            }
            catch {
            }
			// sslClientCertType has no initializer, so a failure here leaves it at 0.
			try
			{
				settings.sslClientCertType = NJ.xO(ce.hI("SSLClientCertType"));
			}
			catch
			{
			}
			// Plain ce.hI reads and the NJ.wY calls are not wrapped, so any exception they raise
			// leaves u.
			settings.sslClientCert = ce.hI("SSLClientCert");
			settings.sslClientCertPassword = ce.hI("SSLClientCertPassword");
			settings.sslClientCertSubject = ce.hI("SSLClientCertSubject");

			settings.sslClientKDC = NJ.wY(ce.hI("KerberosKDC"), "");
			settings.sslClientRealm = NJ.wY(ce.hI("KerberosRealm"), "");
			settings.sslClientSPN = NJ.wY(ce.hI("kerberosspn"), "");

			settings.sslServerCert = ce.hI("SSLServerCert");

			settings.firewallServer = ce.hI("FirewallServer");
			try
			{
				// firewallPort passes -1 as its second argument and, having no initializer, stays
				// 0 if the call throws.
				settings.firewallPort = NJ.wV(ce.hI("FirewallPort"), -1);
			}
			catch
			{
			}
			settings.firewallUser = ce.hI("FirewallUser");
			settings.firewallPassword = ce.hI("FirewallPassword");
			settings.firewallType = ce.hI("FirewallType");
            
			settings.user = ce.hI("user");
			settings.password = ce.hI("password");
			
			try
			{
				settings.pagesize = NJ.wV(ce.hI("PageSize"), 4096);
			}
			catch
			{
			}

            settings.logfile = ce.hI("Logfile");
			try
			{
				settings.verbosity = NJ.wV(ce.hI("Verbosity"), 0);
			}
			catch
			{
			}
			settings.maxlogfilesize = ce.hI("maxlogfilesize");
			settings.authdatabase = ce.hI("authdatabase");
			settings.authmechanism = ce.hI("authmechanism");

			settings.database = ce.hI("database");

			try
			{
				settings.slaveok = NJ.wF(ce.hI("slaveok"), false);
			}
			catch
			{
			}
			try
			{
				settings.noCursorTimeout = NJ.wF(ce.hI("NoCursorTimeout"), false);
			}
			catch
			{
			}

            settings.readpreference = ce.hI("readpreference");

			try
			{
				settings.strictmode = NJ.wF(ce.hI("strictmode"), true);
			}
			catch
			{
			}
			try
			{
				settings.generateid = NJ.wF(ce.hI("generateid"), false);
			}
			catch
			{
			}
			try
			{
				settings.flattenobjects = NJ.wF(ce.hI("FlattenObjects"), false);
			}
			catch
			{
			}
            
            settings.flattenarrays = NJ.wY(ce.hI("FlattenArrays"), "0");

			settings.periodsseparator = NJ.wY(ce.hI("PeriodsSeparator"), ".");
			try
			{
				settings.continueonerror = NJ.wF(ce.hI("continueonerror"), true);
			}
			catch
			{
			}
			try
			{
				settings.singleremove = NJ.wF(ce.hI("singleremove"), false);
			}
			catch
			{
			}
			try
			{
				settings.multiupdate = NJ.wF(ce.hI("multiupdate"), true);
			}
			catch
			{
			}
			try
			{
				settings.upsert = NJ.wF(ce.hI("upsert"), false);
			}
			catch
			{
			}
			try
			{
				settings.rowScanDepth = NJ.wV(ce.hI("RowScanDepth"), 100);
			}
			catch
			{
			}
			
			try
			{
				// This default depends on rowScanDepth, read just above: RowScanDepth -1 makes the
				// second argument true, and 100 makes it false.
				settings.columnSizeDetect = NJ.wF(ce.hI("ColumnSizeDetect"), (settings.rowScanDepth == -1) ? true : false);
			}
			catch
			{
			}

			string typeDetection = ce.hI("TypeDetectionScheme");
			// Built after rowScanDepth, which it receives.
			settings.typeDetectionScheme = uIQ.u(typeDetection, settings.rowScanDepth);

			try
			{
				settings.useCount = NJ.wF(ce.hI("UseCount"), true);
			}
			catch
			{
			}

			try
			{
                settings.useFindAPI = NJ.wF(ce.hI("UseFindAPI"), false);
			}
			catch
			{
			}

            // useFindAPI is turned on, even after an explicit false, when any of the three NJ.W
            // checks on settings.server with a host string returns true.
            if (!settings.useFindAPI)
            {
                if (NJ.W(settings.server, "mongodb.net", true) || NJ.W(settings.server, "cosmosdb.azure.com", true) || NJ.W(settings.server, "amazonaws.com", true))
                {
                    settings.useFindAPI = true;
                }
            }


			// Any ObjectIDFormat value that NJ.wP does not equate with EXPLICIT leaves uNW.C.
			if (NJ.wP("EXPLICIT", ce.hI("ObjectIDFormat")))
			{
				settings.oidFormat = uNW.J;
			}
			
			
			// Standard | CSharpLegacy | JavaLegacy | PythonLegacy
			if (NJ.wP("Standard", ce.hI("LegacyGuidRepresentation")))
			{
				settings.legacyGuidRepresentation = uNa.U;
			}
			else if (NJ.wP("CSharpLegacy", ce.hI("LegacyGuidRepresentation")))
			{
				settings.legacyGuidRepresentation = uNa.N;
			}
			else if (NJ.wP("JavaLegacy", ce.hI("LegacyGuidRepresentation")))
			{
				settings.legacyGuidRepresentation = uNa.O;
			}
			else if (NJ.wP("PythonLegacy", ce.hI("LegacyGuidRepresentation")))
			{
				settings.legacyGuidRepresentation = uNa.P;
			}
			
			try
			{
				settings.serializeDatetimeAsUnixTS = NJ.wF(ce.hI("serializedatetimeasunixts"), false);
			}
			catch
			{
			}


			// uhr.U is reached through the type, so each call to u overwrites the value left by
			// the previous one; a Timeout of 30 stores 30000.
			uhr.U = settings.timeout*1000;

			settings.attrNameDelimiter = NJ.wY(ce.hI("AttrNameDelimiter"), "_");

			try
			{
				settings.AllowDiskUse = NJ.wF(ce.hI("AllowDiskUse"), false);
			}
			catch
			{
			}

            settings.DataModel = NJ.wY(ce.hI("DataModel"), "Document");
			settings.GenerateSchemaFiles = NJ.wY(ce.hI("GenerateSchemaFiles"), "Never");

			try
			{
				// Only hT is caught here and in the SSH block, so other exception types raised by
				// these calls leave u.
				settings.convertdatetimetogmt = NJ.wF(ce.hI("convertdatetimetogmt"), false);
			}
			catch (hT)
			{
			}
			// One try covers all SSH reads. If a call throws hT, the fields before it stay set and
			// the fields after it keep their initial values; a failing SSHPort read leaves
			// SSHServerFingerPrint through SSHClientCertPassword null or 0.
			try
			{
				settings.UseSSH = NJ.wF(ce.hI("UseSSH"), false);
				settings.SSHAuthMode = ce.hI("SSHAuthMode");
				settings.SSHUser = ce.hI("SSHUser");
				settings.SSHPassword = ce.hI("SSHPassword");
				settings.SSHServer = ce.hI("SSHServer");
				settings.SSHPort = NJ.wV(ce.hI("SSHPort"), 22);
				settings.SSHServerFingerPrint = ce.hI("SSHServerFingerPrint");
				settings.SSHClientCert = ce.hI("SSHClientCert");
				settings.SSHClientCertType = NJ.xO(ce.hI("SSHClientCertType"));
				settings.SSHClientCertSubject = ce.hI("SSHClientCertSubject");
				settings.SSHClientCertPassword = ce.hI("SSHClientCertPassword");
			}
			catch (hT)
			{
			}

			return settings;
		}
	}
}
