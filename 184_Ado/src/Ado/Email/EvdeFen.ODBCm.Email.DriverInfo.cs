/*
 * Holds the Email driver's static metadata: product, vendor and version strings, the lowercase
 * connection property names, the property names treated as secrets, and a lazily built set of
 * reserved words. The static constructor passes "en" to Localization.y before any member is used.
 * GetRegisteredOwner is the one member that reaches into the license code. It asks LicenseManager
 * for the license text of product code 13 and turns any failure into an empty string.
 */
using System;
using System.Collections.Generic;
using ZenraRa;

namespace Ado.Email
{
	internal static class DriverInfo
	{

		/// <summary>
		/// These names are secret properties; they are spelled in mixed case, unlike the lowercase
		/// list from GetConnectionPropertyNames.
		/// </summary>
		public static readonly string[] SecureProperties = new string[]
		{
			"FirewallPassword",
			"Password",
			"ProxyPassword",
			"SSLServerCert"
		};

		/// <summary>
		/// Runs once, after the static field initializers, before the first use of any DriverInfo
		/// member.
		/// </summary>
		static DriverInfo()
		{
			Localization.y("en");
		}

		/// <summary>
		/// Builds a new array on every call, so a caller may change it without affecting later
		/// calls. The names are lowercase and in alphabetical order, so a lookup should lowercase
		/// its input first.
		/// </summary>
		public static string[] GetConnectionPropertyNames()
		{
			string[] array = new string[]
			{
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"appendzerosuffixtodecimal",
				"autodecodeheaders",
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
				"database",
				"datestringformat",
				"datetimestringformat",
				"dbtable",
				"defaultbinarysize",
				"defaultcolumnsize",
				"defaultdecimalprecision",
				"defaultdecimalscale",
				"defaultlongvarcharcolumnsize",
				"defaulttimestampscale",
				"disabletelemetry",
				"downloadattachments",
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
				"fetchsize",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignoretypeerrors",
				"ignoretypes",
				"includesynonyms",
				"internalconfig",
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
				"maxthreads",
				"metadatabidiformatstr",
				"metadatasources",
				"minimumdatetime",
				"oauthencryptkey",
				"odadriverclass",
				"odajndiname",
				"odapassword",
				"odapropertyconfigid",
				"odaurl",
				"odauser",
				"oemkey",
				"organizeattachmentsinsubfolders",
				"pli",
				"preferreddateformats",
				"preferredtimeformats",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pwd",
				"query",
				"querycache",
				"recordtofile",
				"remarksreporting",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replaceinvalidvalueswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"reportmetadataexceptions",
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"schemacacheduration",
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
				"transactionasbatch",
				"uid",
				"url",
				"usecacheinaccesslinkedmode",
				"usecolumnlabelascolumnname",
				"useinternalsecurityapi",
				"usemanagedsecurityapi",
				"useplatformsslvalidator",
				"useragent",
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters",
				"webservertimeout"
			};
			return array;
		}

		/// <summary>
		/// Lowercases the name before each lookup, so "SELECT" and "Select" both match. A null name
		/// throws NullReferenceException from ToLower.
		/// </summary>
		public static bool IsReservedName(string name)
		{
			object obj = default(object);
			bool result;
			// Double-checked lazy initialization: the first read skips the lock, then the field is
			// checked again under syncRoot so the table is built only once. The read without the
			// lock waits for the ready flag, set once the table is filled.
			if (reservedNamesReady)
			{
				result = reservedNames.ContainsKey(name.ToLower());
			}
			else
			{
				bool flag = false;
				try
				{
					System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
					// Another thread may have built the table while this one waited for the lock;
					// in that case it is used as it is.
					if (reservedNames != null)
					{
						result = reservedNames.ContainsKey(name.ToLower());
						return result;
					}
					// Always true here, since the branch above returns when the table already
					// exists.
					if (reservedNames == null)
					{
						reservedNames = new Dictionary<string, bool>();
						reservedNames.Add("assignedid", true);
						reservedNames.Add("count", true);
						reservedNames.Add("limit", true);
						reservedNames.Add("like", true);
						reservedNames.Add("select", true);
						reservedNames.Add("insert", true);
						reservedNames.Add("update", true);
						reservedNames.Add("delete", true);
						reservedNames.Add("replicate", true);
						// Set only after all nine words are added, so a reader that skips the lock
						// never sees a half-filled table.
						reservedNamesReady = true;
					}
					result = reservedNames.ContainsKey(name.ToLower());
				}
				finally
				{
					if (flag)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the text that LicenseManager.GetLicenseText produces for product code 13. Any
		/// exception, including the license exception thrown when no valid license is found, yields
		/// an empty string.
		/// </summary>
		public static string GetRegisteredOwner()
		{
			string result;
			try
			{
				// Receives the status code from the license lookup; it is not read afterwards.
				int num = 0;
				result = LicenseManager.GetLicenseText(13, typeof(DriverInfo), ref num);
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public static readonly string FullVersion = "03.00.0000";

		public static readonly string ShortVersion = "03.50";

		public static readonly string BuildVersion = "24.0.9175";

		public static readonly string Vendor = "EvdeFen";

		/// <summary>
		/// Static field initializers run in textual order, so Vendor is already set when this
		/// copies it.
		/// </summary>
		public static readonly string VendorName = Vendor;

		public static readonly string ProductName = "Email";

		public static readonly string ProductRevision = "01.00.0000";

		public static readonly string ProductShortName = "Email";

		public static readonly string DriverName = "EvdeFen ODBC Driver for Email";

		public static readonly string DriverDisplayName = "EvdeFen ODBC Driver for Email";

		public static readonly string ProductFamily = "Email";

		public static readonly string VendorId = "EvdeFen";

		public static readonly string ConfigFileName = "evdefen.odbc.email.ini";

		public static readonly bool IsDebugBuild = false;

		public static readonly int UnsetValue = -1;

		public static readonly Type ConnectionStringBuilderType = typeof(EmailConnectionStringBuilder);

		/// <summary>
		/// Maps each reserved word to true and is filled once by IsReservedName; only the keys are
		/// read.
		/// </summary>
		private static Dictionary<string, bool> reservedNames;
		/// <summary>
		/// It is volatile so that readers which skip the lock see the flag written inside it.
		/// </summary>
		private static volatile bool reservedNamesReady;

		/// <summary>
		/// Lock object guarding the one-time build of reservedNames.
		/// </summary>
		private static object syncRoot = new object();
	}
}
