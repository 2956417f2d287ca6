using System;
using System.Collections.Generic;
using System.Reflection;

namespace XmlDataProvider {
	// 
	//  Generic metadata well-known values.  
	//

	internal static class ProductSettings {
		public static readonly string ProductVersion = "01.00.0000";
		public static readonly string MajorMinorVersion = "01.00";
		public static readonly string AssemblyVersion = "01.00.0000";
		public static readonly string CompanyName = "EvdeFen";
		public static readonly string VendorName = CompanyName;
		public static readonly string ProductFamily = "XML";
		public static readonly string FileVersion = "01.00.0000";
		public static readonly string ProductCode = "XML";
		public static readonly string ProductDisplayName = "EvdeFen FireDAC Components for XML";
		public static readonly string ComponentName = "XML";
		public static readonly string DataSourceType = "XML";
		public static readonly string ConfigFileName = "evdefen.odbc.xml.ini";
		public static readonly int UnsetIndex = -1;
		public static readonly System.Type ConnectionBuilderType = typeof(ZenraRa.XMLConnectionStringBuilder);

		private static volatile System.Collections.Generic.Dictionary<string, bool> encryptedKeywords;

		// Sensitive properties
		public static readonly string[] SensitiveProperties = {
			"FirewallPassword",
			"OAuthJWTCertPassword",
			"Password",
			"ProxyPassword",
			"SSHClientCertPassword",
			"SSHPassword",
			"SSLClientCertPassword"
		};

		static ProductSettings() {
			ResourceLocalizer.L("en");
		}

		public static string[] GetConnectionPropertyNames() {
			string[] properties = {
				"accept",
				"acceptcontenttype",
				"allowloadlocalinfile",
				"allowlocalinfile",
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"appendzerosuffixtodecimal",
				"azureaccount",
				"booleanasbit",
				"booleancolumnsize",
				"cachecommandtimeout",
				"cachedbhaspoolingenabled",
				"cacheoptions",
				"cacheschema",
				"cachestatusconnection",
				"cachestatusprovider",
				"cachetransactionsize",
				"checkpromptmode",
				"class",
				"columnprefixdelimiter",
				"connectionlifetime",
				"connectonopen",
				"connecttimeout",
				"contentbidiformatstr",
				"convertdatetimetogmt",
				"customizeddefaultschemaname",
				"customizedlog",
				"database",
				"datestringformat",
				"datetimestringformat",
				"dbtable",
				"defaultcolumnsize",
				"defaultdecimalprecision",
				"defaultdecimalscale",
				"defaultlongvarcharcolumnsize",
				"defaulttimestampscale",
				"directquerylimit",
				"disabletelemetry",
				"driver",
				"driverconfigonly",
				"dropprefixcount",
				"emptydatevalue",
				"enabledscripttypes",
				"enableloosecriteriaevaluation",
				"enablemultipesyncs",
				"enablepaging",
				"enablepowerbicriteriamodifier",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"encodepostdata",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"fetchsize",
				"followredirects",
				"generateschemaoptions",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"identifyaggregates",
				"ignorecontenttype",
				"ignoretypeerrors",
				"ignoretypes",
				"includeresourcecolumns",
				"includesynonyms",
				"invariantdecimalstring",
				"jar",
				"jdbcdriverclassname",
				"jdbcurl",
				"keycolumnname",
				"logprefix",
				"maxkeycolumnsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
				"minimumdatetime",
				"oauthaccesstoken",
				"oauthaccesstokensecret",
				"oauthencryptkey",
				"oauthexpiresin",
				"oauthrefreshtoken",
				"oauthsettingslocation",
				"oauthtokentimestamp",
				"odadriverclass",
				"odajndiname",
				"odapassword",
				"odapropertyconfigid",
				"odaurl",
				"odauser",
				"oemkey",
				"pathdelimiter",
				"pli",
				"poolidletimeout",
				"poolmaxsize",
				"poolminsize",
				"poolwaittime",
				"preferreddateformats",
				"prefixcolumns",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pushkeycolumn",
				"pwd",
				"query",
				"querycache",
				"remarksreporting",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"reportmetadataexceptions",
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"rolearn",
				"schemacacheduration",
				"selectmethod",
				"setbigstringtryclob",
				"sharepointurl",
				"sorttablecolumns",
				"sorttablecolumnsordinal",
				"sslcert",
				"ssopassword",
				"ssoprovider",
				"ssouser",
				"supportaccesslinkedmode",
				"supportenhancedsql",
				"supportnativedatatype",
				"supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions",
				"tableidentificationoptions",
				"tablename",
				"testpooledconnection",
				"throwskeynotfound",
				"timestringformat",
				"transactionasbatch",
				"uid",
				"url",
				"usecacheinaccesslinkedmode",
				"usecolumnlabelascolumnname",
				"useconnectionpooling",
				"useec2roles",
				"useinternalsecurityapi",
				"useragent",
				"username",
				"userviewsschemaname",
				"usesso",
				"validatestoredprocedureparameters"
			};
			return properties;
		}

		public static bool IsReservedKeyword(string a) {
			// Initialize the keyword table only once
			if (encryptedKeywords == null) {
				Dictionary<string, bool> set = new Dictionary<string, bool>();

				set.Add("oauth", true);
				set.Add("assignedid", true);
				set.Add("select", true);
				set.Add("insert", true);
				set.Add("update", true);
				set.Add("delete", true);
				encryptedKeywords = set;
			}

			return encryptedKeywords.ContainsKey(a.ToLower());
		}

		public static string GetLicenseMessageOrEmpty() {
			int code;
			string message;
			try {
				code = 0;
				message = XmlDataProvider.LicenseManager.GetLicenseMessage(13, typeof(XmlDataProvider.ProductSettings), ref code);
			} catch (Exception) {
				message = "";
			}
			return message;
		}
	}
}
