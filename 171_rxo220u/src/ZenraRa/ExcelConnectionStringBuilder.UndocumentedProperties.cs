/*
 * Keeps two lazily created collections on each connection string builder: a name-to-value
 * dictionary for properties outside the builder's declared ones, and a list of accepted property
 * names. Both getters create their collection on first read and return that same instance
 * afterwards, so callers never see null. The name list starts from a fixed table of lowercase
 * names that a static method rebuilds on every call. Nothing here adds to or reads from the
 * dictionary beyond handing it out; filling it is left to the caller.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Collections.Generic;

namespace ZenraRa
{
    public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Internal dictionary of property name to value. It is created empty on first access
        /// rather than at construction, so a builder that never touches these properties never
        /// allocates it.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                if (_undocumentedProperties == null)
                {
                    // Uses the default string comparer, so keys are matched case-sensitively:
                    // "Pwd" and "pwd" would be two separate entries.
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }
        /// <summary>
        /// Private list of property names. It is cached in its backing field after the first read,
        /// so later changes to the list stay with this builder instance.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                if (_providerUndocumentedPropertyList == null)
                {
                    // Copies the defaults only when the field is still null. If the field is set
                    // to some other list beforehand, the defaults are never loaded.
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList() ;
                }
                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// Static factory for the default name table. It takes no state from any instance, which
        /// lets the per-instance getter call it without ordering requirements.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            // Every entry is written in lowercase with no spaces or separators. A caller comparing
            // a user-typed key against this list with ordinal equality must normalise the key the
            // same way first, or "Connect Timeout" will not match "connecttimeout".
            var returnList = new List<string>(new string[] {
            "accept",
            "acceptcontenttype",
            "allowloadlocalinfile",
            "allowlocalinfile",
            "allownormalizebitasbool",
            "allowreadonlycolumnsinupdate",
            "autoreopenfile",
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
            "dimension",
            "directquerylimit",
            "disabletelemetry",
            "driver",
            "driverconfigonly",
            "emptydatevalue",
            "enabledscripttypes",
            "enableloosecriteriaevaluation",
            "enablemultipesyncs",
            "enablepowerbicriteriamodifier",
            "encalgo",
            "enciv",
            "enckey",
            "enckeylen",
            "encodepostdata",
            "exceldirectory",
            "excludeembeddedschemas",
            "executestoredprocforschema",
            "fetchsize",
            "hideconnectionstringinlog",
            "hidecustomerdatainexceptions",
            "hideproperties",
            "identifierquotestring",
            "ignoredimensionlimit",
            "ignoretypeerrors",
            "includesynonyms",
            "invariantdecimalstring",
            "jar",
            "jdbcdriverclassname",
            "jdbcurl",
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
            "pli",
            "poolidletimeout",
            "poolmaxsize",
            "poolminsize",
            "poolwaittime",
            "preferreddateformats",
            "preloaddatalocation",
            "prompt",
            "providerpermissions",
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
            "schemacacheduration",
            "selectmethod",
            "setbigstringtryclob",
            "sharepointurl",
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
            "url",
            "usecacheinaccesslinkedmode",
            "usecolumnlabelascolumnname",
            "useconnectionpooling",
            "useinternalsecurityapi",
            "useragent",
            "username",
            "userviewsschemaname",
            "usesimplenames",
            "usesso",
            "validatestoredprocedureparameters",
            });
            // Returns a new list on each call, so one builder adding or removing names never
            // changes the defaults another builder receives.
            return returnList;
        }
    }
}
