/*
 * Supplies the driver's fixed identity data and lists of capabilities, and maps a protocol name to
 * a connection-settings provider. DriverSettings holds static strings and arrays that callers read
 * directly or through getters, and GetProperty answers named metadata queries from the same kind
 * of values. GetProvider hands a protocol name to ProviderRegistry. ProviderRegistry finds the
 * name's index in one array, reads the settings kind at the same index in a second array, builds
 * the matching settings object and wraps it in a DataProvider. No call order is required, and the
 * lazily built values are created on first use.
 */
namespace CosmosDb.Metadata {
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Drawing.Design;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;
    using System.Security.Permissions;
    using System.Security.Cryptography;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;
    using System.Web.Caching;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Transactions;
    using System.Management;
    
    /// <summary>
    /// Static holder of driver identity strings, property-name groups and feature lists; the public
    /// static fields are writable, so a value assigned at runtime is what later readers see.
    /// </summary>
    internal sealed class DriverSettings {
        public static string BuildNumber = "8322";
        public static string DatasourceName = "Azure Cosmos DB";
        public static string ProductCode = "EHDHA";
        public static string ProviderName = "EvdeFen.ODBC.CosmosDB";
        public static string Edition = "odbc";
        public static string Version = "22.0.8322.0";
        public static string ProductName = "EvdeFen ODBC Driver for Azure Cosmos DB 2022";
        /// <summary>
        /// Names of properties whose values are passwords; GetAllSecretProperties places these
        /// after the entries of secretProperties.
        /// </summary>
        private static string[] passwordProperties = {"FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD", "SSLClientCertPassword"};
        private static string[] secretProperties = {"AccountKey", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSLClientCert"};
        /// <summary>
        /// OAuthAccessToken also appears in tokenProperties and secretProperties, so one name can
        /// belong to more than one group.
        /// </summary>
        private static string[] oauthProperties = {"OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshToken", "OAuthTokenTimestamp"};
        private static string[] tokenProperties = {"OAuthAccessToken"};
        /// <summary>
        /// Stays null until the first call to GetComparisonOperators fills it.
        /// </summary>
        private static string[] comparisonOperators = null;
        /// <summary>
        /// Lock object that guards the lazy assignment of supportedFeatures.
        /// </summary>
        private static object syncRoot = new object();
        private static string supportedFeatures;
        public static bool IsEnabled = true;
        /// <summary>
        /// Builds the feature string once while holding syncRoot, so callers that arrive together
        /// on first use all receive the same string.
        /// </summary>
        static public string GetSupportedFeatures() {
            lock(syncRoot) {
                if (supportedFeatures == null) {
                    // Comma-separated feature names; the value ends with a comma, so a caller
                    // splitting on commas gets an empty last entry unless it drops empty entries.
                    supportedFeatures = "limit,select,insert,update,delete,count,min,max,sum,groupby,multipleschemas,bulkinsert,bulkupdate,bulkdelete,";
                }
                return supportedFeatures;
            }
        }
        
        /// <summary>
        /// Builds the array on the first call and returns that same array afterwards; it holds ten
        /// entries, with both &lt;&gt; and != for inequality and AND and OR listed next to the
        /// comparison operators.
        /// </summary>
        static public string[] GetComparisonOperators() {
            if (comparisonOperators == null) {
                List<string> operators = new List<string>();
                operators.Add("=");
                operators.Add(">");
                operators.Add("<");
                operators.Add(">=");
                operators.Add("<=");
                operators.Add("<>");
                operators.Add("!=");
                operators.Add("IN");
                operators.Add("AND");
                operators.Add("OR");
                comparisonOperators = operators.ToArray();
            }
            return comparisonOperators;
        }
        
        /// <summary>
        /// Returns null when proto matches none of ProviderRegistry.ProviderNames.
        /// </summary>
        static public DataProvider GetProvider(string proto) {
            return ProviderRegistry.FindProvider(proto);
        }
        
        static public string[] GetSecretProperties() {
            return secretProperties;
        }
        
        static public string[] GetPasswordProperties() {
            return passwordProperties;
        }
        
        /// <summary>
        /// Returns a new array on each call: the 9 secret names fill indexes 0 to 8 and the 6
        /// password names follow at indexes 9 to 14, giving 15 entries.
        /// </summary>
        static public string[] GetAllSecretProperties() {
            string[] secure = new string[secretProperties.Length + passwordProperties.Length];
            Array.Copy(secretProperties, 0, secure, 0, secretProperties.Length);
            Array.Copy(passwordProperties, 0, secure, secretProperties.Length, passwordProperties.Length);
            return secure;
        }
        
        static public string[] GetOAuthProperties() {
            return oauthProperties;
        }
        
        static public string[] GetTokenProperties() {
            return tokenProperties;
        }
        
        /// <summary>
        /// Passes the FIPS setting string to B on a new ConnectionStringBuilder, which is not kept
        /// after the call.
        /// </summary>
        static public void EnableFipsCompliance() {
            new ConnectionStringBuilder().B("UseFIPSCompliantAPI=true");
        }
        
        /// <summary>
        /// Tests prop against each known name in turn with ConnectionStringUtil.jA and returns the
        /// value of the first match, so the order of the checks decides the result; a name that
        /// matches none of them falls through to null.
        /// </summary>
        static public string GetProperty(string prop) {
            if (ConnectionStringUtil.jA("Product", prop)) {
                return ProductName;
            }
            if (ConnectionStringUtil.jA("Edition", prop)) {
                return Edition;
            }
            if (ConnectionStringUtil.jA("Version", prop)) {
                return "22.0.8322.0";
            }
            if (ConnectionStringUtil.jA("Datasource", prop)) {
                return DatasourceName;
            }
            if (ConnectionStringUtil.jA("NodeId", prop)) {
                return CosmosDb.Metadata.C.h();
            }
            if (ConnectionStringUtil.jA("HelpURL", prop)) {
                return "https://cdn.example/help/EHH/odbc/default.htm";
            }
            if (ConnectionStringUtil.jA("SKU", prop)) {
                return "EHH";
            }
            if (ConnectionStringUtil.jA("Lang", prop)) {
                return "en";
            }
            if (ConnectionStringUtil.jA("License", prop)) {
                return "";
            }
            // File path of the assembly that contains this code, read on every call.
            if (ConnectionStringUtil.jA("Location", prop)) {
                return System.Reflection.Assembly.GetExecutingAssembly().Location;
            }
            if (ConnectionStringUtil.jA("Environment", prop)) {
                return Environment.Version.ToString();
            }
            if (ConnectionStringUtil.jA("DataSyncVersion", prop)) {
                return "Standard";
            }
            if (ConnectionStringUtil.jA("DataSyncCategory", prop)) {
                return "Source";
            }
            if (ConnectionStringUtil.jA("AppCfg", prop)) {
                return "";
            }
            if (ConnectionStringUtil.jA("DefaultLocation", prop)) {
                return GetDefaultLocation();
            }
            if (ConnectionStringUtil.jA("RealDB", prop)) {
                return "false";
            }
            if (ConnectionStringUtil.jA("MarketingCategory", prop)) {
                return "database";
            }
            if (ConnectionStringUtil.jA("WhiteLabel", prop)) {
                return "false";
            }
            if (ConnectionStringUtil.jA("SNO", prop)) {
                // Any exception thrown by LicenseValidator.d is caught and discarded, so a failed
                // SNO query ends at the final return and yields null.
                try {return LicenseValidator.d(null, null, null);} catch (Exception) {}
            }
            return null;
        }
        
        static public LicenseDetails GetLicenseInfo() {
            return LicenseValidator.l();
        }
        
        /// <summary>
        /// The %APPDATA% token is returned unexpanded, so any expansion is left to the caller.
        /// </summary>
        static private string GetDefaultLocation() {
            return "%APPDATA%\\EvdeFen\\CosmosDB Data Provider\\Schema";
        }
    }
    
    /// <summary>
    /// Maps public protocol names to internal settings kinds and creates the settings provider for
    /// each kind.
    /// </summary>
    internal class ProviderRegistry {
        public static readonly string[] ProviderNames = {"ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
        /// <summary>
        /// Runs parallel to ProviderNames, so the kind at index i serves the name at index i; for
        /// example, "sync" at index 3 maps to "synch" and "cloudhub" at index 1 maps to "datahubh".
        /// Both arrays must keep the same length and order.
        /// </summary>
        private static readonly string[] settingsKinds = {"ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};

        /// <summary>
        /// Uses a linear search that ignores case under the current culture, and the first matching
        /// index wins.
        /// </summary>
        static public DataProvider FindProvider(string proto) {
            int i = -1;
            for(int j = 0; j < ProviderNames.Length; j++) {
                if (ProviderNames[j].Equals(proto, StringComparison.CurrentCultureIgnoreCase)) {
                    i = j;
                    break;
                }
            }
            if (i == -1) {
                return null;
            }
            ConnectionSettingsProvider f = CreateSettings(settingsKinds[i]);
            // Every kind in settingsKinds has a branch in CreateSettings, so this null appears
            // only if the two lists stop matching.
            if (f == null) {
                return null;
            }
            return new DataProvider(f);
        }
        
        /// <summary>
        /// Creates a new instance of the kind's own settings class on every call; any kind not
        /// listed here gives null.
        /// </summary>
        private static ConnectionSettingsProvider CreateSettings(string protocol) {
            if ("ado".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new SettingsMetadataProvider();
            }
            if ("datahubh".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new CosmosDbConnectionMetadata();
            }
            if ("odatah".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionSettingsCatalog();
            }
            if ("synch".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new CosmosDbConnectionProperties();
            }
            if ("connector".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionPropertyCatalog2();
            }
            if ("xls".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionPropertyCatalog3();
            }
            if ("rssis".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionPropertyTable();
            }
            if ("bt".Equals(protocol, StringComparison.CurrentCultureIgnoreCase)) {
                return new ConnectionPropertyCatalog();
            }
            return null;
        }
    }
}
