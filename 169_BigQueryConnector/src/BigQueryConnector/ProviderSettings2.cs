/*
 * Supplies product metadata, a comma-joined keyword list, an operator set and groups of sensitive
 * connection-property names, and maps host aliases to property catalogs. ProviderSettings2 builds
 * keywordList (under a lock) and operators on first use, then reuses them. GetProductInfo checks a
 * requested key against a fixed sequence of names. LookupProvider hands the work to
 * ProviderRegistry.FindProvider, which finds the alias's position in ProviderAliases, takes the
 * key at that same position in providerKeys, and wraps the matching catalog in a ProviderHandle.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace BigQueryConnector {
  internal sealed class ProviderSettings2 {

		/// <summary>
		/// These are plain public static fields, not readonly, so any code can reassign them at run
		/// time.
		/// </summary>
		public static string BuildNumber = "9175";
		public static string DatasourceName = "Google BigQuery";
		public static string ProductCode = "DBDKA";
		public static string ProductNamespace = "EvdeFen.ODBC.GoogleBigQuery";

		public static string EditionName = "odbc";
		public static string ProductVersion = "24.0.9175.0";
		public static string ProductDisplayName = "EvdeFen ODBC Driver for Google BigQuery 2024";

		private static string[] operators;
		private static object syncRoot = new object();
		private static string keywordList;

		public static string GetKeywordList() {
			lock (syncRoot) {
				if (keywordList == null) {
					// This holds the same 32 names as the dictionary in
					// ProviderConstants.IsKeyword, in the same order. It ends with a comma, so
					// splitting it on ',' gives an empty last item unless empty entries are
					// dropped.
					keywordList = "oauth,assignedid,joins,innerjoins,outerjoins,fullouterjoin,crossjoins,aggs,bulkinsert,bulkupdate,bulkdelete,count,distinct,orderby,groupby,having,limit,like,subqueries,with,case,jsonextract,select,insert,update,delete,create,drop,alter,merge,multiplecats,multipleschemas,";
				}
				return keywordList;
			}
		}

		public static bool IsInitialized = true;


		public static string[] MachineIdentity = 
				new string[1] { "_odbc" };


		private static string[] passwordKeys =
				new string[6] {
					"FirewallPassword",
					"OAuthJWTCertPassword",
					"OdaPassword",
					"Password",
					"ProxyPassword",
					"PWD"
				};
		private static string[] secretKeys =
				new string[11] {
					"AWSWorkloadIdentityConfig",
					"OAuthAccessToken",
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

		/// <summary>
		/// OAuthAccessToken and OAuthRefreshToken also appear in secretKeys.
		/// </summary>
		private static string[] oauthTokenKeys = 
				new string[5] {
					"OAuthAccessToken",
					"OAuthExpiresIn",
					"OAuthRefreshContext",
					"OAuthRefreshToken",
					"OAuthTokenTimestamp"
				};

		private static string[] emptyKeys = new string[0];

		public static string[] GetOperators() {
			// The list is built on the first call and then kept. Every later call returns the same
			// 21-element array, so all callers share one instance. Phrases such as "NOT LIKE" and
			// "IS NOT NULL" are stored as single entries.
			if (operators == null) {
				List<string> opers = new List<string>();
				opers.Add("=");
				opers.Add(">");
				opers.Add("<");
				opers.Add(">=");
				opers.Add("<=");
				opers.Add("<>");
				opers.Add("!=");
				opers.Add("LIKE");
				opers.Add("NOT LIKE");
				opers.Add("IN");
				opers.Add("NOT IN");
				opers.Add("IS NULL");
				opers.Add("IS NOT NULL");
				opers.Add("AND");
				opers.Add("OR");
				opers.Add("+");
				opers.Add("-");
				opers.Add("*");
				opers.Add("/");
				opers.Add("%");
				opers.Add("||");
				operators = opers.ToArray();
			}

			return operators;
		}


		public static ProviderHandle LookupProvider(string alias) {
			return ProviderRegistry.FindProvider(alias);
		}

		/// <summary>
		/// This returns the field itself, not a copy. It also holds names that do not start with
		/// OAuth, such as OEMKey, PLI and SSLCert.
		/// </summary>
		public static string[] GetOAuthSecretKeys() {
			return secretKeys;
		}

		public static string[] GetPasswordKeys() {
			return passwordKeys;
		}

		/// <summary>
		/// The result has 11 + 6 = 17 elements: secret keys in indexes 0 to 10, then password keys
		/// in indexes 11 to 16. A new array is made on each call.
		/// </summary>
		public static string[] GetAllSecretKeys() {
			string[] retValue = new string[secretKeys.Length + passwordKeys.Length];

			Array.Copy(secretKeys, 0, retValue, 0, secretKeys.Length);
			Array.Copy(passwordKeys, 0, retValue, secretKeys.Length, passwordKeys.Length);

			return retValue;
		}

		public static string[] GetOAuthTokenKeys() {
			return oauthTokenKeys;
		}

		public static string[] GetEmptyKeys() {
			return emptyKeys;
		}

		/// <summary>
		/// ConnectionSettings.D receives a single "name=value" text, and the instance is not kept
		/// afterward.
		/// </summary>
		public static void EnableFipsMode() {
			new ConnectionSettings().D(
				"UseFIPSCompliantAPI=true");
		}

		/// <summary>
		/// Names are checked in the order written, and the first one for which StringUtils.BY
		/// matches wins; a key matching none returns null. "Version" returns a literal rather than
		/// the ProductVersion field, so reassigning that field does not change this answer.
		/// </summary>
		public static string GetProductInfo(string key) {
			if (StringUtils.BY("Product", key))
				return ProductDisplayName;
					if (StringUtils.BY("Edition", key))
				return EditionName;
					if (StringUtils.BY("Version", key))
				return "24.0.9175.0";
					if (StringUtils.BY("Datasource", key))
				return DatasourceName;
					if (StringUtils.BY("NodeId", key))
				return NodeInfo.r();
				if (StringUtils.BY("HelpURL", key))
						return 
								"https://help.odbcdriver.example/DBK/odbc/default.htm";
					if (StringUtils.BY("SKU", key))
				return "DBK";
					if (StringUtils.BY("Lang", key))
				return "en";
					if (StringUtils.BY("License", key))
				return "";
					if (StringUtils.BY("Location", key))
				return Assembly.GetExecutingAssembly().Location;
					if (StringUtils.BY("Environment", key))
				return Environment.Version.ToString();
					if (StringUtils.BY("DataSyncVersion", key))
				return "Standard";
					if (StringUtils.BY("DataSyncCategory", key))
				return "Source,Cloud Destination";
					if (StringUtils.BY("AppCfg", key))
				return "OAUTH_WEB";
					if (StringUtils.BY("DefaultLocation", key))
				return GetDefaultLocation();
					if (StringUtils.BY("RealDB", key))
				return "false";
					if (StringUtils.BY("MarketingCategory", key))
				return "database,datawarehouse";
					if (StringUtils.BY("WhiteLabel", key))
				return "false";
					// If LicenseValidator.p throws, the exception is swallowed and execution falls
					// through to the null return.
					if (StringUtils.BY("SNO", key)) {
				try {
						return LicenseValidator.p((Boolean[]) (null), (Boolean[]) (null), (Int32[]) (null));
				} catch (Exception) { }
			}
					return null;
		}

		public static ConfigBundle GetConfig() {
			return LicenseValidator.p();
		}

		/// <summary>
		/// The %APPDATA% token is returned as literal text; nothing here expands it.
		/// </summary>
		private static string GetDefaultLocation() {
			return "%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider\\Schema";
		}
	}

	internal class ProviderRegistry {
		/// <summary>
		/// Aliases pair with providerKeys by position, and both arrays have eight entries. For
		/// example, "cloudhub" is at index 1, maps to "datahubh", and resolves to
		/// BigQueryConnectionProperties.Instance. Reordering one array without the other breaks
		/// every pairing.
		/// </summary>
		public static readonly string[] ProviderAliases = new string[] {
			"ado", 
			"cloudhub", 
			"apiserver", 
			"sync",
			"arcesb",
			"xls",
			"rssis",
			"bt"
				};

		private static readonly string[] providerKeys = new string[] {
			"ado",
			"datahubh",
			"odatah",
			"synch",
			"connector",
			"xls",
			"rssis",
			"bt"
		};
		
        public static ProviderHandle FindProvider(string alias) {
            // num stays -1 when no alias matches. The match uses current-culture comparison that
            // ignores case, so "ADO" finds "ado", while a null alias never matches.
            int num = -1;
            int i = 0;
            while (i < ProviderAliases.Length) {
                if (ProviderAliases[i].Equals(alias, StringComparison.CurrentCultureIgnoreCase)) {
                    num = i;
                    break;
                } else {
                    i++;
                }
            }
			if (num == -1) {
				return null;
			}
			ProviderSettingsBase atype = GetCatalog(providerKeys[num]);
			// Every entry in providerKeys has a branch in GetCatalog, so this null path is reached
			// only if the chosen catalog instance itself is null.
			if (atype == null) {
				return null;
			}
			return new ProviderHandle(atype);
			
        }

		/// <summary>
		/// Each branch returns a shared static catalog object (Instance, or Default for "odatah"),
		/// not a new one. A key with no branch returns null.
		/// </summary>
		private static ProviderSettingsBase GetCatalog(string 
			key){
			if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return BigQueryPropertyCatalog.Instance;
			}
			if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return BigQueryConnectionProperties.Instance;
			}
			if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return PropertyCatalog.Default;
			}
			if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)){
					return ConnectionPropertyCatalog3.Instance;
			}
			if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)){
					return ConnectionPropertyCatalog.Instance;
			}
			if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)){
					return ConnectionPropertyMetadata.Instance;
			}
			if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog2.Instance;
			}
			if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
				return BigQuerySettingsCatalog.Instance;
			}
			return null;
		}
    }
}
