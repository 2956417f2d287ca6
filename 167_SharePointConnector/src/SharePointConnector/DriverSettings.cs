/*
 * Holds the driver's fixed identity strings, its list of connection property names, the names of
 * secret connection properties, and a table of supported keywords built on first use. The static
 * constructor runs once, after all field initializers and before any member is first used.
 * IsSupportedKeyword checks the keyword table without locking when it already exists. Otherwise it
 * builds the table under a lock and publishes it through a volatile field, so other threads never
 * see a half-filled table. GetBuildInfo hands off to a native call and turns any failure into an
 * empty string.
 */
using System;
using System.Collections.Generic;

namespace SharePointConnector
{
	/// <summary>
	/// Fixed settings of the driver.
	/// </summary>
	internal static class DriverSettings
	{
		public static readonly String ComponentVersion = "03.00.0000";
		public static readonly String ProtocolVersion = "03.50";
		public static readonly String ReleaseVersion = "24.0.9175";
		public static readonly String VendorName = "EvdeFen";
		/// <summary>
		/// Static field initializers run in the order they are written, so VendorName is already
		/// set when this copies it; moving this line above VendorName would leave it null.
		/// </summary>
		public static readonly String VendorAlias = VendorName;
		public static readonly String ProductFamily = "SharePoint";
		public static readonly String SchemaVersion = "01.00.0000";
		public static readonly String ServiceName = "SharePoint";
		public static readonly String DriverDisplayName = "EvdeFen ODBC Driver for Microsoft SharePoint";
		public static readonly String DriverDescription = "EvdeFen ODBC Driver for Microsoft SharePoint";
		public static readonly String TargetSystemName = "Microsoft SharePoint";
		public static readonly String VendorCode = "EvdeFen";
		public static readonly String IniFileName = "evdefen.odbc.sharepoint.ini";
		public static readonly Boolean UseCompatibilityMode = false;
		public static readonly Int32 NoIndex = -1;
		public static readonly Type ConnectionStringBuilderType = typeof(ZenraRa.SharePointConnectionStringBuilder);

		/// <summary>
		/// Supported keywords, created on first use.
		/// </summary>
		private static volatile Dictionary<String, Boolean> keywords;

		/// <summary>
		/// Lock object guarding the keyword table.
		/// </summary>
		private static Object syncLock = new Object();

		/// <summary>
		/// Names of the connection properties that hold secrets.
		/// </summary>
		public static readonly String[] SecureConnectionKeys = new String[] { "FirewallPassword", "OAuthAccessToken", "OAuthClientSecret", "OAuthJWTCert", "OAuthJWTCertPassword", "OAuthRefreshToken", "OAuthVerifier", "Password", "ProxyPassword", "SSLClientCert", "SSLClientCertPassword", "SSLServerCert", "State" };

		/// <summary>
		/// Runs after every field initializer above and before the first use of any member.
		/// </summary>
		static DriverSettings()
		{
			ResourceHelper.Q("en");
		}

		/// <summary>
		/// Names of the connection properties, in lower case.
		/// </summary>
		public static String[] GetConnectionPropertyNames()
		{
			// Builds a new array on each call, so a caller may change the one it gets without
			// affecting other callers.
			return new String[] {
				"accesstoken", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendinternalname",
				"appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout",
				"cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection",
				"cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode",
				"class", "clientculture", "connecttimeout", "contentbidiformatstr",
				"convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname",
				"customizedlog", "database", "datestringformat", "datetimestringformat",
				"dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision",
				"defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry",
				"driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes",
				"enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier",
				"encalgo", "enciv", "enckey", "enckeylen",
				"excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "fullclientfilter",
				"hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring",
				"ignoretypeerrors", "ignoretypes", "includereferencecolumn", "includesynonyms",
				"invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath",
				"javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl",
				"logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision",
				"maxselectlength", "maxthreads", "metadatabidiformatstr", "metadatasources",
				"minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass",
				"odajndiname", "odapassword", "odapropertyconfigid", "odaurl",
				"odauser", "oemkey", "pli", "preferreddateformats",
				"preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions",
				"pwd", "query", "querycache", "remarksreporting",
				"replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors",
				"replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog",
				"returnschema", "returnviewsastables", "schemacacheduration", "selectmethod",
				"serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert",
				"ssopassword", "ssoprovider", "ssouser", "supportaccesslinkedmode",
				"supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions",
				"tenant", "testpooledconnection", "throwskeynotfound", "timestringformat",
				"tokenstorecontext", "transactionasbatch", "uid", "usecacheinaccesslinkedmode",
				"usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent",
				"username", "userviewsschemaname", "usesso", "validatestoredprocedureparameters",
				"webservertimeout"
			};
		}

		/// <summary>
		/// Whether the keyword is supported.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		public static Boolean IsSupportedKeyword(String keyword)
		{
			// Lock-free fast path: once the table is published it is never changed, so reading it
			// here needs no lock.
			if (keywords != null)
			{
				return keywords.ContainsKey(keyword.ToLower());
			}
			lock (syncLock)
			{
				// Checked again because another thread may have built the table while this one
				// waited for the lock.
				if (keywords == null)
				{
					// The table is filled in a local variable and assigned to the field only once
					// it is complete, so a lock-free reader never sees a partial table.
					Dictionary<String, Boolean> table = new Dictionary<String, Boolean>();
					// Dictionary.Add throws on a duplicate key, so each keyword may appear only
					// once in this list.
					table.Add("assignedid", true);
					table.Add("orderby", true);
					table.Add("limit", true);
					table.Add("like", true);
					table.Add("bulkinsert", true);
					table.Add("bulkupdate", true);
					table.Add("bulkdelete", true);
					table.Add("select", true);
					table.Add("insert", true);
					table.Add("update", true);
					table.Add("delete", true);
					table.Add("replicate", true);
					table.Add("oauth", true);
					// The field is volatile, so threads on the fast path see this reference only
					// after the table is fully built.
					keywords = table;
				}
				// The keyword must not be null, because ToLower would throw; the lookup ignores
				// case, for example "OrderBy" becomes "orderby" and is found, while "top" is not
				// in the table and gives false.
				return keywords.ContainsKey(keyword.ToLower());
			}
		}

		/// <summary>
		/// Build information of the driver, or an empty string when it is not available.
		/// </summary>
		public static String GetBuildInfo()
		{
			try
			{
				Int32 index = 0;
				// The index is passed by reference, and its value after the call is not used.
				return NativeBridge.B(13, typeof(DriverSettings), ref index);
			}
			catch (Exception)
			{
				// Any exception from the native call is hidden, and callers receive an empty
				// string.
				return "";
			}
		}
	}
}
