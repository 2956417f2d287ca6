	/*
	 * Holds the driver's fixed identity strings and the lists of connection-property names treated
	 * as passwords, encrypted values, extra or hidden keys, and answers property queries by name.
	 * Most values are static literals. The known-parameter string and the operator array are built
	 * on first request and cached in static fields. Provider lookup is handed on to
	 * ProviderRegistry.
	 */
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	namespace DataProviderCore
	{
		internal sealed class DriverSettings
		{
			public static string BuildNumber = "9175";
			public static string DataSourceName = "Microsoft SharePoint Excel";
			public static string ProductCode = "DTDKA";
			public static string ServiceNamespace = "EvdeFen.ODBC.ExcelServices";
			public static string EditionName = "odbc";
			public static string VersionNumber = "24.0.9175.0";
			public static string ProductName = "EvdeFen ODBC Driver for Microsoft SharePoint Excel 2024";
			public static string[] ReservedPrefixes =
			{
				"_odbc"
			};
			/// <summary>
			/// Connection-property names whose values are passwords. GetPasswordKeys returns this
			/// array itself, not a copy, so a caller that writes into it changes what every later
			/// call sees.
			/// </summary>
			private static string[] passwordKeys = new string[6]
			{
				"FirewallPassword",
				"OdaPassword",
				"Password",
				"ProxyPassword",
				"PWD",
				"SSOPassword"
			};
			/// <summary>
			/// Property names holding keys and certificates; GetSecretKeys combines them with
			/// passwordKeys.
			/// </summary>
			private static string[] encryptedKeys = new string[5]
			{
				"OAuthEncryptKey",
				"OEMKey",
				"PLI",
				"SSLCert",
				"SSLServerCert"
			};
			private static string[] extraKeys = new string[0];
			private static string[] hiddenKeys = new string[0];
			private static string[] operators;
			/// <summary>
			/// Lock object, used only by GetKnownParameters.
			/// </summary>
			private static object syncRoot = new object();
			/// <summary>
			/// Null until the first GetKnownParameters call fills it.
			/// </summary>
			private static string knownParameters;
			public static bool IsEnabled = true;

			/// <summary>
			/// Returns a comma-separated list that ends in a trailing comma. The lock makes the
			/// null check, the first fill and the read one step for concurrent callers.
			/// </summary>
			public static string GetKnownParameters()
			{
				lock (DriverSettings.syncRoot)
				{
					if (DriverSettings.knownParameters == null)
						DriverSettings.knownParameters = "assignedid,count,orderby,offset,limit,like,select,";
					return DriverSettings.knownParameters;
				}
			}

			/// <summary>
			/// Builds the eight comparison and logical operators on the first call and returns the
			/// same cached array afterwards. Unlike GetKnownParameters, it takes no lock.
			/// </summary>
			public static string[] GetOperators()
			{
				if (DriverSettings.operators == null)
				{
					List<string> list = new List<string>();
					list.Add("=");
					list.Add(">");
					list.Add("<");
					list.Add(">=");
					list.Add("<=");
					list.Add("LIKE");
					list.Add("AND");
					list.Add("OR");
					DriverSettings.operators = list.ToArray();
				}
				return DriverSettings.operators;
			}

			/// <summary>
			/// Delegates to ProviderRegistry and returns null when the name is not a known alias.
			/// </summary>
			public static ProviderConnector FindProvider(string d)
			{
				return ProviderRegistry.LookupProvider(d);
			}

			public static string[] GetEncryptedKeys()
			{
				return DriverSettings.encryptedKeys;
			}

			public static string[] GetPasswordKeys()
			{
				return DriverSettings.passwordKeys;
			}

			/// <summary>
			/// Returns a fresh array with the encrypted keys first and the password keys after
			/// them: 5 + 6 = 11 entries, with "OAuthEncryptKey" at index 0 and "PWD" at index 9.
			/// </summary>
			public static string[] GetSecretKeys()
			{
				string[] destinationArray = new string[DriverSettings.encryptedKeys.Length + DriverSettings.passwordKeys.Length];
				Array.Copy((Array)DriverSettings.encryptedKeys, 0, (Array)destinationArray, 0, DriverSettings.encryptedKeys.Length);
				Array.Copy((Array)DriverSettings.passwordKeys, 0, (Array)destinationArray, DriverSettings.encryptedKeys.Length, DriverSettings.passwordKeys.Length);
				return destinationArray;
			}

			public static string[] GetExtraKeys()
			{
				return DriverSettings.extraKeys;
			}

			public static string[] GetHiddenKeys()
			{
				return DriverSettings.hiddenKeys;
			}

			public static void ApplyFipsSetting()
			{
				new SecurityOptions().c("UseFIPSCompliantAPI=true");
			}

			/// <summary>
			/// Tests the requested name against each known property in a fixed order, using
			/// StringUtil.ov for the comparison, and returns the value of the first match. A name
			/// that matches none falls through to null.
			/// </summary>
			public static string GetPropertyValue(string d)
			{
				if (StringUtil.ov("Product", d))
					return DriverSettings.ProductName;
				if (StringUtil.ov("Edition", d))
					return DriverSettings.EditionName;
				// Returns a literal rather than VersionNumber, so changing that field does not
				// change this answer.
				if (StringUtil.ov("Version", d))
					return "24.0.9175.0";
				if (StringUtil.ov("Datasource", d))
					return DriverSettings.DataSourceName;
				if (StringUtil.ov("NodeId", d))
					return LicenseUtil.w();
				if (StringUtil.ov("HelpURL", d))
					return "https://help.vendor.example/help/DTK/odbc/default.htm";
				if (StringUtil.ov("SKU", d))
					return "DTK";
				if (StringUtil.ov("Lang", d))
					return "en";
				if (StringUtil.ov("License", d))
					return "";
				if (StringUtil.ov("Location", d))
					return Assembly.GetExecutingAssembly().Location;
				if (StringUtil.ov("Environment", d))
					return Environment.Version.ToString();
				if (StringUtil.ov("DataSyncVersion", d))
					return "Standard";
				if (StringUtil.ov("DataSyncCategory", d))
					return "Source";
				if (StringUtil.ov("AppCfg", d))
					return "";
				if (StringUtil.ov("DefaultLocation", d))
					return DriverSettings.GetDefaultLocation();
				if (StringUtil.ov("RealDB", d))
					return "false";
				if (StringUtil.ov("MarketingCategory", d))
					return "collaboration";
				if (StringUtil.ov("WhiteLabel", d))
					return "false";
				// If reading the serial number throws, the exception is swallowed and null is
				// returned, the same result as an unknown name.
				if (StringUtil.ov("SNO", d))
				{
					try
					{
						return LicenseManager.GetSerialNumber((bool[])null, (bool[])null, (int[])null);
					}
					catch (Exception)
					{
						return (string)null;
					}
				}
				else
					return (string)null;
			}

			public static LicenseInfo GetOptions()
			{
				return LicenseManager.GetActiveLicense();
			}

			/// <summary>
			/// The path is returned with %APPDATA% left unexpanded.
			/// </summary>
			private static string GetDefaultLocation()
			{
				return "%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider\\Schema";
			}
		}
	}
