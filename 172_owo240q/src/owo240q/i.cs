/*
 * Supplies product identity values, lists of sensitive property names, the supported feature and
 * operator lists, and a mapping from host names to host configurations. The feature text and the
 * operator array are built lazily and cached in static fields. The property lists are returned as
 * the shared arrays themselves. GetProductProperty answers named queries from a fixed chain of
 * tests, and HostResolver turns a host name into an LR through two parallel arrays.
 */
using System.Collections.Generic;
using System;

namespace owo240q {
    // Embedded driver strings
    internal sealed class ProductInfo {
        public static string BuildNumber = "9175";
        public static string DataSource = "Snowflake";
        public static string ProductCode = "OWDKA";
        public static string AssemblyPrefix = "EvdeFen.ODBC.Snowflake";
        public static string Edition = "odbc";
        public static string Version = "24.0.9175.0";
        public static string ProductName = "EvdeFen ODBC Driver for Snowflake 2024";
        public static string[] Suffixes = new string[] { "_odbc" };

        private static string[] passwordProperties = new string[] {
            "FirewallPassword",
            "OdaPassword",
            "Password",
            "PrivateKeyPassword",
            "ProxyPassword",
            "PWD"
        };

        private static string[] secretProperties = new string[] {
            "ExternalStageAWSAccessKey",
            "ExternalStageAWSSecretKey",
            "ExternalStageAzureSASToken",
            "ExternalToken",
            "MFAPasscode",
            "OAuthAccessToken",
            "OAuthClientSecret",
            "OAuthEncryptKey",
            "OAuthRefreshToken",
            "OAuthVerifier",
            "OEMKey",
            "PKCEVerifier",
            "PLI",
            "PrivateKey",
            "ProofKey",
            "SSLCert",
            "SSLServerCert",
            "State"
        };

        /// <summary>
        /// OAuthAccessToken and OAuthRefreshToken also appear in secretProperties, so a single name
        /// can belong to more than one of these lists.
        /// </summary>
        private static string[] tokenProperties = new string[] {
            "OAuthAccessToken",
            "OAuthExpiresIn",
            "OAuthRefreshContext",
            "OAuthRefreshToken",
            "OAuthTokenTimestamp"
        };

        /// <summary>
        /// Empty, so GetReadOnlyProperties returns a zero-length array, never null.
        /// </summary>
        private static string[] readOnlyProperties = new string[] {};

        /// <summary>
        /// Null until GetOperators first runs, then holds the cached array for the rest of the
        /// process.
        /// </summary>
        private static string[] operators;

        /// <summary>
        /// Guards only the lazy assignment in GetFeatures; GetOperators does not take this lock.
        /// </summary>
        private static object syncRoot = new object();

        // Driver features
        private static string features;

        public static bool Supported = true;

        public static string GetFeatures() {
            lock (syncRoot) {
                // Returns the cached string if it is already set, otherwise stores the literal and
                // returns it. The literal names the same features as the dictionary in
                // DriverInfo.IsFeatureSupported and ends with a trailing comma.
                return features = features != null ? features : @"case,foreignkeys,joins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,groupbycollate,groupbynorelation,subqueries,union,unionall,select,insert,update,delete,merge,bulkinsert,bulkupdate,bulkdelete,create,drop,alter,multiplecats,multipleschemas,nestedtables,with,multistatements,";
            }
        }

        public static string[] GetOperators() {
            // There is no lock here. Two threads that both see null each build a list and one
            // assignment wins, and either way the array holds the same entries in the same order.
            if (operators == null) {
                List<string> l = new List<string>();
                l.Add("=");
                l.Add(">");
                l.Add("<");
                l.Add(">=");
                l.Add("<=");
                l.Add("<>");
                l.Add("!=");
                l.Add("AND");
                l.Add("OR");
                l.Add("LIKE");
                l.Add("NOT LIKE");
                l.Add("IN");
                l.Add("NOT IN");
                l.Add("IS NULL");
                l.Add("IS NOT NULL");
                l.Add("ANY");
                l.Add("ALL");
                l.Add("EXISTS");
                l.Add("NOT EXISTS");
                l.Add("+");
                l.Add("-");
                l.Add("*");
                l.Add("/");
                l.Add("%");
                l.Add("||");
                // Unary minus is listed as "-(negate)" so it stays distinct from the binary "-"
                // added above.
                l.Add("-(negate)");
                operators = l.ToArray();
            }
            // The cached array itself is returned, so a caller that writes into it changes what
            // every later caller receives.
            return operators;
        }

        public static LR GetHostManager(string host) {
            return HostResolver.Resolve(host);
        }

        /// <summary>
        /// This getter and the password, token and read-only getters below return the shared static
        /// array, not a copy. GetAllSensitiveProperties is the one that allocates.
        /// </summary>
        public static string[] GetSecretProperties() {
            return secretProperties;
        }

        public static string[] GetPasswordProperties() {
            return passwordProperties;
        }

        public static string[] GetAllSensitiveProperties() {
            // Builds a new array each call: the 18 secret names fill indexes 0 to 17 and the 6
            // password names follow at 18 to 23. No names are deduplicated or sorted.
            string[] q = new string[secretProperties.Length + passwordProperties.Length];
            Array.Copy(secretProperties, 0, q, 0, secretProperties.Length);
            Array.Copy(passwordProperties, 0, q, secretProperties.Length, passwordProperties.Length);
            return q;
        }

        public static string[] GetTokenProperties() {
            return tokenProperties;
        }

        public static string[] GetReadOnlyProperties() {
            return readOnlyProperties;
        }

        public static void EnableFipsCompliance() {
            new mf().m("UseFIPSCompliantAPI=true");
        }

        // Build license details
        public static string GetProductProperty(string q) {
            // The tests run from top to bottom and the first JQ.IM match returns. A query that
            // matches none of them falls through to null. Location and Environment are read at
            // call time, and the other answers are fixed strings, fields or the results of calls.
            if (JQ.IM("Product", q)) return ProductName;
            else if (JQ.IM("Edition", q)) return Edition;
            else if (JQ.IM("Version", q)) return "24.0.9175.0";
            else if (JQ.IM("Datasource", q)) return DataSource;
            else if (JQ.IM("NodeId", q)) return u.R();
            else if (JQ.IM("HelpURL", q)) return "https://help.example/OWK/odbc/default.htm";
            else if (JQ.IM("SKU", q)) return "OWK";
            else if (JQ.IM("Lang", q)) return "en";
            else if (JQ.IM("License", q)) return "";
            else if (JQ.IM("Location", q)) return System.Reflection.Assembly.GetExecutingAssembly().Location;
            else if (JQ.IM("Environment", q)) return System.Environment.Version.ToString();
            else if (JQ.IM("DataSyncVersion", q)) return "Standard";
            else if (JQ.IM("DataSyncCategory", q)) return "Source,Cloud Destination";
            else if (JQ.IM("AppCfg", q)) return "CHECK_COLUMN_SUPPORTED";
            else if (JQ.IM("DefaultLocation", q)) return GetDefaultLocation();
            else if (JQ.IM("RealDB", q)) return "true";
            else if (JQ.IM("MarketingCategory", q)) return "database,datawarehouse";
            else if (JQ.IM("WhiteLabel", q)) return "false";
            else if (JQ.IM("SNO", q)) {
                // Any exception from J.u is caught and turned into null, the same result an
                // unknown query gets.
                try {
                    return J.u(null, null, null);
                } catch (Exception) {
                    return null;
                }
            } else return null;
        }

        public static epz GetCache() {
            return J.v();
        }

        // Driver default schema location
        private static string GetDefaultLocation() {
            // The %APPDATA% token is returned unexpanded; nothing in this method substitutes the
            // environment variable.
            return @"%APPDATA%\CData\Snowflake Data Provider\Schema";
        }
    }

    internal class HostResolver {
        /// <summary>
        /// Hosts and HostConfigs are parallel arrays: the host at index i uses the config name at
        /// index i. Both arrays must keep the same length and order.
        /// </summary>
        public static readonly string[] Hosts = new string[] {
            "ado",
            "cloudhub",
            "apiserver",
            "sync",
            "arcesb",
            "xls",
            "rssis",
            "bt"
        };

        private static readonly string[] HostConfigs = new string[] {
            "ado",
            "datahubh",
            "odatah",
            "synch",
            "connector",
            "xls",
            "rssis",
            "bt"
        };

        public static LR Resolve(string host) {
            // Check for supported host
            int index = -1;
            // Matching ignores case under the current culture. For example, "CloudHub" matches
            // index 1, which maps to "datahubh". A null host matches nothing, because
            // string.Equals with a null argument returns false, so it ends in null.
            for (int R = 0; R < Hosts.Length; R++) {
                if (Hosts[R].Equals(host, StringComparison.CurrentCultureIgnoreCase)) {
                    index = R;
                    break;
                }
            }

            // A host not in the list yields null rather than an exception.
            if (index == -1) {
                return null;
            }

            D config = GetConfig(HostConfigs[index]);
            // A null here means the config name had no branch in GetConfig.
            if (config == null) {
                return null;
            }

            return new LR(config);
        }

        /// <summary>
        /// Each branch returns a static field of a class. Adding a host needs an entry at the same
        /// index in both arrays above plus a branch here; otherwise Resolve returns null for that
        /// host.
        /// </summary>
        private static D GetConfig(string q) {
            if ("ado".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return c.q;
            } else if ("datahubh".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return L.q;
            } else if ("odatah".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return eB.q;
            } else if ("synch".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return ee.q;
            } else if ("connector".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return em.w;
            } else if ("xls".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return eR.q;
            } else if ("rssis".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return eN.w;
            } else if ("bt".Equals(q, StringComparison.CurrentCultureIgnoreCase)) {
                return eG.w;
            } else {
                return null;
            }
        }
    }
}
