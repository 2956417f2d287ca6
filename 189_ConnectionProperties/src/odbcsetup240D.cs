/*
 * Holds fixed driver identity values and connection-keyword lists, and maps a provider name to a
 * property catalog wrapped in a ProviderHandle. OpenHandle forwards to ConnectorRegistry, which
 * matches the name against ProviderNames and uses the same index in a parallel key array to choose
 * a catalog singleton. GetSettingValue answers named setting queries from constants, the runtime
 * environment and the license checker.
 */
namespace ConnectionProperties {
	internal sealed class DriverConfig {
		public static string BuildNumber = "9175";
		public static string DataSourceName = "Teradata";
		public static string ProductCode = "OTDKA";
		public static string DriverClassName = "EvdeFen.ODBC.Teradata";
		public static string ProtocolName = "odbc";
		public static string DriverVersion = "24.0.9175.0";
		public static string DriverDisplayName = "EvdeFen ODBC Driver for Teradata 2024";
		public static string[] InternalPrefixes = new string[] { "_odbc" };
		/// <summary>
		/// Names of connection properties holding passwords; GetAllSecretKeys places them after
		/// secretKeys.
		/// </summary>
		private static string[] passwordKeys = new string[] {
			"FirewallPassword",
			"NewPassword",
			"OdaPassword",
			"Password",
			"PWD"
		};
		private static string[] secretKeys = new string[] {
			"OAuthEncryptKey",
			"OEMKey",
			"PLI",
			"SSLCert"
		};
		private static string[] excludedKeys = new string[0];
		private static string[] ignoredKeys = new string[0];
		private static string[] operators;
		/// <summary>
		/// Builds the capability list once under keywordsLock, so concurrent first calls all
		/// receive the same string. The list ends with a trailing comma.
		/// </summary>
		public static string GetKeywords() {
			lock (DriverConfig.keywordsLock) {
				if (DriverConfig.keywords == null)
				{
					DriverConfig.keywords = "transactions,assignedid,joins,aggs,count,distinct,countdistinct,orderby,like,groupby,having,subqueries,union,unionall,select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,create,alter,drop,merge,multipleschemas,";
				}
				return DriverConfig.keywords;
			}
		}

		/// <summary>
		/// Builds the thirteen operator strings on the first call and returns that cached array
		/// afterwards. Multi-word operators such as "IS NOT NULL" are single entries.
		/// </summary>
		public static string[] GetOperators() {
			if (DriverConfig.operators == null)
			{
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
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
				list.Add("AND");
				list.Add("OR");
				DriverConfig.operators = list.ToArray();
			}
			return DriverConfig.operators;
		}

		public static ProviderHandle OpenHandle(string a) {
			return ConnectorRegistry.FindProviderHandle(a);
		}

		/// <summary>
		/// Returns the stored array itself, so changes a caller makes to it are seen by every later
		/// caller.
		/// </summary>
		public static string[] GetSecretKeys() {
			return secretKeys;
		}

		public static string[] GetPasswordKeys() {
			return passwordKeys;
		}

		/// <summary>
		/// Builds a new array on each call, with secret keys first and password keys after them:
		/// with 4 and 5 entries, the result has 9 and "FirewallPassword" sits at index 4.
		/// </summary>
		public static string[] GetAllSecretKeys() {
			string[] array = new string[secretKeys.Length + passwordKeys.Length];
			System.Array.Copy(secretKeys, 0, array, 0, secretKeys.Length);
			System.Array.Copy(passwordKeys, 0, array, secretKeys.Length, passwordKeys.Length);
			return array;
		}

		public static string[] GetExcludedKeys() {
			return excludedKeys;
		}

		public static string[] GetIgnoredKeys() {
			return ignoredKeys;
		}

		public static void EnableFips() {
			new FipsConfigurator().o("UseFIPSCompliantAPI=true");
		}

		/// <summary>
		/// Checks the names in a fixed order and returns the value for the first one gM matches.
		/// Any name that matches none of them returns null.
		/// </summary>
		public static string GetSettingValue(string a) {
			if (StringUtil2.gM("Product", a))
			{
				return DriverConfig.DriverDisplayName;
			}
			if (StringUtil2.gM("Edition", a))
			{
				return DriverConfig.ProtocolName;
			}
			if (StringUtil2.gM("Version", a))
			{
				// Same text as the initial value of DriverVersion, but a literal, so changing that
				// field does not change this result.
				return "24.0.9175.0";
			}
			if (StringUtil2.gM("Datasource", a))
			{
				return DriverConfig.DataSourceName;
			}
			if (StringUtil2.gM("NodeId", a))
			{
				return MachineIdentity.b();
			}
			if (StringUtil2.gM("HelpURL", a))
			{
				return "https://docs.example/help/OTK/odbc/default.htm";
			}
			if (StringUtil2.gM("SKU", a))
			{
				return "OTK";
			}
			if (StringUtil2.gM("Lang", a))
			{
				return "en";
			}
			if (StringUtil2.gM("License", a))
			{
				return "";
			}
			if (StringUtil2.gM("Location", a))
			{
				return System.Reflection.Assembly.GetExecutingAssembly().Location;
			}
			if (StringUtil2.gM("Environment", a))
			{
				return System.Environment.Version.ToString();
			}
			if (StringUtil2.gM("DataSyncVersion", a))
			{
				return "Standard";
			}
			if (StringUtil2.gM("DataSyncCategory", a))
			{
				return "Source,Destination";
			}
			if (StringUtil2.gM("AppCfg", a))
			{
				return "";
			}
			if (StringUtil2.gM("DefaultLocation", a))
			{
				return DriverConfig.GetDefaultLocation();
			}
			if (StringUtil2.gM("RealDB", a))
			{
				return "true";
			}
			if (StringUtil2.gM("MarketingCategory", a))
			{
				return "database";
			}
			if (StringUtil2.gM("WhiteLabel", a))
			{
				return "false";
			}
			// Any exception from the license read gives null, the same result as an unrecognised
			// name.
			if (StringUtil2.gM("SNO", a))
			{
				try
				{
					return LicenseChecker.ReadLicenseStatus(null, null, null);
				}
				catch (System.Exception)
				{
					return null;
				}
			}
			return null;
		}

		public static ResourceCleaner GetSessionSettings() {
			return LicenseChecker.GetCurrentLicense();
		}

		private static string GetDefaultLocation() {
			return "%APPDATA%\\EvdeFen\\Teradata Data Provider\\Schema";
		}
		public static bool IsEnabled = true;
		private static string keywords;
		private static object keywordsLock = new object();
	}
	/// <summary>
	/// Resolves provider names to property catalogs through two arrays that are read by the same
	/// index.
	/// </summary>
	internal class ConnectorRegistry {
		public static readonly string[] ProviderNames = new string[] {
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
		/// Must stay the same length and order as ProviderNames, because entry i here is the
		/// catalog key for ProviderNames[i].
		/// </summary>
		private static readonly string[] catalogKeys = new string[] {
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
		/// Finds the index of the name with a case-insensitive current-culture comparison, then
		/// looks up the catalog key at that index. For example, "CloudHub" matches index 1, which
		/// gives "datahubh" and so ConnectionPropertyMetadata.Instance. Returns null for an unknown
		/// name or when no catalog is found.
		/// </summary>
		public static ProviderHandle FindProviderHandle(string a) {
			int i = -1;
			for (int j = 0; j < ConnectorRegistry.ProviderNames.Length; j++)
			{
				if (ConnectorRegistry.ProviderNames[j].Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
				{
					i = j;
					break;
				}
			}
			ProviderHandle result;
			if (i == -1)
			{
				result = null;
			}
			else
			{
				PropertyCatalogBase k = ConnectorRegistry.GetPropertyCatalog(ConnectorRegistry.catalogKeys[i]);
				if (k == null)
				{
					result = null;
				}
				else
				{
					result = new ProviderHandle(k);
				}
			}
			return result;
		}

		/// <summary>
		/// Maps each of the eight catalog keys to its singleton, with the same case-insensitive
		/// comparison. Any other key returns null.
		/// </summary>
		private static PropertyCatalogBase GetPropertyCatalog(string a) {
			if ("ado".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog4.Instance;
			}
			if ("datahubh".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyMetadata.Instance;
			}
			if ("odatah".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog2.Instance;
			}
			if ("synch".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return PropertyCatalog2.Instance;
			}
			if ("connector".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog3.Instance;
			}
			if ("xls".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyTable.Instance;
			}
			if ("rssis".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return PropertyCatalog.Instance;
			}
			if ("bt".Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog.Instance;
			}
			return null;
		}
	}
}
