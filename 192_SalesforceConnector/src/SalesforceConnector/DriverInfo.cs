/*
 * Holds fixed driver identity strings, the list of connection property names, and a set of feature
 * words that IsReservedKeyword checks. The static constructor sets the message language before any
 * member is used. The feature set is built once under a lock and then published through a volatile
 * flag, so later calls read it without locking. GetDriverInfo asks the license manager for text
 * and falls back to an empty string. EmbeddedLicense wraps raw bytes as a System.ComponentModel
 * license whose key is rebuilt from those bytes on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SalesforceConnector;

namespace SalesforceConnector
{
    /// <summary>
    /// Contains driver constants.
    /// </summary>
    internal static class DriverInfo
    {
        // core library information
        public static readonly string DriverVersion = "03.00.0000";
        public static readonly string ApiVersion = "03.50";
        public static readonly string ProductVersion = "24.0.9175";
        public static readonly string VendorName = "EvdeFen";
        /// <summary>
        /// Static field initializers run in textual order, so this copies the value VendorName
        /// already holds. If it were placed above VendorName, it would copy null instead.
        /// </summary>
        public static readonly string VendorAlias = VendorName;
        public static readonly string ProductFamily = "Salesforce";
        public static readonly string LicenseVersion = "01.00.0000";

        // general information
        public static readonly string VendorFamily = "Salesforce";
        public static readonly string ProductTitle = "EvdeFen ODBC Driver for Salesforce";
        public static readonly string ProductDisplayName = "EvdeFen ODBC Driver for Salesforce";
        public static readonly string PlatformName = "Salesforce";
        public static readonly string ByteText = "EvdeFen";
        public static readonly string IniFileName = "evdefen.odbc.salesforce.ini";
        public static readonly bool DebugMode = false;
        /// <summary>
        /// Sentinel for a missing position, the same -1 convention that the lookup loop in
        /// ConnectorRegistry.FindConnector uses.
        /// </summary>
        public static readonly int InvalidIndex = -1;

        public static readonly Type ConnectionStringBuilderType = typeof(ZenraRa.SalesforceConnectionStringBuilder);
        
        /// <summary>
        /// Stays null until the first IsReservedKeyword call fills it. Keys are lowercase and every
        /// value is true, so only the presence of a key matters.
        /// </summary>
        private static Dictionary<string, bool> supportedFeatures = null;
        /// <summary>
        /// Set only after the last Add. Because the field is volatile, a reader that sees true also
        /// sees the completed dictionary, which is what lets the fast path skip the lock.
        /// </summary>
        private static volatile bool supportedFeaturesReady;
        /// <summary>
        /// Guards the one-time build of supportedFeatures and is locked only inside
        /// IsReservedKeyword.
        /// </summary>
        private static object featureLock = new object();
        /// <summary>
        /// Property names, in their usual casing, whose values are passwords, tokens, certificates
        /// or client secrets.
        /// </summary>
        public static readonly string[] SensitiveKeys = new string[]
        {
            "FirewallPassword",
            "OAuthAccessToken",
            "OAuthClientSecret",
            "OAuthJWTCert",
            "OAuthJWTCertPassword",
            "OAuthRefreshToken",
            "OAuthVerifier",
            "Password",
            "PKCEVerifier",
            "ProxyPassword",
            "SecurityToken",
            "SSLServerCert"
        };

        /// <summary>
        /// Runs once, before the first access to any static member of DriverInfo, so every message
        /// produced through MessageFormatter starts out in English.
        /// </summary>
        static DriverInfo()
        {
            MessageFormatter.SetLanguage("en");
        }

        /// <summary>
        /// Obtains the connection property names.
        /// </summary>
        public static string[] GetConnectionPropertyNames()
        {
            // A new array is built on every call, so a caller may sort or change its copy without
            // affecting other callers. All names are lowercase, including the dotted
            // serialization.format.
            return new string[]
            {
                "accesstoken",
                "aggregatecompoundfields",
                "aggregatecompoundfieldsformat",
                "allownormalizebitasbool",
                "allowreadonlycolumnsinupdate",
                "alwaysconvertcurrency",
                "alwaysnullable",
                "appendzerosuffixtodecimal",
                "batchsize",
                "booleanasbit",
                "booleancolumnsize",
                "bulkapicontenttype",
                "bulkpagesize",
                "cachecommandtimeout",
                "cachedbhaspoolingenabled",
                "cacheoptions",
                "cacheschema",
                "cachestatusconnection",
                "cachestatusprovider",
                "cachetransactionsize",
                "calloptionsclient",
                "charset",
                "checkpromptmode",
                "chunksize",
                "class",
                "clientculture",
                "connecttimeout",
                "contentbidiformatstr",
                "convertdatetimetogmt",
                "culture",
                "currencyfieldsasdouble",
                "customizeddefaultcatalogname",
                "customizeddefaultschemaname",
                "customizedlog",
                "database",
                "datestringformat",
                "datetimestringformat",
                "dbampbooleansasstrings",
                "dbampnumbersasdecimals",
                "dbtable",
                "defaultbinarysize",
                "defaultcolumnsize",
                "defaultdecimalprecision",
                "defaultdecimalscale",
                "defaultlongvarcharcolumnsize",
                "defaulttimestampscale",
                "disableisdbgenerated",
                "disabletelemetry",
                "driver",
                "driverconfigonly",
                "emptydatevalue",
                "emptyvaluebehavior",
                "enabledscripttypes",
                "enableexecspschemaonlyquery",
                "enableloosecriteriaevaluation",
                "enablemultipesyncs",
                "enableorderapi",
                "enablepkchunking",
                "enablepowerbicriteriamodifier",
                "encalgo",
                "enciv",
                "enckey",
                "enckeylen",
                "excludeembeddedschemas",
                "executestoredprocforschema",
                "exposenonqueryable",
                "fetchsize",
                "getlabelonly",
                "hideconnectionstringinlog",
                "hidecustomerdatainexceptions",
                "hideproperties",
                "identifierquotestring",
                "ignoretypeerrors",
                "ignoretypes",
                "includebinaryfieldvalues",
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
                "maxformulaprecision",
                "maxkeycolumnsize",
                "maxprecision",
                "maxthreads",
                "metadatabidiformatstr",
                "metadataoverride",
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
                "pagesize",
                "phantomtables",
                "pli",
                "precisionoverride",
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
                "reportbinarytype",
                "reportmetadataexceptions",
                "returncatalog",
                "returnschema",
                "returnviewsastables",
                "scaleoverride",
                "schemacacheduration",
                "scope",
                "selectmethod",
                "serialization.format",
                "setbigstringtryclob",
                "sortcolumnsnatural",
                "sqldbmsname",
                "sslcert",
                "ssotokenurl",
                "stripcustomsuffix",
                "supportaccesslinkedmode",
                "supportenhancedsql",
                "supportnativedatatype",
                "supportscatalogsintabledefinitions",
                "supportsschemasintabledefinitions",
                "temporarydirectory",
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
                "validatestoredprocedureparameters",
                "webservertimeout"
            };
        }
        /// <summary>
        /// Determines whether a statement type is supported.
        /// </summary>
        /// <param name="kind">The type of the statement.</param>
        /// <returns>True if the statement type is supported.</returns>
        public static bool IsReservedKeyword(string kind)
        {
            // This is a lock-free fast path, taken only once the dictionary is fully filled. It is
            // then only read, never changed.
            if(supportedFeaturesReady)
                return supportedFeatures.ContainsKey(kind.ToLower());

            // Slow path: the first caller builds the set here, and any caller that arrived before
            // the flag was set waits on the lock.
            lock(featureLock)
            {
                // Reached by a thread that waited on the lock while another thread finished
                // building, so it reuses that dictionary instead of building a second one.
                if(supportedFeatures != null)
                    return supportedFeatures.ContainsKey(kind.ToLower());
                
                if(supportedFeatures == null)
                {
                    // The entries are added to the shared field while it is being filled. The lock
                    // keeps other threads inside this block from seeing it half built, and the fast
                    // path above waits for the ready flag. Dictionary.Add throws on a duplicate key,
                    // so every name must appear only once.
                    supportedFeatures = new Dictionary<string, bool>();
                    // Example: IsReservedKeyword("GroupBy") lowercases the argument to "groupby"
                    // and returns true, while "merge" is not a key and returns false. A null kind
                    // throws at ToLower before any lookup, on both paths.
                    supportedFeatures.Add("oauth", true);
                    supportedFeatures.Add("limit", true);
                    supportedFeatures.Add("assignedid", true);
                    supportedFeatures.Add("joins", true);
                    supportedFeatures.Add("innerjoins", true);
                    supportedFeatures.Add("outerjoins", true);
                    supportedFeatures.Add("bulkinsert", true);
                    supportedFeatures.Add("bulkupdate", true);
                    supportedFeatures.Add("bulkdelete", true);
                    supportedFeatures.Add("bulkupsert", true);
                    supportedFeatures.Add("groupby", true);
                    supportedFeatures.Add("having", true);
                    supportedFeatures.Add("orderby", true);
                    supportedFeatures.Add("count", true);
                    supportedFeatures.Add("countdistinct", true);
                    supportedFeatures.Add("avg", true);
                    supportedFeatures.Add("max", true);
                    supportedFeatures.Add("min", true);
                    supportedFeatures.Add("sum", true);
                    supportedFeatures.Add("getdeleted", true);
                    supportedFeatures.Add("foreignkeys", true);
                    supportedFeatures.Add("like", true);
                    supportedFeatures.Add("select", true);
                    supportedFeatures.Add("insert", true);
                    supportedFeatures.Add("update", true);
                    supportedFeatures.Add("upsert", true);
                    supportedFeatures.Add("delete", true);
                    supportedFeatures.Add("replicate", true);
                    supportedFeatures.Add("subqueries", true);
                    supportedFeatures.Add("create", true);
                    supportedFeatures.Add("drop", true);
                    supportedFeatures.Add("alter", true);
                    // Must remain the final step of the build. Moving it above any Add would let a
                    // fast-path reader query a dictionary that is still being filled.
                    supportedFeaturesReady = true;
                }
                return supportedFeatures.ContainsKey(kind.ToLower());
            }
        }

        /// <summary>
        /// Returns license text from LicenseManager for this type, or an empty string if that call
        /// throws any exception.
        /// </summary>
        public static string GetDriverInfo()
        {
            try
            {
                // Passed by reference because the call requires it; whatever value it holds
                // afterwards is not used.
                int i = 0;
                return LicenseManager.GetLicenseText(14, typeof(DriverInfo), ref i);
            }
            catch(Exception)
            {
                return "";
            }
        }
    }
    /// <summary>
    /// Keeps raw license bytes and exposes them as a string key through the System.ComponentModel
    /// License contract.
    /// </summary>
    internal sealed class EmbeddedLicense : License
    {
        public byte[] licenseData;
        public EmbeddedLicense(byte[] licenseData)
        {
            // Stores the caller's array reference rather than a copy, so later changes the caller
            // makes to that array show up in LicenseKey.
            this.licenseData = licenseData;
        }
        public override string LicenseKey
        {
            get
            {
                // The bytes are null after Dispose, or when null was passed to the constructor;
                // both cases give an empty key rather than an exception.
                if(licenseData == null)
                    return "";
                // Converts the whole array, from offset 0 through its full length, so every stored
                // byte becomes part of the key.
                return CoreUtil.BytesToString(licenseData, 0, licenseData.Length);
            }
        }
        public override void Dispose()
        {
            // Only drops the reference. From then on, LicenseKey returns an empty string.
            licenseData = null;
        }
    }
}
