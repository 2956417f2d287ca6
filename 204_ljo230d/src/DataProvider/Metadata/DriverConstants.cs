/*
 * Holds the driver's fixed identity strings, version strings, flags and secret property names as
 * static read-only fields, and answers two lookups: the recognised connection property names and
 * whether a word is reserved. The static constructor calls ErrorResources.l with "en" once, before
 * the first use of any member. The reserved-word table is built on the first IsReservedKeyword
 * call under a lock and is read without one after that. Its entries match the comma-separated list
 * that DriverMetadata.GetCachedKeywords returns.
 */
namespace DataProvider.Metadata {
	internal static class DriverConstants {
		public static readonly string ConfigSchemaVersion = "03.00.0000";
		public static readonly string PlatformVersion = "03.50";
		public static readonly string ProductVersion = "24.0.9175";

		public static readonly string VendorName = "EvdeFen";
		/// <summary>
		/// Initialised from VendorName, which works because static initialisers run in textual
		/// order; moving this line above VendorName would leave it null.
		/// </summary>
		public static readonly string VendorAlias = VendorName;
		public static readonly string ProductName = "Dynamics365";
		public static readonly string ConfigVersion = "01.00.0000";
		public static readonly string ProductCode = "Dynamics365";
		public static readonly string DriverDescription = "EvdeFen ODBC Driver for Microsoft Dynamics 365";
		public static readonly string DriverDisplayName = "EvdeFen ODBC Driver for Microsoft Dynamics 365";
		public static readonly string NodeIdentity = "Microsoft Dynamics 365";
		public static readonly string CompanyName = "EvdeFen";
		public static readonly string IniFileName = "evdefen.odbc.dynamics365.ini";

		public static readonly bool DebugMode = false;

		/// <summary>
		/// Sentinel for a failed index search, the same -1 that ProductLookup.FindProductByAlias
		/// uses for an unknown alias.
		/// </summary>
		public static readonly int NotFoundIndex = -1;

		public static readonly System.Type ConnectionStringBuilderType = typeof(ZenraRa.Dynamics365ConnectionStringBuilder);

		/// <summary>
		/// Filled once by IsReservedKeyword; the value stored for each key is always true, so only
		/// key presence matters.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, bool> reservedKeywords = null;
		/// <summary>
		/// Volatile so that a thread reading true on the lock-free path also sees every entry added
		/// before the flag was set.
		/// </summary>
		private static volatile bool reservedKeywordsReady;
		private static object reservedKeywordsLock = new object();

		/// <summary>
		/// This set of names differs from the lists that DriverMetadata.GetAllSensitiveKeys
		/// combines, so editing one does not carry over to the other.
		/// </summary>
		public static readonly string[] SecretPropertyNames = {"FirewallPassword", "OAuthAccessToken", "OAuthClientSecret", "OAuthJWTCert", "OAuthJWTCertPassword", "OAuthRefreshToken", "OAuthVerifier", "ProxyPassword", "SSLServerCert"
		};

		/// <summary>
		/// Has no beforefieldinit, so it runs at the first access to any member of the class, after
		/// all the field initialisers above.
		/// </summary>
		static DriverConstants() {
			ErrorResources.l("en");
		}

		/// <summary>
		/// Builds a new array on every call, so a caller may change its copy without affecting
		/// others. Every entry is lowercase, so an exact comparison against it needs a lowercased
		/// key.
		/// </summary>
		public static string[] GetConnectionPropertyNames() { return new [] {"allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "bindonnavigations", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enablechangetracking", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "enableuuiddatatype", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includederivedcolumns", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxfilterlength", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "password", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "readonlykeys", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsgetonpkfilter", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "usedisplaynames", "useinternalsecurityapi", "useplatformsslvalidator", "user", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
		}

		/// <summary>
		/// Lowercases the argument with the current culture before lookup, so "SELECT" and "Select"
		/// both give true while "where" gives false. A null keyword throws NullReferenceException.
		/// </summary>
		public static bool IsReservedKeyword(string keyword) {
			if (!reservedKeywordsReady) {
				bool lockTaken = false;
				try {
					System.Threading.Monitor.Enter(reservedKeywordsLock, ref lockTaken);
					// Rechecked under the lock so that a thread that waited while another built
					// the table does not add the entries again, which would make Dictionary.Add
					// throw on a duplicate key.
					if (reservedKeywords == null) {
						reservedKeywords = new System.Collections.Generic.Dictionary<string, bool>();
						reservedKeywords.Add("oauth", true);
						reservedKeywords.Add("assignedid", true);
						reservedKeywords.Add("like", true);
						reservedKeywords.Add("limit", true);
						reservedKeywords.Add("select", true);
						reservedKeywords.Add("insert", true);
						reservedKeywords.Add("update", true);
						reservedKeywords.Add("delete", true);
						reservedKeywords.Add("bulkinsert", true);
						reservedKeywords.Add("bulkupdate", true);
						reservedKeywords.Add("bulkdelete", true);
						reservedKeywords.Add("bulkupsert", true);
						reservedKeywords.Add("replicate", true);
						// Set only after the last Add, so the lock-free path below never reads a
						// partly filled table.
						reservedKeywordsReady = true;
					}
					// Returns while still holding the lock; the finally block releases it only if
					// Monitor.Enter actually took it.
					return reservedKeywords.ContainsKey(keyword.ToLower());
				} finally {
					if (lockTaken) {
						System.Threading.Monitor.Exit(reservedKeywordsLock);
					}
				}
			}
			return reservedKeywords.ContainsKey(keyword.ToLower());
		}

		/// <summary>
		/// Any exception from ProductServices.f is caught and an empty string is returned instead.
		/// The state value after the call is discarded.
		/// </summary>
		public static string GetAssemblyVersion() { try { int state = 0; return ProductServices.f(14, typeof(DriverConstants), ref state); } catch {} return ""; }
	}
}
