/*
 * Holds fixed, process-wide driver settings: the recognized connection-string keys, product naming
 * constants, secret property names and a table of supported query features that is built on first
 * use. Everything is static. The static constructor calls CultureSetup.B with "en", and it runs
 * after the field initializers below, which run in textual order. IsSupportedFeature builds its
 * feature table once under a lock and afterwards answers lookups without locking.
 * GetProductVersion hands the work to t.w and falls back to an empty string.
 */
using System;
using System.Collections.Generic;

namespace DataProviders
{
	internal static class DriverSettings
	{
		/// <summary>
		/// Runs once, before the first access to any static member of this class and after every
		/// static field initializer below has run.
		/// </summary>
		static DriverSettings()
		{
			CultureSetup.B("en");
		}

		/// <summary>
		/// Builds a new array on every call, so a caller may sort or change its copy without
		/// affecting other callers. Every entry is lowercase, so a user-supplied key must be
		/// lowercased, or compared ignoring case, before it is matched against this list.
		/// </summary>
		public static string[] GetConnectionKeys()
		{
			return new string[]
			{
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"appendzerosuffixtodecimal",
				"azureresourcegroup",
				"azuresubscriptionid",
				"azureworkspace",
				"booleanasbit",
				"booleancolumnsize",
				"cachecommandtimeout",
				"cachedbhaspoolingenabled",
				"cacheoptions",
				"cacheschema",
				"cachestatusconnection",
				"cachestatusprovider",
				"cachetransactionsize",
				"charset",
				"checkpromptmode",
				"class",
				"clientculture",
				"connecttimeout",
				"contentbidiformatstr",
				"convertdatetimetogmt",
				"culture",
				"customizeddefaultcatalogname",
				"customizeddefaultschemaname",
				"customizedlog",
				"datestringformat",
				"datetimestringformat",
				"dbtable",
				"defaultbinarysize",
				"defaultdecimalprecision",
				"defaultdecimalscale",
				"defaultlongvarcharcolumnsize",
				"defaulttimestampscale",
				"deletedataondrop",
				"disabletelemetry",
				"driver",
				"driverconfigonly",
				"emptydatevalue",
				"enabledscripttypes",
				"enableexecspschemaonlyquery",
				"enableloosecriteriaevaluation",
				"enablemultipesyncs",
				"enablepowerbicriteriamodifier",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"failoverhosts",
				"fetchsize",
				"hasdiscoveryfromzookeeper",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignoretypeerrors",
				"ignoretypes",
				"includesynonyms",
				"invariantdecimalstring",
				"jar",
				"javatruststorepassword",
				"javatruststorepath",
				"javatruststoreprovider",
				"javatruststoretype",
				"jdbcdriverclassname",
				"jdbcurl",
				"logprefix",
				"maxbinarysize",
				"maxkeycolumnsize",
				"maxprecision",
				"maxsqllength",
				"maxthreads",
				"metadatabidiformatstr",
				"metadatasources",
				"minimumdatetime",
				"oauthencryptkey",
				"oauthrefreshcontext",
				"odadriverclass",
				"odajndiname",
				"odapassword",
				"odapropertyconfigid",
				"odaurl",
				"odauser",
				"oemkey",
				"password",
				"personalaccesstokenexpiresin",
				"pli",
				"preferreddateformats",
				"preferredtimeformats",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pwd",
				"query",
				"querycache",
				"remarksreporting",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replaceinvalidvalueswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"reportmetadataexceptions",
				"resultqueuesize",
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"schemacacheduration",
				"scope",
				"selectmethod",
				"serialization.format",
				"setbigstringtryclob",
				"sqldbmsname",
				"sslcert",
				"supportaccesslinkedmode",
				"supportenhancedsql",
				"supportnativedatatype",
				"supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions",
				"testpooledconnection",
				"throwskeynotfound",
				"timestringformat",
				"tokenstorecontext",
				"transactionasbatch",
				"uid",
				"url",
				"usecacheinaccesslinkedmode",
				"usecolumnlabelascolumnname",
				"useinternalsecurityapi",
				"useplatformsslvalidator",
				"useragent",
				"username",
				"userviewsschemaname",
				"useshowdatabasesquery",
				"useshowtablesquery",
				"usezookeeperdiscovery",
				"validatestoredprocedureparameters",
				"webservertimeout",
				"zookeepernamespace",
				"zookeepertimeout"
			};
		}

		/// <summary>
		/// Reports whether a feature name is in the feature table, ignoring case: "OrderBy" is
		/// lowered to "orderby" and found, while an unlisted name gives false. A null feature
		/// throws when ToLower is called. Only the presence of the key is checked; the true value
		/// stored with each key is never read.
		/// </summary>
		public static bool IsSupportedFeature(string feature)
		{
			// Fast path: once the table is published, lookups need no lock, and because the field
			// is volatile this read sees the fully built dictionary.
			if (DriverSettings.supportedFeatures != null)
			{
				return DriverSettings.supportedFeatures.ContainsKey(feature.ToLower());
			}
			// Only one thread builds the table. The second check inside the lock covers the case
			// where another thread finished building while this one was waiting.
			lock (DriverSettings.featureLock)
			{
				if (DriverSettings.supportedFeatures != null)
				{
					return DriverSettings.supportedFeatures.ContainsKey(feature.ToLower());
				}
				if (DriverSettings.supportedFeatures == null)
				{
					// The table is filled completely in a local dictionary and only then assigned
					// to the shared field, so a thread on the fast path never sees a partly filled
					// table.
					Dictionary<string, bool> features = new Dictionary<string, bool>();
					features.Add("aggs", true);
					features.Add("count", true);
					features.Add("countdistinct", true);
					features.Add("having", true);
					features.Add("orderby", true);
					features.Add("limit", true);
					features.Add("like", true);
					features.Add("distinct", true);
					features.Add("groupby", true);
					features.Add("jsonextract", true);
					features.Add("xmlextract", true);
					features.Add("create", true);
					features.Add("alter", true);
					features.Add("drop", true);
					features.Add("select", true);
					features.Add("insert", true);
					features.Add("update", true);
					features.Add("delete", true);
					features.Add("merge", true);
					features.Add("bulkinsert", true);
					features.Add("bulkupdate", true);
					features.Add("bulkdelete", true);
					features.Add("joins", true);
					features.Add("innerjoins", true);
					features.Add("outerjoins", true);
					features.Add("fullouterjoin", true);
					features.Add("crossjoins", true);
					features.Add("commajoins", true);
					features.Add("subqueries", true);
					features.Add("multiplecats", true);
					features.Add("multipleschemas", true);
					DriverSettings.supportedFeatures = features;
				}
				return DriverSettings.supportedFeatures.ContainsKey(feature.ToLower());
			}
		}

		/// <summary>
		/// Returns whatever t.w yields for this type, with a counter starting at 0. Any exception
		/// from that call is swallowed and becomes an empty string, so callers never get a failure
		/// here, only a possibly empty version.
		/// </summary>
		public static string GetProductVersion()
		{
			int num = 0;
			string result;
			try
			{
				result = DataProviders.t.w(15, typeof(DriverSettings), ref num);
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public static readonly string SchemaVersion = "03.00.0000";

		public static readonly string MinimumVersion = "03.50";

		public static readonly string BuildVersion = "24.0.9175";

		public static readonly string VendorName = "EvdeFen";

		/// <summary>
		/// Copies VendorName, which works because static field initializers run in textual order;
		/// moving this line above VendorName would leave it null.
		/// </summary>
		public static readonly string VendorAlias = DriverSettings.VendorName;

		public static readonly string ProductFamily = "Databricks";

		public static readonly string ConfigVersion = "01.00.0000";

		public static readonly string ProviderName = "Databricks";

		public static readonly string ConfigProvider = "EvdeFen ODBC Driver for Databricks";

		public static readonly string FullProductName = "EvdeFen ODBC Driver for Databricks";

		public static readonly string ServiceName = "Databricks";

		public static readonly string CompanyName = "EvdeFen";

		public static readonly string ConfigFileName = "evdefen.odbc.databricks.ini";

		/// <summary>
		/// Always false, since 0 == 1 is false.
		/// </summary>
		public static readonly bool LegacyCaseHandling = (0 == 1);

		/// <summary>
		/// Equals -1.
		/// </summary>
		public static readonly int NotFoundIndex = 0 - 1;

		public static readonly Type ConnectionBuilderType = typeof(ZenraRa.DatabricksConnectionStringBuilder);

		/// <summary>
		/// Stays null until the first IsSupportedFeature call builds it. It is volatile so that the
		/// unlocked read in that method sees the published reference.
		/// </summary>
		private static volatile Dictionary<string, bool> supportedFeatures = null;

		/// <summary>
		/// Guards only the one-time build of supportedFeatures.
		/// </summary>
		private static object featureLock = new object();

		/// <summary>
		/// Names of connection properties treated as secret. This array is separate from the secret
		/// and password lists in ProductInfo, and its contents differ from theirs, so changing one
		/// does not change the others.
		/// </summary>
		public static readonly string[] SecretKeys = new string[]
		{
			"AWSAccessKey",
			"AWSSecretKey",
			"AzureAccessKey",
			"AzureClientSecret",
			"FirewallPassword",
			"OAuthAccessToken",
			"OAuthClientSecret",
			"OAuthRefreshToken",
			"OAuthVerifier",
			"ProxyPassword",
			"SSLClientCert",
			"SSLClientCertPassword",
			"SSLServerCert",
			"Token"
		};
	}
}
