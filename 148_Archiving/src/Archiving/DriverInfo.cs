/*
 * Fixed descriptive data for the driver, plus a feature lookup and an embedded-value read. The
 * static constructor assigns every readonly string once, before any static member is first used,
 * and also sets the HttpConstants language as a side effect. GetConnectionKeys hands out the
 * lowercase connection-string key names. AdoProduct builds its feature set lazily, exactly once,
 * under a lock, then answers membership questions case-insensitively. GetEmbeddedValue reads
 * through ProductRuntime and turns any failure into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZenraRa;

namespace Archiving {
	internal static class DriverInfo
	{
		public static readonly Type ConnectionBuilderType = typeof(MySQLConnectionStringBuilder);
		/// <summary>
		/// Null until the first AdoProduct call. It is volatile so that a thread passing the
		/// unlocked null check sees the dictionary only after it is fully filled, because it is
		/// assigned after every Add.
		/// </summary>
		private static volatile Dictionary<string, bool> supportedFeatures = null;
		/// <summary>
		/// Guards the one-time build of supportedFeatures.
		/// </summary>
		private static object featureLock = new object();
		public static readonly string BuildVersion, SchemaVersion, ReleaseVersion, VendorName, CompanyName, ProductName, ComponentVersion, DatabaseName, DriverDescription, DriverTitle, ServerType, Publisher, ConfigFileName;
		public static readonly bool IsTrialBuild = false;
		public static readonly int NotFoundIndex = -1;

		/// <summary>
		/// Each of these 15 names also appears in DriverSettings' secret or password key lists.
		/// Those lists hold six more names.
		/// </summary>
		public static readonly string[] DataHubProduct = {
			"AWSAccessKey","AWSSecretKey","FirewallPassword","OAuthAccessToken","OAuthClientSecret","OAuthRefreshToken",
			"OAuthVerifier","Password","ProxyPassword","SSHClientCert","SSHClientCertPassword","SSHPassword",
			"SSLClientCert","SSLClientCertPassword","SSLServerCert",};

		static DriverInfo()
		{
			BuildVersion = "03.00.0000";
			SchemaVersion = "03.50";
			ReleaseVersion = "24.0.9337";
			VendorName = "EvdeFen";
			// Copies VendorName from the line above. Moving this assignment earlier would copy
			// null.
			CompanyName = VendorName;
			ProductName = "MySQL";
			ComponentVersion = "01.00.0000";
			DatabaseName = "MySQL"; DriverDescription = "EvdeFen ODBC Driver for MySQL"; DriverTitle = "EvdeFen ODBC Driver for MySQL"; ServerType = "MySQL";
			Publisher = "EvdeFen"; ConfigFileName = "evdefen.odbc.mysql.ini";

			// Runs the first time any DriverInfo member is touched, not when a particular method
			// is called.
			HttpConstants.SetLanguage("en");
		}

		/// <summary>
		/// Returns a new array on each call, so a caller may change its copy without affecting
		/// later calls.
		/// </summary>
		public static string[] GetConnectionKeys() {
			return new string[] {
				"allownormalizebitasbool","allowreadonlycolumnsinupdate","appendzerosuffixtodecimal",
				"booleanasbit","booleancolumnsize","cachecommandtimeout","cachedbhaspoolingenabled","cacheoptions",
				"cacheschema","cachestatusconnection","cachestatusprovider","cachetransactionsize","charset","checkpromptmode",
				"class","clientculture","connecttimeout","contentbidiformatstr","convertdatetimetogmt","culture",
				"customizeddefaultcatalogname","customizeddefaultschemaname","customizedlog","databaseisschema",
				"datestringformat","datetimestringformat","dbtable","decimalroundingmode","defaultbinarysize","defaultcolumnsize",
				"defaultdecimalprecision","defaultdecimalscale","defaultfetchsize","defaultlongvarcharcolumnsize",
				"defaulttimestampscale","disabletelemetry","driver","driverconfigonly","emptydatevalue","enabledscripttypes",
				"enableexecspschemaonlyquery","enableloosecriteriaevaluation","enablemultipesyncs",
				"enablepowerbicriteriamodifier","encalgo","enciv","enckey","enckeylen","excludeembeddedschemas",
				"executestoredprocforschema","fetchsize","fulltextsearchmode","hideconnectionstringinlog",
				"hidecustomerdatainexceptions","hideproperties","identifierquotestring","ignoretypeerrors","ignoretypes",
				"includesynonyms","integratedsecurity","invariantdecimalstring","jar","javatruststorepassword",
				"javatruststorepath","javatruststoreprovider","javatruststoretype","jdbcdriverclassname","jdbcurl",
				"logprefix","maxbinarysize","maxbytesinflight","maxkeycolumnsize","maxprecision","maxthreads",
				"metadatabidiformatstr","metadatasources","minimumdatetime","netwritetimeout","oauthencryptkey",
				"oauthrefreshcontext","odadriverclass","odajndiname","odapassword","odapropertyconfigid","odaurl","odauser",
				"oemkey","pli","preferreddateformats","preferredtimeformats","preloaddatalocation","prompt",
				"providerpermissions","pwd","query","querycache","remarksreporting","replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull","replaceinvalidvalueswithnull","replicateignoredeletederrors",
				"replicateinterval","replicatestartdate","reportmetadataexceptions","reportsignedtypes","returncatalog",
				"returnschema","returnviewsastables","rewritebatchedstatements","schemacacheduration","scope",
				"selectmethod","serialization.format","setbigstringtryclob","sqldbmsname","sslcert",
				"sslenabledprotocols","supportaccesslinkedmode","supportenhancedsql","supportnativedatatype",
				"supportscatalogsintabledefinitions","supportsschemasintabledefinitions","testpooledconnection",
				"throwskeynotfound","timestringformat","tokenstorecontext","transactionasbatch","uid","url",
				"usecacheinaccesslinkedmode","usecolumnlabelascolumnname","usecursorfetch","useinternalsecurityapi",
				"useplatformsslvalidator","username","validatestoredprocedureparameters","webservertimeout",
				"yearisdatetype"};
		}

		public static bool AdoProduct(string feature) {
			// This first, unlocked check lets every call after initialization skip the lock.
			if (supportedFeatures == null) {
				bool lockTaken = false;
				try {
					// The ref overload sets lockTaken only once the lock is held, so the finally
					// block releases only a lock that was actually acquired.
					Monitor.Enter(featureLock, ref lockTaken);
					// A second check under the lock. Another thread may have built the set while
					// this one waited, and this check keeps the build to one time.
					if (supportedFeatures == null) {
						// The set is filled in a local and published only at the end, so readers
						// never see a half-built dictionary.
						Dictionary<string, bool> set = new Dictionary<string, bool>();
						set.Add("assignedid", true);
						set.Add("joins", true);
						set.Add("aggs", true);
						set.Add("count", true);
						set.Add("distinct", true);
						set.Add("countdistinct", true);
						set.Add("orderby", true);
						set.Add("offset", true);
						set.Add("limit", true);
						set.Add("like", true);
						set.Add("groupby", true);
						set.Add("having", true);
						set.Add("groupbycollate", true);
						set.Add("groupbynorelation", true);
						set.Add("subqueries", true);
						set.Add("union", true);
						set.Add("unionall", true);
						set.Add("select", true);
						set.Add("insert", true);
						set.Add("update", true);
						set.Add("delete", true);
						set.Add("merge", true);
						set.Add("bulkinsert", true);
						set.Add("bulkupdate", true);
						set.Add("bulkdelete", true);
						set.Add("create", true);
						set.Add("alter", true);
						set.Add("drop", true);
						set.Add("multiplecats", true);
						supportedFeatures = set;
					}
				} finally {
					if (lockTaken) {
						Monitor.Exit(featureLock);
					}
				}
			}
			// Every value is true, so only the presence of a key matters. The input is lowercased
			// first: "OrderBy" becomes "orderby" and returns true, while "window" returns false. A
			// null feature throws here.
			return supportedFeatures.ContainsKey(feature.ToLower());
		}

		public static string GetEmbeddedValue() {
			try {
				var index = 0;
				// Any exception from the embedded read is swallowed, and the method falls through
				// to return an empty string.
				return ProductRuntime.ReadEmbeddedValue(15, typeof(DriverInfo), ref index);
			} catch(Exception) {}

			return "";
		}
	}
}
