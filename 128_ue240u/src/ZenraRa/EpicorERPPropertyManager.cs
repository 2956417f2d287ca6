using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZenraRa {
  /// <summary>
  /// Holds the typed settings of the EpicorERP connection-string builder. Each entry of the table
  /// is a setting: its keyword (the spaced name the connection string and Keys use), the field
  /// that holds its value and its default, which is the builder's DefaultValue.
  /// </summary>
  internal class EpicorERPPropertyManager {
    private static readonly object[][] settings = {
      new object[] { "Api Key", "ApiKey", "" },
      new object[] { "Api Version", "ApiVersion", "v1" },
      new object[] { "Auth Scheme", "AuthScheme", "Basic" },
      new object[] { "Auto Cache", "AutoCache", false },
      new object[] { "Azure Tenant", "AzureTenant", "" },
      new object[] { "Batch Size", "BatchSize", 0 },
      new object[] { "Browsable Schemas", "BrowsableSchemas", "" },
      new object[] { "Cache Connection", "CacheConnection", "" },
      new object[] { "Cache Driver", "CacheDriver", "" },
      new object[] { "Cache Location", "CacheLocation", "%APPDATA%\\EvdeFen\\EpicorERP Data Provider" },
      new object[] { "Cache Metadata", "CacheMetadata", false },
      new object[] { "Cache Provider", "CacheProvider", "" },
      new object[] { "Cache Tolerance", "CacheTolerance", 600 },
      new object[] { "Callback URL", "CallbackURL", "" },
      new object[] { "Company", "Company", "" },
      new object[] { "Default Domain", "DefaultDomain", "" },
      new object[] { "Enable Foreign Key Detection", "EnableForeignKeyDetection", false },
      new object[] { "ERP Instance", "ERPInstance", "" },
      new object[] { "Firewall Password", "FirewallPassword", "" },
      new object[] { "Firewall Port", "FirewallPort", 0 },
      new object[] { "Firewall Server", "FirewallServer", "" },
      new object[] { "Firewall Type", "FirewallType", "NONE" },
      new object[] { "Firewall User", "FirewallUser", "" },
      new object[] { "Include Dual Table", "IncludeDualTable", false },
      new object[] { "Initiate OAuth", "InitiateOAuth", "GETANDREFRESH" },
      new object[] { "Limit Key Size", "LimitKeySize", 255 },
      new object[] { "Location", "Location", "%APPDATA%\\EvdeFen\\EpicorERP Data Provider\\Schema" },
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
      new object[] { "OAuth Access Token", "OAuthAccessToken", "" },
      new object[] { "OAuth Client Id", "OAuthClientId", "" },
      new object[] { "OAuth Client Secret", "OAuthClientSecret", "" },
      new object[] { "OAuth Expires In", "OAuthExpiresIn", "" },
      new object[] { "OAuth Refresh Token", "OAuthRefreshToken", "" },
      new object[] { "OAuth Settings Location", "OAuthSettingsLocation", "registry://%DSN%" },
      new object[] { "OAuth Token Timestamp", "OAuthTokenTimestamp", "" },
      new object[] { "OAuth Verifier", "OAuthVerifier", "" },
      new object[] { "Offline", "Offline", false },
      new object[] { "Other", "Other", "" },
      new object[] { "Pagesize", "Pagesize", 1000 },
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
      new object[] { "RTK", "RTK", "" },
      new object[] { "Service", "Service", "" },
      new object[] { "SSL Server Cert", "SSLServerCert", "" },
      new object[] { "Tables", "Tables", "" },
      new object[] { "Timeout", "Timeout", 60 },
      new object[] { "Upper Case Identifiers", "UpperCaseIdentifiers", false },
      new object[] { "URL", "URL", "" },
      new object[] { "User", "User", "" },
      new object[] { "User Defined Views", "UserDefinedViews", "" },
      new object[] { "Verbosity", "Verbosity", "1" },
      new object[] { "Views", "Views", "" }
    };

    /// <summary>
    /// Keys are compared without their whitespace: "Auth Scheme" and "authscheme" name one setting.
    /// </summary>
    private static readonly Regex whitespace = new Regex(@"\s+");

    internal string ApiKey;

    internal string ApiVersion;

    internal string AuthScheme;

    internal bool AutoCache;

    internal string AzureTenant;

    internal int BatchSize;

    internal string BrowsableSchemas;

    internal string CacheConnection;

    internal string CacheDriver;

    internal string CacheLocation;

    internal bool CacheMetadata;

    internal string CacheProvider;

    internal int CacheTolerance;

    internal string CallbackURL;

    internal string Company;

    internal string DefaultDomain;

    internal bool EnableForeignKeyDetection;

    internal string ERPInstance;

    internal string FirewallPassword;

    internal int FirewallPort;

    internal string FirewallServer;

    internal string FirewallType;

    internal string FirewallUser;

    internal bool IncludeDualTable;

    internal string InitiateOAuth;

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

    internal string OAuthAccessToken;

    internal string OAuthClientId;

    internal string OAuthClientSecret;

    internal string OAuthExpiresIn;

    internal string OAuthRefreshToken;

    internal string OAuthSettingsLocation;

    internal string OAuthTokenTimestamp;

    internal string OAuthVerifier;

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

    internal string RTK;

    internal string Service;

    internal string SSLServerCert;

    internal string Tables;

    internal int Timeout;

    internal bool UpperCaseIdentifiers;

    internal string URL;

    internal string User;

    internal string UserDefinedViews;

    internal string Verbosity;

    internal string Views;

    /// <summary>
    /// A manager holding every setting at its default. The platform named in the connection string
    /// does not change the settings: every platform has the same ones.
    /// </summary>
    public static EpicorERPPropertyManager GetPropertyManager(string platform) {
      EpicorERPPropertyManager manager = new EpicorERPPropertyManager();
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
    public List<string> GetKeywords() {
      List<string> keywords = new List<string>();
      foreach (object[] setting in settings) {
        keywords.Add((string)setting[0]);
      }
      return keywords;
    }

    /// <summary>
    /// Puts one setting back to its default; false for a key that names no setting.
    /// </summary>
    public bool RemoveProperty(string key) {
      object[] setting = Find(key);
      if (setting == null) {
        return false;
      }
      Field(setting).SetValue(this, setting[2]);
      return true;
    }

    public bool ContainsProperty(string keyword) {
      return Find(keyword) != null;
    }

    public bool TryGetProperty(string key, out object value) {
      object[] setting = Find(key);
      value = setting == null ? null : Field(setting).GetValue(this);
      return setting != null;
    }

    /// <summary>
    /// Stores the value converted to the setting's type; a value that does not convert throws, as
    /// Convert does. False for a key that names no setting.
    /// </summary>
    public bool TrySetProperty(string key, object value) {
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
    public string GetPropertyName(string key) {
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
      return typeof(EpicorERPPropertyManager).GetField((string)setting[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
  }
}
