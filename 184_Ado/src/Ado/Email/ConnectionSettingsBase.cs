/*
 * Holds a flat set of connection, proxy, paging, locale and mail fields and declares an abstract,
 * name-based API for reading, writing, removing, listing and resetting settings, plus subscribing
 * to a UserInputStore. The fields are protected internal, so any code in the assembly and any
 * subclass can read or write them directly; there is no validation here. How a name maps to a
 * setting, and what each Try method's bool means, is left to the subclass. Create is the factory,
 * and its concrete type is always EmailProviderSettings.
 */
using System;
using System.Collections.Generic;

namespace Ado.Email {

  internal abstract class ConnectionSettingsBase {
    /// <summary>
    /// Plain fields with no range checks. Numeric ones such as Port, Timeout and MaxRetries start
    /// at 0, and strings start as null, until something assigns them.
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
    protected internal string Account;
    protected internal string Token;
    protected internal bool Verbose;
    protected internal string LogFile;
    protected internal int MaxRetries;
    protected internal string ProxyServer;
    protected internal string ProxyUser;
    protected internal string ProxyPassword;
    protected internal bool UseProxy;
    protected internal bool IgnoreCertificateErrors;
    protected internal bool UseCompression;
    protected internal bool AllowInsecure;
    protected internal int BufferSize;
    protected internal string Folder;
    protected internal string Mailbox;
    protected internal string EncodingName;
    protected internal string CacheLocation;
    protected internal bool ReadOnly;
    protected internal bool TraceEnabled;
    protected internal string Scope;
    protected internal bool IncludeSubfolders;
    protected internal int PageSize;
    protected internal string Filter;
    protected internal int Limit;
    protected internal string SortOrder;
    protected internal int RetryDelay;
    protected internal string Certificate;
    protected internal bool Secure;
    protected internal string Domain;
    protected internal string Realm;
    protected internal string Header;
    protected internal string Signature;
    protected internal string Identity;
    protected internal bool Enabled;
    protected internal string Label;
    protected internal string Tag;
    protected internal int Offset;
    protected internal string Locale;
    protected internal string TimeZone;
    protected internal string Culture;
    protected internal string Region;
    protected internal bool Async;
    protected internal string Endpoint;
    protected internal string Resource;
    protected internal string ProtocolVersion;
    protected internal string Agent;
    protected internal string Referrer;
    protected internal string Cookie;
    protected internal string SessionId;
    protected internal int Attempts;
    protected internal bool Keepalive;
    protected internal bool Verify;
    protected internal string ProxyUrl;
    protected internal string Boundary;
    protected internal string Sender;
    protected internal string Recipient;

    /// <summary>
    /// Ordinal, case-insensitive comparison, so "Server" and "SERVER" compare equal. The field is
    /// protected and not readonly, so a subclass can use it for its name lookups or swap it.
    /// </summary>
    protected StringComparer KeyComparer = StringComparer.OrdinalIgnoreCase;

    protected ConnectionSettingsBase() {
    }

    public abstract void Reset();

    public abstract bool HasSetting(string name);

    public abstract List<string> GetSettingNames();

    public abstract bool RemoveSetting(string name);

    /// <summary>
    /// Abstract. Whether a missing name returns false or throws, and what the out value holds, is
    /// decided by the subclass.
    /// </summary>
    public abstract bool TryGetSetting(string name, out object value);

    public abstract bool TrySetSetting(string name, object value);

    public abstract string GetSetting(string name);

    public abstract void Subscribe(UserInputStore store);

    /// <summary>
    /// Returns a new EmailProviderSettings on every call. Two calls never share an instance, so
    /// settings written on one are not seen by the other.
    /// </summary>
    public static ConnectionSettingsBase Create(string connectionString) {
      ConnectionSettingsBase result = new EmailProviderSettings();
      return result;
    }
  }
}
