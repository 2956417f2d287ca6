/*
 * Supplies driver metadata at run time: the reserved keywords as one comma-separated string, SQL
 * operator tokens, groups of sensitive and OAuth property names, and descriptive values looked up
 * by name. FindProduct passes an alias to ProductLookup, which matches it to an index shared by
 * two parallel arrays and wraps the chosen property catalog in a DataProvider2. Most values are
 * static fields set when the class is first touched. The keyword string and the operator tokens
 * are built on first request and then cached.
 */
using System.Collections.Generic;

namespace DataProvider.Metadata {
	internal sealed class DriverMetadata {
		/// <summary>
		/// Builds the string once under keywordsLock and returns the same instance afterwards. It
		/// keeps a trailing comma, so splitting on commas yields an empty final element.
		/// </summary>
		public static string GetCachedKeywords() {
			lock (DriverMetadata.keywordsLock) {
				if (DriverMetadata.cachedKeywords == null) {
					DriverMetadata.cachedKeywords = "oauth,assignedid,like,limit,select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,bulkupsert,replicate," ;
				}
				return DriverMetadata.cachedKeywords;
			}
		}

		/// <summary>
		/// Not locked: two threads making the first call can each build a list, and the last
		/// assignment wins. Both arrays hold the same twelve tokens, so either result is usable.
		/// Callers share the cached array.
		/// </summary>
		public static System.String[] GetOperatorTokens() {
			if (DriverMetadata.operatorTokens == null)
			{
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
				list.Add("=");
				list.Add("!=");
				list.Add("<>");
				list.Add(">");
				list.Add("<");
				list.Add(">=");
				list.Add("<=");
				list.Add("LIKE");
				list.Add("IS NOT NULL");
				list.Add("IS NULL");
				list.Add("AND");
				list.Add("OR");
				DriverMetadata.operatorTokens = list.ToArray();
			}
			return DriverMetadata.operatorTokens;
		}

		public static DataProvider2 FindProduct(string alias) {

			return ProductLookup.FindProductByAlias(alias);
		}

		/// <summary>
		/// Hands out the private array itself, not a copy, so a change made by a caller is seen by
		/// every later caller.
		/// </summary>
		public static string[] GetSecretKeys() {
			return DriverMetadata.secretKeys;
		}

		public static string[] GetSensitiveKeys() {
			return DriverMetadata.passwordKeys;
		}

		/// <summary>
		/// Returns a fresh array of 16 names, the 10 secret keys first and then the 6 password
		/// keys, in their declared order.
		/// </summary>
		public static string[] GetAllSensitiveKeys() {
			string[] array = new string[DriverMetadata.secretKeys.Length + DriverMetadata.passwordKeys.Length];
			System.Array.Copy(DriverMetadata.secretKeys, 0, array, 0, DriverMetadata.secretKeys.Length);
			System.Array.Copy(DriverMetadata.passwordKeys, 0, array, DriverMetadata.secretKeys.Length, DriverMetadata.passwordKeys.Length);
			return array;
		}

		public static string[] GetOAuthKeys() {
			return DriverMetadata.oauthKeys;
		}

		public static string[] GetReservedNames() {
			return DriverMetadata.reservedNames;
		}

		/// <summary>
		/// Passes the single setting UseFIPSCompliantAPI=true to P on a newly created FipsOptions.
		/// </summary>
		public static void EnableFipsMode() {
			string connectionString = "UseFIPSCompliantAPI=true" ;
			new FipsOptions().P(connectionString);
		}

		/// <summary>
		/// Checks each name in turn with KeywordValidator.Mh, and the first branch that passes
		/// decides the result. An unmatched key returns null, while "License" returns an empty
		/// string, so callers can tell an unknown key from an empty value.
		/// </summary>
		public static string AdoProvider(string key) {
			if (KeywordValidator.Mh("Product", key)) {
				return DriverMetadata.DriverTitle;
			}
			if (KeywordValidator.Mh("Edition", key)) {
				return DriverMetadata.ProtocolName;
			}
			if (KeywordValidator.Mh("Version", key)) {
				// Repeats the value of FullVersion as a literal, so a version change has to edit
				// both.
				return "24.0.9175.0";
			}
			if (KeywordValidator.Mh("Datasource", key)) {
				return DriverMetadata.ProductDisplayName;
			}
			if (KeywordValidator.Mh("NodeId", key)) {
				return W.P();
			}
			if (KeywordValidator.Mh("HelpURL", key)) {
				return "https://help.vendor.example/help/LJK/odbc/default.htm";
			}
			if (KeywordValidator.Mh("SKU", key)) {
				return "LJK";
			}
			if (KeywordValidator.Mh("Lang", key)) {
				return "en";
			}
			if (KeywordValidator.Mh("License", key)) {
				return string.Empty;
			}
			if (KeywordValidator.Mh("Location", key)) {
				return global::System.Reflection.Assembly.GetExecutingAssembly().Location;
			}
			if (KeywordValidator.Mh("Environment", key)) {
				return global::System.Environment.Version.ToString() ;
			}
			if (KeywordValidator.Mh("DataSyncVersion", key)) {
				return "Standard";
			}
			if (KeywordValidator.Mh("DataSyncCategory", key)) {
				return "Source";
			}
			if (KeywordValidator.Mh("AppCfg", key)) {
				return "OAUTH_WEB";
			}
			if (KeywordValidator.Mh("DefaultLocation", key)) {
				return GetDefaultLocation();
			}
			if (KeywordValidator.Mh("RealDB", key)) {
				return "false";
			}
			if (KeywordValidator.Mh("MarketingCategory", key)) {
				return "crmerp";
			}
			if (KeywordValidator.Mh("WhiteLabel", key)) {
				return "false";
			}
			if (KeywordValidator.Mh("SNO", key)) {
				// A failure in ProductServices.o is swallowed, and control falls through to the
				// final null return.
				try { return ProductServices.o(null, null, null); } catch {}
			}
			return null;
		}

		public static ProductInfo GetProductInfo() { return ProductServices.K(); }

		private static string GetDefaultLocation() { return "%APPDATA%\\EvdeFen\\Dynamics365 Data Provider\\Schema" ; }

		public static string BuildNumber = "9175";

		public static string ProductDisplayName = "Microsoft Dynamics 365";

		public static string ProductCodeName = "LJDKA";

		public static string ProviderName = "EvdeFen.ODBC.Dynamics365";

		public static string ProtocolName = "odbc";

		public static string FullVersion = "24.0.9175.0";

		public static string DriverTitle = "EvdeFen ODBC Driver for Microsoft Dynamics 365 2024";

		public static string[] InternalTablePrefixes = {"_odbc"};

		private static string[] passwordKeys = {"FirewallPassword", "OAuthJWTCertPassword", "OdaPassword", "Password", "ProxyPassword", "PWD"};

		private static string[] secretKeys = {"OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSLCert", "SSLServerCert"};

		private static string[] oauthKeys = {"OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp"};

		/// <summary>
		/// Empty, so GetReservedNames always returns a zero-length array.
		/// </summary>
		private static string[] reservedNames = new string[]{};

		private static string[] operatorTokens;

		private static object keywordsLock = new object( );

		private static string cachedKeywords;

		public static bool IsInitialized = true;
	}

	internal class ProductLookup {
		/// <summary>
		/// Parallel to catalogKeys: the alias at index i selects the catalog key at the same index,
		/// so both arrays must keep the same length and order.
		/// </summary>
		public static readonly System.String[] ProductAliases = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" } ;

		private static readonly System.String[] catalogKeys = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

		/// <summary>
		/// Alias matching ignores case under the current culture. For example, "Sync" matches index
		/// 3, which maps to "synch" and then to ProviderSettingsCatalog.Instance. A null or unknown
		/// alias matches no entry and yields null.
		/// </summary>
		public static DataProvider2 FindProductByAlias(string alias) {
			int index = -1;
			for (int i = 0; i < ProductLookup.ProductAliases.Length; i++)
			{
				if (ProductLookup.ProductAliases[i].Equals(alias, System.StringComparison.CurrentCultureIgnoreCase))
				{
					index = i;
					break;
				}
			}
			if (index == -1)
			{
				return null;
			}
			IPropertyCatalog catalog = GetCatalog(ProductLookup.catalogKeys[index]);
			if (catalog == null) {
				return null;
			}
			return new DataProvider2(catalog);
		}

		/// <summary>
		/// Every one of the eight catalog keys has a branch here, so the null check in
		/// FindProductByAlias only matters if the selected catalog value is itself null.
		/// </summary>
		private static IPropertyCatalog GetCatalog(string key) {
			if ("ado".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return ProviderSettings.Instance;
			}
			if ("datahubh".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return SettingsCatalog2.Instance;
			}
			if ("odatah".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return SettingsCatalog.Instance;
			}
			if ("synch".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return ProviderSettingsCatalog.Instance;
			}
			if ("connector".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionSettingsCatalog.Instance;
			}
			if ("xls".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return PropertyMetadataCatalog.Instance;
			}
			if ("rssis".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return ConnectionPropertyCatalog.Default;
			}
			if ("bt".Equals(key, System.StringComparison.CurrentCultureIgnoreCase)) {
				return PropertyCatalog.Instance;
			}
			return null;
		}
	}
}
