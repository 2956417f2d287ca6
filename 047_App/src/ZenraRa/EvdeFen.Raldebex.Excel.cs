/*
 * Extends the standard connection-string builder with two lazily created collections: a
 * string-to-string dictionary and a fixed list of lowercase key names. Each getter creates its
 * backing field on the first read and then returns that same object, so every caller shares and
 * may change one instance per builder. The key-name list comes from a static factory that builds a
 * new list on each call. Because of that, edits made through one builder's list do not reach any
 * other builder.
 */
namespace ZenraRa
{

#region ExcelConnectionStringBuilder

    public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
        /// <summary>
        /// Gives internal code one dictionary per builder, which is created on the first read
        /// instead of in a constructor. The dictionary uses the default string comparer, which is
        /// ordinal and case-sensitive. So the keys "Pwd" and "pwd" stay as two separate entries
        /// unless callers normalize case before adding them.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                // The null check keeps every read after the first returning the same dictionary.
                // Entries added through one read are therefore visible through all later reads on
                // this builder.
                if (_undocumentedProperties == null)
                {
                    // No capacity or comparer is given, so the dictionary starts empty and
                    // compares keys case-sensitively.
                    _undocumentedProperties = new System.Collections.Generic.Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }

        /// <summary>
        /// Private, so only code inside this builder can read or change the list. It is filled from
        /// the default names on first use and cached from then on.
        /// </summary>
        private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                // The factory runs at most once per builder while the backing field stays
                // non-null. Changes made to the returned list, such as adding or removing names,
                // last for the life of this builder.
                if (_providerUndocumentedPropertyList == null)
                {
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// Builds the default names as a new mutable list on every call. Every name is lowercase
        /// with no spaces or punctuation, for example "connecttimeout" or "poolmaxsize". Any value
        /// compared against these entries must already be in that same form to match.
        /// </summary>
        private static System.Collections.Generic.List<string> GetDefaultUndocumentedPropertyList()
        {
            // The array is copied into a List so callers can add or remove names. An array on its
            // own would have a fixed length. Names appear in alphabetical order, but nothing in
            // this file depends on that order, and the list is not deduplicated.
            var providerDefaultUndocProps = new System.Collections.Generic.List<string>(new string[] {
                    "accept",
                    "acceptcontenttype",
                    "allowloadlocalinfile",
                    "allowlocalinfile",
                    "allownormalizebitasbool",
                    "allowreadonlycolumnsinupdate",
                    "appendzerosuffixtodecimal",
                    "autoreopenfile",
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
                    "dimension",
                    "directquerylimit",
                    "disabletelemetry",
                    "driver",
                    "driverconfigonly",
                    "emptydatevalue",
                    "enabledscripttypes",
                    "enableforeignkeydetection",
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
                    "includedualtable",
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
                    "useinternalsecurityapi",
                    "useragent",
                    "username",
                    "userviewsschemaname",
                    "usesimplenames",
                    "usesso",
                    "validatestoredprocedureparameters"
            });
            // Returns the newly built list without keeping a reference to it. The only copy that
            // persists is the one that the lazy property stores per builder.
            return providerDefaultUndocProps;
        }
    }

#endregion

}
