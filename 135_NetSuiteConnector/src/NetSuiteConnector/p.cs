/*
 * Supplies product metadata for the driver: identity strings, lists of sensitive and OAuth-related
 * property names, SQL operators, a reserved-word string and a key-to-value lookup of descriptive
 * information. DriverMetadata's static constructor fills its fields before first use. Most getters
 * return those shared arrays as they are, GetAllSecretProperties joins two of them into a new
 * array, and GetSqlOperators builds its array on the first call. GetProvider hands a name to
 * ProviderResolver, which maps it through two parallel arrays to a key, then to a catalog instance
 * wrapped in a ConfigSection, or else returns null.
 */
using NetSuiteConnector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Transactions;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NetSuiteConnector
{
	internal sealed class DriverMetadata
	{
        public static string BuildNumber;
        public static string ProductFamily;
        public static string ProductCode;
        public static string ProductId;
        public static string EditionName;
        public static string FullBuildVersion;
        public static string ProductTitle;
        public static string[] SchemaPrefixes;
        /// <summary>
        /// Seven password-like names, including both the Password and PWD spellings.
        /// </summary>
        private static string[] maskedProperties;
        /// <summary>
        /// Thirteen token, key and certificate names; GetAllSecretProperties places these before
        /// the masked names.
        /// </summary>
        private static string[] secretProperties;
        private static string[] oauthProperties;
        /// <summary>
        /// Set to an empty array, not null, so callers can enumerate it without a null check.
        /// </summary>
        private static string[] excludedNames;
        /// <summary>
        /// Stays null until GetSqlOperators first runs.
        /// </summary>
        private static string[] sqlOperators;
        /// <summary>
        /// Created in the static constructor, which runs before GetKeywordList can be entered, so
        /// the lock statement never receives null.
        /// </summary>
        private static object syncRoot;
        /// <summary>
        /// Filled on the first GetKeywordList call and reused afterwards.
        /// </summary>
        private static string keywordList;
        public static bool IsActive;

        /// <summary>
        /// Returns the reserved words as one string in which every word, the last included, is
        /// followed by a comma, so splitting on ',' gives sixteen words plus a trailing empty entry
        /// unless empty entries are removed.
        /// </summary>
        public static string GetKeywordList()
        {
            object obj = DriverMetadata.syncRoot;
            string result;
            lock (obj)
            {
                if (DriverMetadata.keywordList == null)

                    DriverMetadata.keywordList = "oauth,assignedid,getdeleted,leftjoins,bulkinsert,bulkupdate,bulkdelete,bulkupsert,count,like,select,insert,update,upsert,delete,replicate,";
                result = DriverMetadata.keywordList;
            }
            return result;
        }
        /// <summary>
        /// Builds thirteen operators on the first call and caches the array; multi-word operators
        /// such as "NOT IN" and "IS NOT NULL" are each a single entry.
        /// </summary>
        public static string[] GetSqlOperators()
        {
            if (DriverMetadata.sqlOperators == null)
            {
                List<string> list = new List<string>();
                list.Add("=");
                list.Add("!=");
                list.Add("<");
                list.Add(">");
                list.Add(">=");
                list.Add("<=");
                list.Add("LIKE");
                list.Add("IN");
                list.Add("NOT IN");
                list.Add("AND");
                list.Add("OR");
                list.Add("IS NULL");
                list.Add("IS NOT NULL");
                DriverMetadata.sqlOperators = list.ToArray();
            }
            // Returns the cached array itself, so an element changed by one caller is seen by
            // every later caller.
            return DriverMetadata.sqlOperators;
        }
        /// <summary>
        /// Returns null both for a name ProviderResolver does not know and for a known name whose
        /// catalog instance is null.
        /// </summary>
        public static ConfigSection GetProvider(string name)
        {
            ConfigSection result = ProviderResolver.Find(name);
            return result;
        }
        /// <summary>
        /// Returns the shared static array, not a copy; GetMaskedProperties, GetOAuthProperties and
        /// GetExcludedNames below do the same with their arrays.
        /// </summary>
        public static string[] GetSecretPropertyNames()
        {
            string[] result = DriverMetadata.secretProperties;
            return result;
        }
        public static string[] GetMaskedProperties()
        {
            string[] result = DriverMetadata.maskedProperties;
            return result;
        }
        /// <summary>
        /// Builds a new array with the secret names first and the masked names after them: with 13
        /// secret and 7 masked names the result has 20 entries, secret names at 0-12 and masked
        /// names at 13-19.
        /// </summary>
        public static string[] GetAllSecretProperties()
        {
            string[] array = new string[DriverMetadata.secretProperties.Length + DriverMetadata.maskedProperties.Length];
            Array.Copy(DriverMetadata.secretProperties, 0, array, 0, DriverMetadata.secretProperties.Length);
            // The destination offset equals the secret array's length, so the masked block starts
            // right after the last secret name.
            Array.Copy(DriverMetadata.maskedProperties, 0, array, DriverMetadata.secretProperties.Length, DriverMetadata.maskedProperties.Length);
            string[] result = array;
            return result;
        }
        public static string[] GetOAuthProperties()
        {
            string[] result = DriverMetadata.oauthProperties;
            return result;
        }
        public static string[] GetExcludedNames()
        {
            string[] result = DriverMetadata.excludedNames;
            return result;
        }
        public static void EnableFips()
        {
            new SecuritySettings().y("UseFIPSCompliantAPI=true");
        }
        /// <summary>
        /// Maps a fixed set of info keys to values by testing each key in turn and taking the first
        /// branch whose test passes; a key that matches no branch yields null. Some values are
        /// constants, and others come from the static fields, the executing assembly's file path or
        /// the runtime version.
        /// </summary>
        public static string GetInfoValue(string key)
        {
            string result;
            if (StringUtil.yW("Product", key)) { result = DriverMetadata.ProductTitle; }
            else if (StringUtil.yW("Edition", key)) { result = DriverMetadata.EditionName; }
            else if (StringUtil.yW("Version", key)) { result = "24.0.9175.0"; }
            else if (StringUtil.yW("Datasource", key)) { result = DriverMetadata.ProductFamily; }
            else if (StringUtil.yW("NodeId", key)) { result = NodeIdProvider.O(); }
            else if (StringUtil.yW("HelpURL", key)) { result = "https://docs.example/help/DNK/odbc/default.htm"; }
            else if (StringUtil.yW("SKU", key)) { result = "DNK"; }
            else if (StringUtil.yW("Lang", key)) { result = "en"; }
            else if (StringUtil.yW("License", key)) { result = ""; }
            else if (StringUtil.yW("Location", key)) { result = Assembly.GetExecutingAssembly().Location; }
            else if (StringUtil.yW("Environment", key)) { result = Environment.Version.ToString(); }
            else if (StringUtil.yW("DataSyncVersion", key)) { result = "Standard"; }
            else if (StringUtil.yW("DataSyncCategory", key)) { result = "Source"; }
            else if (StringUtil.yW("AppCfg", key)) { result = "OAUTH_WEB"; }
            else if (StringUtil.yW("DefaultLocation", key)) { result = DriverMetadata.GetDefaultLocation(); }
            else if (StringUtil.yW("RealDB", key)) { result = "false"; }
            else if (StringUtil.yW("MarketingCategory", key))
            {
                result = "crmerp";
            }
            else if (StringUtil.yW("WhiteLabel", key))
            {
                result = "false";
            }
            else if (StringUtil.yW("SNO", key))
            {
                // Any exception from the call below becomes null, the same value an unknown key
                // returns, so a failure here looks like an unrecognised key.
                try
                {
                    result = LicenseChecker.w(null, null, null);
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            else { result = null; }
            return result;
        }
        public static ProductSettings GetProductSettings()
        {
            ProductSettings result = LicenseChecker.J();
            return result;
        }

        /// <summary>
        /// The path keeps %APPDATA% unexpanded; a real folder path requires
        /// Environment.ExpandEnvironmentVariables or similar.
        /// </summary>
        private static string GetDefaultLocation()
        {
            string result = "%APPDATA%\\EvdeFen\\NetSuite Data Provider\\Schema";
            return result;
        }
        /// <summary>
        /// Runs once, before the first access to any DriverMetadata member, so every getter sees
        /// filled arrays and GetKeywordList always finds syncRoot set.
        /// </summary>
        static DriverMetadata()
        {
            DriverMetadata.BuildNumber = "9175";
            DriverMetadata.ProductFamily = "NetSuite";
            DriverMetadata.ProductCode = "DNDKA";
            DriverMetadata.ProductId = "EvdeFen.ODBC.NetSuite";
            DriverMetadata.EditionName = "odbc";
            DriverMetadata.FullBuildVersion = "24.0.9175.0";
            DriverMetadata.ProductTitle = "EvdeFen ODBC Driver for NetSuite 2024";
            DriverMetadata.SchemaPrefixes = new string[]
            {
                "_odbc"
            };
            DriverMetadata.maskedProperties = new string[]
            {
                "FirewallPassword",
                "OAuthJWTCertPassword",
                "OAuthJWTEncryptionKey",
                "OdaPassword",
                "Password",
                "ProxyPassword",
                "PWD"
            };
            DriverMetadata.secretProperties = new string[]
            {
                "AuthKey",
                "AuthToken",
                "OAuthAccessToken",
                "OAuthAccessTokenSecret",
                "OAuthClientSecret",
                "OAuthEncryptKey",
                "OAuthJWTCert",
                "OAuthRefreshToken",
                "OAuthVerifier",
                "OEMKey",
                "PLI",
                "SSLCert",
                "SSLServerCert"
            };
            DriverMetadata.oauthProperties = new string[]
            {
                "OAuthAccessToken",
                "OAuthAccessTokenSecret",
                "OAuthExpiresIn",
                "OAuthRefreshContext",
                "OAuthRefreshToken",
                "OAuthTokenTimestamp"
            };
            DriverMetadata.excludedNames = new string[0];
            DriverMetadata.syncRoot = new object();
            DriverMetadata.IsActive = true;
        }
	}
    /// <summary>
    /// Resolves a provider name through two parallel arrays: the name's index in ProviderNames
    /// selects the key at the same index in providerKeys, so both arrays must keep the same length
    /// and order.
    /// </summary>
    class ProviderResolver
    {
		public static readonly string[] ProviderNames = new string[]
		{
			"ado",
			"cloudhub",
			"apiserver",
			"sync",
			"arcesb",
			"xls",
			"rssis",
			"bt"
		};
		/// <summary>
		/// Index-aligned with ProviderNames; several keys differ from the public name, such as
		/// "cloudhub" leading to "datahubh" and "sync" to "synch".
		/// </summary>
		private static readonly string[] providerKeys = new string[]
		{
			"ado",
			"datahubh",
			"odatah",
			"synch",
			"connector",
			"xls",
			"rssis",
			"bt"
		};
		/// <summary>
		/// Linear, case-insensitive search under the current culture, where the first match wins:
		/// "CloudHub" matches index 1, which selects "datahubh", which GetCatalog maps to
		/// ConnectionPropertyCatalog4.Instance, returned wrapped in a new ConfigSection. A null or
		/// unknown name matches nothing and gives null.
		/// </summary>
		public static ConfigSection Find(string a)
		{
			int num = -1;
            for (int i = 0; i < ProviderResolver.ProviderNames.Length; i++)
            {
				if (ProviderResolver.ProviderNames[i].Equals(a, StringComparison.CurrentCultureIgnoreCase))
				{
					num = i;
                    break;
                }
            }
			ConfigSection result;
			if (num == -1) { result = null; }
			else
			{
				// The index is always in range here, since providerKeys has as many entries as
				// ProviderNames.
				PropertyCatalogBase s = ProviderResolver.GetCatalog(ProviderResolver.providerKeys[num]);
				// A null catalog instance becomes a null result rather than a ConfigSection around
				// null.
				if (s == null) { result = null; }
				else { result = new ConfigSection(s); }
			}
			return result;
		}
		/// <summary>
		/// Compares the key case-insensitively under the current culture against each known key and
		/// returns that catalog's shared instance, or null for any other key; every entry of
		/// providerKeys has a branch here, so each name Find matches reaches a catalog.
		/// </summary>
		private static PropertyCatalogBase GetCatalog(string a)
		{
			PropertyCatalogBase result;
			if ("ado".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = ConnectionPropertyCatalog.Instance; }
            else if ("datahubh".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = ConnectionPropertyCatalog4.Instance; }
            else if ("odatah".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = ConnectionPropertyCatalog3.Instance; }
            else if ("synch".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = SettingsCatalog.Instance; }
            else if ("connector".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = PropertyMetadataCatalog.Instance; }
            else if ("xls".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = ConnectionProperties.Default; }
            else if ("rssis".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = PropertyMetadataTable.Default; }
            else if ("bt".Equals(a, StringComparison.CurrentCultureIgnoreCase)) { result = ConnectionPropertyCatalog2.Instance; }
            else { result = null; }
            return result;
		}
	}
}
