/*
 * Holds the provider's fixed identity strings and its connection-setting defaults as static
 * members, so callers read them without making an instance. GetPropertyValue maps a key to one of
 * those strings or to a value computed at call time. BuildPropertyMetadata returns the full table
 * of connection settings as one flat string array wrapped in a ProviderPropertyList.
 * GetSqlKeywords and GetOperators build their results once and cache them in static fields, the
 * first under _lock. The other methods build a fresh result on each call, and the names from
 * GetSecretPropertyNames match keys in the metadata table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QueryEngine {
/// <summary>
/// The class has only static members. Every public field is static and not readonly, so an
/// assignment anywhere else changes what GetPropertyValue and the connection class report from then
/// on.
/// </summary>
internal sealed class ProviderDefaults {
  /// <summary>
  /// BuildNumber is its own literal and is not derived from ProductVersion. It matches the third
  /// part of ProductVersion: splitting "19.0.7374.0" on dots gives "7374". Changing one leaves the
  /// other as it was.
  /// </summary>
  public static string BuildNumber = "7374";

  public static string ShortProductName = "Garoon";

  public static string ProductCode = "URREA";

  public static string ProviderNamespace = "System.Data.CData.Garoon"; 

  /// <summary>
  /// Passed to the NativeConnection constructor when a connection initializes.
  /// </summary>
  public static string ClientName = "Excel Add-In .NET 4.0";

  /// <summary>
  /// assembly Version 
  /// </summary>
  public static string ProductVersion = "19.0.7374.0"; 

  /// <summary>
  /// Returned both for the "Product" key of GetPropertyValue and as the connection's DataSource.
  /// </summary>
  public static string ProductDisplayName = "CData ADO.NET Provider for Garoon 2019J"; 



  /// <summary>
  /// Guards only the lazy set-up of _sqlKeywords; _operators is filled without it.
  /// </summary>
  private static object _lock = new object();
  private static String[] _operators;
  /// <summary>
  /// Stays null until the first GetSqlKeywords call.
  /// </summary>
  private static string _sqlKeywords;
  public static bool IsEnabled = true;


  /// <summary>
  /// Returns a comma-separated list that ends in a comma, so String.Split on ',' yields six
  /// keywords, select through orderby, followed by an empty last element. The lock makes concurrent
  /// first callers see a single assignment, and each later call still takes the lock.
  /// </summary>
  public static string GetSqlKeywords() {
    lock (_lock) {
      if ((_sqlKeywords == null)) {
        _sqlKeywords = "select,update,insert,upsert,delete,orderby,";
      }
      return _sqlKeywords;
    }
  }

  /// <summary>
  /// Builds a one-element array holding "=" on the first call and then returns that same array
  /// instance every time. A caller that writes into it changes what all later callers get.
  /// </summary>
  public static String[] GetOperators() {
    if ((_operators == null)) {
      List<string> arrayList = new List<String>();
      arrayList.Add("=");
      _operators = arrayList.ToArray();
    }
    return _operators;
  }

  /// <summary>
  /// Builds a new array on each call, so callers can modify it without affecting others. The six
  /// names are spelled exactly as the keys, the last string of each record, of the matching entries
  /// in BuildPropertyMetadata.
  /// </summary>
  public static string[] GetSecretPropertyNames() {
    List<string> arrayList = new List<String>();
    arrayList.Add("BasicAuthPassword");
    arrayList.Add("FirewallPassword");
    arrayList.Add("OdaPassword");
    arrayList.Add("Password");
    arrayList.Add("ProxyPassword");
    arrayList.Add("SSLClientCertPassword");
    return arrayList.ToArray();
  }

  /// <summary>
  /// Tests the key against each known name in a fixed order with StringHelper.KeyEquals and returns
  /// on the first match. Some values come from the static fields or constants, while NodeId,
  /// Location, Environment, DefaultLocation and SNO are worked out anew on every call. A key that
  /// matches nothing falls through to null.
  /// </summary>
  public static String GetPropertyValue(String s) {
    if ((StringHelper.KeyEquals("Product", s))) {
      return ProviderDefaults.ProductDisplayName;
    } else if ((StringHelper.KeyEquals("Version", s))) {
      return ProviderDefaults.ProductVersion;
    } else if ((StringHelper.KeyEquals("Datasource", s))) {
      return ProviderDefaults.ShortProductName;
    } else if ((StringHelper.KeyEquals("NodeId", s))) {
      // Asks MachineInfo for the node identifier on every call; nothing is cached here.
      return MachineInfo.GetNodeId();
    } else if ((StringHelper.KeyEquals("HelpURL", s))) {
      return "https://help.provider.example/URE/xls/default.htm";
    } else if ((StringHelper.KeyEquals("SKU", s))) {
      return "URE";
    } else if ((StringHelper.KeyEquals("License", s))) {
      return "";
    } else if ((StringHelper.KeyEquals("Location", s))) {
      // Path of the assembly that contains this class, found through reflection at call time.
      return System.Reflection.Assembly.GetExecutingAssembly().Location;
    } else if ((StringHelper.KeyEquals("Environment", s))) {
      // Version of the running common language runtime from Environment.Version, as a dotted
      // number string.
      return System.Environment.Version.ToString();
    } else if ((StringHelper.KeyEquals("DataSyncVersion", s))) {
      return "Enterprise";
    } else if ((StringHelper.KeyEquals("DataSyncCategory", s))) {
      return "Source";
    } else if ((StringHelper.KeyEquals("AppCfg", s))) {
      return "";
    } else if ((StringHelper.KeyEquals("DefaultLocation", s))) {
      // Same text as the Location entry's default in BuildPropertyMetadata, but each is a separate
      // literal.
      return ProviderDefaults.GetDefaultLocation();
    } else if ((StringHelper.KeyEquals("RealDB", s))) {
      return "false";
    } else if ((StringHelper.KeyEquals("SNO", s))) {
      // Any exception from GetSerialNumber is caught and reported as null, the same result an
      // unknown key gives.
      try {
        return LicenseManager.GetSerialNumber(null, null, null);
      } catch (Exception) {
        return null;
      }
    }

    return null;
  }


  /// <summary>
  /// Describes every connection setting as records of eleven consecutive strings in one flat list,
  /// 44 records and 484 strings in all, ordered by key. In each record the first string is the
  /// display name, the third the type (bool, string or int), the fourth a comma-separated list of
  /// allowed values or empty, the fifth the default, the sixth a category, and the eleventh the
  /// key. The key is the display name without spaces. Add or remove all eleven strings together, or
  /// every later record shifts out of line.
  /// </summary>
  public static ProviderPropertyList BuildPropertyMetadata() {
    List<string> arrayList = new List<String>();
    // Worked record: display name "Auto Cache", type bool, no allowed-value list, default "false",
    // category Caching, key AutoCache.
    arrayList.Add("Auto Cache");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("AutoCache");
    // The second and eighth strings are empty and the ninth is "false" in every record.
    arrayList.Add("Basic Auth Password");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Authentication");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("BasicAuthPassword");
    arrayList.Add("Basic Auth User");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Authentication");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("BasicAuthUser");
    arrayList.Add("Cache Connection");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("CacheConnection");
    arrayList.Add("Cache Location");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // The default path keeps %APPDATA% unexpanded in the string.
    arrayList.Add("%APPDATA%\\CData\\Garoon Data Provider");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("CacheLocation");
    arrayList.Add("Cache Metadata");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("CacheMetadata");
    arrayList.Add("Cache Provider");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("CacheProvider");
    arrayList.Add("Cache Tolerance");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // The numeric default is stored as text because the declared type is string.
    arrayList.Add("600");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("CacheTolerance");
    // The tenth string is "true" only here and in the ProxyPassword and SSLClientCertPassword
    // records.
    arrayList.Add("Firewall Password");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Firewall");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("true");
    arrayList.Add("FirewallPassword");
    arrayList.Add("Firewall Port");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Firewall");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("FirewallPort");
    arrayList.Add("Firewall Server");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Firewall");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("FirewallServer");
    arrayList.Add("Firewall Type");
    arrayList.Add("");
    arrayList.Add("string");
    // Four allowed values, and the default NONE is one of them.
    arrayList.Add("NONE,TUNNEL,SOCKS4,SOCKS5");
    arrayList.Add("NONE");
    arrayList.Add("Firewall");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("FirewallType");
    arrayList.Add("Firewall User");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Firewall");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("FirewallUser");
    arrayList.Add("Location");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // The same literal that GetDefaultLocation returns; the two are not linked, so editing one
    // does not change the other.
    arrayList.Add("%APPDATA%\\CData\\Garoon Data Provider\\Schema");
    arrayList.Add("Schema");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Location");
    arrayList.Add("Logfile");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Logging");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Logfile");
    arrayList.Add("Max Log File Count");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Logging");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("MaxLogFileCount");
    arrayList.Add("Max Log File Size");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // This default carries a unit suffix inside the string.
    arrayList.Add("100MB");
    arrayList.Add("Logging");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("MaxLogFileSize");
    arrayList.Add("Max Rows");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // MaxRows defaults to "-1" and has an empty category.
    arrayList.Add("-1");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("MaxRows");
    arrayList.Add("Offline");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("Caching");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Offline");
    arrayList.Add("Other");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Other");
    arrayList.Add("Pagesize");
    arrayList.Add("");
    arrayList.Add("int");
    arrayList.Add("");
    // Pagesize is the only setting typed int; its default is 1000.
    arrayList.Add("1000");
    arrayList.Add("Other");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Pagesize");
    // The seventh string is "true" only here and in the URL and User records, all three in the
    // Authentication category.
    arrayList.Add("Password");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Authentication");
    arrayList.Add("true");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Password");
    arrayList.Add("Proxy Auth Scheme");
    arrayList.Add("");
    arrayList.Add("string");
    // Six allowed schemes, with BASIC as the default.
    arrayList.Add("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
    arrayList.Add("BASIC");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxyAuthScheme");
    arrayList.Add("Proxy Auto Detect");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("True");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxyAutoDetect");
    arrayList.Add("Proxy Exceptions");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxyExceptions");
    arrayList.Add("Proxy Password");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("true");
    arrayList.Add("ProxyPassword");
    arrayList.Add("Proxy Port");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("80");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxyPort");
    arrayList.Add("Proxy Server");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxyServer");
    arrayList.Add("Proxy SSL Type");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("AUTO,ALWAYS,NEVER,TUNNEL");
    arrayList.Add("AUTO");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxySSLType");
    arrayList.Add("Proxy User");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Proxy");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("ProxyUser");
    arrayList.Add("Readonly");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Readonly");
    arrayList.Add("SSL Client Cert");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("SSL");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("SSLClientCert");
    arrayList.Add("SSL Client Cert Password");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("SSL");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("true");
    arrayList.Add("SSLClientCertPassword");
    arrayList.Add("SSL Client Cert Subject");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // The subject default is "*".
    arrayList.Add("*");
    arrayList.Add("SSL");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("SSLClientCertSubject");
    arrayList.Add("SSL Client Cert Type");
    arrayList.Add("");
    arrayList.Add("string");
    // Sixteen allowed values, with an empty default.
    arrayList.Add("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB");
    arrayList.Add("");
    arrayList.Add("SSL");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("SSLClientCertType");
    arrayList.Add("SSL Server Cert");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("SSLServerCert");
    arrayList.Add("Support Enhanced SQL");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("true");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("SupportEnhancedSQL");
    arrayList.Add("Tables");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Schema");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Tables");
    arrayList.Add("Timeout");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // Timeout defaults to "60", kept as text.
    arrayList.Add("60");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Timeout");
    arrayList.Add("URL");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Authentication");
    arrayList.Add("true");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("URL");
    arrayList.Add("Use Client Side Paging");
    arrayList.Add("");
    arrayList.Add("bool");
    arrayList.Add("");
    arrayList.Add("true");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("UseClientSidePaging");
    arrayList.Add("User");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Authentication");
    arrayList.Add("true");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("User");
    arrayList.Add("Verbosity");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    // Verbosity defaults to "1".
    arrayList.Add("1");
    arrayList.Add("Logging");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Verbosity");
    arrayList.Add("Views");
    arrayList.Add("");
    arrayList.Add("string");
    arrayList.Add("");
    arrayList.Add("");
    arrayList.Add("Schema");
    arrayList.Add("false");
    arrayList.Add("");
    arrayList.Add("false");
    arrayList.Add("false");
    arrayList.Add("Views");
    // The whole 484-string array goes to ProviderPropertyList, and a new list is built on each
    // call.
    return new ProviderPropertyList(arrayList.ToArray());
  }

  /// <summary>
  /// Passes straight through to LicenseManager on every call, with no caching.
  /// </summary>
  public static ProviderInfo GetProviderInfo() {
    return LicenseManager.GetProviderInfo();
  }

  /// <summary>
  /// Without an access modifier this is private; within the class it is reached only through the
  /// DefaultLocation key of GetPropertyValue.
  /// </summary>
  static String GetDefaultLocation() {
    return "%APPDATA%\\CData\\Garoon Data Provider\\Schema";
  }
}
}
