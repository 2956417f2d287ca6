using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QueryRewriting {
  /// <summary>
  /// Holds the typed settings of the Splunk connection-string builder. Each entry of the table
  /// is a setting: its keyword (the spaced name the connection string and Keys use), the field
  /// that holds its value and its default, which is the builder's DefaultValue.
  /// </summary>
  internal class PlatformPropertyManager {
    private static readonly object[][] settings = {
      new object[] { "Access Token", "AccessToken", "" },
      new object[] { "Auth Scheme", "AuthScheme", "Basic" },
      new object[] { "Auto Cache", "AutoCache", false },
      new object[] { "Batch Size", "BatchSize", 0 },
      new object[] { "Browsable Schemas", "BrowsableSchemas", "" },
      new object[] { "Cache Connection", "CacheConnection", "" },
      new object[] { "Cache Driver", "CacheDriver", "" },
      new object[] { "Cache Location", "CacheLocation", "%APPDATA%\\EvdeFen\\Splunk Data Provider" },
      new object[] { "Cache Metadata", "CacheMetadata", false },
      new object[] { "Cache Provider", "CacheProvider", "" },
      new object[] { "Cache Tolerance", "CacheTolerance", 600 },
      new object[] { "Default Domain", "DefaultDomain", "" },
      new object[] { "Enable Foreign Key Detection", "EnableForeignKeyDetection", false },
      new object[] { "Firewall Password", "FirewallPassword", "" },
      new object[] { "Firewall Port", "FirewallPort", 0 },
      new object[] { "Firewall Server", "FirewallServer", "" },
      new object[] { "Firewall Type", "FirewallType", "NONE" },
      new object[] { "Firewall User", "FirewallUser", "" },
      new object[] { "HTTP Event Collector Token", "HTTPEventCollectorToken", "" },
      new object[] { "Include Dual Table", "IncludeDualTable", false },
      new object[] { "Include Internal Fields", "IncludeInternalFields", false },
      new object[] { "Limit Key Size", "LimitKeySize", 255 },
      new object[] { "Location", "Location", "%APPDATA%\\EvdeFen\\Splunk Data Provider\\Schema" },
      new object[] { "Logfile", "Logfile", "" },
      new object[] { "Log Modules", "LogModules", "" },
      new object[] { "Map Bigint To Varchar", "MapBigintToVarchar", false },
      new object[] { "Map To Int", "MapToInt", false },
      new object[] { "Map To Long Varchar", "MapToLongVarchar", "-1" },
      new object[] { "Map To WVarchar", "MapToWVarchar", true },
      new object[] { "Maximum Column Size", "MaximumColumnSize", 16000 },
      new object[] { "Max Log File Count", "MaxLogFileCount", -1 },
      new object[] { "Max Log File Size", "MaxLogFileSize", "100MB" },
      new object[] { "Max Rows", "MaxRows", -1 },
      new object[] { "Max Threads", "MaxThreads", "5" },
      new object[] { "Offline", "Offline", false },
      new object[] { "Other", "Other", "" },
      new object[] { "Pagesize", "Pagesize", 10000 },
      new object[] { "Password", "Password", "" },
      new object[] { "Proxy Auth Scheme", "ProxyAuthScheme", "BASIC" },
      new object[] { "Proxy Auto Detect", "ProxyAutoDetect", true },
      new object[] { "Proxy Exceptions", "ProxyExceptions", "" },
      new object[] { "Proxy Password", "ProxyPassword", "" },
      new object[] { "Proxy Port", "ProxyPort", 80 },
      new object[] { "Proxy Server", "ProxyServer", "" },
      new object[] { "Proxy SSL Type", "ProxySSLType", "AUTO" },
      new object[] { "Proxy User", "ProxyUser", "" },
      new object[] { "Pseudo Columns", "PseudoColumns", "" },
      new object[] { "Readonly", "Readonly", false },
      new object[] { "Row Scan Depth", "RowScanDepth", "50" },
      new object[] { "RTK", "RTK", "" },
      new object[] { "SSL Server Cert", "SSLServerCert", "" },
      new object[] { "Tables", "Tables", "" },
      new object[] { "Timeout", "Timeout", 60 },
      new object[] { "Type Detection Scheme", "TypeDetectionScheme", "RowScan" },
      new object[] { "Upper Case Identifiers", "UpperCaseIdentifiers", false },
      new object[] { "URL", "URL", "" },
      new object[] { "Use Jobs", "UseJobs", false },
      new object[] { "User", "User", "" },
      new object[] { "User Defined Views", "UserDefinedViews", "" },
      new object[] { "Verbosity", "Verbosity", "1" },
      new object[] { "Views", "Views", "" }
    };

    /// <summary>
    /// Keys are compared without their whitespace: "Auth Scheme" and "authscheme" name one setting.
    /// </summary>
    private static readonly Regex whitespace = new Regex(@"\s+");

    internal string AccessToken;

    internal string AuthScheme;

    internal bool AutoCache;

    internal int BatchSize;

    internal string BrowsableSchemas;

    internal string CacheConnection;

    internal string CacheDriver;

    internal string CacheLocation;

    internal bool CacheMetadata;

    internal string CacheProvider;

    internal int CacheTolerance;

    internal string DefaultDomain;

    internal bool EnableForeignKeyDetection;

    internal string FirewallPassword;

    internal int FirewallPort;

    internal string FirewallServer;

    internal string FirewallType;

    internal string FirewallUser;

    internal string HTTPEventCollectorToken;

    internal bool IncludeDualTable;

    internal bool IncludeInternalFields;

    internal int LimitKeySize;

    internal string Location;

    internal string Logfile;

    internal string LogModules;

    internal bool MapBigintToVarchar;

    internal bool MapToInt;

    internal string MapToLongVarchar;

    internal bool MapToWVarchar;

    internal int MaximumColumnSize;

    internal int MaxLogFileCount;

    internal string MaxLogFileSize;

    internal int MaxRows;

    internal string MaxThreads;

    internal bool Offline;

    internal string Other;

    internal int Pagesize;

    internal string Password;

    internal string ProxyAuthScheme;

    internal bool ProxyAutoDetect;

    internal string ProxyExceptions;

    internal string ProxyPassword;

    internal int ProxyPort;

    internal string ProxyServer;

    internal string ProxySSLType;

    internal string ProxyUser;

    internal string PseudoColumns;

    internal bool Readonly;

    internal string RowScanDepth;

    internal string RTK;

    internal string SSLServerCert;

    internal string Tables;

    internal int Timeout;

    internal string TypeDetectionScheme;

    internal bool UpperCaseIdentifiers;

    internal string URL;

    internal bool UseJobs;

    internal string User;

    internal string UserDefinedViews;

    internal string Verbosity;

    internal string Views;

    /// <summary>
    /// A manager holding every setting at its default. The platform named in the connection string
    /// does not change the settings: every platform has the same ones.
    /// </summary>
    public static PlatformPropertyManager Create(string platform) {
      PlatformPropertyManager manager = new PlatformPropertyManager();
      manager.Reset();
      return manager;
    }

    /// <summary>
    /// Puts every setting back to its default.
    /// </summary>
    public void Reset() {
      foreach (object[] setting in settings) {
        Field(setting).SetValue(this, setting[2]);
      }
    }

    /// <summary>
    /// The keywords in the table's order, which is the order the connection string is written in.
    /// </summary>
    public List<string> GetKeyNames() {
      List<string> keywords = new List<string>();
      foreach (object[] setting in settings) {
        keywords.Add((string)setting[0]);
      }
      return keywords;
    }

    /// <summary>
    /// Puts one setting back to its default; false for a key that names no setting.
    /// </summary>
    public bool Remove(string key) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      Field(setting).SetValue(this, setting[2]);
      return true;
    }

    public bool ContainsKey(string keyword) {
      return Find(keyword) != null;
    }

    public bool TryGetValue(string key, out object value) {
      object[] setting = Find(key);
      value = setting == null ? null : Field(setting).GetValue(this);
      return setting != null;
    }

    /// <summary>
    /// Stores the value converted to the setting's type; a value that does not convert throws, as
    /// Convert does. False for a key that names no setting.
    /// </summary>
    public bool TrySetValue(string key, object value) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      FieldInfo field = Field(setting);
      if (field.FieldType == typeof(int)) {
        field.SetValue(this, Convert.ToInt32(value));
      } else if (field.FieldType == typeof(bool)) {
        field.SetValue(this, Convert.ToBoolean(value));
      } else {
        field.SetValue(this, Convert.ToString(value));
      }
      return true;
    }

    /// <summary>
    /// The keyword of the setting that the key names, or null.
    /// </summary>
    public string GetDisplayName(string key) {
      object[] setting = Find(key);
      return setting == null ? null : (string)setting[0];
    }

    private object[] Find(string key) {
      string wanted = whitespace.Replace(key, string.Empty);
      foreach (object[] setting in settings) {
        if (StringComparer.OrdinalIgnoreCase.Equals(whitespace.Replace((string)setting[0], string.Empty), wanted)) {
          return setting;
        }
      }
      return null;
    }

    private static FieldInfo Field(object[] setting) {
      return typeof(PlatformPropertyManager).GetField((string)setting[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
  }
}
