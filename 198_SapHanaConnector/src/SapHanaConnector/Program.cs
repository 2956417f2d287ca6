/*
 * Holds the driver's fixed identity strings and its lists of setting names, and answers property
 * lookups by name. The static constructor fills every field once before first use and sets
 * Initialized. After that, callers read the name lists through getters and fetch the keyword and
 * operator lists, which are built on first request and then reused. Single properties are read
 * through GetProperty's ordered chain of name checks, and provider lookups are passed on to
 * ProviderResolver.
 */
using System;
using System.Collections.Generic;

namespace SapHanaConnector
{
    internal sealed class DriverSettings
    {
        public static string BuildNumber;
        public static string ProductName;
        public static string ProductCode;
        public static string DriverClassName;
        public static string EditionName;
        public static string FullVersion;
        public static string ProductTitle;
        public static string[] ConnectionPrefixes;
        /// <summary>
        /// Setting names whose values are secrets; GetAllSensitiveSettingNames combines them with
        /// the encrypted names.
        /// </summary>
        private static string[] sensitiveSettingNames;
        private static string[] encryptedSettingNames;
        private static string[] oauthSettingNames;
        private static string[] emptySettingNames;
        private static string[] operators;
        /// <summary>
        /// Lock object used only by GetKeywords; GetOperators builds its array without it.
        /// </summary>
        private static object syncRoot;
        private static string keywords;
        public static bool Initialized;

        static DriverSettings()
        {
            BuildNumber = "9175";
            ProductName = "SAP HANA";
            ProductCode = "SNDKA";
            DriverClassName = "EvdeFen.ODBC.SAPHANA";
            EditionName = "odbc";
            FullVersion = "24.0.9175.0";
            ProductTitle = "EvdeFen ODBC Driver for SAP HANA 2024";
            ConnectionPrefixes = new string[] { "_odbc" };
            sensitiveSettingNames = new string[] {
                "FirewallPassword",
                "OdaPassword",
                "Password",
                "PWD",
                "SSHClientCertPassword",
                "SSHPassword",
                "SSLClientCertPassword" };
            // OAuthAccessToken appears both here and in the OAuth list, so a name can belong to
            // more than one group.
            encryptedSettingNames = new string[] {
                "OAuthAccessToken",
                "OAuthClientSecret",
                "OAuthEncryptKey",
                "OAuthVerifier",
                "OEMKey",
                "PLI",
                "SSHClientCert",
                "SSLCert",
                "SSLClientCert",
                "SSLServerCert" };
            oauthSettingNames = new string[] {
                "OAuthAccessToken",
                "OAuthExpiresIn",
                "OAuthRefreshContext",
                "OAuthTokenTimestamp" };
            // An empty array rather than null, so callers of GetEmptySettingNames can iterate
            // without a null check.
            emptySettingNames = new string[] { };
            syncRoot = new object();
            Initialized = true;
        }

        /// <summary>
        /// Returns one comma-separated string of feature keywords, built on the first call under
        /// syncRoot so that every caller receives the same instance. The string ends with a
        /// trailing comma, so splitting it on commas yields an empty final element.
        /// </summary>
        public static string GetKeywords()
        {
            lock (syncRoot)
            {
                if (keywords == null)
                {
                    keywords = "assignedid,joins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,groupbycollate,groupbynorelation,subqueries,union,unionall,select,insert,update,delete,merge,bulkinsert,bulkupdate,bulkdelete,create,alter,drop,";
                }
                return keywords;
            }
        }

        /// <summary>
        /// Builds the 17 operators into an array on the first call and caches it, so every later
        /// call returns that same array. Multi-word operators such as NOT LIKE and IS NOT NULL stay
        /// single entries.
        /// </summary>
        public static string[] GetOperators()
        {
            if (operators == null)
            {
                List<string> list = new List<string>();
                list.Add("=");
                list.Add(">");
                list.Add("<");
                list.Add(">=");
                list.Add("<=");
                list.Add("<>");
                list.Add("!=");
                list.Add("LIKE");
                list.Add("NOT LIKE");
                list.Add("IN");
                list.Add("NOT IN");
                list.Add("IS NULL");
                list.Add("IS NOT NULL");
                list.Add("ANY");
                list.Add("ALL");
                list.Add("EXISTS");
                list.Add("NOT EXISTS");
                operators = list.ToArray();
            }
            return operators;
        }

        /// <summary>
        /// Returns null when the name is unknown or has no provider, passing through whatever
        /// ProviderResolver.Resolve gives.
        /// </summary>
        public static ProviderConnection ResolveProvider(string name)
        {
            ProviderConnection connection = ProviderResolver.Resolve(name);
            return connection;
        }

        public static string[] GetEncryptedSettingNames()
        {
            string[] names = encryptedSettingNames;
            return names;
        }

        public static string[] GetSensitiveSettingNames()
        {
            string[] names = sensitiveSettingNames;
            return names;
        }

        /// <summary>
        /// Builds a new array holding the encrypted names followed by the sensitive names: 10 + 7
        /// gives 17 entries, with the sensitive names starting at index 10. Unlike the single-group
        /// getters, this returns a fresh array on each call.
        /// </summary>
        public static string[] GetAllSensitiveSettingNames()
        {
            string[] names = new string[encryptedSettingNames.Length + sensitiveSettingNames.Length];
            System.Array.Copy(encryptedSettingNames, 0, names, 0, encryptedSettingNames.Length);
            System.Array.Copy(sensitiveSettingNames, 0, names, encryptedSettingNames.Length, sensitiveSettingNames.Length);
            return names;
        }

        public static string[] GetOAuthSettingNames()
        {
            string[] names = oauthSettingNames;
            return names;
        }

        public static string[] GetEmptySettingNames()
        {
            string[] names = emptySettingNames;
            return names;
        }

        /// <summary>
        /// Passes a fixed setting string to a new SecurityConfigurator instance, which is not kept
        /// afterwards.
        /// </summary>
        public static void EnableFipsMode()
        {
            new SecurityConfigurator().J("UseFIPSCompliantAPI=true");
        }

        /// <summary>
        /// Tests the requested name against each known property in turn and returns the value of
        /// the first branch whose check succeeds, so the order of the checks decides which branch
        /// wins if more than one could match. Unknown names give null. Version returns a literal
        /// equal to FullVersion's initial value rather than reading the field.
        /// </summary>
        public static string GetProperty(string name)
        {
            if (SettingMatcher.Af("Product", name))
            {
                return ProductTitle;
            }
            else if (SettingMatcher.Af("Edition", name))
            {
                return EditionName;
            }
            else if (SettingMatcher.Af("Version", name))
            {
                return "24.0.9175.0";
            }
            else if (SettingMatcher.Af("Datasource", name))
            {
                return ProductName;
            }
            else if (SettingMatcher.Af("NodeId", name))
            {
                return NodeIdentity.y();
            }
            else if (SettingMatcher.Af("HelpURL", name))
            {
                return "https://help.example/SNK/odbc/default.htm";
            }
            else if (SettingMatcher.Af("SKU", name))
            {
                return "SNK";
            }
            else if (SettingMatcher.Af("Lang", name))
            {
                return "en";
            }
            else if (SettingMatcher.Af("License", name))
            {
                // License yields an empty string rather than the null returned for unknown names.
                return "";
            }
            else if (SettingMatcher.Af("Location", name))
            {
                // The path of the assembly containing this code, read at call time.
                return System.Reflection.Assembly.GetExecutingAssembly().Location;
            }
            else if (SettingMatcher.Af("Environment", name))
            {
                return System.Environment.Version.ToString();
            }
            else if (SettingMatcher.Af("DataSyncVersion", name))
            {
                return "Standard";
            }
            else if (SettingMatcher.Af("DataSyncCategory", name))
            {
                return "Source,Destination";
            }
            else if (SettingMatcher.Af("AppCfg", name))
            {
                return "CHECK_COLUMN_SUPPORTED";
            }
            else if (SettingMatcher.Af("DefaultLocation", name))
            {
                return GetDefaultLocation();
            }
            else if (SettingMatcher.Af("RealDB", name))
            {
                return "true";
            }
            else if (SettingMatcher.Af("MarketingCategory", name))
            {
                return "database,relational";
            }
            else if (SettingMatcher.Af("WhiteLabel", name))
            {
                return "false";
            }
            else if (SettingMatcher.Af("SNO", name))
            {
                // Any exception from this lookup is caught and reported as null, the same result
                // as an unknown name.
                try
                {
                    return ClientInfoProvider.r((bool[])null, (bool[])null, (int[])null);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            return null;
        }

        public static SchemaInfo2 GetSchemaInfo()
        {
            SchemaInfo2 info = ClientInfoProvider.r();
            return info;
        }

        private static string GetDefaultLocation()
        {
            // Returned unexpanded: the %APPDATA% token is left for the caller to resolve.
            return "%APPDATA%\\EvdeFen\\SAPHANA Data Provider\\Schema";
        }
    }
}
