/*
 * Holds fixed identity strings and lists of connection-property names for the provider, and
 * answers lookups against them by name. Callers use the getters to learn which properties count as
 * passwords, sensitive values or OAuth tokens. GetDefaultValue maps a setting name either to a
 * constant or to a value computed at call time. FindProvider passes straight through to
 * ProviderLocator. The keyword and operator lists are built on first request and then reused.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QueryEngine {
	internal sealed class ProviderConfig {
		public static string BuildNumber = "8389";

		public static string DataSource = "Gmail";

		public static string ProductCode = "DLRHA";

		public static string ProviderNamespace = "System.Data.CData.Gmail";

		public static string Edition = "Fire Provider .NET 4.0";

		public static string ProductVersion = "22.0.8389.0";

		public static string Product = "CData ODBC Driver for Gmail 2022";

		private static string[] passwordProperties = ((new string[]{"FirewallPassword","OAuthJWTCertPassword","OdaPassword","Password","ProxyPassword","PWD"}));

		private static string[] sensitiveProperties = ((new string[]{"OAuthAccessToken","OAuthClientSecret","OAuthEncryptKey","OAuthJWTCert","OAuthRefreshToken","OAuthVerifier","OEMKey","PLI"}));

		private static string[] tokenProperties = ((new string[]{"OAuthAccessToken","OAuthExpiresIn","OAuthRefreshToken","OAuthTokenTimestamp"}));

		private static string[] accessTokenProperties = ((new string[]{"OAuthAccessToken"}));

		private static string[] operators;

		private static object keywordsLock = new object();

		private static string keywords;

		public static bool initialized = true;

		/// <summary>
		/// The keyword string is created under keywordsLock, so concurrent first calls all get the
		/// same string. The list ends with a trailing comma.
		/// </summary>
		public static string GetKeywords() {
			lock(keywordsLock) {
				if (keywords == null) {
					keywords = "oauth,assignedid,count,limit,like,select,insert,update,delete,replicate,";
				}
				return keywords;
			}
		}
		
		/// <summary>
		/// The array is built on the first call and stored in operators. Later calls return that
		/// same array instance.
		/// </summary>
		public static string[] GetOperators() {
			if (operators == null) {
				List<string> list = new List<string>();
				list.Add("=");
				list.Add(">");
				list.Add("<");
				list.Add(">=");
				list.Add("<=");
				list.Add("<>");
				list.Add("!=");
				list.Add("AND");
				list.Add("OR");
				list.Add("BETWEEN");
				list.Add("IN");
				operators = list.ToArray();
			}
			return operators;
		}
		
		public static ProviderHandle2 FindProvider(string providerName) {
			ProviderHandle2 result = ProviderLocator.FindProvider(providerName);
			return result;
		}
		
		/// <summary>
		/// This getter and the others like it return the stored arrays themselves, not copies. A
		/// caller that writes into one changes what every later caller sees.
		/// </summary>
		public static string[] GetSensitiveProperties() {
			string[] result = sensitiveProperties;
			return result;
		}
		
		public static string[] GetPasswordProperties() {
			string[] result = passwordProperties;
			return result;
		}
		
		/// <summary>
		/// A new array is built on each call, with the sensitive names first and the password names
		/// after them. With 8 sensitive and 6 password names, the result has 14 entries: indexes
		/// 0–7 hold the sensitive names and 8–13 the password names.
		/// </summary>
		public static string[] GetAllSensitiveProperties() {
			string[] array = new string[sensitiveProperties.Length + passwordProperties.Length];
			Array.Copy(sensitiveProperties, 0, array, 0, sensitiveProperties.Length);
			Array.Copy(passwordProperties, 0, array, sensitiveProperties.Length, passwordProperties.Length);
			string[] result = array;
			return result;
		}
		
		public static string[] GetTokenProperties() {
			string[] result = tokenProperties;
			return result;
		}
		
		public static string[] GetAccessTokenProperties() {
			string[] result = accessTokenProperties;
			return result;
		}
		
		/// <summary>
		/// The setting is passed to a newly created ConnectionStringBuilder, which is not kept
		/// afterward.
		/// </summary>
		public static void EnableFipsCompliance() {
			new ConnectionStringBuilder().v("UseFIPSCompliantAPI=true");
		}
		
		/// <summary>
		/// Names are tested one by one with StringUtil.Qn in a fixed order, and the first match
		/// wins. An unmatched name returns null, and so does "SNO". The Version result is a literal
		/// that equals ProductVersion's initial value, so changing one does not change the other.
		/// NodeId, Location, Environment and DefaultLocation are computed on each call.
		/// </summary>
		public static string GetDefaultValue(string name) {
			if (StringUtil.Qn("Product", name)) {
				return Product;
			}
			if (StringUtil.Qn("Edition", name)) {
				return Edition;
			}
			if (StringUtil.Qn("Version", name)) {
				return "22.0.8389.0";
			}
			if (StringUtil.Qn("Datasource", name)) {
				return ProviderConfig.DataSource;
			}
			if (StringUtil.Qn("NodeId", name)) {
				return LicenseCrypto.C();
			}
			if (StringUtil.Qn("HelpURL", name)) {
				return "https://docs.example/help/DLH/fire/default.htm";
			}
			if (StringUtil.Qn("SKU", name)) {
				return "DLH";
			}
			if (StringUtil.Qn("Lang", name)) {
				return "en";
			}
			if (StringUtil.Qn("License", name)) {
				return "";
			}
			if (StringUtil.Qn("Location", name)) {
				// Location is the file path of the assembly that contains this code, found through
				// reflection.
				return Assembly.GetExecutingAssembly().Location;
			}
			if (StringUtil.Qn("Environment", name)) {
				return Environment.Version.ToString();
			}
			if (StringUtil.Qn("DataSyncVersion", name)) {
				return "Enterprise";
			}
			if (StringUtil.Qn("DataSyncCategory", name)) {
				return "Source";
			}
			if (StringUtil.Qn("AppCfg", name)) {
				return "OAUTH_WEB";
			}
			if (StringUtil.Qn("DefaultLocation", name)) {
				return ProviderConfig.GetDefaultLocation();
			}
			if (StringUtil.Qn("RealDB", name)) {
				return "false";
			}
			if (StringUtil.Qn("MarketingCategory", name)) {
				return "Other";
			}
			if (StringUtil.Qn("WhiteLabel", name)) {
				return "false";
			}
			if (StringUtil.Qn("SNO", name)) {
				return null;
			}
			return null;
		}
		
		/// <summary>
		/// No telemetry handler is supplied, so callers always receive null.
		/// </summary>
		public static TelemetryReporter GetDefaultHandler() {
			TelemetryReporter result = null;
			return result;
		}
		
		/// <summary>
		/// The %APPDATA% token is returned as written; it is not expanded here.
		/// </summary>
		private static string GetDefaultLocation() {
			string result = "%APPDATA%\\CData\\Gmail Data Provider\\Schema";
			return result;
		}
	}
}
