/*
 * Answers fixed questions about the driver: static identity strings, the names of connection
 * properties that hold secrets, the supported SQL verbs and comparison operators, and a lookup of
 * named attributes in GetProperty. Most values are constants. GetSupportedOperations and
 * GetComparisonOperators build their result on the first call and cache it in a static field.
 * GetProvider hands off to ProviderRegistry, and GetDefaultSchema hands off to LicenseManager.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace App.Networking {
	/// <summary>
	/// Static helper methods for a driver's underlying connection class.
	/// </summary>
	internal sealed class DriverInfo {
		public static string BuildNumber = "8322";
		public static string DataSourceName = "Btrieve";
		public static string ProductCode = "OBDHA";
		public static string ProviderName = "EvdeFen.ODBC.Btrieve";
		public static string EditionName = "odbc";
		public static string VersionString = "22.0.8322.0";
		public static string ProductName = "EvdeFen ODBC Driver for Btrieve 2022";
		/// <summary>
		/// Property names whose values are treated as encrypted; GetEncryptedFieldNames returns
		/// this array itself rather than a copy.
		/// </summary>
		private static string[] enc_props = { "OAuthEncryptKey", "OEMKey", "PLI", "SSLClientCert" };
		private static string[] sec_props = { "FirewallPassword", "OdaPassword", "Password", "PWD", "SSLClientCertPassword" };
		private static readonly string[] ORDERED_GETTERS = new string[] {};
		private static readonly string[] ORDERED_SETTERS = new string[] {};
		/// <summary>
		/// Lock object that guards the lazy fill of sqlcommands.
		/// </summary>
		private static Object privobj = new Object();
		private static string sqlcommands = null;

		public static bool IsInitialized = true;

		public static string GetSupportedOperations()
		{
			// Under the lock, the null check and the assignment happen as one step, so all
			// concurrent first callers see one cached string; the list ends with a trailing comma.
			lock(privobj)
			{
				if (sqlcommands == null)
				{
					sqlcommands = "select,insert,update,delete,";
				}
				return sqlcommands;
			}
		}

		// Supported comparison operators when querying data, do not include a space
		private static string[] comparators = null;
		/// <summary>
		/// Fills the cache on the first call and then returns the same array instance to every
		/// caller.
		/// </summary>
		public static string[] GetComparisonOperators() {
			if (comparators == null) {
				List<string> comps = new List<string>();

				comps.Add("=");
				comps.Add(">");
				comps.Add("<");
				comps.Add(">=");
				comps.Add("<=");

				comparators = comps.ToArray();
			}

			return comparators;
		}

		/// <summary>
		/// Looks up product_name among ProviderRegistry's aliases and returns null when no alias
		/// matches.
		/// </summary>
		public static DataProvider GetProvider(string product_name) {
			return ProviderRegistry.FindProvider(product_name);
		}

		public static string[] GetEncryptedFieldNames() {
			return enc_props;
		}

		public static string[] GetPasswordFieldNames() {
			return sec_props;
		}

		/// <summary>
		/// Concatenates both lists into a new array with the encrypted names first. With 4 and 5
		/// entries the result has 9, and sec_props starts at index 4.
		/// </summary>
		public static string[] GetAllSecretFieldNames() {
			string[] allOrdered = new string[enc_props.Length + sec_props.Length];
			Array.Copy(enc_props, 0, allOrdered, 0, enc_props.Length);
			Array.Copy(sec_props, 0, allOrdered, enc_props.Length, sec_props.Length);
			return allOrdered;
		}

		public static string[] GetExtraFieldNames() {
			return ORDERED_GETTERS;
		}

		public static string[] GetReservedFieldNames() {
			return ORDERED_SETTERS;
		}

		public static void EnableFipsCompliance() {		
			new OptionsParser().V("UseFIPSCompliantAPI=true");
		}

		/// <summary>
		/// Tests attribute against each key name in turn through ConnectionKeys.Yk and returns the
		/// value of the first match; an attribute that matches none falls through to null.
		/// </summary>
		public static string GetProperty(string attribute) {
			if(ConnectionKeys.Yk("Product", attribute)) {
				return ProductName;
			}
			else if(ConnectionKeys.Yk("Edition", attribute)) {
				return EditionName;
			}
			else if(ConnectionKeys.Yk("Version", attribute)) {
				return "22.0.8322.0";
			}
			else if(ConnectionKeys.Yk("Datasource", attribute)) {
				return DataSourceName;
			}
			else if(ConnectionKeys.Yk("NodeId", attribute)) {
				return LicenseNative.O();
			}
			else if(ConnectionKeys.Yk("HelpURL", attribute)) {
				return "https://docs.vendor.example/help/OBH/odbc/default.htm";
			}
			else if(ConnectionKeys.Yk("SKU", attribute)) {
				return "OBH";
			}
			else if(ConnectionKeys.Yk("Lang", attribute)) {
				return "en";
			}
			else if(ConnectionKeys.Yk("License", attribute)) {
				return "";
			}
			else if(ConnectionKeys.Yk("Location", attribute)) {
				return Assembly.GetExecutingAssembly().Location;
			}
			else if(ConnectionKeys.Yk("Environment", attribute)) {
				return System.Environment.Version.ToString();
			}
			else if(ConnectionKeys.Yk("DataSyncVersion", attribute)) {
				return "Standard";
			}
			else if(ConnectionKeys.Yk("DataSyncCategory", attribute)) {
				return "Source";
			}
			else if(ConnectionKeys.Yk("AppCfg", attribute)) {
				return "";
			}
			else if(ConnectionKeys.Yk("DefaultLocation", attribute)) {
				return GetUserConfigLocation();
			}
			else if(ConnectionKeys.Yk("RealDB", attribute)) {
				return "true";
			}
			else if(ConnectionKeys.Yk("MarketingCategory", attribute)) {
				return "database";
			}
			else if(ConnectionKeys.Yk("WhiteLabel", attribute)) {
				return "false";
			}
			else if(ConnectionKeys.Yk("SNO", attribute)) {
				// Any exception while loading the serial number is swallowed and reported as null,
				// the same result as an unknown attribute.
				try{
					return LicenseManager.LoadSerialNumber(null, null, null);
				} catch (Exception){
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// The path keeps the %APPDATA% token unexpanded; nothing here resolves it.
		/// </summary>
		private static string GetUserConfigLocation() {
			string defaultlocation = "%APPDATA%\\EvdeFen\\Btrieve Data Provider\\Schema";

			return defaultlocation;
		}

		public static LicenseInfo GetDefaultSchema() {
			return LicenseManager.GetLicense();
		}
	}
}
