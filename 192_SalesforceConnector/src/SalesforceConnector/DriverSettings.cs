/*
 * Holds product identity values and lists of property names grouped by how they are treated:
 * passwords, other secrets, OAuth state and no-op names. It also caches the reserved words and
 * query operators. Most getters return the shared static arrays themselves, while
 * GetAllSecretNames builds a new combined array. GetDefaultValue answers named metadata queries by
 * checking the requested name against each known key in turn and returns null for names it does
 * not know. Connector lookup is passed straight to ConnectorRegistry.
 */
using System;
using System.Collections.Generic;
using SalesforceConnector;
using System.Reflection;

namespace SalesforceConnector
{
    /// <summary>
    /// A utility class containing static helper methods.
    /// </summary>
    internal sealed class DriverSettings
    {
        /// <summary>
        /// Version as 4-digit string.
        /// </summary>
        public static string BuildNumber = "9175";

        /// <summary>
        /// The name of the data source.
        /// </summary>
        public static string ProductName = "Salesforce";

        public static string ProductCode = "RFDKA";

        /// <summary>
        /// The driver's full name.
        /// </summary>
        public static string ProductNamespace = "EvdeFen.ODBC.Salesforce";

        /// <summary>
        /// This value is also what GetDefaultValue returns for "Edition".
        /// </summary>
        public static string ProtocolName = "odbc";

        /// <summary>
        /// The product's invariant 4-digit version string.
        /// </summary>
        public static string FullVersion = "24.0.9175.0";

        /// <summary>
        /// The driver's friendly name.
        /// </summary>
        public static string DisplayName = "EvdeFen ODBC Driver for Salesforce 2024";

        public static string[] IgnoredPrefixes = new string[]
            {
                "_odbc"
            };

        /// <summary>
        /// Returned as is by GetSensitiveNames, and appended after secretNames in
        /// GetAllSecretNames.
        /// </summary>
        private static string[] passwordNames =
        {
            "FirewallPassword",
            "OAuthJWTCertPassword",
            "OdaPassword",
            "Password",
            "ProxyPassword",
            "PWD"
        };
        
        private static string[] secretNames =
        {
            "AccessToken",
            "OAuthAccessToken",
            "OAuthClientSecret",
            "OAuthEncryptKey",
            "OAuthJWTCert",
            "OAuthRefreshToken",
            "OAuthVerifier",
            "OEMKey",
            "PKCEVerifier",
            "PLI",
            "SecurityToken",
            "SSLCert",
            "SSLServerCert"
        };

        /// <summary>
        /// Returned as is by GetOAuthStateNames. It lists the token values together with their
        /// expiry, timestamp, server and refresh context.
        /// </summary>
        private static string[] oauthStateNames =
        {
            "OAuthAccessToken",
            "OAuthExpiresIn",
            "OAuthRefreshContext",
            "OAuthRefreshToken",
            "OAuthServerURL",
            "OAuthTokenTimestamp"
        };
        
        /// <summary>
        /// An empty array, so GetNoopNames returns zero names rather than null.
        /// </summary>
        private static string[] noopNames = {};

        /// <summary>
        /// Null until the first DataHubConnector call fills it.
        /// </summary>
        private static string[] operators;
        /// <summary>
        /// Guards only the lazy fill of reservedKeywords.
        /// </summary>
        private static object keywordLock = new object();

        /// <summary>
        /// Retrieves a comma-separated list of the reserved words of this driver.
        /// </summary>
        public static string GetReservedKeywordList()
        {
            lock(keywordLock)
            {
                // The words are the same keys DriverInfo.IsReservedKeyword checks, in the same
                // order. The list ends with a comma, so splitting it on commas yields an empty
                // last entry.
                if(reservedKeywords == null)
                    reservedKeywords = "oauth,limit,assignedid,joins,innerjoins,outerjoins,bulkinsert,bulkupdate,bulkdelete,bulkupsert,groupby,having,orderby,count,countdistinct,avg,max,min,sum,getdeleted,foreignkeys,like,select,insert,update,upsert,delete,replicate,subqueries,create,drop,alter,";
                return reservedKeywords;
            }
        }

        private static string reservedKeywords;

        /// <summary>
        /// Retrieves the operator list.
        /// </summary>
        /// <returns>An array of the supported operators.</returns>
        public static string[] DataHubConnector()
        {
            // The first call builds the array, and later calls return that same instance. A change
            // a caller makes to the array is therefore seen by every later caller.
            if(operators == null)
            {
                List<string> oper = new List<string>();
                oper.Add("=");
                oper.Add(">");
                oper.Add("<");
                oper.Add(">=");
                oper.Add("<=");
                oper.Add("<>");
                oper.Add("!=");
                oper.Add("LIKE");
                oper.Add("NOT LIKE");
                oper.Add("IS NULL");
                oper.Add("IS NOT NULL");
                oper.Add("IN");
                oper.Add("NOT IN");
                oper.Add("AND");
                oper.Add("OR");
                operators = oper.ToArray();
            }
            return operators;
        }
        public static bool IsEnabled = true;

        public static ConnectorHandle GetConnector(string pakID)
        {
            // Returns null when the id is unknown to ConnectorRegistry or when its key resolves to
            // no provider.
            return ConnectorRegistry.FindConnector(pakID);
        }
        /// <summary>
        /// Returns the private array itself, not a copy.
        /// </summary>
        public static string[] GetSecretNames() => secretNames;
        public static string[] GetSensitiveNames() => passwordNames;

        /// <summary>
        /// Retrieves all sensitive property names.
        /// </summary>
        public static string[] GetAllSecretNames()
        {
            // Secret names come first, then password names: 13 plus 6 gives 19 entries, with no
            // name repeated between the two lists. The result is a new array on each call.
            string[] allSenstive = new string[secretNames.Length + passwordNames.Length];
            Array.Copy(secretNames, 0, allSenstive, 0, secretNames.Length);
            Array.Copy(passwordNames, 0, allSenstive, secretNames.Length, passwordNames.Length);
            return allSenstive;
        }
        public static string[] GetOAuthStateNames() => oauthStateNames;
        public static string[] GetNoopNames() => noopNames;
        /// <summary>
        /// Hands the setting string to a new ConnectionOptions object that this method does not
        /// keep.
        /// </summary>
        public static void EnableFipsMode() => new ConnectionOptions().Apply("UseFIPSCompliantAPI=true");

        /// <summary>
        /// Retrieves one piece of meta-data associated with this driver.
        /// </summary>
        public static string GetDefaultValue(string type)
        {
            if(DataUtils.EqualsIgnoreCase("Product", type))
                return DisplayName;
            if(DataUtils.EqualsIgnoreCase("Edition", type))
                return ProtocolName;
            // This literal is returned rather than the FullVersion field, so assigning a new
            // FullVersion does not change this answer.
            if(DataUtils.EqualsIgnoreCase("Version", type))
                return "24.0.9175.0";
            if(DataUtils.EqualsIgnoreCase("Datasource", type))
                return ProductName;
            if(DataUtils.EqualsIgnoreCase("NodeId", type))
                return CoreUtil.GetNodeId();
            if(DataUtils.EqualsIgnoreCase("HelpURL", type))
                return "https://docs.vendor.example/help/RFK/odbc/default.htm";
            if(DataUtils.EqualsIgnoreCase("SKU", type))
                return "RFK";
            if(DataUtils.EqualsIgnoreCase("Lang", type))
                return "en";
            if(DataUtils.EqualsIgnoreCase("License", type))
                return "";
            // Path of the assembly that contains this code, read at the time of the call.
            if(DataUtils.EqualsIgnoreCase("Location", type))
                return Assembly.GetExecutingAssembly().Location;
            if(DataUtils.EqualsIgnoreCase("Environment", type))
                return Environment.Version.ToString();
            if(DataUtils.EqualsIgnoreCase("DataSyncVersion", type))
                return "Standard";
            if(DataUtils.EqualsIgnoreCase("DataSyncCategory", type))
                return "Source";
            if(DataUtils.EqualsIgnoreCase("AppCfg", type))
                return "OAUTH_WEB";
            // The returned path still contains the unexpanded %APPDATA% placeholder.
            if(DataUtils.EqualsIgnoreCase("DefaultLocation", type))
                return GetDefaultSchemaLocation();
            if(DataUtils.EqualsIgnoreCase("RealDB", type))
                return "false";
            if(DataUtils.EqualsIgnoreCase("MarketingCategory", type))
                return "crmerp";
            if(DataUtils.EqualsIgnoreCase("WhiteLabel", type))
                return "false";
            if(DataUtils.EqualsIgnoreCase("SNO", type))
            {
                // Any exception from the serial number lookup becomes null, the same result a
                // caller gets for an unknown type.
                try
                {
                    return LicenseManager.GetSerialNumber(null, null, null);
                }
                catch(Exception)
                {
                    return null;
                }
            }
            // Any name that matches none of the checks above ends here.
            return null;
        }

        /// <summary>
        /// Retrieves a bundle of attributes identifying and describing the driver.
        /// </summary>
        public static DriverContext GetDriverContext()
        {
            return LicenseManager.GetDriverContext();
        }

        private static string GetDefaultSchemaLocation()
        {
            return "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\Schema";
        }

    }
}
