/*
 * Declares the settings a provider keeps as plain fields, together with an abstract keyword-based
 * interface. Derived providers implement that interface to list, look up, store, read back and
 * reset those settings, and to apply a NameMap. Create is the factory: each call returns a new
 * DefaultProvider typed as ProviderBase. Until a derived class fills them, the fields hold the C#
 * defaults, so strings are null, numbers 0 and flags false.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

namespace DataProviderCore {
  /// <summary>
  /// Internal and abstract, so it can be used only inside this assembly and only through subclasses
  /// such as DefaultProvider.
  /// </summary>
  internal abstract class ProviderBase  {

    /// <summary>
    /// Protected internal, so subclasses and any code in the same assembly read and write these
    /// fields directly, with no validation or change tracking on the way.
    /// </summary>
    protected internal string          HostName;
    protected internal bool            UseSsl;
    protected internal int             PortNumber;
    protected internal string          UserName;
    protected internal string          Password;
    protected internal string          DatabaseName;
    protected internal string          Schema;
    protected internal bool            UseWindowsAuth;
    protected internal string          ProxyHost;
    protected internal int             ProxyPort;
    protected internal string          ProxyUser;
    protected internal string          ProxyPassword;
    protected internal bool            AutoCommit;
    protected internal string          Charset;
    protected internal string          Locale;
    protected internal int             TimeoutSeconds;
    protected internal string          Culture;
    protected internal string          Filter;
    protected internal string          Sort;
    protected internal string          Table;
    protected internal bool            ReadOnlyMode;
    protected internal bool            CacheEnabled;
    protected internal bool            Verbose;
    protected internal bool            Logging;
    protected internal string          LogPath;
    protected internal string          Catalog;
    protected internal string          Domain;
    protected internal string          Realm;
    protected internal string          Token;
    protected internal string          ApiKey;
    protected internal string          Endpoint;
    protected internal string          Region;
    protected internal string          Tenant;
    protected internal int             RetryCount;
    protected internal string          Alias;
    protected internal string          Label;
    protected internal string          Description;
    protected internal bool            Strict;
    protected internal bool            Compress;
    protected internal string          Encoding;
    protected internal bool            Pooling;
    protected internal int             PoolSize;
    protected internal int             MaxRows;
    protected internal string          Query;
    protected internal string          Prefix;
    protected internal bool            Trace;
    protected internal string          Scope;
    protected internal string          Mode;
    protected internal string          Version;
    protected internal bool            Secure;
    protected internal string          Referrer;
    protected internal string          Origin;
    protected internal int             BatchSize;
    protected internal string          Path;
    protected internal string          Route;
    protected internal string          Header;
    protected internal string          Cookie;
    protected internal int             Attempts;
    protected internal string          Signature;
    protected internal string          Salt;
    protected internal bool            Enabled;
    protected internal string          Template;
    protected internal string          Format;
    protected internal string          Separator;
    protected internal string          Delimiter;
    protected internal string          Quote;
    protected internal string          Escape;
    protected internal int             Limit;
    protected internal string          Offset;
    protected internal bool            Indexed;
    protected internal string          Collation;
    protected internal bool            Readable;
    protected internal string          Sheet;
    protected internal string          Range;
    protected internal bool            Flagged;
    protected internal string          Owner;
    protected internal string          Group;

    /// <summary>
    /// Reset and GetKeys act on the whole set of settings; the remaining members address one
    /// setting by its keyword name, and each overriding class defines what its bool result means.
    /// </summary>
    public abstract void  Reset();
    public abstract bool  IsKnown(string keyword);
    public abstract List<string> GetKeys();
    public abstract bool  Exists(string keyword);
    /// <summary>
    /// Follows the Try pattern: value is an out parameter, so an override must assign it even when
    /// it returns false.
    /// </summary>
    public abstract bool  TryGetValue(string keyword, out object value);
    public abstract bool  Store(string keyword, object value);
    public abstract string GetSetting(string keyword);
    public abstract void  Apply(NameMap map);

    /// <summary>
    /// Each call builds a fresh DefaultProvider, so two callers never share settings through the
    /// returned instance.
    /// </summary>
    public static ProviderBase Create(string connectionString) {
      ProviderBase ecsb = new DefaultProvider();
      return ecsb;
    }

    /// <summary>
    /// Ordinal and case-insensitive: "Timeout" and "TIMEOUT" match, and the result does not depend
    /// on the current culture. It is an instance field that derived classes can use to match
    /// keyword names.
    /// </summary>
    protected StringComparer NameComparer = StringComparer.OrdinalIgnoreCase;
     }
}
