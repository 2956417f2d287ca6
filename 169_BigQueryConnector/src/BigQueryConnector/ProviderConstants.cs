/*
 * Holds fixed identity strings for a Google BigQuery ODBC driver, along with the connection-string
 * keyword tables it accepts. The static constructor calls Localization.f with "en" before any
 * static member is first used. GetKeywords builds a new 141-element array on each call, so a
 * caller can change its copy without affecting other callers. IsKeyword fills a shared dictionary
 * the first time it is called, under a lock, and answers without regard to case by lowercasing its
 * input. GetRuntimeName returns an empty string if LicenseValidator.o throws for any reason.
 */
using System;
using System.Collections.Generic;

namespace BigQueryConnector {
  internal static class ProviderConstants {
		public static readonly string ApiVersion = "03.00.0000";
		public static readonly string MinimumVersion = "03.50";
		public static readonly string DriverVersion = "24.0.9175";
		public static readonly string VendorName = "EvdeFen";
		/// <summary>
		/// Static readonly initializers run in textual order, so VendorName must stay above this
		/// line (and ProviderName above ProductName); otherwise the copy would read null.
		/// </summary>
		public static readonly string VendorAlias = VendorName;
		public static readonly string ProviderName = "GoogleBigQuery";
		public static readonly string ProtocolVersion = "01.00.0000";
		public static readonly string ProductName =  ProviderName;
		public static readonly string DriverDisplayName = "EvdeFen ODBC Driver for " + "Google BigQuery";
		public static readonly string FullDriverName = "EvdeFen ODBC Driver for " + "Google BigQuery";
		public static readonly string DataSourceName = "Google BigQuery";
		public static readonly string VendorPrefix = "EvdeFen";
		public static readonly string IniFileName = "evdefen.odbc.googlebigquery.ini";

		/// <summary>
		/// There is no initializer, so this keeps the default value false.
		/// </summary>
		public static readonly bool IsBetaBuild;
		public static readonly int NotFoundIndex = -1;
		public static readonly Type ConnectionBuilderType = typeof(ZenraRa.GoogleBigQueryConnectionStringBuilder);

		/// <summary>
		/// readonly only stops the array reference from being replaced; any caller can still
		/// overwrite its ten elements. The list is not the same as the secret and password lists in
		/// ProviderSettings2: it has FirewallPassword and ProxyPassword but not OAuthEncryptKey.
		/// </summary>
		public static readonly string[] SecretKeywords = new string[10]{
			"AWSWorkloadIdentityConfig",
			"FirewallPassword",
			"OAuthAccessToken",
			"OAuthClientSecret",
			"OAuthJWTCert",
			"OAuthJWTCertPassword",
			"OAuthRefreshToken",
			"OAuthVerifier",
			"ProxyPassword",
			"SSLServerCert"
		};

		static ProviderConstants() {
			Localization.f("en");
		}

		/// <summary>
		/// The names are lowercase and in alphabetical order, with indexes 0 to 140 filling the
		/// array exactly. To add a keyword, raise the array size and renumber the entries after it;
		/// an index past 140 throws IndexOutOfRangeException, and any slot left unset stays null.
		/// </summary>
		public static string[] GetKeywords() {
			string[] names = new string[141];
			names[0] = "allownormalizebitasbool";
			names[1] = "allowreadonlycolumnsinupdate";
			names[2] = "appendzerosuffixtodecimal";
			names[3] = "booleanasbit";
			names[4] = "booleancolumnsize";
			names[5] = "cachecommandtimeout";
			names[6] = "cachedbhaspoolingenabled";
			names[7] = "cacheoptions";
			names[8] = "cacheschema";
			names[9] = "cachestatusconnection";
			names[10] = "cachestatusprovider";
			names[11] = "cachetransactionsize";
			names[12] = "charset";
			names[13] = "checkpromptmode";
			names[14] = "class";
			names[15] = "clientculture";
			names[16] = "connecttimeout";
			names[17] = "contentbidiformatstr";
			names[18] = "convertdatetimetogmt";
			names[19] = "culture";
			names[20] = "customizeddefaultcatalogname";
			names[21] = "customizeddefaultschemaname";
			names[22] = "customizedlog";
			names[23] = "database";
			names[24] = "datestringformat";
			names[25] = "datetimestringformat";
			names[26] = "dbtable";
			names[27] = "defaultbinarysize";
			names[28] = "defaultcolumnsize";
			names[29] = "defaultdecimalprecision";
			names[30] = "defaultdecimalscale";
			names[31] = "defaultlongvarcharcolumnsize";
			names[32] = "defaulttimestampscale";
			names[33] = "disabletelemetry";
			names[34] = "driver";
			names[35] = "driverconfigonly";
			names[36] = "emptydatevalue";
			names[37] = "enabledscripttypes";
			names[38] = "enableexecspschemaonlyquery";
			names[39] = "enableloosecriteriaevaluation";
			names[40] = "enablemultipesyncs";
			names[41] = "enablepowerbicriteriamodifier";
			names[42] = "encalgo";
			names[43] = "enciv";
			names[44] = "enckey";
			names[45] = "enckeylen";
			names[46] = "excludeembeddedschemas";
			names[47] = "executestoredprocforschema";
			names[48] = "fetchsize";
			names[49] = "fixedexpirationdate";
			names[50] = "fixedgcsfilename";
			names[51] = "fixedjobid";
			names[52] = "fixedmimedelimiter";
			names[53] = "fixedtemptablename";
			names[54] = "hideconnectionstringinlog";
			names[55] = "hidecustomerdatainexceptions";
			names[56] = "hideproperties";
			names[57] = "identifierquotestring";
			names[58] = "ignoretypeerrors";
			names[59] = "ignoretypes";
			names[60] = "includesynonyms";
			names[61] = "insertpartitionfilter";
			names[62] = "invariantdecimalstring";
			names[63] = "jar";
			names[64] = "javatruststorepassword";
			names[65] = "javatruststorepath";
			names[66] = "javatruststoreprovider";
			// This is the only entry that contains a dot, so code that splits keywords on '.'
			// would break it.
			names[67] = "javatruststoretype";
			names[68] = "jdbcdriverclassname";
			names[69] = "jdbcurl";
			names[70] = "logprefix";
			names[71] = "maxbinarysize";
			names[72] = "maxkeycolumnsize";
			names[73] = "maxprecision";
			names[74] = "maxthreads";
			names[75] = "metadatabidiformatstr";
			names[76] = "metadatasources";
			names[77] = "minimumdatetime";
			names[78] = "oauthencryptkey";
			names[79] = "oauthrefreshcontext";
			names[80] = "odadriverclass";
			names[81] = "odajndiname";
			names[82] = "odapassword";
			names[83] = "odapropertyconfigid";
			names[84] = "odaurl";
			names[85] = "odauser";
			names[86] = "oemkey";
			names[87] = "password";
			names[88] = "pli";
			names[89] = "preferreddateformats";
			names[90] = "preferredtimeformats";
			names[91] = "preloaddatalocation";
			names[92] = "prettyprint";
			names[93] = "prompt";
			names[94] = "providerpermissions";
			names[95] = "pwd";
			names[96] = "query";
			names[97] = "querycache";
			names[98] = "remarksreporting";
			names[99] = "replaceinvaliddateswithnull";
			names[100] = "replaceinvalidtypeswithnull";
			names[101] = "replaceinvalidvalueswithnull";
			names[102] = "replicateignoredeletederrors";
			names[103] = "replicateinterval";
			names[104] = "replicatestartdate";
			names[105] = "reportmetadataexceptions";
			names[106] = "returncatalog";
			names[107] = "returnschema";
			names[108] = "returnviewsastables";
			names[109] = "schemacacheduration";
			names[110] = "selectmethod";
			names[111] = "serialization.format";
			names[112] = "setbigstringtryclob";
			names[113] = "sqldbmsname";
			names[114] = "sslcert";
			names[115] = "streambatchsize";
			names[116] = "supportaccesslinkedmode";
			names[117] = "supportenhancedsql";
			names[118] = "supportnativedatatype";
			names[119] = "supportscatalogsintabledefinitions";
			names[120] = "supportsschemasintabledefinitions";
			names[121] = "supportunboundedcolumns";
			names[122] = "testpooledconnection";
			names[123] = "throwskeynotfound";
			names[124] = "timestringformat";
			names[125] = "tokenstorecontext";
			names[126] = "transactionasbatch";
			names[127] = "uid";
			names[128] = "unnestarrays";
			names[129] = "url";
			names[130] = "usecacheinaccesslinkedmode";
			names[131] = "usecolumnlabelascolumnname";
			names[132] = "useinternalsecurityapi";
			names[133] = "useplatformsslvalidator";
			names[134] = "user";
			names[135] = "useragent";
			names[136] = "username";
			names[137] = "userviewsschemaname";
			names[138] = "usestreaminginserts";
			names[139] = "validatestoredprocedureparameters";
			names[140] = "webservertimeout";
			return names;
		}

		/// <summary>
		/// The dictionary is used only as a set: every value is true and only ContainsKey reads it.
		/// It stays null until the first IsKeyword call.
		/// </summary>
		private static Dictionary<string, bool> keywords = null;
		private static object syncRoot = new object();
		public static bool IsKeyword(string keyword) {
			// The lock makes the one-time fill and every later lookup run one thread at a time.
			// Without it, two threads could both see null, or one thread could read a half-filled
			// dictionary.
			lock (syncRoot) {
				if (keywords == null) {
					keywords = new Dictionary<string, bool>();
					keywords.Add("oauth", true);
					keywords.Add("assignedid", true);
					keywords.Add("joins", true);
					keywords.Add("innerjoins", true);
					keywords.Add("outerjoins", true);
					keywords.Add("fullouterjoin", true);
					keywords.Add("crossjoins", true);
					keywords.Add("aggs", true);
					keywords.Add("bulkinsert", true);
					keywords.Add("bulkupdate", true);
					keywords.Add("bulkdelete", true);
					keywords.Add("count", true);
					keywords.Add("distinct", true);
					keywords.Add("orderby", true);
					keywords.Add("groupby", true);
					keywords.Add("having", true);
					keywords.Add("limit", true);
					keywords.Add("like", true);
					keywords.Add("subqueries", true);
					keywords.Add("with", true);
					keywords.Add("case", true);
					keywords.Add("jsonextract", true);
					keywords.Add("select", true);
					keywords.Add("insert", true);
					keywords.Add("update", true);
					keywords.Add("delete", true);
					keywords.Add("create", true);
					keywords.Add("drop", true);
					keywords.Add("alter", true);
					keywords.Add("merge", true);
					keywords.Add("multiplecats", true);
					keywords.Add("multipleschemas", true);
				}
				// All entries are lowercase, so "OrderBy" becomes "orderby" and matches, while
				// "where" returns false. A null keyword throws NullReferenceException; the lock is
				// still released as the exception leaves the block.
				return keywords.ContainsKey(keyword.ToLower());
			}
		}

		/// <summary>
		/// The value returned from LicenseValidator.o with 13 is passed back unchanged. The status
		/// variable is passed by ref but never read afterward. Any exception falls through to the
		/// empty-string return.
		/// </summary>
		public static string GetRuntimeName() {
			try {
				int status = 0;
				return (LicenseValidator.o(13, typeof(ProviderConstants), ref status));
			} catch (Exception){}

			return "";
		}
	}

}
