/*
 * Holds the driver's fixed identity strings, the list of connection property names and the names
 * of properties whose values are sensitive, all as static read-only data. The only mutable state
 * is a lazily built set of reserved words. The first IsReservedKeyword call fills that set under a
 * lock and then raises a volatile flag, after which lookups skip the lock. The static constructor
 * runs once, after all field initializers, before any member is first used. GetSerialNumber turns
 * every exception into an empty string, so callers never see one from it.
 */
using System;
using System.Web;
using System.Collections.Generic;
using ZenraRa;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.SqlServer.Server;
using System.Security.Cryptography;

namespace NetSuiteConnector
{
    internal static class DriverInfo
    {
        public static readonly string BuildVersion = "03.00.0000";
        public static readonly string ReleaseVersion = "03.50";
        public static readonly string FullVersion = "24.0.9175";
        public static readonly string VendorName = "EvdeFen";

        /// <summary>
        /// Initialized from VendorName, which works only because VendorName is declared above it:
        /// static field initializers run in textual order, so moving this line above VendorName
        /// would leave it null.
        /// </summary>
        public static readonly string DefaultVendor = DriverInfo.VendorName;
        public static readonly string ProductName = "NetSuite";
        public static readonly string SchemaVersion = "01.00.0000";
        public static readonly string PlatformName = "NetSuite";
        public static readonly string DisplayName = "EvdeFen ODBC Driver for NetSuite";
        public static readonly string FullDisplayName = "EvdeFen ODBC Driver for NetSuite";
        public static readonly string ServiceName = "NetSuite";
        public static readonly string CompanyName = "EvdeFen";
        public static readonly string ConfigFileName = "evdefen.odbc.netsuite.ini";

        public static readonly bool IsDebugBuild = false;
        /// <summary>
        /// -1 matches the value Array.IndexOf and List.IndexOf return when nothing is found.
        /// </summary>
        public static readonly int NotFoundIndex = -1;

        public static readonly Type ConnectionBuilderType = typeof(NetSuiteConnectionStringBuilder);

        /// <summary>
        /// Built on first use by IsReservedKeyword and not changed afterwards; its keys are lower
        /// case, so every lookup lowers the name first.
        /// </summary>
        private static Dictionary<string, bool> reservedKeywords;
        /// <summary>
        /// Declared volatile so that a thread reading true also sees every dictionary write made
        /// before the flag was set.
        /// </summary>
        private static volatile bool reservedKeywordsReady;
        /// <summary>
        /// Private lock object guarding the first build of reservedKeywords; being private, no
        /// outside code can take the same lock and stall that build.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Fourteen names in mixed case, while GetConnectionPropertyNames reports names in lower
        /// case, so a match between the two needs a case-insensitive comparison; readonly fixes
        /// only the array reference, and its elements can still be overwritten.
        /// </summary>
        public static readonly string[] SecureProperties = new string[]
        {
            "AuthKey",
            "AuthToken",
            "FirewallPassword",
            "OAuthAccessToken",
            "OAuthAccessTokenSecret",
            "OAuthClientSecret",
            "OAuthJWTCert",
            "OAuthJWTCertPassword",
            "OAuthJWTEncryptionKey",
            "OAuthRefreshToken",
            "OAuthVerifier",
            "Password",
            "ProxyPassword",
            "SSLServerCert"
        };

        /// <summary>
        /// Runs once, after every field initializer above and before the first access to any
        /// DriverInfo member, so the call below precedes every other use of this class.
        /// </summary>
        static DriverInfo()
        {
            ProviderInitializer.N("en");
        }

        /// <summary>
        /// Builds a new array on every call, so a caller may sort or change the result without
        /// affecting other callers; every name is lower case, so a mixed-case key must be lowered
        /// before it is compared against this list.
        /// </summary>
        public static string[] GetConnectionPropertyNames()
        {
            return new string[]
            {
                "allownormalizebitasbool",
                "allowreadonlycolumnsinupdate",
                "appendcreatedatfilter",
                "appendzerosuffixtodecimal",
                "batchsize",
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
                "columnsizes",
                "connecttimeout",
                "contentbidiformatstr",
                "convertdatetimetogmt",
                "countwarningsaserrors",
                "culture",
                "customizeddefaultcatalogname",
                "customizeddefaultschemaname",
                "customizedlog",
                "database",
                "datestringformat",
                "datetimestringformat",
                "dbtable",
                "defaultaggregatesize",
                "defaultbinarysize",
                "defaultcolumnsize",
                "defaultdecimalprecision",
                "defaultdecimalscale",
                "defaultlongvarcharcolumnsize",
                "defaulttimestampscale",
                "disablemandatorycustomfieldvalidation",
                "disabletelemetry",
                "driver",
                "driverconfigonly",
                "emptydatevalue",
                "enabledscripttypes",
                "enableexecspschemaonlyquery",
                "enableloosecriteriaevaluation",
                "enablemultipesyncs",
                "enablemultithreadselect",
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
                "hidesynctables",
                "identifierquotestring",
                "ignorereadonly",
                "ignoretypeerrors",
                "ignoretypes",
                "includecustomtransactiontables",
                "includeparentcolumnsonchild",
                "includesynonyms",
                "internalidcolumnsize",
                "invariantdecimalstring",
                "jar",
                "javatruststorepassword",
                "javatruststorepath",
                "javatruststoreprovider",
                "javatruststoretype",
                "jdbcdriverclassname",
                "jdbcurl",
                "labelbypass",
                "logoutunknownsessions",
                "logprefix",
                "maxbinarysize",
                "maxkeycolumnsize",
                "maxprecision",
                "maxthreads",
                "metadatabidiformatstr",
                "metadatasources",
                "minimumdatetime",
                "oauthencryptkey",
                "oauthrefreshcontext",
                "oauthsignmethod",
                "odadriverclass",
                "odajndiname",
                "odapassword",
                "odapropertyconfigid",
                "odaurl",
                "odauser",
                "oemkey",
                "pli",
                "preferreddateformats",
                "preferredtimeformats",
                "preloaddatalocation",
                "prompt",
                "providerpermissions",
                "pushexactnetsuitexml",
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
                "reportmetadataexceptions",
                "returncatalog",
                "returnschema",
                "returnviewsastables",
                "schemacacheduration",
                "selectmethod",
                "serialization.format",
                "sessiondirectory",
                "sessionfile",
                "sessionlastmodifiedtimeout",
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
                "tokenstorecontext",
                "transactionasbatch",
                "triggerworkflows",
                "uid",
                "url",
                "useaggregatepostfix",
                "usecacheinaccesslinkedmode",
                "usecolumnlabelascolumnname",
                "useinternalsecurityapi",
                "useplatformsslvalidator",
                "useragent",
                "username",
                "userviewsschemaname",
                "usesandbox",
                "useselectcolumns",
                "usesessions",
                "validatestoredprocedureparameters",
                "webservertimeout",
                "writemetadatafiles"
            };
        }

        /// <summary>
        /// Case-insensitive test against sixteen reserved words: the name is lowered with the
        /// current culture and looked up, so "SELECT" and "Select" both give true while "selects"
        /// gives false; a null name throws NullReferenceException at ToLower on either path.
        /// </summary>
        public static bool IsReservedKeyword(string name)
        {
            // Fast path once the set is filled. The ready flag is set only after the last Add,
            // and the dictionary is never modified after that, so this unlocked read is sound.
            if (DriverInfo.reservedKeywordsReady) { return DriverInfo.reservedKeywords.ContainsKey(name.ToLower()); }
            bool lockTaken = false;
            bool result;
            try
            {
                // The ref overload sets lockTaken only once the lock is actually held, so the
                // finally block releases it only when it was acquired.
                Monitor.Enter(DriverInfo.syncRoot, ref lockTaken);
                // A thread that saw the flag false may still find the dictionary already built by
                // a thread that got the lock first; it then takes the else branch and only reads.
                if (DriverInfo.reservedKeywords == null)
                {
                    if (DriverInfo.reservedKeywords == null)
                    {
                        // Dictionary.Add throws on a repeated key, so each word may appear once.
                        // The same sixteen words, in the same order, make up the comma-separated
                        // string from DriverMetadata.GetKeywordList, so a change here needs the
                        // matching change there.
                        DriverInfo.reservedKeywords = new Dictionary<string, bool>();
                        DriverInfo.reservedKeywords.Add("oauth", true);
                        DriverInfo.reservedKeywords.Add("assignedid", true);
                        DriverInfo.reservedKeywords.Add("getdeleted", true);
                        DriverInfo.reservedKeywords.Add("leftjoins", true);
                        DriverInfo.reservedKeywords.Add("bulkinsert", true);
                        DriverInfo.reservedKeywords.Add("bulkupdate", true);
                        DriverInfo.reservedKeywords.Add("bulkdelete", true);
                        DriverInfo.reservedKeywords.Add("bulkupsert", true);
                        DriverInfo.reservedKeywords.Add("count", true);
                        DriverInfo.reservedKeywords.Add("like", true);
                        DriverInfo.reservedKeywords.Add("select", true);
                        DriverInfo.reservedKeywords.Add("insert", true);
                        DriverInfo.reservedKeywords.Add("update", true);
                        DriverInfo.reservedKeywords.Add("upsert", true);
                        DriverInfo.reservedKeywords.Add("delete", true);
                        DriverInfo.reservedKeywords.Add("replicate", true);
                        DriverInfo.reservedKeywordsReady = true;
                    }
                    result = DriverInfo.reservedKeywords.ContainsKey(name.ToLower());
                }
                else { result = DriverInfo.reservedKeywords.ContainsKey(name.ToLower()); }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(DriverInfo.syncRoot);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the callee's value, or an empty string when the call throws any exception, so a
        /// failure looks the same to callers as an empty serial.
        /// </summary>
        public static string GetSerialNumber()
        {
            try
            {
                // Passed by reference and dropped after the call, so any value the callee writes
                // back is not used.
                int position = 0;
                return LicenseChecker.O(13, typeof(DriverInfo), ref position);
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
