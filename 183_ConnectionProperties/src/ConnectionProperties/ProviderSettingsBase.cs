/*
 * Declares the connection settings a provider implementation works with, as plain fields plus an
 * abstract key-based interface that derived classes implement. The base constructor fixes
 * KeyComparer to a case-insensitive ordinal comparer, and the static Create factory returns a
 * concrete instance.
 */
using System.Collections.Generic;
namespace ConnectionProperties {
  internal abstract class ProviderSettingsBase {
    /// <summary>
    /// Fields carry no initializers, so each starts as false, 0 or null until assigned.
    /// </summary>
    protected internal bool UseSsl;
    protected internal int Port;
    protected internal string Server;
    protected internal string Database;
    protected internal string User;
    protected internal string Password;
    protected internal bool Pooling;
    protected internal string Schema;
    protected internal int Timeout;
    protected internal string ApiVersion;
    protected internal bool Verbose;
    protected internal bool Logging;
    protected internal string LogFile;
    protected internal int MaxRows;
    protected internal string Culture;
    protected internal string Domain;
    protected internal string ProxyHost;
    protected internal string ProxyUser;
    protected internal string ProxyPassword;
    protected internal bool ProxyEnabled;
    protected internal bool UseCache;
    protected internal bool ReadOnly;
    protected internal int CacheTimeout;
    protected internal string CachePath;
    protected internal string Locale;
    protected internal string Token;
    protected internal bool Compress;
    protected internal bool Trace;
    protected internal string TraceFile;
    protected internal bool SkipSchema;
    protected internal int PageSize;
    protected internal int RetryCount;
    protected internal string Endpoint;
    protected internal int Attempts;
    protected internal bool IncludeDeleted;
    protected internal string OrderBy;
    protected internal int BatchSize;
    protected internal string Filter;
    protected internal string Certificate;
    protected internal bool Encrypt;
    protected internal string KeyFile;
    protected internal string Realm;
    protected internal int LockTimeout;
    protected internal string Scope;
    protected internal string Tenant;
    protected internal string ClientId;
    protected internal string ClientSecret;
    protected internal bool AllowInsecure;
    protected internal string Region;
    protected internal string Instance;
    protected internal string Service;
    protected internal int Threads;
    protected internal bool Debug;
    protected internal string Prefix;
    protected internal string Suffix;
    protected internal string Host;
    protected internal string Url;
    /// <summary>
    /// Abstract, so a derived class must supply key lookup, removal, enumeration and the Apply step
    /// over a PropertyMap.
    /// </summary>
    public abstract void Disconnect();
    public abstract bool HasSetting(string key);
    public abstract List<string> GetSettingNames();
    public abstract bool RemoveSetting(string key);
    public abstract bool TryGetSetting(string key, out object value);
    public abstract bool SetSetting(string key, object value);
    public abstract string GetSetting(string key);
    public abstract void Apply(PropertyMap obj);
    /// <summary>
    /// Set in the only constructor, so every instance compares keys as ordinal ignoring case;
    /// "Server" and "SERVER" are equal under it.
    /// </summary>
    protected System.StringComparer KeyComparer; protected ProviderSettingsBase() { KeyComparer = System.StringComparer.OrdinalIgnoreCase; }
    /// <summary>
    /// The name argument is not read: each call returns a new ProviderSettings, whatever name is
    /// passed.
    /// </summary>
    public static ProviderSettingsBase Create(string name) {
      return new ProviderSettings();
    }
  }
}
