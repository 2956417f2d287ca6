/*
 * Holds fixed descriptive values and lists of property names, and answers lookups by key. Two
 * lists are built on first use and cached in static fields: the feature string under a lock and
 * the operator array without one. Connector lookup is passed straight to ProviderRegistry.
 * GetDefaultValue resolves a setting name to a literal, a field value or a value computed at call
 * time.
 */
using System;
using System.Collections.Generic;
using SalesforceConnector;

namespace SalesforceConnector
{
    internal sealed class ProviderSettings
    {
        /// <summary>
        /// Guards the one-time assignment of supportedFeatures, so concurrent first callers all
        /// receive the same string instance.
        /// </summary>
        private static object syncRoot = new object();
        private static string supportedFeatures = null;

        /// <summary>
        /// After the first call this returns the cached string unchanged; the entries are separated
        /// by commas.
        /// </summary>
        public static string GetSupportedFeatures() {
            lock (syncRoot) {
                if (supportedFeatures == null) {
                    supportedFeatures = "oauth,limit,assignedid,joins,innerjoins,outerjoins,bulkinsert,bulkupdate,bulkdelete,bulkupsert,groupby,having,orderby,count,countdistinct,avg,max,min,sum,getdeleted,foreignkeys,like,select,insert,update,upsert,delete,replicate,subqueries,create,drop,alter,";
                }
                return supportedFeatures;
            }
        }

        /// <summary>
        /// These fields are public static and not readonly, so any assignment changes what
        /// GetDefaultValue later returns for Product, Edition and Datasource.
        /// </summary>
        public static string BuildNumber = "8389";
        public static string DataSourceName = "Salesforce";
        public static string ProductCode = "RFRHA";
        public static string ProviderAssemblyName = "System.Data.CData.Salesforce";
        public static string EditionName = "Fire Provider .NET 4.0";
        public static string VersionString = "22.0.8389.0";
        public static string ProductName = "CData ODBC Driver for Salesforce 2022";
        public static bool IsInitialized = true;

        private static string[] passwordProperties = {
            "FirewallPassword", "OAuthJWTCertPassword", "OdaPassword", "Password", "ProxyPassword", "PWD"
        };

        private static string[] sensitiveProperties = {
            "AccessToken", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", 
            "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SecurityToken"
        };

        /// <summary>
        /// OAuthAccessToken also appears in sensitiveProperties and oauthTokenProperties, so one
        /// name can belong to several lists.
        /// </summary>
        private static string[] oauthProperties = {
            "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshToken", "OAuthServerURL", "OAuthTokenTimestamp"
        };

        private static string[] oauthTokenProperties = {
            "OAuthAccessToken"
        };

        private static string[] sqlOperators = null;

        /// <summary>
        /// This method takes no lock, so concurrent first calls may each build an array. The
        /// contents are identical and whichever assignment runs last is kept. The order of the Add
        /// calls is the order of the returned array.
        /// </summary>
        public static string[] GetSqlOperators() {
            if (sqlOperators == null) {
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
                list.Add("IS NULL");
                list.Add("IS NOT NULL");
                list.Add("IN");
                list.Add("NOT IN");
                list.Add("AND");
                list.Add("OR");
                sqlOperators = list.ToArray();
            }
            return sqlOperators;
        }

        /// <summary>
        /// Returns null in the same cases as FindProvider: an unknown name or an unbuilt key.
        /// </summary>
        public static ProviderLink GetConnector(string c) {
            return ProviderRegistry.FindProvider(c);
        }

        /// <summary>
        /// This getter and the single-list getters below return the shared static array itself, so
        /// a change a caller makes to an element is seen by every later caller.
        /// </summary>
        public static string[] GetSensitiveProperties() {
            return sensitiveProperties;
        }
        public static string[] GetPasswordProperties() {
            return passwordProperties;
        }
        /// <summary>
        /// Builds a new array on each call: the 10 sensitive names fill indexes 0 to 9, then the 6
        /// password names fill 10 to 15, 16 in all.
        /// </summary>
        public static string[] GetAllSensitiveProperties() {
            string[] array = new string[sensitiveProperties.Length + passwordProperties.Length];
            System.Array.Copy((Array)sensitiveProperties, 0, (Array)array, 0, sensitiveProperties.Length);
            System.Array.Copy((Array)passwordProperties, 0, (Array)array, sensitiveProperties.Length, passwordProperties.Length);
            return array;
        }
        public static string[] GetOAuthProperties() {
            return oauthProperties;
        }
        public static string[] GetOAuthTokenProperties() {
            return oauthTokenProperties;
        }

        /// <summary>
        /// The ConnectionConfig created here is neither kept nor returned, so any lasting effect
        /// has to come from the S call itself.
        /// </summary>
        public static void EnableFipsCompliance() {
            ConnectionConfig connectionConfig = new ConnectionConfig();
            connectionConfig.S("UseFIPSCompliantAPI=true");
        }

        /// <summary>
        /// Checks c against each name in turn and returns the value of the first match. Names that
        /// match nothing, and "SNO", give null. Product, Edition and Datasource read the public
        /// fields at call time. Version returns its own literal, so changing VersionString does not
        /// change it.
        /// </summary>
        public static string GetDefaultValue(string c) {
            if (SafeStringUtil.yA("Product", c)) { return ProductName; }
            if (SafeStringUtil.yA("Edition", c)) { return EditionName; }
            if (SafeStringUtil.yA("Version", c)) { return "22.0.8389.0"; }
            if (SafeStringUtil.yA("Datasource", c)) { return DataSourceName; }
            if (SafeStringUtil.yA("NodeId", c)) { return LicenseCore.K(); }
            if (SafeStringUtil.yA("HelpURL", c)) { return "https://cdn.vendor.example/help/RFH/fire/default.htm"; }
            if (SafeStringUtil.yA("SKU", c)) { return "RFH"; }
            if (SafeStringUtil.yA("Lang", c)) { return "en"; }
            if (SafeStringUtil.yA("License", c)) { return ""; }
            // Location and Environment are computed on every call, from the running assembly's
            // path and the runtime version.
            if (SafeStringUtil.yA("Location", c)) { return System.Reflection.Assembly.GetExecutingAssembly().Location; }
            if (SafeStringUtil.yA("Environment", c)) { return Environment.Version.ToString(); }
            if (SafeStringUtil.yA("DataSyncVersion", c)) { return "Standard"; }
            if (SafeStringUtil.yA("DataSyncCategory", c)) { return "Source"; }
            if (SafeStringUtil.yA("AppCfg", c)) { return "OAUTH_WEB"; }
            // The returned path keeps the %APPDATA% token as plain text; GetDefaultSchemaLocation
            // does not expand it.
            if (SafeStringUtil.yA("DefaultLocation", c)) { return GetDefaultSchemaLocation(); }
            if (SafeStringUtil.yA("RealDB", c)) { return "false"; }
            if (SafeStringUtil.yA("MarketingCategory", c)) { return "crmerp"; }
            if (SafeStringUtil.yA("WhiteLabel", c)) { return "false"; }
            if (SafeStringUtil.yA("SNO", c)) { return null; }
            return null;
        }
        
        /// <summary>
        /// Always returns null, so callers must handle a missing handle.
        /// </summary>
        public static ConnectionOptions GetProviderHandle() {
            return null;
        }

        private static string GetDefaultSchemaLocation() {
            return "%APPDATA%\\CData\\Salesforce Data Provider\\Schema";
        }
    }
}
