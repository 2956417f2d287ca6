/*
 * Defines the abstract shape of a connection's settings: a flat set of protected internal fields
 * for connection, proxy, authentication, logging, caching and formatting options, plus abstract
 * members for reading, writing, listing, removing and loading settings by name. Derived classes
 * supply the name-based access, and a case-insensitive comparer is available for matching names.
 * Instances come from the static CreateSettings factory, which returns a DefaultConnectionSettings
 * object, because the constructor is protected.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing.Design;
using System.Drawing;

namespace QueryRewriting { 
  /// <summary>
  /// Callers must work with a derived instance because this class is abstract; the fields can be
  /// reached by derived classes and by any code in the same assembly.
  /// </summary>
  internal abstract class ConnectionSettingsBase {
    // Connection Properties
    protected internal string ServerUrl;
    /// <summary>
    /// No field gets a value here, so until something assigns them, bool settings such as this
    /// start false, int settings start at 0 and string settings start null.
    /// </summary>
    protected internal bool UseSsl;
    protected internal int TimeoutSeconds;
    protected internal string UserName;
    protected internal string Password;
    protected internal string AuthToken;
    protected internal string ClientId;
    protected internal bool UseProxy;
    protected internal string ProxyHost;
    protected internal int ProxyPort;
    protected internal string ProxyUser;
    protected internal string ProxyPassword;
    protected internal string InstanceName;
    protected internal string ApiVersion;
    protected internal string CallbackUrl;
    protected internal bool VerifyCertificate;
    protected internal bool IncludeDeleted;
    protected internal bool UseCache;
    protected internal string CacheLocation;
    protected internal int MaxRows;
    protected internal string DefaultSchema;
    protected internal string Catalog;
    protected internal string LogFile;
    protected internal string LogDirectory;
    protected internal bool EnableLogging;
    protected internal bool EnableRetry;
    protected internal bool UseGzip;
    protected internal string TableFilter;
    protected internal int PageSize;
    protected internal string Locale;
    protected internal string ProductName;
    protected internal string Scheme;
    protected internal bool UseWindowsAuth;
    protected internal bool SendCookies;
    protected internal string OAuthScope;
    protected internal bool ValidateSchema;
    protected internal int ConnectTimeout;
    protected internal int CommandTimeout;
    protected internal string ConnectionLabel;
    protected internal int MaxPoolSize;
    protected internal string Tenant;
    protected internal string ClientSecret;
    protected internal string RedirectUri;
    protected internal string RefreshToken;
    protected internal string AccessToken;
    protected internal string IdentityProvider;
    protected internal string SchemaPrefix;
    protected internal string QueryTag;
    protected internal string LogPrefix;
    protected internal bool ForceRefresh;
    protected internal string FieldSeparator;
    protected internal int RetryCount;
    protected internal string DateFormat;
    protected internal string NumberFormat;
    protected internal bool TrimStrings;
    protected internal string EncryptionKey;
    protected internal string BaseUrl;
    protected internal int RetryDelayMs;
    protected internal string ErrorMessage;
    protected internal string FilterExpression;
    protected internal string SortExpression;
    protected internal string ViewName;
    protected internal bool ReadUncommitted;
    protected internal bool AllowNulls;
    protected internal string Collation;
    protected internal string TimeZone;
    protected internal string ProxyScheme;
    protected internal string Region;
    protected internal string Environment;
    protected internal string Instance;
    protected internal int BatchSize;
    protected internal bool UseBatching;
    protected internal string ServiceAccount;
    protected internal bool SkipCertCheck;
    protected internal bool StrictMode;
    protected internal string ProxyDomain;
    protected internal string ProxyRealm;
    protected internal string ExtraHeaders;
    protected internal string UserAgent;
    
    /// <summary>
    /// Derived classes decide how a setting name maps to the fields above and what each method
    /// returns for a name they do not know.
    /// </summary>
    public abstract void Reset();
    public abstract bool HasSetting(string value);
    public abstract List<string> GetSettingNames();
    public abstract bool RemoveSetting(string paramName);
    public abstract bool TryGetSetting(string propertyName, out object defaultValue);
    public abstract bool SetSetting(string paramName, object defaultValue);
    public abstract string GetSettingValue(string name);
    public abstract void LoadFrom(ProviderEventArgs connector);
    /// <summary>
    /// OrdinalIgnoreCase compares character codes without culture rules and ignores case, so
    /// "UserName" matches "username". The field is not readonly, so derived classes can replace it.
    /// </summary>
    protected System.StringComparer NameComparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Returns a new DefaultConnectionSettings, which must derive from this class for the return to
    /// compile.
    /// </summary>
    public static ConnectionSettingsBase CreateSettings(string s){
      return new DefaultConnectionSettings();
    }
    /// <summary>
    /// The constructor is protected, so only derived classes can create an instance directly.
    /// </summary>
    protected ConnectionSettingsBase() {}
  }
}
