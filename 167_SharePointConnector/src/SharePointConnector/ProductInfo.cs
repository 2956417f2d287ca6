using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace SharePointConnector
{
	/// <summary>
	/// Product values of the driver and the lists of sensitive connection properties.
	/// </summary>
	internal sealed class ProductInfo
	{
		#region Product values

		/// <summary>
		/// Build number of the product.
		/// </summary>
		public static String BuildNumber = "9175";

		/// <summary>
		/// Name of the data source.
		/// </summary>
		public static String DataSourceName = "Microsoft SharePoint";

		/// <summary>
		/// Product code.
		/// </summary>
		public static String ProductCode = "RSDKA";

		/// <summary>
		/// Name of the provider.
		/// </summary>
		public static String ProviderName = "EvdeFen.ODBC.SharePoint";

		/// <summary>
		/// Edition of the product.
		/// </summary>
		public static String EditionName = "odbc";

		/// <summary>
		///     Full version of the product.
		/// </summary>
		public static string FullVersion = "24.0.9175.0";

		/// <summary>
		/// Display name of the product.
		/// </summary>
		public static String ProductDisplayName = "EvdeFen ODBC Driver for Microsoft SharePoint 2024";

		/// <summary>
		/// Additional schema name suffixes.
		/// </summary>
		public static string[] ExtraSchemaNames = new[] { "_odbc" };

		/// <summary>
		/// Names of the password properties.
		/// </summary>
		private static string[] SENSITIVE_NAMES_FOR_HIGH_SECURITY = new[] { "FirewallPassword", "OAuthJWTCertPassword", "OdaPassword", "Password", "ProxyPassword", "PWD", "SSLClientCertPassword", "SSOPassword", "State" };

		/// <summary>
		/// Names of the secret properties.
		/// </summary>
		private static string[] SENSITIVE_NAMES_SENT_DOWN = new String[]{"AccessToken", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSLCert", "SSLClientCert", "SSLServerCert"};

		/// <summary>
		/// Names of the OAuth properties.
		/// </summary>
		private static string[] SENSITIVE_NAMES_TO_KEEP = new String[] { "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp" };

		/// <summary>
		/// An empty list of property names.
		/// </summary>
		private static string[] SENSITIVE_NAMES_NOT_TO_UPLOAD = new String[0];
		#endregion

		/// <summary>
		///     Cached list of the supported filter operators.
		/// </summary>
		private static String[] sqlOperators = null;

		/// <summary>
		///     Lock object guarding the keyword list.
		/// </summary>
		private static Object syncLock = new Object(); 

		/// <summary>
		/// The cached keyword list.
		/// </summary>
		private static String keywordList = null;

		/// <summary>
		///     Whether the product values are initialized.
		/// </summary>
		public static Boolean IsInitialized = true;

		/// <summary>
		/// Comma separated list of the supported keywords.
		/// </summary>
		/// <returns>
		/// The <see cref="string"/>.
		/// </returns>
		public static String GetKeywordList()
		{
			// Monitor.Enter with a ref flag sets lockObjectTaken only once the lock is held, so
			// the finally block exits the monitor only when Enter actually took it.
			bool lockObjectTaken = false;
			String result;
			Object monitor = null;
			try
			{
				// The list is built on first call and reused; every caller, concurrent ones
				// included, gets the same string instance.
				Monitor.Enter(monitor = syncLock, ref lockObjectTaken);

				// The list ends with a trailing comma, so a split on commas yields an empty last
				// entry unless empty entries are removed.
				if (keywordList == null)
					keywordList = "assignedid,orderby,limit,like,bulkinsert,bulkupdate,bulkdelete,select,insert,update,delete,replicate,oauth,";

				// The value is read inside the lock so a caller never sees the field
				// half-assigned.
				result = keywordList;
			}
			finally
			{
				if (lockObjectTaken)
					Monitor.Exit(monitor); 
			}
			return result;
		}

		/// <summary>
		///     An array of supported comparisions.
		/// </summary>
		/// <returns>
		///     The supported operators.
		/// </returns>
		public static String[] GetSqlOperators()
		{
			// This check takes no lock, so two threads may each build an array; both hold the same
			// operators and the last write wins.
			if (sqlOperators == null)
			{
				// Order matters only to callers that scan the array; ">=" and "<=" follow ">" and
				// "<", so a caller matching by prefix must try the longer forms first.
				List<String> operators = new List<String>();
				operators.Add("=");
				operators.Add("!=");
				operators.Add("<>");
				operators.Add(">");
				operators.Add("<");
				operators.Add(">=");
				operators.Add("<=");
				operators.Add("BEGINSWITH");
				operators.Add("CONTAINS");
				operators.Add("IN");
				// "IS NULL" and "IS NOT NULL" are listed as whole phrases, so a caller must match
				// them as multi-word tokens.
				operators.Add("IS NULL");
				operators.Add("IS NOT NULL");
				operators.Add("AND");
				operators.Add("OR");
				sqlOperators = operators.ToArray();
			}
			// The cached array is shared, so a caller that writes into it changes the result for
			// every later caller.
			return sqlOperators;
		}


		/// <summary>
		///     Finds the provider for the given application type.
		/// </summary>
		/// <param name="bstrAppCfgType">
		///     The type of application.
		/// </param>
		/// <returns>
		///     The <see cref="ProviderInfo"/>.
		/// </returns>
		public static ProviderInfo FindProviderInfo(String bstrAppCfgType)
		{
			// Returns null when the application type is not one of the known aliases, or when no
			// configuration exists for it.
			ProviderInfo result = ProviderRegistry.FindProvider(bstrAppCfgType);
			return result;
		}

		/// <summary>
		///     An array of secret property names.
		/// </summary>
		/// <returns>
		///     The <see cref="String[]" />.
		/// </returns>
		public static String[] GetSecretProperties()
		{
			// The field itself is returned, not a copy, so a caller that changes an element
			// changes it for every caller.
			String[] sensitiveNames = SENSITIVE_NAMES_SENT_DOWN;
			return sensitiveNames;
		}

		/// <summary>
		///     An array of password property names.
		/// </summary>
		/// <returns>
		///     The <see cref="String[]" />.
		/// </returns>
		public static String[] GetPasswordProperties()
		{
			// The field itself is returned, not a copy; changes made by a caller are seen by all
			// callers.
			String[] sensitiveNames = SENSITIVE_NAMES_FOR_HIGH_SECURITY;
			return sensitiveNames;
		}

		/// <summary>
		///     The secret property names followed by the password property names.
		/// </summary>
		/// <returns>
		///     The <see cref="String[]" />.
		/// </returns>
		public static String[] GetAllSecretProperties()
		{
			// A new array is built on each call, so the caller may change it freely. The secret
			// names come first, then the password names: 12 + 9 = 21 entries.
			String[] sensitiveNames = new String[SENSITIVE_NAMES_SENT_DOWN.Length + SENSITIVE_NAMES_FOR_HIGH_SECURITY.Length];
			Array.Copy(SENSITIVE_NAMES_SENT_DOWN, 0, sensitiveNames, 0, SENSITIVE_NAMES_SENT_DOWN.Length);
			Array.Copy(SENSITIVE_NAMES_FOR_HIGH_SECURITY, 0, sensitiveNames, SENSITIVE_NAMES_SENT_DOWN.Length, SENSITIVE_NAMES_FOR_HIGH_SECURITY.Length);
			return sensitiveNames;
		}

		/// <summary>
		///     An array of OAuth property names.
		/// </summary>
		/// <returns>
		///     The <see cref="String[]" />.
		/// </returns>
		public static String[] GetOAuthProperties()
		{
			// The field itself is returned; "OAuthAccessToken" and "OAuthRefreshToken" appear in
			// this list and also in the secret list.
			String[] sensitiveNames = SENSITIVE_NAMES_TO_KEEP;
			return sensitiveNames;
		}

		/// <summary>
		///     An empty array of property names.
		/// </summary>
		/// <returns>
		///     The <see cref="String[]" />.
		/// </returns>
		public static String[] GetNoProperties()
		{
			// Always returns a zero-length array, never null, so callers can loop over it without
			// a null check.
			String[] sensitiveNames = SENSITIVE_NAMES_NOT_TO_UPLOAD;
			return sensitiveNames;
		}

		/// <summary>
		///     Switches to the FIPS compliant API.
		/// </summary>
		public static void EnableFipsMode()
		{
			new SettingsParser().J("UseFIPSCompliantAPI=true");
		}

		/// <summary>
		///     Returns the value of a product setting.
		/// </summary>
		/// <param name="name">
		///     The name of the setting.
		/// </param>
		/// <returns>
		///     The value, or null for an unknown name.
		/// </returns>
		public static String GetProductSetting(String name)
		{
			String result;
			// The first matching name wins, so the order of the checks decides the result if two
			// names ever compare equal under Ko.
			if (ODataHelper.Ko("Product", name))
				result = ProductDisplayName;
			else if (ODataHelper.Ko("Edition", name))
				result = EditionName;
			else if (ODataHelper.Ko("Version", name))
				result = "24.0.9175.0";
			else if (ODataHelper.Ko("Datasource", name))
				result = DataSourceName;
			else if (ODataHelper.Ko("NodeId", name))
				result = ProductIdentity.D();
			else if (ODataHelper.Ko("HelpURL", name))
				result = "https://cdn.driverhelp.example/help/RSK/odbc/default.htm";
			else if (ODataHelper.Ko("SKU", name))
				result = "RSK";
			else if (ODataHelper.Ko("Lang", name))
				result = "en";
			else if (ODataHelper.Ko("License", name))
				result = "";
			else if (ODataHelper.Ko("Location", name))
				result = Assembly.GetExecutingAssembly().Location;
			else if (ODataHelper.Ko("Environment", name))
				result = Environment.Version.ToString();
			else if (ODataHelper.Ko("DataSyncVersion", name))
				result = "Standard";
			else if (ODataHelper.Ko("DataSyncCategory", name))
				result = "Source";
			else if (ODataHelper.Ko("AppCfg", name))
				result = "OAUTH_WEB";
			else if (ODataHelper.Ko("DefaultLocation", name))
				result = GetDefaultLocation();
			else if (ODataHelper.Ko("RealDB", name))
				result = "false";
			else if (ODataHelper.Ko("MarketingCategory", name))
				result = "collaboration";
			else if (ODataHelper.Ko("WhiteLabel", name))
				result = "false";
			else if (ODataHelper.Ko("SNO", name))
			{
				// Any exception from the native call makes this setting come back as null, the
				// same result as an unknown name.
				try
				{
					result = NativeBridge.l((bool[])null, (bool[])null, (int[])null);
				}
				catch (Exception)
				{
					result = null;
				}
			}
			else
				result = null;
			// Null means the name matched none of the known settings, or the "SNO" lookup failed.
			return result;
		}

		/// <summary>
		///     Returns the license information.
		/// </summary>
		/// <returns>
		///     The <see cref="LicenseInfo"/>.
		/// </returns>
		public static LicenseInfo GetLicenseInfo()
		{
			// The result comes straight from NativeBridge.cp; null and failures are not handled
			// here.
			LicenseInfo result = NativeBridge.cp();
			return result;
		}

		/// <summary>
		///     Default schema location.
		/// </summary>
		/// <returns>
		///     The <see cref="string"/>.
		/// </returns>
		private static String GetDefaultLocation()
		{
			// The %APPDATA% variable is returned unexpanded, so callers must expand it before
			// using it as a path.
			return "%APPDATA%\\EvdeFen\\SharePoint Data Provider\\Schema";
		}
	}
}
