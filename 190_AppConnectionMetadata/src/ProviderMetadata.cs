/*
 * Answers product-level queries for the driver: named product properties, lists of setting names
 * whose values are passwords, secrets or OAuth tokens, the command keyword string, the filter
 * operators, and driver lookup by alias, which it hands to DriverRegistry. Most lists are static
 * arrays returned by reference, so a caller that writes into one changes it for every later
 * caller. The keyword string is created once under a lock, while the operator array is created
 * lazily without one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace App.ConnectionMetadata {
  internal sealed class ProviderMetadata {
    public static string BuildNumber = "9175";
    public static string ServiceTitle = "SAP Gateway";
    public static string ProductCode = "GCDKA";
    public static string ComponentName = "EvdeFen.ODBC.SAPGateway";
    public static string ProtocolName = "odbc";
    /// <summary>
    /// Built from ProviderInfo.ProductVersion plus a fourth part, e.g. "24.0.9175" becomes
    /// "24.0.9175.0", so it depends on ProviderInfo's static fields being initialised first.
    /// </summary>
    public static string FullVersion = ProviderInfo.ProductVersion + ".0";
    public static string DriverTitle = "EvdeFen ODBC Driver for SAP Gateway 2024";
    public static string[] HiddenPrefixes = new string[] { "_odbc" };
    private static string[] passwordKeys = new string[] { "FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD" };
    private static string[] secretKeys = new string[] { "APIKey", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PKCEVerifier", "PLI", "SourceAuthenticationHeaders", "SSLCert", "SSLServerCert" };
    private static string[] tokenKeys = new string[] { "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp", "SourceAuthenticationHeaders" };
    /// <summary>
    /// Empty rather than null, so GetExcludedKeys can be iterated without a null check.
    /// </summary>
    private static string[] excludedKeys = new string[0];
    private static string[] operators;
    private static object syncRoot = new object();
    private static string commandKeywordList;
    public static bool IsActive = true;

    public static string GetCommandKeywordList() {
      bool lockTaken = false;
      string result;
      try {
        Monitor.Enter(syncRoot, ref lockTaken);
        if (commandKeywordList == null) {
          // Each word ends with a comma, the last one included. It holds the same eleven words as
          // the set built in ProviderInfo.IsCommandKeyword.
          commandKeywordList = "select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,orderby,count,offset,limit,";
        }
        result = commandKeywordList;
      } 
      finally {
        if (lockTaken) {
          Monitor.Exit(syncRoot);
        }
      }
      return result;
    }

    public static string[] GetOperators() {
      string[] result;
      // Built on the first call and cached, so later calls return the same array instance.
      if (operators == null) {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        list.Add("=");
        list.Add("!=");
        list.Add(">");
        list.Add("<");
        list.Add(">=");
        list.Add("<=");
        list.Add("LIKE");
        list.Add("AND");
        list.Add("OR");
        operators = list.ToArray();
      }
      result = operators;
      return result;
    }

    public static ProviderRecord FindDriverByName(string name) {
      return DriverRegistry.FindDriver(name);
    }

    public static string[] GetSecretKeys() {
      return secretKeys;
    }

    public static string[] GetPasswordKeys() {
      return passwordKeys;
    }

    public static string[] GetAllSecretKeys() {
      // Secret names come first, then password names: the 12 secret and 5 password entries give a
      // 17-element array, with "APIKey" at 0 and "FirewallPassword" at 12. A fresh array is built
      // on each call.
      string[] result = new string[secretKeys.Length + passwordKeys.Length];
      Array.Copy(secretKeys, 0, result, 0, secretKeys.Length);
      Array.Copy(passwordKeys, 0, result, secretKeys.Length, passwordKeys.Length);
      return result;
    }

    public static string[] GetTokenKeys() {
      return tokenKeys;
    }

    public static string[] GetExcludedKeys() {
      return excludedKeys;
    }

    public static void EnableFipsCompliance() {
      // Passes one setting, as a key=value string, to a new SettingsWriter; what it changes
      // depends entirely on that class.
      new SettingsWriter().Apply("UseFIPSCompliantAPI=true");
    }

    /// <summary>
    /// Matches name case-insensitively against a fixed chain of property names. Unknown names and a
    /// failed SNO lookup yield null, while "License" and "AppCfg" yield an empty string.
    /// </summary>
    public static string GetProductProperty(string name) {
      string result;
      if (KeywordValidator.EqualsIgnoreCase("Product", name)) {
        result = DriverTitle;
      } else if (KeywordValidator.EqualsIgnoreCase("Edition", name)) {
        result = ProtocolName;
      } else if (KeywordValidator.EqualsIgnoreCase("Version", name)) {
        // A literal that currently equals FullVersion but is not derived from it, so changing
        // ProductVersion does not change this value.
        result = "24.0.9175.0";
      } else if (KeywordValidator.EqualsIgnoreCase("Datasource", name)) {
        result = ServiceTitle;
      } else if (KeywordValidator.EqualsIgnoreCase("NodeId", name)) {
        result = App.ConnectionMetadata.NativeUtil.GetNodeId();
      } else if (KeywordValidator.EqualsIgnoreCase("HelpURL", name)) {
        result = "https://help.example/GCK/odbc/default.htm";
      } else if (KeywordValidator.EqualsIgnoreCase("SKU", name)) {
        result = "GCK";
      } else if (KeywordValidator.EqualsIgnoreCase("Lang", name)) {
        result = "en";
      } else if (KeywordValidator.EqualsIgnoreCase("License", name)) {
        string nul = "";
        result = nul;
      } else if (KeywordValidator.EqualsIgnoreCase("Location", name)) {
        // Path of the assembly containing this code; this can be empty when the assembly was
        // loaded from bytes.
        result = Assembly.GetExecutingAssembly().Location;
      } else if (KeywordValidator.EqualsIgnoreCase("Environment", name)) {
        // Version of the common language runtime, not of the driver.
        result = Environment.Version.ToString();
      } else if (KeywordValidator.EqualsIgnoreCase("DataSyncVersion", name)) {
        result = "Standard";
      } else if (KeywordValidator.EqualsIgnoreCase("DataSyncCategory", name)) {
        result = "Source";
      } else if (KeywordValidator.EqualsIgnoreCase("AppCfg", name)) {
        result = "";
      } else if (KeywordValidator.EqualsIgnoreCase("DefaultLocation", name)) {
        result = GetDefaultLocation();
      } else if (KeywordValidator.EqualsIgnoreCase("RealDB", name)) {
        result = "false";
      } else if (KeywordValidator.EqualsIgnoreCase("MarketingCategory", name)) {
        result = "crmerp";
      } else if (KeywordValidator.EqualsIgnoreCase("WhiteLabel", name)) {
        result = "false";
      } else if (KeywordValidator.EqualsIgnoreCase("SNO", name)) {
        // Any failure while reading the serial number returns null instead of propagating.
        try {
          result = LicenseManager.GetSerialNumber(null, null, null);
          return result;
        } 
        catch (Exception) {
          result = null;
          return result;
        }
      } else {
        result = null;
      }
      return result;
    }

    public static LicenseInfo GetLicenseInfo() {
      return LicenseManager.GetLicenseInfo();
    }

    private static string GetDefaultLocation() {
      // The environment variable is left unexpanded here. The first separator is a fixed
      // backslash, while the later ones follow the platform's separator character.
      string 
        text = "%APPDATA%\\EvdeFen" + Path.DirectorySeparatorChar + "SAPGateway Data Provider" + 
               Path.DirectorySeparatorChar + "Schema";
      return text;
    }
  }
}
