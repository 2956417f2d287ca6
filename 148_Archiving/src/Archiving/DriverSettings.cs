/*
 * Static driver metadata: a comma-joined keyword string, SQL comparison operators, groups of
 * sensitive connection key names, and properties looked up by name. The keyword string is built
 * under a lock, while the operator array is cached on first use without one. GetProductHandle
 * passes its alias to ProductResolver. GetDriverProperty maps a case-insensitive name to a string
 * and gives null for names it does not know. EnableFipsMode and GetProductSettings only hand off
 * to other components.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Archiving {
	internal sealed class DriverSettings {

		/// <summary>
		/// Holds the same 29 names, in the same order, as the feature dictionary in
		/// DriverInfo.AdoProduct. The trailing comma means that splitting on ',' yields an empty
		/// final entry.
		/// </summary>
		public static string GetKeywordList() {
			bool lockTaken = false;
			try {
				// Every call takes the lock, even after the string has been set.
				Monitor.Enter(keywordLock, ref lockTaken);
				if (keywordList == null) {
					keywordList = "assignedid,joins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,groupbycollate,groupbynorelation,subqueries,union,unionall,select,insert,update,delete,merge,bulkinsert,bulkupdate,bulkdelete,create,alter,drop,multiplecats,";
				}
				return keywordList;
			} finally {
				if (lockTaken) {
					Monitor.Exit(keywordLock);
				}
			}
		}

		/// <summary>
		/// Built on the first call and cached. Later calls return that same array instance, so a
		/// change made by one caller is seen by all.
		/// </summary>
		public static string[] GetOperators() {
			if (operators == null) {
				List<String> operatorList = new List<String>();
				operatorList.Add("=");
				operatorList.Add(">");
				operatorList.Add("<");
				operatorList.Add(">=");
				operatorList.Add("<=");
				operatorList.Add("<>");
				operatorList.Add("!=");
				operatorList.Add("LIKE"); 
				operatorList.Add("NOT LIKE");
				operatorList.Add("IN");
				operatorList.Add("NOT IN"); 
				operatorList.Add("IS NULL"); 
				operatorList.Add("IS NOT NULL"); 
				operatorList.Add("ANY"); 
				operatorList.Add("ALL");
				operatorList.Add("EXISTS");
				operatorList.Add("NOT EXISTS");
				operators = operatorList.ToArray();
			}
			return operators;
		}

		/// <summary>
		/// Returns null when the alias is unknown or when ProductResolver finds no entry for it.
		/// </summary>
		public static ColumnReader GetProductHandle(string providerRefAlias) {
			ColumnReader reader = ProductResolver.FindProduct(providerRefAlias);

			return reader;
		}

		/// <summary>
		/// Returns the stored array itself, not a copy. The same holds for GetPasswordKeys,
		/// GetTokenKeys and GetEmptyKeys.
		/// </summary>
		public static string[] GetSecretKeys() {
			return secretKeys;
		}

		public static string[] GetPasswordKeys() {
			return passwordKeys;
		}

		/// <summary>
		/// Builds a new array of 13 secret keys followed by 8 password keys, 21 in all. The result
		/// is grouped by kind, not sorted across both lists.
		/// </summary>
		public static string[] GetAllSensitiveKeys() {
			string[] rsyncKeys = new string[secretKeys.Length + passwordKeys.Length];
			Array.Copy(secretKeys, 0, rsyncKeys, 0, secretKeys.Length);
			Array.Copy(passwordKeys, 0, rsyncKeys, secretKeys.Length, passwordKeys.Length);
			return rsyncKeys;
		}

		/// <summary>
		/// These public fields are not readonly. GetDriverProperty reads EditionName, ProtocolName
		/// and DataSourceName at call time, so reassigning them changes its results. "Version",
		/// however, returns a literal that does not follow FullVersion.
		/// </summary>
		public static string BuildNumber = "9337";
		public static string DataSourceName = "MySQL";
		public static string ProductCode = "DMDKA";
		public static string AssemblyName = "EvdeFen.ODBC.MySQL";
		public static string ProtocolName = "odbc";
		public static string FullVersion = "24.0.9337.0";
		public static string EditionName = "EvdeFen ODBC Driver for MySQL 2024";
		public static string[] DriverAliases = { "_odbc" };
		private static string[] passwordKeys = { "FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD", "SSHClientCertPassword", "SSHPassword", "SSLClientCertPassword" };
		private static string[] secretKeys = { //keys must be in alphabetical order
			"AWSAccessKey", "AWSSecretKey", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSHClientCert", "SSLCert", "SSLClientCert", "SSLServerCert"};

		private static string[] tokenKeys = { //keys must be in alphabetical order
			"OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp" };
		/// <summary>
		/// A shared empty array, handed out instead of allocating a new one per call.
		/// </summary>
		private static string[] emptyKeys = { };
		private static string[] operators;

		private static object keywordLock = new object();
		private static string keywordList = null;
		public static bool IsEnabled = true;

		public static string[] GetTokenKeys() {
			return tokenKeys;
		}

		public static string[] GetEmptyKeys() {
			return emptyKeys;
		}

		public static void EnableFipsMode() {
			// The setting is passed as a key=value string to a new ProxyChannel. Nothing is
			// returned or kept here.
			ProxyChannel channel = new ProxyChannel();
			channel.ResolveName("UseFIPSCompliantAPI=true");
		}

		/// <summary>
		/// Matching is case-insensitive. For example, "datasource" returns DataSourceName, an
		/// unknown name such as "Foo" returns null, and "License" returns an empty string rather
		/// than null.
		/// </summary>
		public static string GetDriverProperty(string name) {
			string result;
			if (StringUtil.EqualsIgnoreCase("Product", name)) {
				result = EditionName;
			} else if (StringUtil.EqualsIgnoreCase("Edition", name)) {
				result = ProtocolName;
			} else if (StringUtil.EqualsIgnoreCase("Version", name)) {
				result = "24.0.9337.0";
			} else if (StringUtil.EqualsIgnoreCase("Datasource", name)) {
				result = DataSourceName;
			} else if (StringUtil.EqualsIgnoreCase("NodeId", name)) {
				// Computed on each call rather than cached.
				result = NodeIdentity.GetNodeId();
			} else if (StringUtil.EqualsIgnoreCase("HelpURL", name)) {
				result = "https://help.example/help/DMK/odbc/default.htm";
			} else if (StringUtil.EqualsIgnoreCase("SKU", name)) {
				result = "DMK";
			} else if (StringUtil.EqualsIgnoreCase("Lang", name)) {
				result = "en";
			} else if (StringUtil.EqualsIgnoreCase("License", name)) {
				result = "";
			} else if (StringUtil.EqualsIgnoreCase("Location", name)) {
				result = Assembly.GetExecutingAssembly().Location;
			} else if (StringUtil.EqualsIgnoreCase("Environment", name)) {
				// Reports the version of the running .NET runtime.
				result = Environment.Version.ToString();
			} else if (StringUtil.EqualsIgnoreCase("DataSyncVersion", name)) {
				result = "Starter"; 
			} else if (StringUtil.EqualsIgnoreCase("DataSyncCategory", name)) {
				result = "Source,Destination"; 
			} else if (StringUtil.EqualsIgnoreCase("AppCfg", name)) {
				result = "CHECK_COLUMN_SUPPORTED"; 
			} else if (StringUtil.EqualsIgnoreCase("DefaultLocation", name)) {
				// The path is returned with %APPDATA% unexpanded, so expanding it is left to the
				// caller.
				result = GetDefaultLocation(); 
			} else if (StringUtil.EqualsIgnoreCase("RealDB", name)) {
				result = "true"; 
			} else if (StringUtil.EqualsIgnoreCase("MarketingCategory", name)) {
				result = "database,relational"; 
			} else if (StringUtil.EqualsIgnoreCase("WhiteLabel", name)) {
				result = "false"; 
			} else if (StringUtil.EqualsIgnoreCase("SNO", name)) {
				// A failed serial-number lookup returns null. This is the same result as an
				// unknown name, so callers cannot tell the two apart.
				try { 
					result = ProductRuntime.GetSerialNumber(null, null, null); 
				} catch(Exception) { 
					result = null; 
				}
			} else {
				result = null;
			}
			return result;
		}

		private static String GetDefaultLocation() {
			return "%APPDATA%\\EvdeFen\\MySQL Data Provider\\Schema";
		}

		public static ProductSettings GetProductSettings() {
			ProductSettings settings = ProductRuntime.GetSettings();
			return settings;
		}
	}
}
