/*
 * Adds two lazily created collections to the connection string builder: an internal
 * string-to-string dictionary, and a private list of key names filled from a fixed table the first
 * time it is read. Each getter creates its backing object only while the field is still null, then
 * returns that same object on later reads. Callers therefore share one collection through the
 * property, and changes they make stay in the field. The fixed name table is rebuilt by a static
 * method on each call, so changing one returned list never changes another.
 */
#define FILELOGENABLED
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace ZenraRa {
	/// <summary>
	/// Used to return a valid connection string for ODBC implementations.
	/// </summary>
	public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {
		#region ConnectionStringProperties
		/// <summary>
		/// Undocumented properties associated with ODBC provider
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				// The dictionary is created with the default comparer, so key lookups are
				// case-sensitive: "Driver" and "driver" would be stored as two separate entries.
				if(null == _undocumentedProperties) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				// Later reads return the same instance, so entries added or removed through this
				// property persist in the field rather than being lost on the next access.
				return _undocumentedProperties;
			}
		}

		/// Undocumented properties associated with ODBC provider
		private List<string> ProviderUndocumentedPropertyList {
			get {
				// The default table is used only when the field is null. If the field already
				// holds a list, that list is returned unchanged and the defaults are not consulted
				// again.
				if(null == _providerUndocumentedPropertyList) {
					// Caching the result means the table is copied into a new list once per cached
					// field, not on every read.
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Undocumented properties associated with ODBC provider
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			// Returns a new list on every call, copied from a newly built array. Every entry is
			// lower case with no spaces or punctuation. Because List.Contains uses default string
			// equality, a caller must normalise a key to this form before matching it. For
			// example, Contains("Driver") returns false while Contains("driver") returns true.
			return new List<string>(new string[]{
				"accept",
				"acceptcontenttype",
				"allowloadlocalinfile",
				"allowlocalinfile",
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"appendzerosuffixtodecimal",
				"azureaccount",
				"batchsize",
				"booleanasbit",
				"booleancolumnsize",
				"cachecommandtimeout",
				"cachedbhaspoolingenabled",
				"cachedriver",
				"cacheoptions",
				"cacheschema",
				"cachestatusconnection",
				"cachestatusprovider",
				"cachetransactionsize",
				"checkpromptmode",
				"class",
				"clientculture",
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
				"defaultdomain",
				"defaultlongvarcharcolumnsize",
				"defaulttimestampscale",
				"directquerylimit",
				"disabletelemetry",
				"driver",
				"driverconfigonly",
				"dropprefixcount",
				"emptydatevalue",
				"enabledscripttypes",
				"enableforeignkeydetection",
				"enableloosecriteriaevaluation",
				"enablemultipesyncs",
				"enablepaging",
				"enablepowerbicriteriamodifier",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"encodepostdata",
				"errormsgxpath",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"fetchsize",
				"followredirects",
				"generateschemaoptions",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignorecontenttype",
				"ignoretypeerrors",
				"includedualtable",
				"includeresourcecolumns",
				"includesynonyms",
				"invariantdecimalstring",
				"jar",
				"jdbcdriverclassname",
				"jdbcurl",
				"keycolumnname",
				"limitkeysize",
				"logprefix",
				"mapbiginttovarchar",
				"maptoint",
				"maptolongvarchar",
				"maptowvarchar",
				"maxkeycolumnsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
				"minimumdatetime",
				"oauthencryptkey",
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
				"pushrepeatelementname",
				"pushrowsfornullrepeat",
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
				"resultcodexpath",
				"resultsuccesscode",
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
				"sqldbmsname",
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
				"uppercaseidentifiers",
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
				"validatestoredprocedureparameters",
				"xpath",
			});
		}
		#endregion
	}
}
