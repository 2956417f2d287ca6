/*
 * Holds fixed descriptive settings for one data provider and turns lookup keys into values or
 * connector objects. The static constructor of ProviderSettings fills its public fields and
 * property-name lists once. Callers then read them through the getters, or ask GetProviderInfo for
 * a value by key name. FindConnector hands a key to ConnectorFactory, which finds the key's
 * position in ConnectorKeys, reads the type name at the same position in connectorTypes, and
 * builds the matching IConnector inside a ConnectorWrapper. The only state set after construction
 * is the lazily filled feature string and excluded-property array.
 */
using App.Records;

using System;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;

namespace App.Records {
  internal sealed class ProviderSettings {
    /// <summary>
    /// Runs once, before any static member is first used. IsInitialized is assigned last, so it
    /// reads true only after every list and the lock object exist.
    /// </summary>
    static ProviderSettings() {
      BuildNumber = "8389";
      DataSourceName = "Mailchimp";
      ReleaseCode = "CMRHA";
      ProviderNamespace = "System.Data.CData.MailChimp";
      Edition = "Fire Provider .NET 4.0";
      Version = "22.0.8389.0";
      ProductName = "CData ODBC Driver for Mailchimp 2022";
      // GetSensitiveProperties places these names after the secret names in its combined array.
      passwordProperties = new string[]{ "FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD"     };
      secretProperties = new string[]{ "APIKey", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthVerifier", "OEMKey", "PLI"                 };
      // OAuthAccessToken appears in the secret, OAuth-token and token lists, so one name can
      // belong to several groups.
      oauthTokenProperties = new string[]{ "OAuthAccessToken", "OAuthExpiresIn", "OAuthTokenTimestamp" };
      tokenProperties = new string[]{ "OAuthAccessToken" };
      syncRoot = new object();
      IsInitialized = true;
    }

    public static string BuildNumber;
    public static string DataSourceName;
    public static string ReleaseCode;
    public static string ProviderNamespace;
    public static string Edition;
    public static string Version;
    public static string ProductName;
    private static string[] passwordProperties;
    private static string[] secretProperties;
    private static string[] oauthTokenProperties;
    private static string[] tokenProperties;
    private static string[] excludedProperties;
    private static object syncRoot;
    private static string supportedFeatures;
    public static bool IsInitialized;

    /// <summary>
    /// The lock lets only the first caller set the string while other callers wait, so every later
    /// call returns the same instance. The trailing comma is part of the stored value.
    /// </summary>
    public static string GetSupportedFeatures () {
      bool lockTaken = false;
      string result;
      try {
        System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
        if ((supportedFeatures == null)) {
          supportedFeatures = "oauth,assignedid,limit,select,insert,update,delete,";
        }
        result = supportedFeatures;
      }
      finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(syncRoot);
        }
      }
      return result;
    }

    /// <summary>
    /// Takes no lock, unlike GetSupportedFeatures. The list is never filled, so the result is
    /// always a zero-length array, and two first calls at once may each store their own empty
    /// array.
    /// </summary>
    public static string[] GetExcludedProperties () {
      if ((excludedProperties == null)) {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        excludedProperties = list.ToArray();
      }
      string[] result = excludedProperties;
      return result;
    }

    public static App.Records.ConnectorWrapper FindConnector (string str) {
      App.Records.ConnectorWrapper result = App.Records.ConnectorFactory.CreateConnector(str);
      return result;
    }

    /// <summary>
    /// Returns the stored array itself, so a caller that changes an element changes what every
    /// later caller sees. The other list getters behave the same way.
    /// </summary>
    public static string[] GetSecretProperties () {
      string[] result = secretProperties;
      return result;
    }

    public static string[] GetPasswordProperties () {
      string[] result = passwordProperties;
      return result;
    }

    /// <summary>
    /// Builds a new array on each call. With the 7 secret names and 5 password names, the result
    /// has 12 entries: secrets at indexes 0 to 6 and passwords at 7 to 11.
    /// </summary>
    public static string[] GetSensitiveProperties () {
      string[] arr = new string[(secretProperties.Length + passwordProperties.Length)];
      Array.Copy(secretProperties, 0, arr, 0, secretProperties.Length);
      Array.Copy(passwordProperties, 0, arr, secretProperties.Length, passwordProperties.Length);
      string[] result = arr;
      return result;
    }

    public static string[] GetOAuthTokenProperties () {
      string[] result = oauthTokenProperties;
      return result;
    }

    public static string[] GetTokenProperties () {
      string[] result = tokenProperties;
      return result;
    }

    public static void EnableFipsCompliance () {
      new App.Records.ConnectionStringBuilder().m("UseFIPSCompliantAPI=true");
    }

    /// <summary>
    /// Tests the key against each name in turn with PropertyChecker.NI, and the first match wins.
    /// Unknown keys and "SNO" both yield null, so callers must handle null.
    /// </summary>
    public static string GetProviderInfo (string str) {
      string result;
      if (App.Records.PropertyChecker.NI("Product", str)) {
        result = ProductName;
      }
      else if (App.Records.PropertyChecker.NI("Edition", str)) {
        result = Edition;
      }
      else if (App.Records.PropertyChecker.NI("Version", str)) {
        // Returns a literal that matches the Version field's initial value. Because the public
        // field can be reassigned, a later change to Version is not reflected here.
        result = "22.0.8389.0";
      }
      else if (App.Records.PropertyChecker.NI("Datasource", str)) {
        result = DataSourceName;
      }
      else if (App.Records.PropertyChecker.NI("NodeId", str)) {
        // Asks NodeIdProvider.q for a value on every call instead of caching it.
        result = App.Records.NodeIdProvider.q();
      }
      else if (App.Records.PropertyChecker.NI("HelpURL", str)) {
        result = "https://help.provider.example/help/CMH/fire/default.htm";
      }
      else if (App.Records.PropertyChecker.NI("SKU", str)) {
        result = "CMH";
      }
      else if (App.Records.PropertyChecker.NI("Lang", str)) {
        result = "en";
      }
      else if (App.Records.PropertyChecker.NI("License", str)) {
        result = "";
      }
      else if (App.Records.PropertyChecker.NI("Location", str)) {
        result = Assembly.GetExecutingAssembly().Location;
      }
      else if (App.Records.PropertyChecker.NI("Environment", str)) {
        result = System.Environment.Version.ToString();
      }
      else if (App.Records.PropertyChecker.NI("DataSyncVersion", str)) {
        result = "Standard";
      }
      else if (App.Records.PropertyChecker.NI("DataSyncCategory", str)) {
        result = "Source";
      }
      else if (App.Records.PropertyChecker.NI("AppCfg", str)) {
        result = "";
      }
      else if (App.Records.PropertyChecker.NI("DefaultLocation", str)) {
        // The path still contains %APPDATA% unexpanded, so the caller must expand it before using
        // it.
        result = GetDefaultSchemaLocation();
      }
      else if (App.Records.PropertyChecker.NI("RealDB", str)) {
        result = "false";
      }
      else if (App.Records.PropertyChecker.NI("MarketingCategory", str)) {
        result = "marketing";
      }
      else if (App.Records.PropertyChecker.NI("WhiteLabel", str)) {
        result = "false";
      }
      else if (App.Records.PropertyChecker.NI("SNO", str)) {
        result = null;
      }
      else {
        result = null;
      }

      return result;
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    public static App.Records.ConnectorHandle GetEmptyHandle () {
      App.Records.ConnectorHandle result = null;
      return result;
    }

    private static string GetDefaultSchemaLocation () {
      string result = "%APPDATA%\\CData\\MailChimp Data Provider\\Schema";
      return result;
    }
  }
}

namespace App.Records {
  internal class ConnectorFactory {
    static ConnectorFactory() {
      // The two arrays are parallel: the key at index i selects the type name at index i, for
      // example "cloudhub" at index 1 selects "datahubh". Both hold 8 entries, and they must keep
      // the same length and order.
      ConnectorKeys = new string[]{ "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls"    , "rssis"  , "bt"     };
      connectorTypes = new string[]{ "ado", "datahubh"  , "odatah"    , "synch", "connector", "xls"    , "rssis"  , "bt"     };
    }

    public static readonly string[] ConnectorKeys;

    private static readonly string[] connectorTypes;

    /// <summary>
    /// Searches linearly with a current-culture, case-insensitive match and stops at the first hit.
    /// For example, "SYNC" matches index 3, maps to "synch" and yields a wrapped SyncConnector. A
    /// null or unknown key leaves num at -1 and returns null.
    /// </summary>
    public static App.Records.ConnectorWrapper CreateConnector (string key) {
      int num = -1;
      int j = 0;

      while ((j < ConnectorKeys.Length)) {
        if (ConnectorKeys[j].Equals(key, StringComparison.CurrentCultureIgnoreCase)) {
          num = j;
          break;
        }
        j++;
      }
      App.Records.ConnectorWrapper result;
      if ((num == -1)) {
        result = null;
      }
      else {
        IConnector connector = CreateInstance(connectorTypes[num]);
        if ((connector == null)) {
          result = null;
        }
        else {
          result = new App.Records.ConnectorWrapper(connector);
        }
      }
      return result;
    }

    /// <summary>
    /// Each name in connectorTypes has a branch here, so the null result is reached only by names
    /// outside that table.
    /// </summary>
    private static IConnector CreateInstance (string str) {
      IConnector result;
      if (("ado").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.AdoConnector();
      }
      else if (("datahubh").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.DataHubConnector();
      }
      else if (("odatah").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.ODataConnector();
      }
      else if (("synch").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.SyncConnector();
      }
      else if (("connector").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        // The "connector" type name, reached through the key "arcesb", builds a
        // ConnectionPropertyTable used as the IConnector.
        result = new App.Records.ConnectionPropertyTable();
      }
      else if (("xls").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.XlsConnector();
      }
      else if (("rssis").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.RssConnector();
      }
      else if (("bt").Equals(str, StringComparison.CurrentCultureIgnoreCase)) {
        result = new App.Records.BtConnector();
      }
      else {
        result = null;
      }

      return result;
    }
  }
}
