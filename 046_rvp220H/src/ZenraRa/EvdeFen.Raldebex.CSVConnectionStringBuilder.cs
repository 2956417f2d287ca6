/*
 * Keeps two lazily created collections on a connection string builder for a CSV data source: a
 * string-to-string dictionary and a fixed list of lowercase property key names. Each collection is
 * built on first access and then cached in a backing field, so later reads on the same builder
 * instance return the same object. The key list is filled once per instance from a static helper
 * that returns a fresh list on each call.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using System.Web;

namespace ZenraRa{
	public partial class CSVConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder{
		
		#region Properties
		
		/// <summary>
		/// Created on first read and reused after that, so every caller on this builder shares and
		/// changes one dictionary. Its default comparer is case-sensitive, so keys that differ only
		/// in case are kept as separate entries.
		/// </summary>
		internal System.Collections.Generic.Dictionary<string, string> UndocumentedProperties {
			get{
				// The null check keeps creation lazy, so a builder whose dictionary is never read
				// never allocates it.
				if(_undocumentedProperties == null) {
					_undocumentedProperties = new System.Collections.Generic.Dictionary<string, string>();
				}
					return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Caches the default key list per builder instance, so the helper runs at most once for
		/// each builder, on first access.
		/// </summary>
		private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList {
			get{
				// Because each builder holds its own copy, adding or removing names here does not
				// affect other builder instances.
				if(_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
					return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Builds a new list on every call rather than sharing one static list, so callers may
		/// change what is returned without side effects elsewhere.
		/// </summary>
		private static System.Collections.Generic.List<String> GetDefaultUndocumentedPropertyList()
		{
			// Every entry is lowercase. A case-sensitive check such as List.Contains matches only
			// keys that are already lowercased, so a key like "Pwd" would not match "pwd".
			List<String> listDefaultProviderUndocumentedProperties = new List<String>(new string[] 
			{
				"accept",
				"acceptcontenttype",
				"allowloadlocalinfile",
				"allowlocalinfile",
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"amazons3region",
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
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"fetchsize",
				"hdr",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignoretypeerrors",
				"ignoretypes",
				"includedualtable",
				"includeresourcecolumns",
				"includesynonyms",
				"invariantdecimalstring",
				"jar",
				"jdbcdriverclassname",
				"jdbcurl",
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
				"partsize",
				"pli",
				"poolidletimeout",
				"poolmaxsize",
				"poolminsize",
				"poolwaittime",
				"preferreddateformats",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pushnulltextasnull",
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
				"skipschemaini",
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
				"usesimplecolumnnames",
				"usesso",
				"usetempfile",
				"validatestoredprocedureparameters",
			});
			// The list is returned unsorted-checked and unlocked, so callers can add or remove
			// entries freely.
			return listDefaultProviderUndocumentedProperties;
		}
		#endregion
	}
}
