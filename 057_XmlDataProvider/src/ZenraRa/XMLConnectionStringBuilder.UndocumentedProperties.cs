/*
 * Keeps two lazily built collections on the connection string builder: a dictionary of key/value
 * pairs recorded outside the builder's documented properties, and a fixed list of key names taken
 * from a static factory. Each collection is created on the first read of its property and then
 * cached in a backing field, so later reads return that same instance. The key list is private, so
 * only this class can consult it.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace ZenraRa
{
    /// <summary>
    /// Class representing a XMLConnection string
    /// </summary>
    public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder
    {
#region Properties
        /// <summary>
        /// Get dictionary of undocumented properties set on the connection string
        /// </summary>
        internal Dictionary<string,string> UndocumentedProperties
        {
            get {
                // The dictionary is created only on first access, so entries added through one
                // read are still there on every later read.
                if( this._undocumentedProperties == null )
                {
                    // The default string comparer matches keys case-sensitively, so "Pwd" and
                    // "pwd" would be stored as separate entries.
                    this._undocumentedProperties = new Dictionary<string, string>();
                }

                // The cached instance itself is returned, not a copy, so callers can add, change
                // or clear entries directly.
                return this._undocumentedProperties;
                }
        }

        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                // The list is built once from the static factory on first read and kept for the
                // rest of this builder's lifetime.
                if( this._providerUndocumentedPropertyList == null )
                {
                    this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }

                return this._providerUndocumentedPropertyList;
            }
        }
#endregion

#region Methods
        //Get List of undocumented properties
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            // A new list is built on every call, so each builder caches its own list, and changes
            // made to one builder's list do not reach another builder. Every entry is lowercase
            // with no spaces or punctuation, so any comparison against the list depends on the key
            // being given in that same form.
            return new List<string>(new[] { "accept", "acceptcontenttype", "allowloadlocalinfile", "allowlocalinfile", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "azureaccount", "batchsize", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cachedriver", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "checkpromptmode", "class", "columnprefixdelimiter", "connectionlifetime", "connectonopen", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultdomain", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "directquerylimit", "disabletelemetry", "driver", "driverconfigonly", "dropprefixcount", "emptydatevalue", "enabledscripttypes", "enableforeignkeydetection", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepaging", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "encodepostdata", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "followredirects", "generateschemaoptions", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "identifyaggregates", "ignorecontenttype", "ignoretypeerrors", "ignoretypes", "includedualtable", "includeresourcecolumns", "includesynonyms", "invariantdecimalstring", "jar", "jdbcdriverclassname", "jdbcurl", "keycolumnname", "limitkeysize", "logprefix", "mapbiginttovarchar", "maptoint", "maptolongvarchar", "maptowvarchar", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pathdelimiter", "pli", "poolidletimeout", "poolmaxsize", "poolminsize", "poolwaittime", "preferreddateformats", "prefixcolumns", "preloaddatalocation", "prompt", "providerpermissions", "pushkeycolumn", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "selectmethod", "setbigstringtryclob", "sharepointurl", "sorttablecolumns", "sorttablecolumnsordinal", "sqldbmsname", "sslcert", "ssopassword", "ssoprovider", "ssouser", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "tableidentificationoptions", "tablename", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "uppercaseidentifiers", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useconnectionpooling", "useec2roles", "useinternalsecurityapi", "useragent", "username", "userviewsschemaname", "usesso", "validatestoredprocedureparameters" });
        }
#endregion
    }
}
