/*
 * Holds the driver's fixed identity strings, the names of sensitive connection properties, and the
 * SQL keyword and operator lists. GetBuiltInSetting looks up named built-in settings. All members
 * are static, and only GetSqlKeywords locks, on syncRoot, around its lazy setup. Connector lookups
 * go to ConnectorRegistry and license queries to LicenseManager.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.ComponentModel;
namespace QueryRewriting { 
internal sealed class DriverSettings {
public static string BuildNumber = "9175";

public static string DataSourceName = "ServiceNow";

public static string ProductKey = "BNDKA";

public static string ProviderName = "EvdeFen.ODBC.ServiceNow";

public static string EditionName = "odbc";

public static string DisplayVersion = "24.0.9175.0";

public static string ProductName = "EvdeFen ODBC Driver for ServiceNow 2024";

public static string[] ReservedPrefixes = new string[] {"_odbc"};

/// <summary>
/// The getters return these arrays themselves, not copies, so callers must treat them as read-only.
/// </summary>
private static string[] passwordProperties = new string[6] {"FirewallPassword","OdaPassword","Password","ProxyPassword","PWD","SSOPassword"};

private static string[] secretProperties = new string[9] {"OAuthAccessToken","OAuthClientSecret","OAuthEncryptKey","OAuthRefreshToken","OAuthVerifier","OEMKey","PLI","SSLCert","SSLServerCert"};

private static string[] oauthProperties = new string[5] {"OAuthAccessToken","OAuthExpiresIn","OAuthRefreshContext","OAuthRefreshToken","OAuthTokenTimestamp"};

private static string[] emptyProperties = new string[0];

public static string GetSqlKeywords() {
lock (syncRoot) {
// The keyword list is comma-separated and ends with a trailing comma.
if (sqlKeywords == null) {sqlKeywords = "oauth,like,orderby,select,insert,update,delete,getdeleted,replicate,min,max,avg,sum,count,limit,";}
return sqlKeywords;
}
}

private static object syncRoot = new object();

private static string sqlKeywords = null;

private static string[] operators = null;

public static string[] GetOperators() {
// The operator list is built lazily without a lock, so simultaneous first calls may each build a
// list. The last assignment wins, and every build has the same contents.
if (operators == null) {
List<string> list = new List<string>();
list.Add("=");
list.Add(">");
list.Add("<");
list.Add(">=");
list.Add("<=");
list.Add("<>");
list.Add("!=");
list.Add("IS NULL");
list.Add("IS NOT NULL");
list.Add("AND");
list.Add("OR");
list.Add("LIKE");
list.Add("NOT LIKE");
list.Add("CONTAINS");
list.Add("IN");
operators = list.ToArray();
}
return operators;
}

public static ConnectorInfo GetConnector(string name) {
ConnectorInfo r = ConnectorRegistry.FindConnector(name);
return r;
}

public static bool IsEnabled = true;

public static string[] GetSecretProperties() {
return secretProperties;
}

public static string[] GetPasswordProperties() {
return passwordProperties;
}

/// <summary>
/// Builds a new array on each call, with the 9 secrets first and then the 6 passwords, for 15
/// entries.
/// </summary>
public static string[] GetAllSecretProperties() {
string[] all = new string[secretProperties.Length + passwordProperties.Length];
System.Array.Copy(secretProperties, 0, all, 0, secretProperties.Length);
System.Array.Copy(passwordProperties, 0, all, secretProperties.Length, passwordProperties.Length);
return all;
}

public static string[] GetOAuthProperties() {
return oauthProperties;
}

public static string[] GetEmptyProperties() {
return emptyProperties;
}

public static void EnableFipsApi() {
new TlsChannel().P("UseFIPSCompliantAPI=true");
}

/// <summary>
/// Each candidate name is tested in turn, and the first one that passes decides the result. A name
/// that passes none returns null.
/// </summary>
public static string GetBuiltInSetting(string name) {
if (ImportHelpers.Cr("Product", name)) {return ProductName;}
if (ImportHelpers.Cr("Edition", name)) {return EditionName;}
// This is a separate literal from DisplayVersion, so changing one without the other makes them
// disagree.
if (ImportHelpers.Cr("Version", name)) {return "24.0.9175.0";}
if (ImportHelpers.Cr("Datasource", name)) {return DataSourceName;}
if (ImportHelpers.Cr("NodeId", name)) {return PlatformInfo.J();}
if (ImportHelpers.Cr("HelpURL", name)) {return "https://docs.example/help/BNK/odbc/default.htm";}
if (ImportHelpers.Cr("SKU", name)) {return "BNK";}
if (ImportHelpers.Cr("Lang", name)) {return "en";}
if (ImportHelpers.Cr("License", name)) {return "";}
// This is the file path of the assembly that contains this code.
if (ImportHelpers.Cr("Location", name)) {return System.Reflection.Assembly.GetExecutingAssembly().Location;}
// This is the runtime version, not an operating-system name.
if (ImportHelpers.Cr("Environment", name)) {return System.Environment.Version.ToString();}
if (ImportHelpers.Cr("DataSyncVersion", name)) {return "Standard";}
if (ImportHelpers.Cr("DataSyncCategory", name)) {return "Source";}
if (ImportHelpers.Cr("AppCfg", name)) {return "";}
// The %APPDATA% token is returned unexpanded, so callers must expand it themselves.
if (ImportHelpers.Cr("DefaultLocation", name)) {return GetDefaultLocation();}
if (ImportHelpers.Cr("RealDB", name)) {return "false";}
if (ImportHelpers.Cr("MarketingCategory", name)) {return "crmerp";}
if (ImportHelpers.Cr("WhiteLabel", name)) {return "false";}
// Any exception while reading the license text becomes null, the same result as an unknown name.
if (ImportHelpers.Cr("SNO", name)) {try { return LicenseManager.GetLicenseText(null, null, null); } catch (Exception) { return null; }}
return null;
}

public static LicenseInfo GetSystemInfo() {
LicenseInfo k = LicenseManager.GetLicense();
return k;
}

private static string GetDefaultLocation() {
string defloc = "%APPDATA%\\EvdeFen\\ServiceNow Data Provider\\Schema";
return defloc;
}
}
}
