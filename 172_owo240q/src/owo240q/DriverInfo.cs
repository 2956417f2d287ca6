/*
 * Holds the driver's fixed identity and version strings, a list of sensitive property names, and
 * three lookups. Connection attribute names come back as a fresh lowercase array on each call.
 * Feature checks use a dictionary built once, under a lock, on first use. License text comes from
 * J.m, and any exception becomes an empty string. The static constructor runs pW.b once, before
 * the first use of any static member.
 */
using System.Collections.Generic;
using System;
using ZenraRa;

namespace owo240q {
    // Constants and static content for the driver
    internal static class DriverInfo {
        public static readonly string OdbcVersion = "03.00.0000";

        public static readonly string DriverOdbcVersion = "03.50";

        public static readonly string ApiVersion = "24.0.9175";

        public static readonly string CompanyName = "EvdeFen";

        /// <summary>
        /// Static field initializers run in textual order, so CompanyName must stay declared above
        /// this line or VendorName would be read as null.
        /// </summary>
        public static readonly string VendorName = CompanyName;

        public static readonly string ProductName = "Snowflake";

        public static readonly string DriverVersion = "01.00.0000";

        public static readonly string DataSourceName = "Snowflake";

        public static readonly string DriverName = "EvdeFen ODBC Driver for Snowflake";

        public static readonly string DriverDescription = "EvdeFen ODBC Driver for Snowflake";

        public static readonly string ShortDescription = "Snowflake";

        public static readonly string Vendor = "EvdeFen";

        public static readonly string IniFileName = "evdefen.odbc.snowflake.ini";

        public static readonly bool ExtendedFeatureEnabled = false;

        public static readonly int ColumnSizeLimit = -1;

        public static readonly Type ConnectionStringBuilderType = typeof(ZenraRa.SnowflakeConnectionStringBuilder);

        /// <summary>
        /// Stays null until the first IsFeatureSupported call fills it, and after that it is never
        /// replaced or modified.
        /// </summary>
        private static Dictionary<string, bool> supportedFeatures;

        /// <summary>
        /// A private lock object for the one-time build of supportedFeatures; because it is
        /// private, no outside code can take the same lock and block that build.
        /// </summary>
        private static object featureLock = new object();

        // Connection properties that hold sensitive values
        public static readonly string[] SensitiveProperties = new string[]{
            "ExternalStageAWSAccessKey",
            "ExternalStageAWSSecretKey",
            "ExternalStageAzureSASToken",
            "ExternalToken",
            "FirewallPassword",
            "MFAPasscode",
            "OAuthAccessToken",
            "OAuthClientSecret",
            "OAuthRefreshToken",
            "OAuthVerifier",
            "Password",
            "PKCEVerifier",
            "PrivateKey",
            "PrivateKeyPassword",
            "ProofKey",
            "ProxyPassword",
            "SSLServerCert",
            "State"
        };

        /// <summary>
        /// Runs once, after the field initializers above and before the first access to any static
        /// member of DriverInfo. If pW.b throws, the type fails to initialize and every later use
        /// raises TypeInitializationException.
        /// </summary>
        static DriverInfo() {
            pW.b("en");
        }

        // Driver supported connection string attributes
        public static string[] GetConnectionProperties() {
            // A new array is allocated on every call, so a caller may sort or edit its copy
            // without affecting anyone else. Every name is lowercase, so matching a user-supplied
            // attribute against it needs lowercased input or a case-insensitive comparison.
            return new string[]{
                "allownormalizebitasbool",
                "allowreadonlycolumnsinupdate",
                "appendzerosuffixtodecimal",
                "asyncqueryinterval",
                "awspartslimitation",
                "azurepartslimitation",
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
                "downcastnumbers",
                "driver",
                "driverconfigonly",
                "emptydatevalue",
                "enablebuiltinprocedure",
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
                "externalstagegcppresignedurl",
                "fetchsize",
                "gcppartslimitation",
                "hideconnectionstringinlog",
                "hidecustomerdatainexceptions",
                "hideproperties",
                "identifierquotestring",
                "ignoretypeerrors",
                "ignoretypes",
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
                "maxkeycolumnsize",
                "maxprecision",
                "memorythreshold",
                "metadatabidiformatstr",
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
                "pagebuffersize",
                "pli",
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
                "reportmetadataexceptions",
                "returncatalog",
                "returnschema",
                "returnviewsastables",
                "savearrowchunks",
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
                "tokenstorecontext",
                "transactionasbatch",
                "uid",
                "useasyncquery",
                "usecacheinaccesslinkedmode",
                "usecolumnlabelascolumnname",
                "useinternalsecurityapi",
                "useplatformsslvalidator",
                "useragent",
                "username",
                "validatestoredprocedureparameters",
                "webservertimeout"
            };
        }

        // Driver supported features
        public static bool IsFeatureSupported(string feature) {
            // Double-checked locking: the outer test skips the lock once the dictionary exists.
            // The inner test stops a thread that waited on the lock from rebuilding the dictionary
            // after another thread has already built it.
            if (supportedFeatures == null) {
                lock (featureLock) {
                    if (supportedFeatures == null) {
                        // Only the keys are consulted below, so the bool values play no part in
                        // the answer. Adding a feature means adding a key, and even an entry with
                        // false would be reported as supported.
                        supportedFeatures = new Dictionary<string, bool> {
                            {"case", true},
                            {"foreignkeys", true},
                            {"joins", true},
                            {"aggs", true},
                            {"count", true},
                            {"distinct", true},
                            {"countdistinct", true},
                            {"orderby", true},
                            {"offset", true},
                            {"limit", true},
                            {"like", true},
                            {"groupby", true},
                            {"having", true},
                            {"groupbycollate", true},
                            {"groupbynorelation", true},
                            {"subqueries", true},
                            {"union", true},
                            {"unionall", true},
                            {"select", true},
                            {"insert", true},
                            {"update", true},
                            {"delete", true},
                            {"merge", true},
                            {"bulkinsert", true},
                            {"bulkupdate", true},
                            {"bulkdelete", true},
                            {"create", true},
                            {"drop", true},
                            {"alter", true},
                            {"multiplecats", true},
                            {"multipleschemas", true},
                            {"nestedtables", true},
                            {"with", true},
                            {"multistatements", true}
                        };
                    }
                }
            }
            // The input is lowercased before the lookup. For example, "GroupBy" becomes "groupby"
            // and returns true, while "pivot" is not a key and returns false. A null feature
            // throws NullReferenceException from ToLower, even after the dictionary exists.
            return supportedFeatures.ContainsKey(feature.ToLower());
        }

        // Driver license
        public static string GetLicenseInfo() {
            // Any exception from J.m is caught and mapped to an empty string, so callers never see
            // a failure here and cannot tell it apart from empty license text.
            try {
                // n is passed by reference as J.m's signature requires; whatever value it holds
                // afterwards is ignored.
                int n = 0;
                return J.m(15, typeof(DriverInfo), ref n);
            } catch (Exception) {
                return "";
            }
        }
    }
}
