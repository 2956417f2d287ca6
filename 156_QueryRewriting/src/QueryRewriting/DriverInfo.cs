/*
 * Holds the driver's fixed identity and configuration values, all set once in the static
 * constructor, plus lookups over fixed name lists. GetConnectionPropertyNames returns the
 * connection property names in lowercase. IsReservedKeyword tests a word against a keyword set
 * that is built lazily under a lock. GetSafeLicenseValue wraps a licensing call so that any
 * failure becomes an empty string. The static constructor also calls MessageFormatter.S with "en",
 * so that call runs before any member of this type is first used.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Resources;

using ZenraRa;
using System.Threading;

namespace QueryRewriting {
    internal static class DriverInfo {
        public static readonly string DataVersion;
        public static readonly string SdkVersion;
        public static readonly string BuildVersion;
        public static readonly string VendorName;
        public static readonly string VendorAlias;
        public static readonly string ProductCode;
        public static readonly string ConfigVersion;
        public static readonly string ProductKey;
        public static readonly string ProductDisplayName;
        public static readonly string DriverName;
        public static readonly string ProductShortName;
        public static readonly string CompanyName;
        public static readonly string ConfigFileName;
        public static readonly bool IsTrialMode;
        public static readonly int NoIndex;
        public static readonly Type ConnectionStringBuilderType;
        /// <summary>
        /// Null until the first IsReservedKeyword call builds it, then reused. Keys are lowercase
        /// and only their presence matters, since every value is true.
        /// </summary>
        private static Dictionary<string, bool> reservedKeywords;
        /// <summary>
        /// Created in the static constructor, so it exists before any caller can lock on it. It is
        /// used only to guard building reservedKeywords.
        /// </summary>
        private static object reservedKeywordsLock;
        /// <summary>
        /// These names differ from DriverMetadata's secure and sensitive key lists, so editing one
        /// list does not change the others.
        /// </summary>
        public static readonly string[] SecretPropertyNames;
        static DriverInfo() {
            DataVersion = "03.00.0000";
            SdkVersion = "03.50";
            BuildVersion = "25.0.9621";
            VendorName = "EvdeFen";
            VendorAlias = DriverInfo.VendorName;
            ProductCode = "SAPERP";
            ConfigVersion = "01.00.0000";
            ProductKey = "SAPERP";
            ProductDisplayName = "EvdeFen ODBC Driver for SAP ERP";
            DriverName = "EvdeFen ODBC Driver for SAP ERP";
            ProductShortName = "SAP ERP";
            CompanyName = "EvdeFen";
            ConfigFileName = "evdefen.odbc.saperp.ini";
            IsTrialMode = false;
            NoIndex = -1;
            ConnectionStringBuilderType = typeof(SAPERPConnectionStringBuilder);
            reservedKeywordsLock = new object();
            string[] array = new string[4];
            array[0] = "FirewallPassword";
            array[1] = "Password";
            array[2] = "ProxyPassword";
            array[3] = "SSLServerCert";
            SecretPropertyNames = array;
            // Runs during type initialisation. If it throws, the static constructor fails and
            // every later access to DriverInfo throws TypeInitializationException.
            MessageFormatter.S("en");
        }

        public static string[] GetConnectionPropertyNames() {
            // Builds a new array on every call, so a caller may change it without affecting
            // others. Entries are lowercase and in alphabetical order.
            return new string[] { "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "decimalroundingmode", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoreinvaliddates", "ignoretypeerrors", "ignoretypes", "includespresultcolumns", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "langcodeformat", "logprefix", "logsapdata", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "platformsslvalidatormode", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "queryenginemode", "readonly", "refreshmetadataonschemadiscovery", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "rfcreadtableoptions", "schemacacheduration", "selectmethod", "serialization.format", "servertimezone", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportorsinquery", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "useadvancedreplication", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "userid", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
        }

        public static bool IsReservedKeyword(string text) {
            // The outer null test skips the lock once the set exists. The inner test stops a
            // thread that waited on the lock from building the set a second time. The dictionary
            // is filled in a local and published in one assignment.
            if (reservedKeywords == null) {
                object obj = null;
                bool flag = false;
                try {
                    // This overload sets flag only once the lock is actually held, so the finally
                    // block releases only a lock that was taken.
                    Monitor.Enter(obj = reservedKeywordsLock, ref flag);
                    if (reservedKeywords == null) {
                        Dictionary<string, bool> keywords = new Dictionary<string, bool>();
                        keywords.Add("assignedid", true);
                        keywords.Add("count", true);
                        keywords.Add("offset", true);
                        keywords.Add("limit", true);
                        keywords.Add("like", true);
                        keywords.Add("select", true);
                        keywords.Add("replicate", true);
                        reservedKeywords = keywords;
                    }
                } finally {
                    if (flag) {
                        Monitor.Exit(obj);
                    }
                }
            }
            // The text is lowercased with the current culture before the lookup. For example,
            // "Limit" becomes "limit" and returns true, while "from" returns false. A null text
            // throws here.
            return reservedKeywords.ContainsKey(text.ToLower());
        }

        public static string GetSafeLicenseValue() {
            try {
                int num = 0;
                // Any exception is swallowed and becomes an empty string, so callers cannot tell a
                // failure from an empty value. The value num receives by ref is discarded.
                return L.v(14, typeof(DriverInfo), ref num);
            } catch (Exception) {
            }
            return "";
        }
    }
}
